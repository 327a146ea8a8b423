/*
 * One frame after start, turns on ScreenLocate.Main's debug flag, ticks its SaveToggle, and shows
 * its full-screen toggle wired to Screen.fullScreen. It also sets the target frame rate to 60.
 * Alt+Enter toggles full screen.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DebugOnDemo : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(OpenDebug());
    }
    IEnumerator OpenDebug()
    {
        // Waits a frame so these settings land after every first-frame Start call.
        yield return null;
        ScreenLocate.Main.DebugOnCALRAREXDemo = true;
        ScreenLocate.Main.SaveToggle.isOn = true;
        ScreenLocate.Main.FullScreenToggle.gameObject.SetActive(true);
        ScreenLocate.Main.FullScreenToggle.onValueChanged.AddListener((i) =>
        {
            Screen.fullScreen = i;
        });

        Application.targetFrameRate = 60;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Screen.fullScreen = !Screen.fullScreen;
            }
    }
}
