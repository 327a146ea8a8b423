using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DebugOnWin : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(OpenDebug());
    }
    IEnumerator OpenDebug()
    {
        // Waits one frame so ScreenLocate.Main exists before the flag is set.
        yield return null;
        // Same flag as the demo build, but without the save toggle, full-screen toggle or
        // frame-rate cap.
        ScreenLocate.Main.DebugOnCALRAREXDemo = true;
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
