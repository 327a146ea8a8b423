using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using VelnoVel;

/// <summary>
/// The signed-in player's profile and progress, as the game server stores it. Save sends it to
/// the server, or in standalone mode keeps it in PlayerPrefs "UserInfo-&lt;id&gt;".
/// </summary>
public class UserInfo
{
    public int id;
    public string nickname = "";
    /// <summary>
    /// 1 male, 2 female, 0 not given.
    /// </summary>
    public int gender;
    /// <summary>
    /// A preset avatar id, or below 0 an uploaded one at avatarUrl (see RoleMgr).
    /// </summary>
    public int avatarID;
    public string avatarUrl = "";
    public string phone = "";
    public string email = "";
    /// <summary>
    /// yyyy-MM-dd.
    /// </summary>
    public string birthday = "";
    public string country = "";
    public string state = "";
    public string city = "";
    /// <summary>
    /// The MAC of the player's bound device.
    /// </summary>
    public string mac = "";
    /// <summary>
    /// Best score per timed game, by game name (e.g. "WildAttack").
    /// </summary>
    public Dictionary<string, float> timeLimitGameScores = new Dictionary<string, float>();
    /// <summary>
    /// Highest challenge level passed, by game type.
    /// </summary>
    public Dictionary<int, int> challengeLevelPass = new Dictionary<int, int>();
    /// <summary>
    /// Finished guides, one bit per guide index.
    /// </summary>
    public int guideFinish;

    public void Save()
    {
        if (CommonConfig.StandaloneMode)
        {
            PlayerPrefs.SetString(LocalKey(id), JsonConvert.SerializeObject(this));
            PlayerPrefs.Save();
        }
        else
        {
            Singleton<UserComp>.Instance.saveUserInfo(this);
        }
    }

    /// <summary>
    /// The locally kept profile of user id, or null when there is none.
    /// </summary>
    public static UserInfo LoadLocal(int id)
    {
        string json = PlayerPrefs.GetString(LocalKey(id), "");
        return json.Length > 0 ? JsonConvert.DeserializeObject<UserInfo>(json) : null;
    }

    public bool IsGuideFinish(int index)
    {
        return (guideFinish & (1 << index)) != 0;
    }

    public void SaveGuideFinish(int index)
    {
        guideFinish |= 1 << index;
        Save();
    }

    public int GetChallengeLevelPass(int gameType)
    {
        challengeLevelPass.TryGetValue(gameType, out int level);
        return level;
    }

    /// <summary>
    /// Records a passed level; replaying a lower level keeps the higher record.
    /// </summary>
    public void SetChallengeLevelPass(int gameType, int level)
    {
        if (level > GetChallengeLevelPass(gameType))
        {
            challengeLevelPass[gameType] = level;
        }
    }

    private static string LocalKey(int id)
    {
        return "UserInfo-" + id;
    }
}
