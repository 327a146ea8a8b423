/*
 * Init logs a start-up message only when the static isOpen flag is true.
 */
using Newtonsoft.Json;
using UnityEngine;
public class OnlinePKTest : MonoBehaviour
{
    public static bool isOpen = false;

    public static void Init()
    {
        if (!OnlinePKTest.isOpen)
        {
            return;
        }
        Debug.Log("联机PK测试初始化");
    }
}
