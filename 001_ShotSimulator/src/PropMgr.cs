using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The shop and the player's bag. Each item is sold once; at most one item of a kind is equipped.
/// The bag is kept in PlayerPrefs "PropBag" as the owned ids with their equipped flags. Items are
/// paid in diamonds from the balance in PlayerPrefs "Diamond"; nothing in this build sells or grants
/// diamonds, so the balance stays unpaid and a purchase it can't cover is refused.
/// </summary>
public class PropMgr
{
    public static readonly PropMgr ins = new PropMgr();

    private const string SaveKey = "PropBag";
    private const string DiamondKey = "Diamond";

    private readonly List<PropConfig> _shop = new List<PropConfig>()
    {
        new PropScaleAim(1, 2, 10),
        new PropScaleAim(2, 3, 20),
        new PropScaleShoot(3, 2, 10),
        new PropScaleShoot(4, 3, 20),
    };

    private readonly List<PropInfo> _bag = new List<PropInfo>();

    private PropMgr()
    {
        string json = PlayerPrefs.GetString(SaveKey, "");
        if (json.Length == 0)
        {
            return;
        }
        foreach (KeyValuePair<int, bool> saved in JsonConvert.DeserializeObject<List<KeyValuePair<int, bool>>>(json))
        {
            PropConfig config = _shop.Find(c => c.id == saved.Key);
            if (config != null)
            {
                _bag.Add(new PropInfo() { config = config, inuse = saved.Value });
            }
        }
    }

    public List<PropConfig> ListForShop()
    {
        return new List<PropConfig>(_shop);
    }

    public List<PropInfo> ListForBag()
    {
        return new List<PropInfo>(_bag);
    }

    public List<PropInfo> ListForEquipped()
    {
        return _bag.FindAll(p => p.inuse);
    }

    public bool isSoldOut(PropConfig config)
    {
        return _bag.Exists(p => p.config == config);
    }

    public void buyProp(PropConfig config)
    {
        int balance = PlayerPrefs.GetInt(DiamondKey, 0);
        if (isSoldOut(config) || balance < config.diamond)
        {
            return;
        }
        PlayerPrefs.SetInt(DiamondKey, balance - config.diamond);
        _bag.Add(new PropInfo() { config = config });
        Save();
    }

    /// <summary>
    /// Equips the item, taking off the equipped one of its kind, or takes it off if it is on.
    /// </summary>
    public void useProp(PropInfo prop)
    {
        bool wear = !prop.inuse;
        foreach (PropInfo p in _bag)
        {
            if (p.config.type == prop.config.type)
            {
                p.inuse = false;
            }
        }
        prop.inuse = wear;
        Save();
    }

    private void Save()
    {
        List<KeyValuePair<int, bool>> saved = _bag.ConvertAll(p => new KeyValuePair<int, bool>(p.config.id, p.inuse));
        PlayerPrefs.SetString(SaveKey, JsonConvert.SerializeObject(saved));
        PlayerPrefs.Save();
    }
}
