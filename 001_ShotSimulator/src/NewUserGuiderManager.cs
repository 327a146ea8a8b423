/*
 * Runs a step-by-step first-run tutorial. A singleton that survives scene loads holds one config
 * per step, keyed by string, plus an ordered key list that sets the order of the tour.
 * ExecuteCurConfig builds the configs once, then creates a NewUserGuider prefab for curConfigKey
 * and gives it that step's config. OnClickedDestroyed moves curConfigKey to the next key in the
 * list and runs it. Most configs find and highlight a target in the live UI in onPrepare, and in
 * onStart wire the event that moves the tour on. A sceneLoaded handler carries steps into the Game
 * scene, and OnSkip, OnEnd and ReviewNewUserGuide reset or restart the tour.
 */
using DG.Tweening;
using VelnoVel;
using o0InfraredLocate;
using BelraLio;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 新手指导管理器
/// </summary>
public class NewUserGuiderManager : MonoBehaviour
{
    /// <summary>
    /// Prefab created once for each step that runs. Its NewUserGuider component gets the step
    /// config in ExecuteCurConfig.
    /// </summary>
    [SerializeField]
    GameObject prefab_NewUserGuider;

    /// <summary>
    /// Separate prefab created by onInitInfraredGuider. It gets no config from this class and is
    /// not part of configKeyList.
    /// </summary>
    [SerializeField]
    GameObject prefab_InfraredGuider;

    /// <summary>
    /// 指导配置
    /// </summary>
    Dictionary<string, NewUserGuiderConfig> configs = new Dictionary<string, NewUserGuiderConfig>();

    /// <summary>
    /// The single live manager. Awake sets it, and OnDestroy clears it only while it still points
    /// to this object, so a destroyed duplicate cannot clear it.
    /// </summary>
    public static NewUserGuiderManager ins;

    /// <summary>
    /// Key of the step that ExecuteCurConfig shows next. OnSkip and OnEnd set it to null. It is
    /// serialized, so a value saved in the scene replaces the KEY_投屏建议 default.
    /// </summary>
    [SerializeField]
    public string curConfigKey = KEY_投屏建议;

    /// <summary>
    /// Records the sceneLoaded subscription made in Start, so OnDestroy removes only a handler that
    /// was actually added.
    /// </summary>
    bool onSceneLoaded_added;

    private void Awake()
    {
        // A second copy, for example from loading the scene that holds this object again, destroys
        // itself and the first instance stays.
        if (ins)
        {
            Destroy(gameObject);
            return;
        }
        ins = this;

        // Keeps the manager, its built configs and curConfigKey across scene loads, which
        // onSceneLoaded needs to resume the tour in the Game scene.
        DontDestroyOnLoad(gameObject);
    }
    private void OnDestroy()
    {
        if (ins == this)
        {
            ins = null;
        }

        if (onSceneLoaded_added)
        {
            // Matches the += in Start, so the static sceneLoaded event keeps no reference to a
            // destroyed manager.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onSceneLoaded;
        }
    }

    private void Start()
    {
        // Subscribed here rather than in Awake, so a duplicate destroyed in Awake has no
        // subscription to remove.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += onSceneLoaded;
        onSceneLoaded_added = true;

        // Standalone mode drops the friend, ranking and online steps. OnClickedDestroyed walks
        // this list by index, so after this, finishing KEY_查看新手指导 goes straight to KEY_开始游戏. Their
        // configs are still built, but advancing never reaches them.
        if (CommonConfig.StandaloneMode)
        {
            configKeyList.Remove(KEY_切换好友排行榜);
            configKeyList.Remove(KEY_展开好友排行榜);
            configKeyList.Remove(KEY_联机游戏);
        }
    }

    /// <summary>
    /// Acts only when the scene named Game loads during a time-limited game. The step that is
    /// current at that moment decides how the tour goes on in the new scene. Any other step, or any
    /// other scene or game type, does nothing here.
    /// </summary>
    void onSceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadSceneMode)
    {
        if (scene.name.Equals("Game"))
        {
            if (GameMgr.gameType == (int)GameType.TimeLimitGame)
            {
                switch (curConfigKey)
                {
                    // This step has no click handler of its own. Loading the game scene is what
                    // completes it, moving the tour on to KEY_限时游戏_选择距离 and showing it at once.
                    case KEY_开始_限时游戏:
                        OnClickedDestroyed(curConfigKey);
                        break;
                    case KEY_限时游戏_选择距离:
                        // Shows the distance step again in the scene that just loaded. Its
                        // onPrepare sets customPreparePass to say whether
                        // TimeLimitGameDistanceSelectView exists yet.
                        ExecuteCurConfig();
                        break;
                    case KEY_视角归位_触发:
                        {
                            // The tour then continues through the crosshair step to the end step,
                            // which runs OnEnd.
                            ExecuteCurConfig();
                        }
                        break;
                    case KEY_开始_红外调整:
                        {
                            // A per-user PlayerPrefs flag works as a one-shot switch. Only the
                            // value 1 shows the infrared guider, and writing 2 stops later Game
                            // loads from showing it again. A missing key reads as 0 and shows
                            // nothing.
                            if (PlayerPrefs.GetInt($"entry-guider-infrared-{LoginMgr.myUserInfo.id}", 0) == 1)
                            {
                                PlayerPrefs.SetInt($"entry-guider-infrared-{LoginMgr.myUserInfo.id}", 2);
                                onInitInfraredGuider();
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// 跳过本次新手指导
    /// </summary>
    public void OnSkip()
    {
        // Ends the tour: it clears the current step and the module flag and saves completion
        // through SaveGuideFinish(0).
        curConfigKey = null;
        isNewModule = false;
        //设置本账号为已完成
        LoginMgr.myUserInfo.SaveGuideFinish(0);
    }

    /// <summary>
    /// 本次新手指导已完全结束
    /// </summary>
    public void OnEnd()
    {
        // Same reset as OnSkip. The mask click of the KEY_教程结束 step calls it.
        curConfigKey = null;
        isNewModule = false;
        //设置本账号为已完成
        LoginMgr.myUserInfo.SaveGuideFinish(0);
    }

    /// <summary>
    /// Restarts the tour from the first step. It closes every open menu view, removes any live
    /// guiders, runs KEY_投屏建议 and saves the finished state again.
    /// </summary>
    public void ReviewNewUserGuide()
    {
        //关闭当前界面显示
        int loopCount = PersistenHandler.ins.menuBackCtr.views.Count;
        // The count is read before any popping, so the loop runs once for each view open at the
        // start. For example, 3 open views give 3 OnOnceBack calls, however views changes during
        // the loop.
        for (int i = 0; i < loopCount; i++)
        {
            PersistenHandler.ins.menuBackCtr.OnOnceBack();
        }
        // Removing the old guiders leaves the restarted step as the only one on screen.
        foreach (var item in GameObject.FindObjectsOfType<NewUserGuider>())
        {
            // This destroys the whole guider GameObject, including its mask and UI.
            Destroy(item.gameObject);
        }

        // The key must be set before ExecuteCurConfig, which looks it up in configs. After OnSkip
        // or OnEnd it would still be null.
        curConfigKey = KEY_投屏建议;
        ExecuteCurConfig();
        LoginMgr.myUserInfo.SaveGuideFinish(0);
    }

    #region 配置项
    /// <summary>
    /// Each value is used as a configs key and as a configKeyList entry. Two constants with the
    /// same value would make InitConfigs throw on the second configs.Add.
    /// </summary>
    public const string KEY_投屏建议 = "投屏建议";
    public const string KEY_模块开机 = "模块开机";
    public const string KEY_连接设备 = "连接设备";
    public const string KEY_弓箭详情 = "弓箭详情";
    public const string KEY_设备_陀螺仪校准 = "设备-陀螺仪校准";
    public const string KEY_陀螺仪校准_开始 = "陀螺仪校准-开始";
    public const string KEY_陀螺仪校准_完成 = "陀螺仪校准-完成";
    public const string KEY_设备_地磁计校准 = "设备-地磁计校准";
    public const string KEY_地磁计校准_开始 = "地磁计校准-开始";
    public const string KEY_地磁计校准_完成 = "地磁计校准-完成";
    public const string KEY_查看设置 = "查看设置";
    public const string KEY_查看商城 = "查看商城";
    public const string KEY_查看新手指导 = "查看新手指导";
    public const string KEY_切换好友排行榜 = "切换好友/排行榜";
    public const string KEY_展开好友排行榜 = "展开好友/排行榜";
    public const string KEY_联机游戏 = "联机游戏";
    public const string KEY_开始游戏 = "开始游戏";
    public const string KEY_开始_限时游戏 = "开始-限时游戏";
    public const string KEY_限时游戏_选择距离 = "限时游戏-选择距离";
    public const string KEY_视角归位_触发 = "视角归位-触发";
    public const string KEY_准心高亮 = "准心高亮";
    public const string KEY_教程结束 = "教程结束";
    /// <summary>
    /// This key has no config and no place in configKeyList. Only onSceneLoaded checks for it, and
    /// it is never passed to ExecuteCurConfig here.
    /// </summary>
    public const string KEY_开始_红外调整 = "开始-红外调整";

    /// <summary>
    /// The tour order. OnClickedDestroyed moves on by IndexOf + 1, so reordering this list reorders
    /// the tutorial. The last entry, KEY_教程结束, has no next step.
    /// </summary>
    List<string> configKeyList = new List<string>(new string[]{
        KEY_投屏建议,
        KEY_模块开机,
        KEY_连接设备,
        KEY_弓箭详情,
        KEY_设备_陀螺仪校准,
        KEY_陀螺仪校准_开始,
        KEY_陀螺仪校准_完成,
        KEY_设备_地磁计校准,
        KEY_地磁计校准_开始,
        KEY_地磁计校准_完成,
        KEY_查看设置,
        KEY_查看商城,
        KEY_查看新手指导,
        KEY_切换好友排行榜,
        KEY_展开好友排行榜,
        KEY_联机游戏,
        KEY_开始游戏,
        KEY_开始_限时游戏,
        KEY_限时游戏_选择距离,
        KEY_视角归位_触发,
        KEY_准心高亮,
        KEY_教程结束,
    });

    /// <summary>
    /// Chooses between two module artwork layouts in the view-reset step. OnSkip and OnEnd set it
    /// back to false.
    /// </summary>
    public bool isNewModule = false;

    /// <summary>
    /// Builds every step config once. configsInited makes later calls do nothing, so values worked
    /// out directly in this method stay as they were at first use. Values set inside onPrepare and
    /// onStart are worked out again each time a guider runs them.
    /// </summary>
    void InitConfigs()
    {
        if (configsInited)
        {
            return;
        }

        // Each block below fills a new config. Blocks that set a PosType to 1 give fixed vectors
        // here. Blocks with onPrepare overwrite hitPos, pointerPos and frameTipPos from a live
        // RectTransform through g.config. onStart attaches the logic that calls OnClick_ToNext.
        configsInited = true;

        //================================
        NewUserGuiderConfig config = new NewUserGuiderConfig();
        config.key = KEY_投屏建议;
        // The opening step shows no hit marker and no pointer, only a centred tip.
        config.hitActive = false;
        config.pointerActive = false;
        config.frameTipPivot = "ct";
        config.frameTipPosType = 1;
        config.frameTipPos = Vector2.zero;
        config.onStart = g =>
        {
            // Mask clicks are cleared and the skip button is hidden, so BtnOK is the only way
            // forward from this first step.
            g.GetMaskClickedEvent().RemoveAllListeners();
            g.ActiveBtnSkip(false);

            var BtnOK = g.transform.Find("BtnOK") as RectTransform;
            BtnOK.anchoredPosition = new Vector2(0, -250f);
            // For English, the tip is widened to 1200 and raised 20, and the button moves from y
            // -250 down to -300.
            if (TextAutoLanguage2.GetLanguage() == LanguageEnum.English)
            {
                BtnOK.anchoredPosition = new Vector2(0, -300f);
                g.FixFrameTipWidth(1200f);
                g.frameTip.anchoredPosition += Vector2.up * 20;
            }
            BtnOK.GetComponent<Button>().onClick.AddListener(() =>
            {
                g.OnClick_ToNext();
            });
            BtnOK.gameObject.SetActive(true);
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_模块开机;

        // Fixed positions for the module-power step. Unlike most steps, there is no onStart
        // handler that clears the mask-click listeners.
        config.hitPosType = 1;
        config.hitPos = new Vector2(-138.9f, -56.1f);

        config.pointerRotZ = 120f;
        config.pointerPosType = 1;
        config.pointerPos = new Vector2(-205f, 4f);

        config.frameTipPivot = "lc";
        config.frameTipPosType = 1;
        config.frameTipPos = new Vector2(0f, 0f);

        config.onStart = g =>
        {
            // Shows the module picture at a fixed anchored spot next to the hit marker and dims
            // the marker to 0.2 opacity.
            var iconModule = g.transform.Find("IconModule") as RectTransform;
            iconModule.anchoredPosition = new Vector2(-146, -39);
            iconModule.gameObject.SetActive(true);
            g.SetIconPointerHitOpacity(0.2f);
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_连接设备;

        config.frameTipPivot = "lb";

        config.onPrepare = g =>
        {
            // Positions come from the connect button's world position. The 80 and 150 offsets are
            // canvas units turned into screen units through that button, so the pointer sits above
            // the button and the tip above the pointer at any canvas scale.
            RectTransform rtConnect = GameObject.Find("HomeView/RenderBow/BtnConnectBLE").GetComponent<RectTransform>();
            g.hollowOutMask.SetTarget(rtConnect);
            g.SetIconPointerHitOpacity(0.5f);
            g.config.hitPos = rtConnect.position;
            g.config.pointerPos = rtConnect.position + RectTransformUtils.CanvasV3ToScreenV3(Vector3.up * 80f, rtConnect);
            g.config.frameTipPos = rtConnect.position + RectTransformUtils.CanvasV3ToScreenV3(Vector3.up * 150f, rtConnect);
            g.hollowOutMask.autoUpdate = true;
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();
            // A mask click moves on only once the Bluetooth status is ConnectSuccess. Before that
            // the click does nothing.
            g.GetMaskClickedEvent().AddListener(() =>
            {
                if (BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess)
                {
                    g.OnClick_ToNext();
                }
            });

            // Hooked into BluetoothAim's connect interceptor. If a connect is asked for while
            // already connected, it moves the tour on and returns true. Otherwise it returns
            // false.
            Func<bool> action_DoConnectInterceptor = () =>
            {
                bool conntectSuccess = BluetoothAim.ins.status == BluetoothStatusEnum.ConnectSuccess;
                if (conntectSuccess)
                {
                    g.OnClick_ToNext();
                }
                return conntectSuccess;
            };
            BluetoothAim.ins.action_DoConnectInterceptor += action_DoConnectInterceptor;
            // Removed when the guider is destroyed, so later connect requests no longer reach this
            // step.
            g.action_OnDestroy += () =>
            {
                BluetoothAim.ins.action_DoConnectInterceptor -= action_DoConnectInterceptor;
            };
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_弓箭详情;

        config.frameTipPivot = "lt";

        config.onPrepare = g =>
        {
            RectTransform rtDetail = GameObject.Find("HomeView/RenderBow/BtnShowDetail").GetComponent<RectTransform>();
            g.hollowOutMask.SetTarget(rtDetail);
            // The details button is highlighted but does not pass clicks through. The guider's own
            // button handles the click instead.
            g.hollowOutMask.isTargetRectCanThrough = false;

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtDetail, Vector2.one * 0.5f);
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtDetail, new Vector2(0.8f, 0.7f));
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtDetail, new Vector2(0.8f, 0.5f));
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();
            // The guider button does the real action itself, opening the device view, then moves
            // on with clickedWillPlayAudioBtn cleared.
            g.GetNewUserGuiderButton().onClick += () =>
            {
                HomeView.ins.OnClick_ShowDeviceView();
                g.clickedWillPlayAudioBtn = false;
                g.OnClick_ToNext();
            };
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_设备_陀螺仪校准;

        config.frameTipPivot = "rt";

        config.onPrepare = g =>
        {
            // If DeviceViewInfrared has no instance, this sets customPreparePass to false and
            // returns before the rest of the setup, which needs that view's hierarchy.
            if (!DeviceViewInfrared.ins)
            {
                g.customPreparePass = false;
                return;
            }
            else
            {
                g.customPreparePass = true;
            }

            RectTransform rtGyrCalibrate = DeviceViewInfrared.ins.transform.Find("ItemInfo/BowOptions/GyrCalibrate") as RectTransform;
            g.hollowOutMask.SetTarget(rtGyrCalibrate);
            g.SetIconPointerHitOpacity(0.8f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtGyrCalibrate, Vector2.one * 0.5f);
            g.config.pointerRotZ = 180f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtGyrCalibrate, new Vector2(-0.1f, 0.2f));
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtGyrCalibrate, new Vector2(0.3f, 0f));
            // The tip starts on the button's bottom edge, 30% of the way across, and is pushed 80
            // canvas units lower, converted with the pointer icon's scale.
            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.down * 80, g.iconPointer);
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            // Moves on when the device view reports a click on the gyro calibrate option. The
            // handler is removed when the guider is destroyed.
            Action onclickTarget = () =>
            {
                g.clickedWillPlayAudioBtn = false;
                g.OnClick_ToNext();
            };

            DeviceViewInfrared.ins.action_OnClickGyr += onclickTarget;
            g.action_OnDestroy += () =>
            {
                DeviceViewInfrared.ins.action_OnClickGyr -= onclickTarget;
            };

            // The module picture shows its Plane and Module2 children and is raised 30 units.
            var imageRenderModule = g.transform.Find("ImageRenderModule") as RectTransform;
            imageRenderModule.Find("Plane").gameObject.SetActive(true);
            imageRenderModule.Find("Module2").gameObject.SetActive(true);
            imageRenderModule.gameObject.SetActive(true);
            imageRenderModule.anchoredPosition += Vector2.up * 30;
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_陀螺仪校准_开始;

        config.frameTipPivot = "rt";
        config.frameTipText = "";

        config.delayExecute = false;

        config.onPrepare = g =>
        {
            // One sorting order above DeviceCalibrateView's canvas, for example 10 becomes 11, so
            // the guider is ordered above the view it highlights.
            g.SetCanvasSortOrder(DeviceCalibrateView.ins.GetComponent<Canvas>().sortingOrder + 1);

            RectTransform rtGyrCalibrate = DeviceCalibrateView.ins.transform.Find("Gyr/Button") as RectTransform;
            g.hollowOutMask.SetTarget(rtGyrCalibrate);
            g.SetIconPointerHitOpacity(0.8f);
            g.SetMaskOpacity(0.33f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtGyrCalibrate, Vector2.one * 0.5f);
            g.config.pointerRotZ = 180f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtGyrCalibrate, new Vector2(-0.1f, 0.2f));

            // This step has no text, so the tip frame is hidden and only the pointer marks the
            // calibrate button.
            g.frameTip.gameObject.SetActive(false);
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            // Every frame, the pointer and hit marker are hidden while gyrCalibrating is true and
            // shown when it is false.
            g.action_Update += () =>
            {
                bool currentCalibarteIng = DeviceCalibrateView.ins.gyrCalibrating;
                g.iconPointer.gameObject.SetActive(!currentCalibarteIng);
                g.iconPointerHit.gameObject.SetActive(!currentCalibarteIng);
            };

            // Passes the current calibrating flag to DeviceCalibrateView's click interceptor each
            // time that hook runs.
            Func<bool> interceptor = () =>
            {
                return DeviceCalibrateView.ins.gyrCalibrating;
            };

            Action operateFinished = () =>
            {
                // When calibration is started and finished, the button stops passing clicks
                // through before the tour moves on.
                g.hollowOutMask.isTargetRectCanThrough = false;
                g.OnClick_ToNext();
            };

            DeviceCalibrateView.ins.action_OnClickGyrCalibrateInterceptor += interceptor;
            DeviceCalibrateView.ins.action_GyrCalibarateOperateAndFinish += operateFinished;
            g.action_OnDestroy += () =>
            {
                DeviceCalibrateView.ins.action_OnClickGyrCalibrateInterceptor -= interceptor;
                DeviceCalibrateView.ins.action_GyrCalibarateOperateAndFinish -= operateFinished;
            };
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_陀螺仪校准_完成;

        config.frameTipPivot = "rt";
        config.frameTipText = "";

        config.onPrepare = g =>
        {
            g.SetCanvasSortOrder(DeviceCalibrateView.ins.GetComponent<Canvas>().sortingOrder + 1);

            RectTransform rtFinish = DeviceCalibrateView.ins.transform.Find("BtnFinish") as RectTransform;
            g.hollowOutMask.SetTarget(rtFinish);
            g.SetIconPointerHitOpacity(0.8f);


            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtFinish, Vector2.one * 0.5f);
            g.config.pointerRotZ = 120f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtFinish, new Vector2(-0.2f, 1.2f));

            g.frameTip.gameObject.SetActive(false);
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            Action onInstantiate = () =>
            {
                g.clickedWillPlayAudioBtn = false;
                g.OnClick_ToNext();
            };
            // Moves on when DeviceCalibrateView raises action_OnDestroy.
            DeviceCalibrateView.ins.action_OnDestroy += onInstantiate;
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_设备_地磁计校准;

        config.frameTipPivot = "rb";

        config.onPrepare = g =>
        {
            // Same guard as the gyro step: without DeviceViewInfrared the prepare fails and the
            // rest is skipped.
            if (!DeviceViewInfrared.ins)
            {
                g.customPreparePass = false;
                return;
            }
            else
            {
                g.customPreparePass = true;
            }

            RectTransform rtMagCalibrate = DeviceViewInfrared.ins.transform.Find("ItemInfo/BowOptions/MagCalibrate") as RectTransform;
            g.hollowOutMask.SetTarget(rtMagCalibrate);
            g.SetIconPointerHitOpacity(0.8f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtMagCalibrate, Vector2.one * 0.5f);
            g.config.pointerRotZ = 210f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtMagCalibrate, new Vector2(0.3f, -1f));

            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtMagCalibrate, new Vector2(-0.1f, 0f));
            // This tip is pushed 220 canvas units down and its width is fixed at 930.
            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.down * 220, g.iconPointer);
            g.FixFrameTipWidth(930f);
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            Action onclickTarget = () =>
            {
                g.clickedWillPlayAudioBtn = false;
                g.OnClick_ToNext();
            };

            DeviceViewInfrared.ins.action_OnClickMag += onclickTarget;
            g.action_OnDestroy += () =>
            {
                DeviceViewInfrared.ins.action_OnClickMag -= onclickTarget;
            };

            var imageRenderModule = g.transform.Find("ImageRenderModule") as RectTransform;
            imageRenderModule.Find("Module").gameObject.SetActive(true);
            imageRenderModule.gameObject.SetActive(true);

            if (TextAutoLanguage2.GetLanguage() == LanguageEnum.English)
            {
                // The picture is raised 220 units for English and 50 for other languages.
                imageRenderModule.anchoredPosition += Vector2.up * 220;
            }
            else
            {
                imageRenderModule.anchoredPosition += Vector2.up * 50;
            }

            // Loads the module render camera in nine-axis calibration mode for the picture. The
            // guider's destroy handler unloads it, so each Load here is paired with one Unload.
            RenderModuleCamera.Load();
            RenderModuleCamera.ins.SetMode(RenderModuleMode.forCalibrate9Axis);
            g.action_OnDestroy += () =>
            {
                RenderModuleCamera.Unload();
            };
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_地磁计校准_开始;

        config.frameTipPivot = "rt";
        config.frameTipText = "";

        config.delayExecute = false;

        config.onPrepare = g =>
        {
            g.SetCanvasSortOrder(DeviceCalibrateView.ins.GetComponent<Canvas>().sortingOrder + 1);

            RectTransform rtMagCalibrate = DeviceCalibrateView.ins.transform.Find("Mag/MagReset") as RectTransform;
            g.hollowOutMask.SetTarget(rtMagCalibrate);
            g.SetIconPointerHitOpacity(0.8f);
            g.SetMaskOpacity(0.33f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtMagCalibrate, Vector2.one * 0.5f);
            g.config.pointerRotZ = 180f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtMagCalibrate, new Vector2(-0.1f, 0.2f));

            g.frameTip.gameObject.SetActive(false);
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            g.action_Update += () =>
            {
                // Same per-frame pointer hiding as the gyro start step, driven by
                // calibrateMagDoing.
                bool currentCalibarteIng = DeviceCalibrateView.ins.calibrateMagDoing;
                g.iconPointer.gameObject.SetActive(!currentCalibarteIng);
                g.iconPointerHit.gameObject.SetActive(!currentCalibarteIng);
            };

            Func<bool> interceptor = () =>
            {
                return DeviceCalibrateView.ins.calibrateMagDoing;
            };

            Action operateFinished = () =>
            {
                g.hollowOutMask.isTargetRectCanThrough = false;
                g.OnClick_ToNext();
            };

            // The magnetometer hooks are added and removed in pairs, as in the gyro start step.
            DeviceCalibrateView.ins.action_OnClickMagCalibrateInterceptor += interceptor;
            DeviceCalibrateView.ins.action_MagCalibarateOperateAndFinish += operateFinished;
            g.action_OnDestroy += () =>
            {
                DeviceCalibrateView.ins.action_OnClickMagCalibrateInterceptor -= interceptor;
                DeviceCalibrateView.ins.action_MagCalibarateOperateAndFinish -= operateFinished;
            };
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_地磁计校准_完成;

        config.frameTipPivot = "rb";

        config.onPrepare = g =>
        {
            g.SetCanvasSortOrder(DeviceCalibrateView.ins.GetComponent<Canvas>().sortingOrder + 1);

            RectTransform rtFinish = DeviceCalibrateView.ins.transform.Find("BtnFinish") as RectTransform;
            g.hollowOutMask.SetTarget(rtFinish);
            g.SetIconPointerHitOpacity(0.8f);


            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtFinish, Vector2.one * 0.5f);
            g.config.pointerRotZ = 120f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtFinish, new Vector2(-0.2f, 1.2f));

            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtFinish, new Vector2(0f, 1f));
            // The tip starts at the finish button's top-left corner and moves 100 canvas units
            // left and 50 up. Its width is 700 and the mask is darker, at 0.7.
            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.left * 100f + Vector3.up * 50, g.iconPointer);
            g.FixFrameTipWidth(700f);

            g.SetMaskOpacity(0.7f);
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            Action onInstantiate = () =>
            {
                // Closing the calibration view also backs out of the infrared device view if one
                // is found, before the next step, KEY_查看设置, targets the top bar.
                FindObjectOfType<DeviceViewInfrared>()?.OnClick_Back();
                g.clickedWillPlayAudioBtn = false;
                g.OnClick_ToNext();
            };
            DeviceCalibrateView.ins.action_OnDestroy += onInstantiate;
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_查看设置;

        config.frameTipPivot = "rt";

        config.onPrepare = g =>
        {
            // The three top-bar steps share one layout. The hit marker sits at the icon centre,
            // the pointer at pivot (-0.1, -0.1) just outside its lower-left corner, and the tip at
            // that corner moved 80 canvas units down. None has an onStart handler.
            RectTransform rtSetUp = GameObject.Find("TopBarView/TopBar/IconSetUp").GetComponent<RectTransform>();
            g.hollowOutMask.SetTarget(rtSetUp);
            g.hollowOutMask.isTargetRectCanThrough = false;
            g.SetIconPointerHitOpacity(0.6f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.one * 0.5f);
            g.config.pointerRotZ = 180f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.one * -0.1f);
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.zero);
            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.down * 80, g.iconPointer);
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_查看商城;

        config.frameTipPivot = "rt";

        config.onPrepare = g =>
        {
            RectTransform rtSetUp = GameObject.Find("TopBarView/TopBar/IconShop").GetComponent<RectTransform>();
            g.hollowOutMask.SetTarget(rtSetUp);
            g.hollowOutMask.isTargetRectCanThrough = false;
            g.SetIconPointerHitOpacity(0.6f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.one * 0.5f);
            g.config.pointerRotZ = 180f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.one * -0.1f);
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.zero);
            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.down * 80, g.iconPointer);
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_查看新手指导;

        config.frameTipPivot = "rt";

        config.onPrepare = g =>
        {
            RectTransform rtSetUp = GameObject.Find("TopBarView/TopBar/IconGuider").GetComponent<RectTransform>();
            g.hollowOutMask.SetTarget(rtSetUp);
            g.hollowOutMask.isTargetRectCanThrough = false;
            g.SetIconPointerHitOpacity(0.6f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.one * 0.5f);
            g.config.pointerRotZ = 180f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.one * -0.1f);
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.zero);
            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.down * 80, g.iconPointer);
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_切换好友排行榜;

        config.frameTipPivot = "lt";

        config.onPrepare = g =>
        {
            // First of the three steps removed in standalone mode. The pointer sits to the right
            // of the bar, at pivot (1.2, 0.9).
            RectTransform rtSetUp = GameObject.Find("HomeView/FriendBar/FrameBtnTop").GetComponent<RectTransform>();
            g.hollowOutMask.SetTarget(rtSetUp);
            g.hollowOutMask.isTargetRectCanThrough = false;
            g.SetIconPointerHitOpacity(0.6f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.one * 0.5f);
            g.config.pointerRotZ = -30f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtSetUp, new Vector2(1.2f, 0.9f));
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtSetUp, new Vector2(1.2f, 0f));
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_展开好友排行榜;

        config.frameTipPivot = "lc";

        config.onPrepare = g =>
        {
            RectTransform rtSetUp = GameObject.Find("HomeView/FriendBar/FrameBtnBottom").GetComponent<RectTransform>();
            g.hollowOutMask.SetTarget(rtSetUp);
            g.hollowOutMask.isTargetRectCanThrough = false;
            g.SetIconPointerHitOpacity(0.8f);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.one * 0.5f);
            g.config.pointerRotZ = -30f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtSetUp, new Vector2(1f, 0.9f));
            // The tip starts half a width past the bar's right edge, at pivot (1.5, 0.5), so it
            // sits beside the pointer.
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtSetUp, new Vector2(1.5f, 0.5f));
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_联机游戏;

        config.frameTipPivot = "lt";

        config.onPrepare = g =>
        {
            RectTransform rtSetUp = GameObject.Find("HomeView/RightPanel/Item (1)").GetComponent<RectTransform>();
            g.hollowOutMask.SetTarget(rtSetUp);
            g.hollowOutMask.isTargetRectCanThrough = false;

            // The hit point is at 60% of the item's height, not its centre. The tip starts at the
            // item's lower-left corner and moves 150 canvas units left.
            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtSetUp, new Vector2(0.5f, 0.6f));
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtSetUp, new Vector2(0.8f, 0.9f));
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.zero);
            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.left * 150f, g.iconPointer);
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_开始游戏;

        config.frameTipPivot = "lt";

        config.onPrepare = g =>
        {
            RectTransform rtSetUp = GameObject.Find("HomeView/RightPanel/Item").GetComponent<RectTransform>();
            // isTargetRectCanThrough is not set here, so it keeps the guider's default. The click
            // on start game is what moves this step on.
            g.hollowOutMask.SetTarget(rtSetUp);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rtSetUp, new Vector2(0.5f, 0.6f));
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rtSetUp, new Vector2(0.8f, 0.9f));
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rtSetUp, Vector2.zero);
            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.left * 150f, g.iconPointer);
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            Action onClickTarget = () =>
            {
                g.clickedWillPlayAudioBtn = false;
                g.OnClick_ToNext();
            };

            // Moves on when HomeView reports a start-game click, and is unhooked when the guider
            // is destroyed.
            HomeView.ins.action_OnClickStartGame += onClickTarget;

            g.action_OnDestroy += () =>
            {
                HomeView.ins.action_OnClickStartGame -= onClickTarget;
            };
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_开始_限时游戏;

        config.frameTipPivot = "lt";

        config.onPrepare = g =>
        {
            // Needs GameStartView. Without it, prepare fails through customPreparePass.
            if (!GameStartView.ins)
            {
                g.customPreparePass = false;
                return;
            }
            else
            {
                g.customPreparePass = true;
            }

            RectTransform rt = GameStartView.ins.transform.Find("EntryList/Item (1)") as RectTransform;
            g.hollowOutMask.SetTarget(rt);

            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rt, Vector2.one * 0.5f);
            g.config.pointerRotZ = 180f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rt, new Vector2(0.2f, 0.3f));
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rt, new Vector2(0.4f, 0.15f));

            g.config.frameTipPos += (Vector2)RectTransformUtils.CanvasV3ToScreenV3(Vector3.left * 150f, g.iconPointer);
        };

        config.onStart = g =>
        {
            // Only clears mask clicks. This step moves on from onSceneLoaded when the Game scene
            // loads in a time-limited game.
            g.GetMaskClickedEvent().RemoveAllListeners();
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_限时游戏_选择距离;

        config.frameTipPivot = "lc";

        config.onPrepare = g =>
        {
            // While the distance view is missing, the hollow-out and skip button are turned off,
            // so a failed prepare shows neither. Both come back once the view exists.
            if (g.hollowOutMask.enabled)
            {
                g.hollowOutMask.enabled = false;
            }
            g.ActiveBtnSkip(false);

            if (!TimeLimitGameDistanceSelectView.ins)
            {
                g.customPreparePass = false;
                return;
            }

            // Forces the layout group to work out its child rects now, so Layout/Item is in its
            // final place before the pivot points below are read from it.
            LayoutRebuilder.ForceRebuildLayoutImmediate(TimeLimitGameDistanceSelectView.ins.transform.Find("Layout") as RectTransform);

            g.customPreparePass = true;

            g.hollowOutMask.enabled = true;
            g.ActiveBtnSkip(true);

            RectTransform rt = TimeLimitGameDistanceSelectView.ins.transform.Find("Layout/Item") as RectTransform;
            g.hollowOutMask.SetTarget(rt);
            g.config.hitPos = RectTransformUtils.GetPositionByPivot(rt, Vector2.one * 0.5f);
            g.config.pointerRotZ = -30f;
            g.config.pointerPos = RectTransformUtils.GetPositionByPivot(rt, new Vector2(0.85f, 0.5f));
            g.config.frameTipPos = RectTransformUtils.GetPositionByPivot(rt, new Vector2(1.15f, 0.4f));
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            Action onClickTarget = () =>
            {
                g.clickedWillPlayAudioBtn = false;
                g.OnClick_ToNext();
            };

            TimeLimitGameDistanceSelectView.ins.action_OnClickSelectDistance += onClickTarget;

            g.action_OnDestroy += () =>
              {
                  // The distance view may already be gone when the guider is destroyed, so the
                  // unsubscribe is skipped in that case.
                  if (!TimeLimitGameDistanceSelectView.ins)
                  {
                      return;
                  }
                  TimeLimitGameDistanceSelectView.ins.action_OnClickSelectDistance -= onClickTarget;
              };
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_视角归位_触发;

        config.hitPosType = 1;
        // These two ternaries read isNewModule once, on the first InitConfigs run. iconModuleName
        // in onPrepare reads it again each time the step is prepared.
        config.hitPos = isNewModule ? new Vector2(-150f, -21f) : new Vector2(-138.9f, -212f);

        config.pointerRotZ = 120f;
        config.pointerPosType = 1;
        config.pointerPos = isNewModule ? new Vector2(-205f, 0f) : new Vector2(-205, -154f);

        config.frameTipPivot = "lc";
        config.frameTipPosType = 1;
        config.frameTipPos = new Vector2(0f, 0f);

        config.onPrepare = g =>
        {
            var iconRect = g.transform.Find("IconHumanShoot") as RectTransform;
            iconRect.pivot = Vector2.one * 0.5f;
            iconRect.anchoredPosition = new Vector2(-434, -85);
            iconRect.gameObject.SetActive(true);

            string iconModuleName = isNewModule ? "IconModule_artemis" : "IconModule";
            var iconModule = g.transform.Find(iconModuleName) as RectTransform;
            iconModule.anchoredPosition = new Vector2(-146, -39);
            iconModule.gameObject.SetActive(true);
            g.SetIconPointerHitOpacity(0.1f);

            // In a time-limited game the timer is paused with the guider as its key and resumed by
            // the same guider when it is destroyed.
            GameMode gameMode = GameMgr.ins.gameMode;
            if (gameMode.GetType().Equals(typeof(TimeLimitGameMode)))
            {
                gameMode.PauseTimeCounting(g);
                g.action_OnDestroy += () =>
                  {
                      gameMode.ResumeTimeCounting(g);
                  };
            }

            // When AutoResetView appears, the guider hides itself. When that view is destroyed,
            // the tour moves on if the guider still exists. The activeSelf check means only the
            // first appearance hooks AutoResetView.ins.action_OnDestroy, and later ones return
            // early.
            Action onClickTarget = () =>
            {
                if (!g.gameObject.activeSelf)
                {
                    return;
                }
                g.gameObject.SetActive(false);

                AutoResetView.ins.action_OnDestroy += () =>
                {
                    if (!g)
                    {
                        return;
                    }

                    g.clickedWillPlayAudioBtn = false;
                    g.OnClick_ToNext();
                };
            };
            // A static hook on AutoResetView creation, added in onPrepare rather than onStart and
            // removed when the guider is destroyed.
            AutoResetView.onInstantiate += onClickTarget;

            g.action_OnDestroy += () =>
            {
                AutoResetView.onInstantiate -= onClickTarget;
            };
        };

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_准心高亮;

        // The crosshair step has no hit marker or pointer. The tip is centred and moved 400 units
        // left.
        config.hitActive = false;
        config.pointerActive = false;


        config.frameTipPivot = "ct";
        config.frameTipPosType = 1;
        config.frameTipPos = new Vector2(-400f, 0f);

        config.onStart = g =>
        {
            g.GetMaskClickedEvent().RemoveAllListeners();

            GameMode gameMode = GameMgr.ins.gameMode;
            if (gameMode.GetType().Equals(typeof(TimeLimitGameMode)))
            {
                gameMode.PauseTimeCounting(g);
                g.action_OnDestroy += () =>
                {
                    gameMode.ResumeTimeCounting(g);
                };
            }

            var iconRect = g.transform.Find("IconRect") as RectTransform;
            iconRect.gameObject.SetActive(true);
            g.hollowOutMask.isTargetRectCanThrough = false;
            // IconRect becomes the non-click-through hollow target. The per-frame update below
            // sizes it to the target body.
            g.hollowOutMask.SetTarget(iconRect);

            Transform centerPoint = TargetBody.ins.transform.Find("CenterPoint");
            Transform sidePoint = TargetBody.ins.transform.Find("SidePoint");

            var crossHairLight = g.transform.Find("CrossHair-Light") as RectTransform;
            crossHairLight.gameObject.SetActive(true);

            Action a_hitTarget = () =>
            {
                g.clickedWillPlayAudioBtn = false;
                g.OnClick_ToNext();
            };

            //游戏中
            if (gameMode.GetType().Equals(typeof(TimeLimitGameMode)) && !GameMgr.bShowDistance)
            {
                // A target hit moves on only in a time-limited game with bShowDistance false.
                // Every other case uses the 5-second countdown in the update below.
                TimeLimitGameMode timeLimitGameMode = (TimeLimitGameMode)gameMode;
                timeLimitGameMode.onHitTargetEvent += a_hitTarget;
                g.action_OnDestroy += () =>
                {
                    timeLimitGameMode.onHitTargetEvent -= a_hitTarget;
                };
            }

            // Reduced by Time.deltaTime each frame. At 60 frames per second, about 300 frames pass
            // before it reaches 0 and the step moves on.
            float countDown = 5f;

            g.action_Update += () =>
            {
                Vector3 screenPosCenter = RectTransformUtility.WorldToScreenPoint(Camera.main, centerPoint.position);
                Vector3 screenPosSide = RectTransformUtility.WorldToScreenPoint(Camera.main, sidePoint.position);

                // The hollow-out is a square whose side is twice the horizontal screen gap between
                // CenterPoint and SidePoint. For example, x values of 960 and 1060 give a
                // 200-pixel side, converted to canvas units and centred on CenterPoint.
                float screenRectHeight = Mathf.Abs(screenPosCenter.x - screenPosSide.x) * 2f;
                iconRect.position = screenPosCenter;
                iconRect.sizeDelta = RectTransformUtils.ScreenV3ToCanvasV3(Vector3.one * screenRectHeight, iconRect);
                // Redraws the mask at once, so the hole follows the resized IconRect in the same
                // frame.
                g.hollowOutMask.RefreshViewImmediate();

                if (!gameMode.GetType().Equals(typeof(TimeLimitGameMode)) || GameMgr.bShowDistance)
                {
                    countDown -= Time.deltaTime;
                    if(countDown <= 0f)
                    {
                        g.clickedWillPlayAudioBtn = false;
                        g.OnClick_ToNext();
                    }    
                }
            };

            Action a_updateCrossHair = () =>
            {
                // The crosshair highlight copies the crosshair's position whenever it updates
                // under a fixed camera. On destroy it is unhooked only if CrossHair still exists.
                crossHairLight.position = CrossHair.ins.transform.position;
            };
            CrossHair.ins.action_UpdatePostionWhenFixedCamera += a_updateCrossHair;
            g.action_OnDestroy += () =>
            {
                if (CrossHair.ins)
                {
                    CrossHair.ins.action_UpdatePostionWhenFixedCamera -= a_updateCrossHair;
                }
            };
        };

        configs.Add(config.key, config);

        //================================
        config = new NewUserGuiderConfig();
        config.key = KEY_教程结束;

        config.hitActive = false;
        config.pointerActive = false;


        config.frameTipPivot = "ct";
        config.frameTipPosType = 1;
        config.frameTipPos = Vector2.zero;

        config.onStart = g =>
        {
            // There is no RemoveAllListeners here, so OnEnd is added next to whatever listeners
            // the mask already has.
            g.GetMaskClickedEvent().AddListener(() =>
            {
                OnEnd();
            });


            GameMode gameMode = GameMgr.ins.gameMode;
            if (gameMode.GetType().Equals(typeof(TimeLimitGameMode)))
            {
                // Same timer pause-and-resume pairing as the two steps before it.
                gameMode.PauseTimeCounting(g);
                g.action_OnDestroy += () =>
                {
                    gameMode.ResumeTimeCounting(g);
                };
            }
        };

        configs.Add(config.key, config);
    }
    /// <summary>
    /// Set on the first InitConfigs call and never cleared, so configs is built only once for this
    /// manager's lifetime.
    /// </summary>
    bool configsInited;
    #endregion

    /// <summary>
    /// Also runs from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("执行当前配置")]
    void ExecuteCurConfig()
    {
        InitConfigs();

        // The indexer throws KeyNotFoundException for a key InitConfigs never added, and
        // ArgumentNullException when curConfigKey is null.
        NewUserGuiderConfig config = configs[curConfigKey];
        var newUserGuiderObj = Instantiate(prefab_NewUserGuider);
        NewUserGuider comp = newUserGuiderObj.GetComponent<NewUserGuider>();
        // The config is set after Instantiate returns, so the guider must not need it during its
        // own Awake.
        comp.config = config;
    }

    public void OnClickedDestroyed(string configKey)
    {
        // For a key not in the list, IndexOf gives -1, so nextIndex is 0 and the tour restarts at
        // KEY_投屏建议. From KEY_教程结束, nextIndex equals Count and the method returns without showing
        // anything.
        int nextIndex = configKeyList.IndexOf(configKey) + 1;
        if (nextIndex >= configKeyList.Count)
        {
            return;
        }
        curConfigKey = configKeyList[nextIndex];
        ExecuteCurConfig();
    }

    void onInitInfraredGuider()
    {
        // Creates the infrared guider only. Whether it is shown is decided by the PlayerPrefs flag
        // in onSceneLoaded.
        Instantiate(prefab_InfraredGuider);
    }

}
