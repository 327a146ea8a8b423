/*
 * Keeps an orientation filter that turns Acc, Gyr and Mag vectors plus a time gap into a
 * Quaternion, together with stored Acc and Mag identity values. Every call goes to the managed
 * o09AxisCSBridge while axisCSBridge is non-null, which it is from construction. Otherwise the
 * call goes to the native o09Axis library in the Windows editor, or to libSharedObjectAxis
 * everywhere else. The identity values are saved to PlayerPrefs as JSON float arrays and loaded
 * back from there. o0UIRawImageTester is a separate scrolling strip chart drawn into a RawImage
 * texture, one column per UpdateOffset.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class o09Axis
{
    [DllImport("o09Axis", EntryPoint = "Update_f")]
    static extern Quaternion Update_f(Vector3 AccOld, Vector3 GyrOld, Vector3 MagOld, long TimeGapOld);
    [DllImport("o09Axis", EntryPoint = "SetIdentity")]
    static extern void SetIdentity();
    [DllImport("o09Axis", EntryPoint = "GetGyrOld_f")]
    static extern Vector3 GetGyrOld_f();
    [DllImport("o09Axis", EntryPoint = "GetLastState_f")]
    static extern State GetLastState_f();

    [DllImport("o09Axis", EntryPoint = "GetAccIdentity_f")]
    static extern Vector3 GetAccIdentity_f();
    [DllImport("o09Axis", EntryPoint = "GetMagIdentity_f")]
    static extern Vector3 GetMagIdentity_f();
    [DllImport("o09Axis", EntryPoint = "SetAccIdentity")]
    static extern void SetAccIdentity(Vector3D value);
    [DllImport("o09Axis", EntryPoint = "SetMagIdentity")]
    static extern void SetMagIdentity(Vector3D value);
    [DllImport("libSharedObjectAxis")]
    static extern Quaternion SO_Update_f(Vector3 AccOld, Vector3 GyrOld, Vector3 MagOld, long TimeGapOld);
    [DllImport("libSharedObjectAxis")]
    static extern void SO_SetIdentity();
    [DllImport("libSharedObjectAxis")]
    static extern Vector3 SO_GetGyrOld_f();
    [DllImport("libSharedObjectAxis")]
    static extern State SO_GetLastState_f();
    [DllImport("libSharedObjectAxis")]
    static extern Vector3 SO_GetAccIdentity_f();
    [DllImport("libSharedObjectAxis")]
    static extern Vector3 SO_GetMagIdentity_f();
    [DllImport("libSharedObjectAxis")]
    static extern void SO_SetAccIdentity(Vector3D value);
    [DllImport("libSharedObjectAxis")]
    static extern void SO_SetMagIdentity(Vector3D value);

    /// <summary>
    /// Double-precision copy of a Vector3, used by every Set*Identity call; the managed bridge
    /// casts the values back to float.
    /// </summary>
    public struct Vector3D
    {
        public double x;
        public double y;
        public double z;

        public Vector3D(Vector3 v)
        {
            x = v.x;
            y = v.y;
            z = v.z;
        }
    }


    //----------------------------------------------------
    public List<o0UIRawImageTester> Tester = new List<o0UIRawImageTester>();
    public GameObject AccMesh;
    public GameObject GryMesh;
    public GameObject MagMesh;
    public List<Text> TextTester = new List<Text>();

    /// <summary>
    /// -1 means the platform has not been checked yet; IsWindows fills it in on first use.
    /// </summary>
    int platformID = -1;

    /// <summary>
    /// Created together with the object, so the native paths below run only if this field is later
    /// set to null.
    /// </summary>
    public o09AxisCSBridge axisCSBridge = new o09AxisCSBridge();

    /// <summary>
    /// The native GetLastState_f calls return this struct by value, so its field order and types
    /// define the memory layout they fill; reordering the fields changes what is read.
    /// </summary>
    public struct State
    {
        public Int32 TimeGap;
        public Vector3 Acc;
        public Vector3 AccSmooth;
        public Single AccVariance;
        public Vector3 Gyr;
        public Vector3 Mag;
        public Vector3 MagSmooth;
        public Quaternion Qua;
        public Quaternion QuaSmooth;
        public Single Variance;
    };

    public void SetIdentityAndSave()
    {
        // The identity is reset first so that the label, the mesh reset and the save all use the
        // new values. TextTester needs at least one entry, and all three meshes must be assigned.
        setIdentity();
        TextTester[0].text = "AccIdentity:" + getAccIdentity().ToString();
        AccMesh.transform.localRotation = default(Quaternion);
        MagMesh.transform.localRotation = default(Quaternion);
        GryMesh.transform.localRotation = default(Quaternion);
        SaveIdentity();
    }

    public void LoadIdentity()
    {
        try
        {
            // A missing key returns the empty default, and that identity is then left unchanged.
            string magArrayStr = PlayerPrefs.GetString("MagIdentity", "");
            if (magArrayStr.Length > 0)
            {
                // Needs at least three numbers. A shorter array or bad JSON throws and is logged
                // below; because Mag is applied before Acc, a failure on Acc leaves the new Mag in
                // place.
                float[] magArray = JsonConvert.DeserializeObject<float[]>(magArrayStr);
                setMagIdentity(new Vector3(magArray[0], magArray[1], magArray[2]));
            }
            
            string accArrayStr = PlayerPrefs.GetString("AccIdentity", "");
            if (accArrayStr.Length > 0)
            {
                float[] accArray = JsonConvert.DeserializeObject<float[]>(accArrayStr);
                setAccIdentity(new Vector3(accArray[0], accArray[1], accArray[2]));
            }
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }
    }

    void SaveIdentity()
    {
        // Reads the values back from whichever backend is active, so the saved values match the
        // ones the filter uses.
        Vector3 magIdentity = getMagIdentity();
        Vector3 accIdentity = getAccIdentity();
        PlayerPrefs.SetString("MagIdentity", JsonConvert.SerializeObject(new float[] { magIdentity.x, magIdentity.y, magIdentity.z }));
        PlayerPrefs.SetString("AccIdentity", JsonConvert.SerializeObject(new float[] { accIdentity.x, accIdentity.y, accIdentity.z }));
    }

    /// <summary>
    /// Only the Windows editor counts as Windows here; a Windows standalone player takes the
    /// libSharedObjectAxis path.
    /// </summary>
    void SetPlatformID()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            platformID = 1;
        }
        else
        {
            platformID = 2;
        }
    }

    bool IsWindows()
    {
        if (platformID == -1)
            SetPlatformID();
        return platformID == 1;
    }

    /// <summary>
    /// The same three-way choice is made by every method below: managed bridge first, then the
    /// native library chosen by platform.
    /// </summary>
    public Quaternion update(Vector3 AccOld, Vector3 GyrOld, Vector3 MagOld, long TimeGapOld)
    {
        if (axisCSBridge != null)
        {
            return axisCSBridge.Update_f(AccOld, GyrOld, MagOld, TimeGapOld);
        }
        else
        {
            if (IsWindows())
                return Update_f(AccOld, GyrOld, MagOld, TimeGapOld);
            else
                return SO_Update_f(AccOld, GyrOld, MagOld, TimeGapOld);
        }
    }

    void setIdentity()
    {
        if (axisCSBridge != null)
        {
            axisCSBridge.SetIdentity();
        }
        else
        {
            if (IsWindows())
                SetIdentity();
            else
                SO_SetIdentity();
        }
    }

    public Vector3 getGyrOld()
    {
        if (axisCSBridge != null)
        {
            return axisCSBridge.GetGyrOld_f();
        }
        else
        {
            if (IsWindows())
                return GetGyrOld_f();
            else
                return SO_GetGyrOld_f();
        }
    }

    public State getLastState()
    {
        if (axisCSBridge != null)
        {
            return axisCSBridge.GetLastState_f();
        }
        else
        {
            if (IsWindows())
                return GetLastState_f();
            else
                return SO_GetLastState_f();
        }
    }

    Vector3 getAccIdentity()
    {
        if (axisCSBridge != null)
        {
            return axisCSBridge.GetAccIdentity_f();
        }
        else
        {
            if (IsWindows())
                return GetAccIdentity_f();
            else
                return SO_GetAccIdentity_f();
        }
    }

    Vector3 getMagIdentity()
    {
        if (axisCSBridge != null)
            return axisCSBridge.GetMagIdentity_f();
        if (IsWindows())
            return GetMagIdentity_f();
        else
            return SO_GetMagIdentity_f();
    }
    /// <summary>
    /// The value is widened to Vector3D for every backend.
    /// </summary>
    void setAccIdentity(Vector3 value)
    {
        if (axisCSBridge != null)
        {
            axisCSBridge.SetAccIdentity(new Vector3D(value));
        }
        else
        {
            if (IsWindows())
                SetAccIdentity(new Vector3D(value));
            else
                SO_SetAccIdentity(new Vector3D(value));
        }
    }
    void setMagIdentity(Vector3 value)
    {
        if (axisCSBridge != null)
        {
            axisCSBridge.SetMagIdentity(new Vector3D(value));
        }
        else
        {
            if (IsWindows())
                SetMagIdentity(new Vector3D(value));
            else
                SO_SetMagIdentity(new Vector3D(value));
        }
    }
}

/// <summary>
/// Gives the managed o09AxisCS the same call names as the native exports, so o09Axis can treat both
/// alike.
/// </summary>
public class o09AxisCSBridge
{
    /// <summary>
    /// The filter state belongs to each bridge, but AccIdentity and MagIdentity are static on
    /// o09AxisCS and so shared by every bridge.
    /// </summary>
    public zaldarel.Bow.o09AxisCS o09AxisCS = new zaldarel.Bow.o09AxisCS();

    public Quaternion Update_f(Vector3 AccOld, Vector3 GyrOld, Vector3 MagOld, long TimeGapOld)
    {
        return o09AxisCS.Update(AccOld, GyrOld, MagOld, TimeGapOld);
    }

    public void SetIdentity()
    {
        o09AxisCS.SetIdentity();
    }

    public Vector3 GetGyrOld_f()
    {
        // Returns the Gyr of the last entry in States.
        return o09AxisCS.States.LastOrDefault().Gyr;
    }

    public o09Axis.State GetLastState_f()
    {
        zaldarel.Bow.o09AxisCS.State state = o09AxisCS.getLastState();
        // Copies the state field by field into the native-layout State; TimeGap goes through
        // Convert.ToInt32 and both variances are narrowed to float.
        return new o09Axis.State()
        {
            TimeGap = Convert.ToInt32(state.TimeGap),
            Acc = state.Acc,
            AccSmooth = state.AccSmooth,
            AccVariance = (float)state.AccVariance,
            Gyr = state.Gyr,
            Mag = state.Mag,
            MagSmooth = state.MagSmooth,
            Qua = state.Qua,
            QuaSmooth = state.QuaSmooth,
            Variance = (float)state.Variance
        };
    }

    public Vector3 GetAccIdentity_f()
    {
        return zaldarel.Bow.o09AxisCS.AccIdentity;
    }

    public Vector3 GetMagIdentity_f()
    {
        return zaldarel.Bow.o09AxisCS.MagIdentity;
    }

    public void SetAccIdentity(o09Axis.Vector3D value)
    {
        // Writes each component into the static field, so every o09AxisCS instance sees the new
        // value.
        zaldarel.Bow.o09AxisCS.AccIdentity.x = (float)value.x;
        zaldarel.Bow.o09AxisCS.AccIdentity.y = (float)value.y;
        zaldarel.Bow.o09AxisCS.AccIdentity.z = (float)value.z;
    }

    public void SetMagIdentity(o09Axis.Vector3D value)
    {
        zaldarel.Bow.o09AxisCS.MagIdentity.x = (float)value.x;
        zaldarel.Bow.o09AxisCS.MagIdentity.y = (float)value.y;
        zaldarel.Bow.o09AxisCS.MagIdentity.z = (float)value.z;
    }
}

public class o0UIRawImageTester : MonoBehaviour
{
    /// <summary>
    /// Every tester that wakes registers here, so UpdateAllOffset can advance all charts in one
    /// step.
    /// </summary>
    static HashSet<o0UIRawImageTester> Testers = new HashSet<o0UIRawImageTester>();
    /// <summary>
    /// Cache of single-colour arrays keyed by colour, shared by all testers so DrawLine need not
    /// build a new column array on every call.
    /// </summary>
    static Dictionary<Color, Color[]> ColorBuffer = new Dictionary<Color, Color[]>();

    UnityEngine.UI.RawImage Image;
    Texture2D Texture;
    int Offset;

    public static void UpdateAllOffset()
    {
        foreach (o0UIRawImageTester t in Testers)
            t.UpdateOffset();
    }

    void Awake()
    {
        Testers.Add(this);


        Image = GetComponent<UnityEngine.UI.RawImage>();
        // The texture size is read from the RectTransform once, in Awake; later layout changes do
        // not resize it.
        Texture = new Texture2D((int)GetComponent<RectTransform>().rect.width, (int)GetComponent<RectTransform>().rect.height);
        Image.texture = Texture;

        // Seeds a two-element red entry, which GetColorArray replaces as soon as a longer column
        // is requested.
        ColorBuffer[Color.red] = new Color[] { Color.red, Color.red };
    }

    void Update() { }

    static Color[] GetColorArray(Color color, int length)
    {
        // A cached array at least as long as requested is reused; a shorter one is removed and
        // rebuilt at the requested length.
        if (ColorBuffer.ContainsKey(color))
            if (ColorBuffer[color].Length >= length)
                return ColorBuffer[color];
            else
                ColorBuffer.Remove(color);

        Color[] colos = new Color[length];
        for (int i = 0; i < colos.Length; i++)
            colos[i] = color;
        ColorBuffer.Add(color, colos);
        return colos;
    }

    public void DrawPoint(int height, Color color)
    {
        // Clamps height to the range 0 to Texture.height before drawing in the current column.
        if (height > Texture.height)
            height = Texture.height;
        else if (height < 0)
            height = 0;

        Texture.SetPixel(Offset, height, color);
        Texture.Apply();
    }

    public void DrawLine(int height, Color color)
    {
        if (height > Texture.height)
            height = Texture.height;
        else if (height < 0)
            height = 0;

        // Fills the current column from row 0 up to height, one pixel wide.
        Texture.SetPixels(Offset, 0, 1, height, GetColorArray(color, height));
        Texture.Apply();
    }

    /// <summary>
    /// Height is a fraction of the texture height, so 0.25 on a 200-pixel texture gives row 50.
    /// </summary>
    public void DrawPoint(float height, Color color) { DrawPoint((int)(height * Texture.height), color); }

    public void DrawLine(float height, Color color) { DrawLine((int)(height * Texture.height), color); }

    public virtual void UpdateOffset()
    {
        // Moves to the next column and wraps at the width, so with width 100, Offset 99 becomes 0.
        Offset++;
        if (Offset >= Texture.width)
            Offset = 0;

        Rect uvRect = Image.uvRect;
        // Shifts the visible window so the column after Offset starts at the left edge and the
        // newest column sits at the right; with Offset 0 and width 100, uv x is 0.01.
        uvRect.x = (float)(Offset + 1f) / Texture.width;
        Image.uvRect = uvRect;

        // Paints the new column half-transparent white to full height, which clears whatever was
        // drawn there on the previous pass.
        DrawLine(1f, new Color(1, 1, 1, 0.5f));
    }
}
