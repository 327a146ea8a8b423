/*
 * Converts quaternions and vectors to and from comma-separated text, and defines snapshots that
 * copy a wolf's or a yeji's transform and online state into flat public fields. The text helpers
 * write and parse with the invariant culture, so text written on one client parses on another.
 */
using System;
using System.Globalization;
using UnityEngine;

public class SyncDataUtil
{
    public static string QuatToStr(Quaternion quat)
    {
        // Uses the invariant culture's float format so the decimal separator never adds extra
        // commas, whatever the local culture.
        return quat.x.ToString(CultureInfo.InvariantCulture) + "," + quat.y.ToString(CultureInfo.InvariantCulture) + "," + quat.z.ToString(CultureInfo.InvariantCulture) + "," + quat.w.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Expects at least four comma-separated parts, e.g. "0,0,0,1" gives the identity rotation;
    /// extra parts are ignored.
    /// </summary>
    public static Quaternion StrToQuat(string str)
    {
        string[] strs = str.Split(',');
        Quaternion quat = new Quaternion();
        quat.x = float.Parse(strs[0], CultureInfo.InvariantCulture);
        quat.y = float.Parse(strs[1], CultureInfo.InvariantCulture);
        quat.z = float.Parse(strs[2], CultureInfo.InvariantCulture);
        quat.w = float.Parse(strs[3], CultureInfo.InvariantCulture);
        return quat;
    }

    public static string Vec3ToStr(Vector3 v3)
    {
        return v3.x.ToString(CultureInfo.InvariantCulture) + "," + v3.y.ToString(CultureInfo.InvariantCulture) + "," + v3.z.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Expects at least three parts; extra parts are ignored.
    /// </summary>
    public static Vector3 StrToVec3(string str)
    {
        string[] strs = str.Split(',');
        Vector3 v3 = new Vector3();
        v3.x = float.Parse(strs[0], CultureInfo.InvariantCulture);
        v3.y = float.Parse(strs[1], CultureInfo.InvariantCulture);
        v3.z = float.Parse(strs[2], CultureInfo.InvariantCulture);
        return v3;
    }
}

/// <summary>
/// Rotation and position are split into separate floats, and SetData fills them and the short-named
/// ints from the wolf and its onlineHandler.
/// </summary>
public class WolfSyncData
{
    public int id;
    public float rx;
    public float ry;
    public float rz;
    public float rw;

    public float px;
    public float py;
    public float pz;

    public int ai;
    public int ct;
    public int ii;
    public int di;

    public void SetData(Wolf wolf)
    {
        id = wolf.onlineHandler.uid;

        Quaternion rot = wolf.transform.rotation;
        Vector3 pos = wolf.transform.position;

        rx = rot.x;
        ry = rot.y;
        rz = rot.z;
        rw = rot.w;

        px = pos.x;
        py = pos.y;
        pz = pos.z;

        ai = wolf.curAnimIndex;
        ct = wolf.colorType;
        ii = wolf.onlineHandler.injuredID;
        di = wolf.onlineHandler.deadID;

    }
}

public class YejiSyncData
{
    public int id;
    public float rx;
    public float ry;
    public float rz;
    public float rw;

    public float px;
    public float py;
    public float pz;

    public int ms;
    public int ii;
    public int di;

    public float asp;

    public void SetData(Yeji yeji)
    {
        // The id comes from the handler's uid.
        id = yeji.onlineHandler.uid;

        Quaternion rot = yeji.transform.rotation;
        Vector3 pos = yeji.transform.position;

        rx = rot.x;
        ry = rot.y;
        rz = rot.z;
        rw = rot.w;

        px = pos.x;
        py = pos.y;
        pz = pos.z;

        ms = yeji.onlineHandler.mirrorState;
        ii = yeji.onlineHandler.injuredID;
        asp = yeji.onlineHandler.animatroSpeed;
        // A zero uid is logged, but the snapshot is still filled.
        if (id == 0)
        {
            Debug.Log("UID未初始化");
        }

    }
}
