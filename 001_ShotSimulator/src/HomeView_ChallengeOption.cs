/*
 * Drives the home screen's challenge carousel. refreshList picks an ordered list of text IDs for
 * the current device mode, resolves them against levelInfos into _tempLevelInfos, and fills the
 * scroll view with three repeated rounds of those levels. When a cell is selected,
 * OnSelectionChanged maps the carousel index back to a level by modulo. Levels of type 1 or 3–5
 * then open ModeSelectView; any other type other than -1 goes to StartGame, which loads a scene.
 * _tempLevelInfos is the state shared by refreshList and OnSelectionChanged, so selection handling
 * depends on refreshList having filled it first.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using FancyScrollView.FocusOn;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using OBVATO;
using VelnoVel;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;


public class HomeView_ChallengeOption : MonoBehaviour
{
    public GameObject entryList;

    /// <summary>
    /// The carousel that refreshList fills; Awake wires the two buttons below to step it one cell
    /// at a time.
    /// </summary>
    [SerializeField] ScrollView scrollView;
    [SerializeField] Button prevCellButton;
    [SerializeField] Button nextCellButton;

    [SerializeField]
    private ScrollPanel productsPanel;

    /// <summary>
    /// Master list of levels, matched by textId against the per-mode ID lists; AddLevelInfo appends
    /// to it at runtime.
    /// </summary>
    [Tooltip("所有关卡的设置信息")]
    public List<LevelInfo> levelInfos;

    /// <summary>
    /// Levels for the active device mode, in the order of that mode's ID list; the item builder and
    /// OnSelectionChanged both index it modulo its count.
    /// </summary>
    private List<LevelInfo> _tempLevelInfos = new List<LevelInfo>();

    /// <summary>
    /// Carousel order for BaShou505 mode; IDs with no matching levelInfos entry are silently
    /// dropped.
    /// </summary>
    private List<string> gameTextIds = new List<string>()
    {
        "OlynpicArchery","WolfHunt","LevelWildAttack","FruitExpert",
        "LevelDuckHunter","HareHunt",
        "PheasuntHunt",
        
    };

    /// <summary>
    /// Carousel order for Gun mode, handled the same way as gameTextIds.
    /// </summary>
    private List<string> gameTextIds_gun = new List<string>()
    {
        "OlynpicArcheryGun",
        "FruitExpert","ShotSimulator",
        "MovingTarget",
        "LevelDuckHunter",
    };

    #region main


    void Awake()
    {
        this.prevCellButton.onClick.AddListener(() => this.scrollView.SelectPrevCell());
        this.nextCellButton.onClick.AddListener(() => this.scrollView.SelectNextCell());



        // Registers the handler that turns a carousel selection into a mode-select or scene
        // launch.
        this.scrollView.OnSelectionChanged(OnSelectionChanged);
    }
    void Start()
    {

    }

    public void AddLevelInfo()
    {
        // Resources.Load returns null if no sprite exists at this path, so the entry would then
        // have no icon.
        Sprite iconSprite = Resources.Load<Sprite>("Textures/GameIcon/" + "ShotSimulator" + "_level");

        string name = "射击实验室";

        // Appended at the end, so an earlier levelInfos entry with the same textId wins, because
        // refreshList stops at the first match.
        levelInfos.Add(new LevelInfo(name, "ShotSimulator", iconSprite, 2, 17));

    }
    public void refreshList(DeviceMode deviceMode)
    {
        Debug.Log("refreshList:"+ deviceMode.ToString());
        List<string> aTextIds = new List<string>();
        // Any mode other than these two leaves the list empty, and the early return keeps the
        // previous carousel contents unchanged.
        if (deviceMode == DeviceMode.BaShou505)
        {
            aTextIds = gameTextIds;
        }else if (deviceMode == DeviceMode.Gun)
        {
            aTextIds = gameTextIds_gun;
        }
        if (aTextIds.Count == 0)
        {
            return;
        }
        _tempLevelInfos.Clear();
        // Looping over IDs on the outside makes the ID list, not levelInfos, decide display order.
        for (int i = 0; i < aTextIds.Count; i++)
        {
            for (int j = 0; j < levelInfos.Count; j++)
            {
                if (aTextIds[i] == levelInfos[j].textId)
                {
                    _tempLevelInfos.Add(levelInfos[j]);
                    break;
                }
            }
        }
        Debug.Log("图标生成的数量是：" + ((aTextIds.Count * 3)).ToString());
        // The cell count is three times the number of IDs, not matched levels: in Gun mode with 5
        // IDs but only 4 matches, cells 0–14 take levels i%4 = 0,1,2,3,0,1,…
        var items = Enumerable.Range(0, aTextIds.Count * 3)
            .Select(i =>
                       {
                           int n = Mathf.FloorToInt(i % _tempLevelInfos.Count);
                           var m = _tempLevelInfos[n];
                           return new ItemData(m.Name, m.Icon, m.textId, m.languageType);
                       })
            .ToArray();


        // The data is replaced before selecting, so cell 0 refers to the first level of the new
        // list.
        this.scrollView.UpdateData(items);
        this.scrollView.SelectCell(0, true);
    }
    void OnDestroy()
    {
    }
    /// <summary>
    /// Guards the cell creation below so the panel's cells are built only once.
    /// </summary>
    bool _InitProductsPanel = false;
    /// <summary>
    /// 初始化关卡列表
    /// </summary>
    private void InitProductsPanel()
    {
        // A step of one cell; the previous button passes -page to move the other way.
        int page = 1;
        this.prevCellButton.onClick.AddListener(() => productsPanel.MoveNextToCenter(-page)) ;
        this.nextCellButton.onClick.AddListener(() => productsPanel.MoveNextToCenter(page));


        // Built from the full levelInfos, not the mode-filtered list.
        var items = levelInfos
            .Select(i => new ItemData(i.Name, i.Icon, i.textId, i.languageType))
            .ToArray();

        if (!_InitProductsPanel)
        {
            _InitProductsPanel = true;
            productsPanel.onReceiveItemViewInfo.AddListener(onReceiveItemViewInfo);
            productsPanel.onItemChange.AddListener((RectTransform item, int index) =>
            {
            });


            for (int i = 0; i < items.Length; i++)
            {
                // One cell per level, cloned from the panel's first prefab into the ScrollRect
                // content.
                GameObject cell = Instantiate(productsPanel.prefabs[0], productsPanel.GetComponent<ScrollRect>().content);
                productsPanel.AddItem(cell.GetComponent<RectTransform>());
            }
            productsPanel.UpdateItems();

            productsPanel.SelectItemByStartIndex();

        }

    }
    void onReceiveItemViewInfo(RectTransform item, Vector3 positionInView, Vector2 viewSize)
    {
    }

    private void OnSelectionChanged(int index, bool selected)
    {
        // The index runs across all three repeated rounds; with 7 levels, index 9 maps to level 2.
        int n = Mathf.FloorToInt(index % _tempLevelInfos.Count);
        // A startGameType of -1 means the cell does nothing, and deselection events are ignored.
        if (_tempLevelInfos[n].startGameType != -1 && selected)
        {
            JudgmentMode(_tempLevelInfos[n].startGameType);
        }


    }

    /// <summary>
    /// 判断模式
    /// </summary>
    private void JudgmentMode(int _startGameType)
    {
        // Types 1 and 3–5 go through ModeSelectView with the type stored in
        // GameMgr.judgmentGameType; every other type starts directly.
        if (_startGameType == 1 ||
            (_startGameType >= 3 && _startGameType <= 5))
        {
            GameMgr.judgmentGameType = _startGameType;

            AudioMgr.ins.PlayBtn();
            // ModeSelectView.ins is used after ShowView, so the flags below are set on the view
            // just shown.
            VelnoVel.ViewManager<ViewMgr>.Instance.ShowView<ModeSelectView>(new object[0]);

            //判断这种对战模式
            if (_startGameType == 1 && AimHandler.ins.bRuning9Axis())
            {
                // 显示联机对战模式
                ModeSelectView.ins.isShowButton = true;
                // Only isShowButton differs between the branches; both PK buttons are enabled
                // either way.
                ModeSelectView.ins.isShowLocalPKBtn = true;
                ModeSelectView.ins.isShowNetworkPKBtn = true;
            }
            else
            {
                ModeSelectView.ins.isShowButton = false;
                ModeSelectView.ins.isShowLocalPKBtn = true;
                ModeSelectView.ins.isShowNetworkPKBtn = true;
            }

        }
        else
        {
            StartGame(_startGameType);
        }
    }
    /// <summary>
    /// 开始游戏
    /// </summary>
    void StartGame(int gameType)
    {
        AudioMgr.ins.PlayBtn();


        // Stored in both globals before the scene load so the loaded scene can read it.
        GameMgr.gameType = gameType;
        GlobalData.singlePlayerGameType = gameType;
        // Types 13–17 each load their own scene; other types still play the sound and set the
        // globals but load nothing.
        if (gameType == 15)
        {
            SceneManager.LoadScene("FruitMaster");
        }
        else if (gameType == 14)
        {
            SceneManager.LoadScene("WildAttack");
        }
        else if (gameType == 13)
        {
            SceneManager.LoadScene("DuckHunter");
        }else if (gameType == 16)
        {
            SceneManager.LoadScene("Hyperspace01");
        }
        else if (gameType == 17)
        {

            
            // English maps to "en" and Japan to "ja"; every other language falls back to
            // "zh-Hans".
            string language_value = "zh-Hans";
            if (TextAutoLanguage2.GetLanguage() == LanguageEnum.English)
            {
                language_value = "en";
            }else if (TextAutoLanguage2.GetLanguage() == LanguageEnum.Japan)
            {
                language_value = "ja";
            }

            // The locale is set before the scene load so the scene's localized content uses it.
            LocalizationSettings.SelectedLocale = LocalizationSettings.AvailableLocales.GetLocale(new LocaleIdentifier(language_value));
            


            SceneManager.LoadScene("ShotSimulatorScene");
        }

    }

    #endregion

    public void back()
    {
        AudioMgr.ins.PlayBtn();
        VelnoVel.ViewManager<ViewMgr>.Instance.DestroyView<ChallengeOptionView>(new object[0]);
    }

    public bool OnMenuBack()
    {
        // Same teardown as back() but without the button sound; returning true reports the back
        // action as handled.
        VelnoVel.ViewManager<ViewMgr>.Instance.DestroyView<ChallengeOptionView>(new object[0]);
        return true;
    }

    private string[] GetFormatArgs(string[] array)
    {
        // Copies all but the first element, e.g. ["key","a","b"] becomes ["a","b"]; the input
        // needs at least one element or the array length goes negative.
        string[] array2 = new string[array.Length - 1];
        for (int i = 1; i < array.Length; i++)
        {
            array2[i - 1] = array[i];
        }
        return array2;
    }

}
