/*
 * Boots the app by enabling both canvases and syncing the stored language to the configured app
 * language. It then fixes the screen and frame settings and loads Login, or Home when a token
 * exists or standalone mode is on. Scene activation is held back until three things are true:
 * loading reaches 0.9, the version check has finished, and at least 1.5 seconds have passed.
 * countStr2 collects one letter per step as a trace, which OnGUI draws outside ReleaseVersion2
 * builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Entry : MonoBehaviour
{
    bool appVersionCheckOK = false;
    float timeOnStartLoadScene;

    string countStr1 = "";
    string countStr2 = "";
    [SerializeField] Text tipText;
    private void Awake()
    {
        GameObject.Find("Canvas").GetComponent<Canvas>().enabled = true;
        GameObject.Find("CanvasLogo").GetComponent<Canvas>().enabled = true;
        // An unset key reads as -1. On the first launch, or after the configured language changes,
        // both keys are overwritten, replacing any language the user picked.
        if (PlayerPrefs.GetInt("AppLanguage", -1) != (int)CommonConfig.AppLanguage)
        {
            PlayerPrefs.SetInt("AppLanguage", (int)CommonConfig.AppLanguage);
            PlayerPrefs.SetInt("Language", (int)CommonConfig.AppLanguage);
            Debug.Log("SetAppLanguage");
        }
    }
    void Start()
    {
        Screen.fullScreen = true;
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        // vSync is turned off so that targetFrameRate actually caps the frame rate at 60.
        Application.targetFrameRate = 60;

        StartCoroutine(CheckAppVersion());
        StartCoroutine(AsyncLoadScene());
        // Each scene unload frees unused assets and forces a GC, then logs the time taken in
        // timestamp units.
        SceneManager.sceneUnloaded += delegate (Scene scene)
        {
            long s = VelnoVel.TimeUtils.GetTimestamp();
            Resources.UnloadUnusedAssets();
            GC.Collect();
            long e = VelnoVel.TimeUtils.GetTimestamp();
            Debug.Log(string.Format("场景{0}销毁,释放资源和GC回收的总耗时={1}ms", scene.name, e - s));
        };
        PersistenHandler.Init();
        SimulateMouseController.Init();
    }

    IEnumerator CheckAppVersion()
    {
        // The version check only waits one frame before it reports success.
        yield return null;

        appVersionCheckOK = true;
    }

    IEnumerator AsyncLoadScene()
    {
        countStr2 += "a";
        timeOnStartLoadScene = Time.realtimeSinceStartup;
        string sceneName = "Login";
        if (LoginMgr.HasToken() || CommonConfig.StandaloneMode)
        {
            sceneName = "Home";
        }

        countStr2 += sceneName;
        AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
        countStr2 += "b";
        async.allowSceneActivation = false;//禁止加载完就跳转,要不然就卡在90%点着跳转,设置progress大于0.9时才跳转
        countStr2 += "c";
        while (!async.isDone)
        {
            if (async.progress >= 0.9f)
            {
                countStr2 += "e";
                break;
            }
            // Marker letters such as d, @ and % are appended once each, so the trace shows which
            // waits actually happened.
            if (!countStr2.Contains("d"))
            {
                countStr2 += "d";
            }
            yield return null;
        }

        countStr2 += "f";

        while (!appVersionCheckOK)
        {
            if (!countStr2.Contains("@"))
            {
                countStr2 += "@";
            }
            yield return null;
        }
        countStr2 += "g";

        // This enforces a minimum splash time. For example, if loading reaches 0.9 after 0.4 s,
        // the loop waits about 1.1 s more before activating the scene.
        while (Time.realtimeSinceStartup - timeOnStartLoadScene < 1.5f)
        {
            if (!countStr2.Contains("%"))
            {
                countStr2 += "%";
            }
            yield return null;
        }
        countStr2 += "h";
        async.allowSceneActivation = true;
        countStr2 += "i";
        Debug.Log("countStr2:" + countStr2);
    }

    private void SetTip(string text, Color color, int fontSize = 40)
    {
        tipText.text = text;
        tipText.color = color;
        tipText.fontSize = fontSize;
    }
    private int counter;

    private void OnGUI()
    {
        if (CommonConfig.ReleaseVersion2) return;

        GUIStyle style = new GUIStyle();
        style.normal.textColor = new Color(1f, 0.6f, 0.6f);
        style.fontSize = 40;

        // counter increases on every OnGUI call, and OnGUI can run several times per frame.
        GUI.Label(new Rect(Screen.width / 10, Screen.height / 10, 200f, 200f), (counter++).ToString() + "," + countStr1 + "," + countStr2, style);
    }
}
