/*
 * Shows a countdown overlay that recalibrates the aim when it reaches zero, then hides its
 * children and destroys itself two seconds later. DoIdentity chooses what to do from the active
 * scene name. Two-player scenes get one left-placed AutoResetViewNew prefab, whose destroy
 * callback resets the first player. Single-player game scenes get the AutoResetView prefab, and
 * any other scene recentres at once through AimHandler. The CreateResetViewPath helpers flag the
 * new instance as an infrared guider, so Start uses a device-specific time instead of the user
 * setting. Awake keeps only the first instance in ins.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WildAttack;

public class AutoResetView : MonoBehaviour
{
    public static AutoResetView ins;

    public static System.Action onInstantiate;

    public bool bInfraredGuider = false;
    public float infraredGuiderTime = 10f;

    private float prepareTime = 3.0f;

    public System.Action action_OnDestroy;

    public static void DoIdentity()
    {
        // While the simulated mouse is awake, no recalibration of any kind is started.
        if (SB_EventSystem.ins && SB_EventSystem.ins.simulateMouseIsAwaked) return;

        // The order of the branches matters. "GameDouble" is tested before the generic "Game"
        // prefix, and the exact "WildAttackDouble" name is tested before the "WildAttack" prefix,
        // so double scenes never fall into the single-player branches.
        if (SceneManager.GetActiveScene().name.StartsWith("GameDouble"))
        {
            // The check looks for the instance by object name, so repeated calls never stack a
            // second left view.
            if (GameObject.Find("AutoResetViewNewLeft")) return;
            GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("AutoResetViewNew"));
            obj.name = "AutoResetViewNewLeft";
            var ar = obj.GetComponent<AutoResetViewNew>();
            ar.setTextKey("new-user-guider_tip_视角归位-瞄准-infraredD");
            ar.setPosLeft();
            ar.action_OnDestroy += () =>
            {
                AimHandler.ins?.DoIdentity();
            };
        }
        //WildAttackDouble双人野猎
        //InfraredGameDouble  双人瞄准
        else if (SceneManager.GetActiveScene().name == "InfraredGameDouble" || SceneManager.GetActiveScene().name == "WildAttackDouble")
        {
            if (GameObject.Find("AutoResetViewNewLeft")) return;
            GameObject obj = GameObject.Instantiate(Resources.Load<GameObject>("AutoResetViewNew"));
            obj.name = "AutoResetViewNewLeft";
            var ar = obj.GetComponent<AutoResetViewNew>();
            ar.setTextKey("new-user-guider_tip_视角归位-瞄准-infraredD");
            ar.setPosLeft();
            ar.action_OnDestroy += () =>
            {
                // The scene name is read again when the view is destroyed, not when the callback
                // is attached.
                if (SceneManager.GetActiveScene().name == "InfraredGameDouble")
                {
                    InfraredDemo._ins?.SetAdjustPointsOffset(PlayerType.FirstPlayer);
                }
                else if (SceneManager.GetActiveScene().name == "WildAttackDouble")
                {
                    Singleton<GameMananger>.GetInstance().ResetAim(PlayerTypeEnum.First);
                }
            };
        }
        else if (SceneManager.GetActiveScene().name.StartsWith("Game"))
        {
            GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/AutoResetView"));
        }
        else if (SceneManager.GetActiveScene().name.StartsWith("DuckHunter"))
        {
            GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/AutoResetView"));
        }
        else if (SceneManager.GetActiveScene().name.StartsWith("WildAttack"))
        {
            GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/AutoResetView"));
        }
        else if (SceneManager.GetActiveScene().name.StartsWith("FruitMaster"))
        {
            GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/AutoResetView"));
        }
        else if (SceneManager.GetActiveScene().name.StartsWith("Hyperspace"))
        {
            GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/AutoResetView"));
        }
        else
        {
            // Scenes without an overlay recentre immediately, with no countdown.
            AimHandler.ins.DoIdentity();
        }


    }

    public static void onInfraredGuiderAutoResetView()
    {
        CreateResetViewPath("Prefabs/Views/AutoResetView");
        return;
    }

    public static void onInfraredGuiderAutoResetViewOrBg()
    {
        CreateResetViewPath("Prefabs/Views/AutoResetViewOrBg");
        return;
    }

    /// <summary>
    /// Awake runs inside Instantiate, but Start runs later, so the flag and time set here are
    /// already in place when Start picks prepareTime.
    /// </summary>
    static void CreateResetViewPath(string path)
    {
        AutoResetView arView = GameObject.Instantiate(Resources.Load<GameObject>(path)).GetComponent<AutoResetView>();
        arView.bInfraredGuider = true;
        // Gun mode uses the gun calibration time, and every other mode uses the archery time.
        arView.infraredGuiderTime = GlobalData.MyDeviceMode == DeviceMode.Gun ? CommonConfig.calibrationTimeGun : CommonConfig.calibrationTimeArchery;
    }

    void Awake()
    {
        if (ins)
        {
            Destroy(gameObject);
            return;
        }
        ins = this;
    }

    void Start()
    {
        if (bInfraredGuider)
        {
            prepareTime = infraredGuiderTime;
        }
        else
        {
            prepareTime = UserSettings.ins.calibrationTime;
        }

        Debug.Log("弓箭重置时间：" + prepareTime);

        if (SceneManager.GetActiveScene().name == "Game")
        {
            ((RectTransform)transform.Find("IconHumanShoot")).anchoredPosition = new Vector2(-193f, -85f);
        }


        // showedPrepareTime is set inside the array initializer. For example, at 3.0 it shows 3,
        // at 2.8 it stays 3 with no text update, and at 1.99 it changes to 2.
        GetGuideTip().textFormatArgs = new object[] { showedPrepareTime = Mathf.CeilToInt(prepareTime) };
        GetGuideTip().ApplyToText();

        ChallengeTargetForResetView.Show();

        onInstantiate?.Invoke();
    }

    void OnDestroy()
    {
        // The static is cleared only when it points to this object, so destroying a duplicate from
        // Awake leaves the live instance registered.
        if (ins == this) ins = null;
        // This runs on every destruction, including a scene unload before the countdown ends.
        action_OnDestroy?.Invoke();
    }

    private int showedPrepareTime;
    void Update()
    {
        // The countdown uses unscaled time, so it keeps running even when Time.timeScale is 0.
        prepareTime -= Time.unscaledDeltaTime;
        if (prepareTime <= 0f)
        {
            // bEnd makes the reset run once, even though Update keeps running during the
            // two-second destroy delay.
            if (bEnd) return;
            bEnd = true;

            // Any exception from the reset calls is swallowed, so the overlay is still hidden and
            // destroyed.
            try
            {
                // WildAttackDouble resets both players. Other WildAttack scenes reset only the
                // first, a running 9-axis sensor recentres, and anything else falls back to the
                // infrared offset.
                if (SceneManager.GetActiveScene().name.Equals("WildAttackDouble"))
                {
                    Singleton<GameMananger>.GetInstance().ResetAim(PlayerTypeEnum.First);
                    Singleton<GameMananger>.GetInstance().ResetAim(PlayerTypeEnum.Second);
                }
                else if (SceneManager.GetActiveScene().name.StartsWith("WildAttack"))
                {
                    Singleton<GameMananger>.GetInstance().ResetAim(PlayerTypeEnum.First);
                }
                else if (AimHandler.ins.bRuning9Axis())
                {
                    AimHandler.ins.DoIdentity();
                }
                else
                {
                    InfraredDemo._ins?.OnClick_SetAdjustPointsOffset();
                }
            }
            catch (System.Exception)
            {
            }

            // The children are hidden at once, while the object itself stays alive for two more
            // seconds.
            foreach (Transform tf in transform)
            {
                tf.gameObject.SetActive(false);
            }
            Destroy(gameObject, 2f);
        }
        else
        {
            int tempPrepareTime = Mathf.CeilToInt(prepareTime);
            if (showedPrepareTime != tempPrepareTime)
            {
                showedPrepareTime = tempPrepareTime;
                var tip = GetGuideTip();
                tip.textFormatArgs[0] = Mathf.CeilToInt(prepareTime);
                tip.ApplyToText();
            }
        }
    }

    bool bEnd;

    TextAutoLanguage2 _guideTip;
    /// <summary>
    /// GetGuideTip activates and caches one text child, checked in this order: 9-axis running, then
    /// gun mode, then the plain infrared text. Later calls reuse the cached choice even if the
    /// device state changes.
    /// </summary>
    TextAutoLanguage2 GetGuideTip()
    {
        if (_guideTip == null)
        {
            if (AimHandler.ins.bRuning9Axis())
            {
                var tf = transform.Find("FrameTip/Text");
                tf.gameObject.SetActive(true);
                _guideTip = tf.GetComponentInChildren<TextAutoLanguage2>();
            }
            else if (GlobalData.MyDeviceMode == DeviceMode.Gun)
            {
                var tf = transform.Find("FrameTip/Text-Infrared-Gun");
                tf.gameObject.SetActive(true);
                _guideTip = tf.GetComponentInChildren<TextAutoLanguage2>();
                // When the main gun reports an M416 rifle type, the gun text is switched to its
                // own key.
                if (BluetoothAim.ins.isMainConnectToGunType().Item2 == AimDeviceType.RifleM416)
                {
                    _guideTip.SetTextKey("infrared-gun-m416");
                }
            }
            else
            {
                var tf = transform.Find("FrameTip/Text-Infrared");
                tf.gameObject.SetActive(true);
                // English text is centred, and every other language is left-aligned.
                tf.GetComponentInChildren<Text>().alignment = TextAutoLanguage2.GetLanguage() == LanguageEnum.English ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
                _guideTip = tf.GetComponentInChildren<TextAutoLanguage2>();
            }
        }
        return _guideTip;
    }
}
