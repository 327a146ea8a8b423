/*
 * Runs a shop screen with three tabs, for shop products, the bag and equipped items, each shown in
 * its own ScrollPanel carousel. Selecting a tab fills its panel from PropMgr and builds one row
 * per prop from the panel's first prefab. It also wires a listener so the current row fills the
 * shared introduceItem card with that prop's icon, name and detail. Product rows are built once
 * per view, while bag and equipped rows are cleared and rebuilt on every visit to their tab. Buy,
 * use and cancel buttons call PropMgr, then refresh the rows they affect.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VelnoVel;
using OBVATO;

public class ShopView : ViewBase, MenuBackInterface
{
    /// <summary>
    /// Tab background sprites: index 0 for unselected tabs, index 1 for the selected one.
    /// </summary>
    [SerializeField]
    Sprite[] optionSprites;
    [SerializeField]
    GameObject options;
    [SerializeField]
    ScrollPanel productsPanel;
    [SerializeField]
    ScrollPanel bagPanel;
    [SerializeField]
    ScrollPanel equippedPanel;
    /// <summary>
    /// Shared card showing details of the panel's current item; it is hidden when the active list
    /// is empty.
    /// </summary>
    [SerializeField]
    GameObject introduceItem;

    /// <summary>
    /// Index of the active tab (0 products, 1 bag, 2 equipped); PointerLeft and PointerRight use it
    /// to pick which panel to scroll.
    /// </summary>
    int optionID;
    /// <summary>
    /// Set after the first product build, so revisiting the products tab neither duplicates rows
    /// nor adds the listeners again.
    /// </summary>
    bool _InitProductsPanel = false;

    /// <summary>
    /// Static handle to the live shop. Start sets it, and OnDestroy clears it only while it still
    /// points at this instance, so destroying an older instance cannot null out a newer one.
    /// </summary>
    public static ShopView ins = null;

    void Start()
    {
        ins = this;
        PersistenHandler.ins?.menuBackCtr.views.Add(this);
        TopBarView.NeedShowIt(this);
        InitOptions();
    }

    private void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }
        PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        TopBarView.DontNeedShowIt(this);
    }

    public bool OnMenuBack()
    {
        ViewMgr.Instance.DestroyView<ShopView>();
        return true;
    }

    void InitOptions()
    {
        for (int i = 0; i < options.transform.childCount; i++)
        {
            // A copy is needed for each iteration because the lambda would otherwise capture the
            // shared for-loop variable, and every tab would then call SelectOption with
            // childCount.
            int index = i;
            options.transform.GetChild(i).gameObject.AddComponent<Button>().onClick.AddListener(()=> 
            {
                AudioMgr.ins.PlayBtn();
                SelectOption(index);
            });
        }
        // The view opens on the products tab.
        SelectOption(0);
    }

    void SelectOption(int index)
    {
        optionID = index;
        // All tabs are reset to the unselected sprite first, then the chosen tab gets the selected
        // sprite.
        for (int i = 0; i < options.transform.childCount; i++)
        {
            options.transform.GetChild(i).GetComponent<Image>().sprite = optionSprites[0];
        }
        options.transform.GetChild(index).GetComponent<Image>().sprite = optionSprites[1];
        // Each panel is active only for its own index, and its Init runs only when it becomes the
        // active tab.
        productsPanel.gameObject.SetActive(index == 0);
        if (index == 0)
        {
            InitProductsPanel();
        }
        bagPanel.gameObject.SetActive(index == 1);
        if (index == 1)
        {
            InitBagPanel();
        }
        equippedPanel.gameObject.SetActive(index == 2);
        if (index == 2)
        {
            InitEquippedPanel();
        }
    }

    void InitProductsPanel()
    {
        // The list is fetched on every visit, but the onItemChange listener keeps the list from
        // the first visit and reads that snapshot by index. Later lists only decide whether the
        // card is visible.
        var list = PropMgr.ins.ListForShop();
        if (!_InitProductsPanel)
        {
            _InitProductsPanel = true;
            productsPanel.onReceiveItemViewInfo.AddListener(onReceiveItemViewInfo);
            productsPanel.onItemChange.AddListener((RectTransform item, int index) =>
            {
                var prop = list[index];
                var img = introduceItem.transform.Find("Box/Image").GetComponent<Image>();
                img.sprite = Resources.Load<Sprite>("Textures/Prop/" + prop.iconID.ToString());
                img.SetNativeSize();
                introduceItem.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.name);
                // Element 0 of prop.name is parsed as the text id, and the remaining elements
                // become its format arguments through GetFormatArgs; prop.detail uses the same
                // layout.
                introduceItem.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.name[0]));
                introduceItem.transform.Find("Detail").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.detail);
                introduceItem.transform.Find("Detail").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.detail[0]));
            });

            foreach (var item in list)
            {
                var prop = item;
                var child = GameObject.Instantiate(productsPanel.prefabs[0], Vector3.zero, Quaternion.identity, productsPanel.GetComponent<ScrollRect>().content);
                child.SetActive(true);
                productsPanel.AddItem(child.GetComponent<RectTransform>());
                var img = child.transform.Find("Box/Image").GetComponent<Image>();
                img.sprite = Resources.Load<Sprite>("Textures/Prop/" + prop.iconID.ToString());
                img.SetNativeSize();
                child.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.name);
                child.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.name[0]));
                child.transform.Find("Cost/Icon").GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Common/Icon003");
                child.transform.Find("Cost/Text").GetComponent<Text>().text = prop.diamond.ToString();
                var btnBuy = child.transform.Find("BtnBuy").GetComponent<Button>();
                // A prop that is already sold out gets a disabled button with text 107 and no
                // listener. Otherwise each click buys the prop, and the button disables itself
                // only once PropMgr reports the prop sold out, so it can be bought again until
                // then.
                if (PropMgr.ins.isSoldOut(prop))
                {
                    btnBuy.interactable = false;
                    btnBuy.GetComponentInChildren<TextAutoLanguage>().SetText(107);
                }
                else
                {
                    btnBuy.onClick.AddListener(() =>
                    {
                        PropMgr.ins.buyProp(prop);
                        if (PropMgr.ins.isSoldOut(prop))
                        {
                            btnBuy.interactable = false;
                            btnBuy.GetComponentInChildren<TextAutoLanguage>().SetText(107);
                        }
                    });
                }
            }
            // UpdateItems runs after all rows are added, so the panel lays them out before it
            // selects the starting item.
            productsPanel.UpdateItems();
            productsPanel.SelectItemByStartIndex();
        }
        introduceItem.SetActive((list.Count > 0));
    }

    void InitBagPanel()
    {
        // Rows and both listeners are removed first, so rebuilding on every tab visit does not
        // stack duplicates.
        bagPanel.ClearItems();
        bagPanel.onReceiveItemViewInfo.RemoveAllListeners();
        bagPanel.onReceiveItemViewInfo.AddListener(onReceiveItemViewInfo);

        var list = PropMgr.ins.ListForBag();
        bagPanel.onItemChange.RemoveAllListeners();
        bagPanel.onItemChange.AddListener((RectTransform item, int index) =>
        {
            // list[index] relies on the panel's item order matching the list, which holds because
            // rows are added in list order.
            var prop = list[index].config;
            var img = introduceItem.transform.Find("Box/Image").GetComponent<Image>();
            img.sprite = Resources.Load<Sprite>("Textures/Prop/" + prop.iconID.ToString());
            img.SetNativeSize();
            introduceItem.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.name);
            introduceItem.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.name[0]));
            introduceItem.transform.Find("Detail").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.detail);
            introduceItem.transform.Find("Detail").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.detail[0]));
        });

        foreach (var item in list)
        {
            var prop = item.config;
            var child = GameObject.Instantiate(bagPanel.prefabs[0], Vector3.zero, Quaternion.identity, bagPanel.GetComponent<ScrollRect>().content);
            child.SetActive(true);
            bagPanel.AddItem(child.GetComponent<RectTransform>());
            var img = child.transform.Find("Box/Image").GetComponent<Image>();
            img.sprite = Resources.Load<Sprite>("Textures/Prop/" + prop.iconID.ToString());
            img.SetNativeSize();
            child.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.name);
            child.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.name[0]));
            var btnUse = child.transform.Find("BtnUse").GetComponent<Button>();
            // The button is disabled and labelled 109 for a prop in use; otherwise it is enabled
            // and labelled 108.
            btnUse.interactable = !item.inuse;
            btnUse.GetComponentInChildren<TextAutoLanguage>().SetText(item.inuse ? 109 : 108);
            btnUse.onClick.AddListener(() =>
            {
                // After useProp, every row is refreshed from its own entry's inuse flag, not only
                // this row. Rows are matched to entries by position in itemList, so changes to
                // other entries are shown too.
                PropMgr.ins.useProp(item);
                int i = 0;
                foreach (var item2 in list)
                {
                    var btnItem = bagPanel.itemList[i++].transform.Find("BtnUse").GetComponent<Button>();
                    btnItem.interactable = !item2.inuse;
                    btnItem.GetComponentInChildren<TextAutoLanguage>().SetText(item2.inuse ? 109 : 108);
                }
            });
        }
        bagPanel.UpdateItems();
        bagPanel.SelectItemByStartIndex();
        introduceItem.SetActive(list.Count > 0);
    }

    void InitEquippedPanel()
    {
        equippedPanel.ClearItems();
        equippedPanel.onReceiveItemViewInfo.RemoveAllListeners();
        equippedPanel.onReceiveItemViewInfo.AddListener(onReceiveItemViewInfo);

        var list = PropMgr.ins.ListForEquipped();
        equippedPanel.onItemChange.RemoveAllListeners();
        equippedPanel.onItemChange.AddListener((RectTransform item, int index) =>
        {
            // The list is fetched again on each change so the index matches the rows left after
            // cancel buttons have removed items.
            list = PropMgr.ins.ListForEquipped();
            var prop = list[index].config;
            var img = introduceItem.transform.Find("Box/Image").GetComponent<Image>();
            img.sprite = Resources.Load<Sprite>("Textures/Prop/" + prop.iconID.ToString());
            img.SetNativeSize();
            introduceItem.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.name);
            introduceItem.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.name[0]));
            introduceItem.transform.Find("Detail").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.detail);
            introduceItem.transform.Find("Detail").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.detail[0]));
        });

        foreach (var item in list)
        {
            var prop = item.config;
            var child = GameObject.Instantiate(equippedPanel.prefabs[0], Vector3.zero, Quaternion.identity, equippedPanel.GetComponent<ScrollRect>().content);
            child.SetActive(true);
            equippedPanel.AddItem(child.GetComponent<RectTransform>());
            var img = child.transform.Find("Box/Image").GetComponent<Image>();
            img.sprite = Resources.Load<Sprite>("Textures/Prop/" + prop.iconID.ToString());
            img.SetNativeSize();
            child.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().textFormatArgs = GetFormatArgs(prop.name);
            child.transform.Find("TextFrame/Text").GetComponent<TextAutoLanguage>().SetText(int.Parse(prop.name[0]));
            var btnCancel = child.transform.Find("BtnCancel").GetComponent<Button>();
            btnCancel.onClick.AddListener(() =>
            {
                // Cancel reuses useProp. The row is removed only if the prop is no longer in use
                // afterwards; the panel then lays out again and moves the nearest remaining item
                // to the centre.
                PropMgr.ins.useProp(item);
                if (item.inuse == false)
                {
                    equippedPanel.RemoveItem(child.GetComponent<RectTransform>());
                    equippedPanel.UpdateItems();
                    equippedPanel.MoveNearestItemToCenter();
                    introduceItem.SetActive(list.Count > 0);
                }
            });
        }

        equippedPanel.UpdateItems();
        equippedPanel.SelectItemByStartIndex();
        introduceItem.SetActive(list.Count > 0);
    }

    /// <summary>
    /// Returns every element after the first, so {"12", "a", "b"} gives {"a", "b"} and a
    /// one-element array gives an empty array.
    /// </summary>
    string[] GetFormatArgs(string[] array)
    {
        string[] args = new string[array.Length - 1];
        for (int i = 1; i < array.Length; i++)
        {
            args[i - 1] = array[i];
        }
        return args;
    }

    /// <summary>
    /// Shrinks a row's Box by its distance from the panel centre, using value = |2x| / width. With
    /// width 600: x = 0 gives scale 1, x = 150 gives 0.9, and x = 300 gives 0.8; rows further out
    /// shrink more.
    /// </summary>
    void onReceiveItemViewInfo(RectTransform item, Vector3 positionInView, Vector2 viewSize)
    {
        var value = Mathf.Abs(positionInView.x * 2) / viewSize.x;
        var scale = 1 - 0.2f * value;
        item.Find("Box").localScale = new Vector3(scale, scale, 1);
    }

    /// <summary>
    /// Scrolls the active tab's panel back one item, and PointerRight scrolls forward with +1; an
    /// optionID outside 0 to 2 does nothing.
    /// </summary>
    public void PointerLeft()
    {
        if (optionID == 0)
        {
            productsPanel.MoveNextToCenter(-1);
        }
        else if (optionID == 1)
        {
            bagPanel.MoveNextToCenter(-1);
        }
        else if (optionID == 2)
        {
            equippedPanel.MoveNextToCenter(-1);
        }
    }

    public void PointerRight()
    {
        if (optionID == 0)
        {
            productsPanel.MoveNextToCenter(1);
        }
        else if (optionID == 1)
        {
            bagPanel.MoveNextToCenter(1);
        }
        else if (optionID == 2)
        {
            equippedPanel.MoveNextToCenter(1);
        }
    }

    public void Back()
    {
        AudioMgr.ins.PlayBtn();
        ViewMgr.Instance.DestroyView<ShopView>();
    }
}
