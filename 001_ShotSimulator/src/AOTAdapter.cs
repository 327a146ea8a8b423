/*
 * Gives zaldarel's generic Num arithmetic its Vector<double> operations as soon as the class is
 * first used, and holds a coroutine that feeds comma-separated sensor bytes from a Resources text
 * asset through AimHandler while gyro calibration runs. Preserve keeps Unity's code stripping from
 * removing the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[UnityEngine.Scripting.Preserve]
public class AOTAdapter : MonoBehaviour
{
    static AOTAdapter()
    {
        zaldarel.Num.Num<zaldarel.Geometry.Vector<double>>.Plus = (v1, v2) => v1 + v2;
        zaldarel.Num.Num<zaldarel.Geometry.Vector<double>>.Minus = (v1, v2) => v1 - v2;
        zaldarel.Num.Num<zaldarel.Geometry.Vector<double>>.Multiply = (v1, v2) => v1 * v2;
        zaldarel.Num.Num<zaldarel.Geometry.Vector<double>>.Divide = (v1, v2) => v1 / v2;
        // Rate uses the same * operator as Multiply.
        zaldarel.Num.Num<zaldarel.Geometry.Vector<double>>.Rate = (v1, v2) => v1 * v2;
    }


    IEnumerator TestCalibrateGyrBy9AxisData()
    {
        while (!AimHandler.ins)
            yield return null;
        Debug.Log("start-Test9AxisData");
        AimHandler.ins.CalibrateGyr(true);
        string text = Resources.Load<TextAsset>("test-data").text;
        int count = 0;
        foreach (string s in text.Split('\n'))
        {
            AimHandler.ins.OnDataReceived(ToBytes(s));
            count++;
            if (count == 100)
                AimHandler.ins.CalibrateGyr(false);
        }
        Debug.Log("end-Test9AxisData");
    }
    byte[] ToBytes(string msg)
    {
        // Each comma-separated field must parse as a byte from 0 to 255, or byte.Parse throws.
        return Array.ConvertAll(msg.Split(','), s => byte.Parse(s));
    }
}
