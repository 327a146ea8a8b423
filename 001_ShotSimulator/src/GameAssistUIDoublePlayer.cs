/*
 * Drives the two-player in-game toolbar: each player's scope-zoom, shot-scale, crosshair and
 * view-reset buttons, plus a back button to the Home scene. Each button handler sets
 * currentPlayerType first, and the open and close methods read that field to pick which player's
 * button, camera, crosshair and bow to change, so it must be set before they run. A toggle counts
 * as on when its child Image uses the outlight material, which doubles as the stored on/off state.
 * Per-slot on/off flags live in two two-element arrays. They are loaded from PlayerPrefs in Start,
 * saved in OnDestroy, and carried across a replay through a static snapshot.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

//主界面，游戏辅助工具
public class GameAssistUIDoublePlayer : MonoBehaviour
{
    #region 公共方法和事件定义

    /// <summary>
    /// Highlight material put on a button's child Image to mark it on; the click handlers compare
    /// against this reference to decide between opening and closing.
    /// </summary>
    [SerializeField]
    private Material outlight;

    private Button btnScaleAim, btnScaleShoot;
    public Action action_OnClickBtnIdentity;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy only if it still points at this instance, so a newer
    /// instance is not wiped by an older one being destroyed.
    /// </summary>
    public static GameAssistUIDoublePlayer ins;
    [Header("公共相关参数")]
    [SerializeField]
    private Button btnBack;     //返回主界面
    /// <summary>
    /// Player side of the last clicked toggle; DisplayScaleAim and the open/close methods read it
    /// instead of taking a parameter.
    /// </summary>
    private PlayerType currentPlayerType;


    [Header("1P相关参数")]
    [SerializeField]
    private Button btnScaleAim1P;
    [SerializeField]
    private Button btnScaleShoot1P;
    [SerializeField]
    private Button btnCrosshair1P;
    [SerializeField]
    private Button btnDoIdentity1P;

    [Header("2P相关参数")]
    [SerializeField]
    private Button btnScaleAim2P;
    [SerializeField]
    private Button btnScaleShoot2P;
    [SerializeField]
    private Button btnCrosshair2P;
    [SerializeField]
    private Button btnDoIdentity2P;

    [NonSerialized]
    public int playerScaleAimValue_OnlinePK;//双人局域网对战，玩家的瞄准镜特权变化后的值

    private Sequence seq1;
    [NonSerialized]
    public bool scaleAimOn;
    private Sequence seq2;
    private bool scaleShootOn;

    /// <summary>
    /// Assigning ins in Awake lets other components find it from their own Start, since Unity runs
    /// Awake on the scene's objects before any Start.
    /// </summary>
    private void Awake()//防止Start中AIm还未初始化
    {
        ins = this;
    }

    public void onBtnBack()
    {
        AudioMgr.ins.PlayBtn();
        // Loading Home destroys this scene's objects, which runs OnDestroy and so SaveMyRecord.
        SceneManager.LoadScene("Home");
    }

    void Start()
    {
        btnBack.onClick.AddListener(onBtnBack);

        // The material is checked before acting, so a click on a lit button closes the scope and
        // any other click tries to open it; openScaleAim leaves the button unlit when no scope
        // prop is equipped.
        btnScaleAim1P.onClick.AddListener(() =>
        {
            AudioMgr.ins.PlayBtn();
            this.currentPlayerType = PlayerType.FirstPlayer;
            if (btnScaleAim1P.GetComponentInChildren<Image>().material == outlight)
            {
                closeScaleAim();
            }
            else
            {
                openScaleAim();
            }
        });
        btnScaleAim2P.onClick.AddListener(() =>
        {
            AudioMgr.ins.PlayBtn();
            this.currentPlayerType = PlayerType.SecondPlayer;
            if (btnScaleAim2P.GetComponentInChildren<Image>().material == outlight)
            {
                closeScaleAim();
            }
            else
            {
                openScaleAim();
            }
        });

        btnScaleShoot1P.onClick.AddListener(() =>
        {
            AudioMgr.ins.PlayBtn();
            this.currentPlayerType = PlayerType.FirstPlayer;
            if (btnScaleShoot1P.GetComponentInChildren<Image>().material == outlight)
            {
                closeScaleShoot();
            }
            else
            {
                openScaleShoot();
            }
        });

        btnScaleShoot2P.onClick.AddListener(() =>
        {
            AudioMgr.ins.PlayBtn();
            this.currentPlayerType = PlayerType.SecondPlayer;
            if (btnScaleShoot2P.GetComponentInChildren<Image>().material == outlight)
            {
                closeScaleShoot();
            }
            else
            {
                openScaleShoot();
            }
        });

        // Lights both players' shot-scale buttons and sets both shot levels when a shot-scale prop
        // is equipped; it does not touch the records arrays, which LoadMyRecord fills below.
        defaultOpenScaleShoot();

        //1p视角归位
        btnDoIdentity1P.onClick.AddListener(() =>
        {
            // The LongPressMonitor is added further down in Start, so it exists by the time any
            // click arrives; a click during a long press is skipped so holding the button only
            // wakes the simulated mouse.
            if (btnDoIdentity1P.GetComponent<LongPressMonitor>().isLongPress)
            {
                return;
            }
            AudioMgr.ins.PlayBtn();

            // The reset view object is named per side; finding it means a reset for player 1 is
            // already on screen, so a second one is not spawned.
            if (GameObject.Find("AutoResetViewNewLeft"))
            {
                return;
            }
            var view = GameObject.Instantiate(Resources.Load<GameObject>("AutoResetViewNew"));
            view.name = "AutoResetViewNewLeft";
            var script = view.GetComponent<AutoResetViewNew>();
            script.setTextKey("new-user-guider_tip_视角归位-瞄准-infraredD");
            script.setPosLeft();
            // The actual reset runs when the view object is destroyed: in the InfraredGameDouble
            // scene the infrared point offset for player 1 is adjusted, in other scenes the aim
            // handler's DoIdentity runs if an instance exists.
            script.action_OnDestroy += () =>
            {
                if (SceneManager.GetActiveScene().name == "InfraredGameDouble")
                {
                    InfraredDemo._ins?.SetAdjustPointsOffset(PlayerType.FirstPlayer);
                }
                else
                {
                    AimHandler.ins?.DoIdentity();
                }
            };
        });

        //长按开启鼠标模拟
        btnDoIdentity1P.gameObject.AddComponent<LongPressMonitor>().onLongPress += () =>
        {
            AudioMgr.ins.PlayBtn();
            if (SB_EventSystem.ins)
            {
                SB_EventSystem.ins.AwakenSimulateMouse();
            }
        };

        //2p视角归位
        btnDoIdentity2P.onClick.AddListener(() =>
        {
            if (btnDoIdentity2P.GetComponent<LongPressMonitor>().isLongPress)
            {
                return;
            }
            AudioMgr.ins.PlayBtn();

            // Separate name from the left view, so both players can have a reset open at once.
            if (GameObject.Find("AutoResetViewNewRight"))
            {
                return;
            }

            var view = GameObject.Instantiate(Resources.Load<GameObject>("AutoResetViewNew"));
            view.name = "AutoResetViewNewRight";
            var script = view.GetComponent<AutoResetViewNew>();
            script.setTextKey("new-user-guider_tip_视角归位-瞄准-infraredD");
            script.setPosRight();
            // Outside the infrared scene player 2 is reset through the second helper from
            // BluetoothAim, and nothing happens when that helper is null.
            script.action_OnDestroy += () =>
            {
                if (SceneManager.GetActiveScene().name == "InfraredGameDouble")
                {
                    InfraredDemo._ins?.SetAdjustPointsOffset(PlayerType.SecondPlayer);
                }
                else if (BluetoothAim.ins.getValsaNiaHelper2P() != null)
                {
                    BluetoothAim.ins.getValsaNiaHelper2P().ResetAim();
                }
            };
        });
        btnDoIdentity2P.gameObject.AddComponent<LongPressMonitor>().onLongPress += () =>
        {
            AudioMgr.ins.PlayBtn();
            if (SB_EventSystem.ins)
            {
                SB_EventSystem.ins.AwakenSimulateMouse();
            }
        };

        // Crosshair buttons may be left empty in the Inspector; a null one gets no setup.
        if (btnCrosshair1P != null)
        {
            InitCrosshair(PlayerType.FirstPlayer, btnCrosshair1P);
        }
        if (btnCrosshair2P != null)
        {
            InitCrosshair(PlayerType.SecondPlayer, btnCrosshair2P);
        }

        // LoadMyRecord fills both slots first; applyPlayerRecordsWhenGameTryAgain then overwrites
        // them if a replay snapshot was stored, so the snapshot wins.
        LoadMyRecord();
        applyPlayerRecordsWhenGameTryAgain();
    }

    /// <summary>
    /// Does nothing without an InfraredDemo instance. Otherwise it applies the player's saved
    /// crosshair setting to that player's AimCrossHair, lights the button to match, and registers a
    /// click that flips the setting and writes it back.
    /// </summary>
    public void InitCrosshair(PlayerType playerType, Button btnCrosshair)
    {
        if (InfraredDemo._ins == null)
        {
            return;
        }
        //是否显示准心  1是只显示准心，  0除了准心还有瞄准孔
        var aimCrossHair = GameController.ins.GetAimCrossHair(playerType);
        aimCrossHair.SetOnlyShow(InfraredDemo._ins.getDoubleCrosshairValue(playerType) == 1);
        aimCrossHair.SyncVisiable();
        // The highlight is taken from the crosshair after SetOnlyShow, not from the raw setting,
        // so the button reflects the state the crosshair holds.
        var onlyShowCrosshair = aimCrossHair.GetOnlyShow();
        var crossHairImage = btnCrosshair.GetComponentInChildren<Image>();
        crossHairImage.material = onlyShowCrosshair ? outlight : null;
        btnCrosshair.onClick.AddListener(() =>
        {
            AudioMgr.ins.PlayBtn();
            // The new state comes from the crosshair rather than the button material, then is
            // mirrored to InfraredDemo and the button.
            var onlyShow = !aimCrossHair.GetOnlyShow();
            aimCrossHair.SetOnlyShow(onlyShow);
            if (InfraredDemo._ins)
                InfraredDemo._ins.setDoubleCrosshairValue(playerType, onlyShow);
            if (onlyShow)
            {
                crossHairImage.material = outlight;
            }
            else
            {
                crossHairImage.material = null;
            }
        });
    }

    void OnDestroy()
    {
        if (ins == this)
            ins = null;

        // Runs after ins is cleared; SaveMyRecord uses only instance fields, so it does not need
        // ins.
        SaveMyRecord();
    }

    void Update()
    {

    }
    #endregion

    #region 游戏重开时，加载玩家需换档次数
    /// <summary>
    /// Writes the local slot's flags as 1 or 0 under keys of the form ScaleAim,0,&lt;user id&gt;
    /// and ScaleShoot,0,&lt;user id&gt;, the same keys LoadMyRecord reads.
    /// </summary>
    void SaveMyRecord()
    {
        int playerIndex = 0;
        int myPlayerIndex = GetMyPlayerIndex();
        bool _ScaleAim = playerScaleAimRecords[myPlayerIndex];
        bool _ScaleShoot = playerScaleShootRecords[myPlayerIndex];
        PlayerPrefs.SetInt("ScaleAim," + playerIndex + "," + LoginMgr.myUserInfo.id, _ScaleAim ? 1 : 0);
        PlayerPrefs.SetInt("ScaleShoot," + playerIndex + "," + LoginMgr.myUserInfo.id, _ScaleShoot ? 1 : 0);
    }

    void LoadMyRecord()
    {
        int playerIndex = 0;

        // Under SpecialVersion1 the first load for a user seeds scope off and shot-scale on, then
        // sets a marker key so later loads keep whatever the user saved.
        if (CommonConfig.SpecialVersion1)
        {
            if (PlayerPrefs.GetInt("sv1_ScaleAimShoot," + LoginMgr.myUserInfo.id, 0) == 0)
            {
                PlayerPrefs.SetInt("sv1_ScaleAimShoot," + LoginMgr.myUserInfo.id, 1);
                PlayerPrefs.SetInt("ScaleAim," + playerIndex + "," + LoginMgr.myUserInfo.id, 0);
                PlayerPrefs.SetInt("ScaleShoot," + playerIndex + "," + LoginMgr.myUserInfo.id, 1);
            }
        }

        bool _ScaleAim = PlayerPrefs.GetInt("ScaleAim," + playerIndex + "," + LoginMgr.myUserInfo.id, 0) == 1;

        bool _ScaleShoot = PlayerPrefs.GetInt("ScaleShoot," + playerIndex + "," + LoginMgr.myUserInfo.id, 0) == 1;

        // A saved on flag is dropped when its prop is no longer equipped; e.g. ScaleAim stored as
        // 1 but GetPropScaleAimValue returning 0 gives false.
        if (_ScaleAim)
        {
            if (GetPropScaleAimValue() == 0)
            {
                _ScaleAim = false;
            }
        }
        if (_ScaleShoot)
        {
            if (getScaleShootProp() == null)
            {
                _ScaleShoot = false;
            }
        }

        int myPlayerIndex = GetMyPlayerIndex();
        playerScaleAimRecords[myPlayerIndex] = _ScaleAim;
        playerScaleShootRecords[myPlayerIndex] = _ScaleShoot;

        // In local PK only one user's record is stored, so the other slot, (myPlayerIndex + 1) %
        // 2, gets the same flags; with index 0 that is slot 1.
        if (isLocalPK())
        {
            playerScaleAimRecords[(myPlayerIndex + 1) % 2] = _ScaleAim;
            playerScaleShootRecords[(myPlayerIndex + 1) % 2] = _ScaleShoot;
        }
    }

    /// <summary>
    /// Game types 2, 6, 7 and 8 count as local PK; GetCurPlayerIndex casts exactly these types to
    /// their local PK game modes.
    /// </summary>
    bool isLocalPK()
    {
        if (Array.IndexOf(new int[] { 2, 6, 7, 8 }, GameMgr.gameType) > -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0 for every match type, so saving and loading use slot 0.
    /// </summary>
    int GetMyPlayerIndex()
    {
        var matchType = GlobalData.pkMatchType;
        return 0;
    }
    /// <summary>
    /// Picks the records slot a toggle applies to: 0 for online PK and for other match types, and
    /// in local PK the current turn's index read from the game mode, which is cast according to the
    /// game type. A local PK game type other than 2, 6, 7 or 8 falls back to 0.
    /// </summary>
    int GetCurPlayerIndex()
    {
        var matchType = GlobalData.pkMatchType;
        if (matchType == PKMatchType.OnlinePK)
        {
            return 0;
        }
        else if (matchType == PKMatchType.LocalPK)
        {
            int playerIndex = 0;
            var mode = GameMgr.ins.gameMode;
            if (GameMgr.gameType == 2)  //剑指双鹰(PK)
            {
                playerIndex = ((PKGameMode)mode).currentPlayerIndex;
            }
            else if (GameMgr.gameType == 6) //兔子猎人(本地PK)
            {
                playerIndex = ((RabbitHuntGameMode_LocalPK)mode).currentPlayerIndex;
            }
            else if (GameMgr.gameType == 7) //野猪猎人(本地PK)
            {
                playerIndex = ((YejiHuntGameMode_LocalPK)mode).currentPlayerIndex;
            }
            else if (GameMgr.gameType == 8) //野狼猎人(本地PK)
            {
                playerIndex = ((WolfHuntGameMode_LocalPK)mode).currentPlayerIndex;
            }
            return playerIndex;
        }
        return 0;
    }

    /// <summary>
    /// Static so it outlives this component across a scene reload; layout is aim slot 0, aim slot
    /// 1, shoot slot 0, shoot slot 1.
    /// </summary>
    static bool[] playerRecords;
    /// <summary>
    /// Only local PK games store a snapshot; in other modes the next Start reloads from PlayerPrefs
    /// alone.
    /// </summary>
    public void recordPlayerRecordsWhenGameTryAgain()//游戏再来一局时，记录玩家换镜换弹数据
    {
        if (!isLocalPK())
        {
            return;
        }
        playerRecords = new bool[] {
            playerScaleAimRecords[0],
            playerScaleAimRecords[1],
            playerScaleShootRecords[0],
            playerScaleShootRecords[1],
        };
    }

    /// <summary>
    /// Consumes the snapshot and clears it, so it applies to a single restart.
    /// </summary>
    void applyPlayerRecordsWhenGameTryAgain()
    {
        if (playerRecords != null)
        {
            playerScaleAimRecords[0] = playerRecords[0];
            playerScaleAimRecords[1] = playerRecords[1];
            playerScaleShootRecords[0] = playerRecords[2];
            playerScaleShootRecords[1] = playerRecords[3];
            playerRecords = null;
        }
    }
    #endregion

    #region 获取当前玩家打开关闭换镜成功或失败，以及开关换弹成功与失败
    /// <summary>
    /// These write to the slot of the player whose turn it is, from GetCurPlayerIndex, not to the
    /// slot of currentPlayerType.
    /// </summary>
    void onOpenScaleAimSuccess()
    {
        playerScaleAimRecords[GetCurPlayerIndex()] = true;
    }
    void onCloseScaleAimSuccess()
    {
        playerScaleAimRecords[GetCurPlayerIndex()] = false;
    }

    void onOpenScaleShootSuccess()
    {
        playerScaleShootRecords[GetCurPlayerIndex()] = true;
    }

    void onCloseScaleShootSuccess()
    {
        playerScaleShootRecords[GetCurPlayerIndex()] = false;
    }
    #endregion

    #region 换镜相关接口
    /// <summary>
    /// Slot 0 and 1 as chosen by GetCurPlayerIndex; true means the scope is on for that slot.
    /// </summary>
    private bool[] playerScaleAimRecords = new bool[2];

    //目前换镜档次
    [NonSerialized]
    public int aimScaleValue = 1;

    //各个档位开镜时摄像机FieldOfView值(挡位越大，fov越小，放大效果越强)
    float[] scaleAimFieldOfViews = new float[] { 30, 20, 12, 6, 3 };
    //各个档位开镜时镜子scale值
    float[] scaleAimScopeScales = new float[] { 150, 98, 29.0f * 2, 145 / 5, 290f / 20 };

    //当前镜子档位显示值
    int aimScaleDisplayValue = -1;

    /// <summary>
    /// 打开换镜档位
    /// </summary>
    bool openScaleAim()
    {
        // The level comes from the equipped scope prop; 0 means none, so the button stays unlit,
        // nothing is recorded, and false is returned.
        int value = GetPropScaleAimValue();
        if (value > 0)
        {
            if (this.currentPlayerType == PlayerType.FirstPlayer)
            {
                btnScaleAim1P.GetComponentInChildren<Image>().material = outlight;
            }
            else
            {
                btnScaleAim2P.GetComponentInChildren<Image>().material = outlight;
            }
            aimScaleValue = value;
            // aimScaleValue is a single field for both players and is reused by closeScaleAim.
            DisplayScaleAim(true, aimScaleValue);

            onOpenScaleAimSuccess();
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 显示换镜档位
    /// </summary>
    /// <param name="open">true时打开，false关闭</param>
    void DisplayScaleAim(bool open, int scaleValue)
    {
        // scaleValue is a 1-based level indexing scaleAimFieldOfViews and scaleAimScopeScales, so
        // opening expects 1 to 5; e.g. level 3 gives field of view 12 and scope scale 58.
        aimScaleDisplayValue = scaleValue;
        Debug.Log("DisplayScaleAim:" + this.currentPlayerType);
        var bowCamera = GameController.ins.GetBowCameraDoublePlayer(this.currentPlayerType);
        var cameraTransform = bowCamera.transform;
        var scope = cameraTransform.Find("Scope");
        var crossHair = GameController.ins.GetAimCrossHair(this.currentPlayerType);
        var go = crossHair.gameObject;
        // Opening enlarges the crosshair to 500x500 and centers it; closing returns it to 260x260.
        go.GetComponent<RectTransform>().sizeDelta = open ? new Vector2(500, 500) : new Vector2(260, 260);
        if (open)
        {
            GameController.ins.GetAimCrossHair(this.currentPlayerType).openDisplayToCenter();
        }

        bowCamera.banCameraFieldOfView = open;
        bowCamera.SetScaleAimDisplaying(open);
        if (open)
        {
            // The field of view is only pushed when opening; on close only the ban and display
            // flags change.
            bowCamera.SetCameraFieldOfView(scaleAimFieldOfViews[scaleValue - 1]);
        }
        var aimBow = GameController.ins.GetArmBowDoublePlayer(this.currentPlayerType);
        var localPosition = aimBow.transform.localPosition;
        // The bow moves back to z -2.0 while scoped and returns to -0.1 when closed.
        localPosition.z = open ? -2.0f : -0.1f;
        aimBow.transform.localPosition = localPosition;
        if (open)
        {
            var scale = scaleAimScopeScales[scaleValue - 1];
            scope.localScale = new Vector3(scale, scale, scale);
            return;
        }

        // Closing hides the scope by scaling it to zero; the early return above keeps the opening
        // scale.
        scope.localScale = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// 关闭换镜
    /// </summary>
    void closeScaleAim()
    {
        if(this.currentPlayerType == PlayerType.FirstPlayer){
            btnScaleAim1P.GetComponentInChildren<Image>().material = null;
        }else{
            btnScaleAim2P.GetComponentInChildren<Image>().material = null;
        }
        // With open false, scaleValue is only stored in aimScaleDisplayValue and not used for any
        // lookup.
        DisplayScaleAim(false, aimScaleValue);
        onCloseScaleAimSuccess();
    }

    /// <summary>
    /// 获取玩家身上的换镜特权的值
    /// </summary>
    /// <returns></returns>
    int GetPropScaleAimValue()
    {
            // Returns the scaleValue of the first equipped scope prop in list order, or 0 when
            // none is equipped.
            List<PropInfo> props = PropMgr.ins.ListForEquipped();
            foreach (PropInfo p in props)
            {
                if (p.config.type == (int)PropType.PropScaleAim)
                {
                    return (p.config as PropScaleAim).scaleValue;
                }
            }
        return 0;
    }
    #endregion

    #region 换弹相关接口
    /// <summary>
    /// Same layout as playerScaleAimRecords: slot 0 and 1, true when shot scaling is on.
    /// </summary>
    private bool[] playerScaleShootRecords = new bool[2];

    //目前换弹档次
    [NonSerialized]
    public int shootScaleValue = 1;

    /// <summary>
    /// Player 2's shot level; shootScaleValue serves player 1. Each goes back to 1 when that player
    /// closes shot scaling.
    /// </summary>
    [NonSerialized]
    public int shootScaleValue2P = 1;

    /// <summary>
    /// 默认开启二段
    /// </summary>
    void defaultOpenScaleShoot()
    {
        var prop = getScaleShootProp();
        if (prop != null)
        {
            var value = prop.config as PropScaleShoot;
            this.btnScaleShoot1P.GetComponentInChildren<Image>().material = outlight;
            shootScaleValue = value.scaleValue;
            btnScaleShoot2P.GetComponentInChildren<Image>().material = outlight;
            shootScaleValue2P = value.scaleValue;
        }
    }

    /// <summary>
    /// 尝试打开换弹
    /// </summary>
    bool openScaleShoot()
    {
        // Unlike the scope, this keeps a separate level per player side and records the change for
        // the current turn's slot.
        var prop = getScaleShootProp();
        if (prop != null)
        {
            var value = prop.config as PropScaleShoot;

            if (this.currentPlayerType == PlayerType.FirstPlayer)
            {
                btnScaleShoot1P.GetComponentInChildren<Image>().material = outlight;
                shootScaleValue = value.scaleValue;
            }
            else
            {
                btnScaleShoot2P.GetComponentInChildren<Image>().material = outlight;
                shootScaleValue2P = value.scaleValue;
            }
            onOpenScaleShootSuccess();
            return true;
        }
        return false;
    }

    /// <summary>
    /// 关闭换弹
    /// </summary>
    void closeScaleShoot()
    {
        if (this.currentPlayerType == PlayerType.FirstPlayer)
        {
            btnScaleShoot1P.GetComponentInChildren<Image>().material = null;
            // 1 is the level used while shot scaling is off.
            shootScaleValue = 1;
        }
        else
        {
            btnScaleShoot2P.GetComponentInChildren<Image>().material = null;
            shootScaleValue2P = 1;
        }
        onCloseScaleShootSuccess();
    }

    /// <summary>
    /// 获取玩家换弹特权
    /// </summary>
    /// <returns></returns>
    PropInfo getScaleShootProp()
    {
            // Returns the first equipped prop whose type is the shot-scale type, or null when none
            // matches.
            var props = PropMgr.ins.ListForEquipped();
            foreach (PropInfo p in props)
            {
                if (p.config.type == (int)PropType.PropScaleShoot)
                {
                    return p;
                }
            }
        return null;
    }
    #endregion
}
