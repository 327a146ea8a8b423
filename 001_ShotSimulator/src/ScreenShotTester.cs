/*
 * Creates a single persistent ScreenShotTester object that holds a save directory. Init rejects a
 * directory that does not end in a backslash, returns early if an instance already exists, and
 * otherwise creates the object and keeps it across scene loads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScreenShotTester : MonoBehaviour
{
    private string saveDir;
    public static void Init(string saveDir = @"C:\Users\Tester\Desktop\弓箭截图\")
    {
        if (!saveDir.EndsWith(@"\"))
        {
            throw new Exception("路径错误");
        }
        // Only one instance is kept, so a later call with another directory is ignored.
        if (FindObjectOfType<ScreenShotTester>())
        {
            return;
        }
        ScreenShotTester screenShotTester = new GameObject(nameof(ScreenShotTester)).AddComponent<ScreenShotTester>();
        screenShotTester.saveDir = saveDir;
        DontDestroyOnLoad(screenShotTester);
    }

    void Update()
    {
    }
}
