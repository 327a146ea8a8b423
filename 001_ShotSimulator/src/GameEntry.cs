/*
 * Runs once at startup: forces both language preferences to 0, allows landscape-only
 * auto-rotation, keeps the screen awake, turns off vsync so the 60 fps target takes effect, and
 * initializes the simulated mouse.
 */
using UnityEngine;

public class GameEntry : MonoBehaviour
{
    void Awake()
    {
        PlayerPrefs.SetInt("AppLanguage", 0);
        PlayerPrefs.SetInt("Language", 0);

        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        // 模拟鼠标
        SimulateMouseController.Init();
    }
}
