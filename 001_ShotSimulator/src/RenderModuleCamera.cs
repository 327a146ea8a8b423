using UnityEngine;

/// <summary>
/// Camera that shows a model of the device in the calibration views. Each Load is paired with one
/// Unload; the camera lives while any view still holds it.
/// </summary>
public class RenderModuleCamera : MonoBehaviour
{
    public static RenderModuleCamera ins;
    private static int loadCount;

    /// <summary>The device model the camera looks at.</summary>
    public Transform model;
    public RenderModuleMode mode = RenderModuleMode.forCalibrateGyr;
    /// <summary>Degrees per second the model turns in the 9-axis mode.</summary>
    public float turnSpeed = 90f;

    public static void Load()
    {
        loadCount++;
        if (ins) return;
        var go = Instantiate(Resources.Load<GameObject>("Prefabs/RenderModuleCamera"));
        DontDestroyOnLoad(go);
        ins = go.GetComponent<RenderModuleCamera>();
    }

    public static void Unload()
    {
        if (loadCount > 0) loadCount--;
        if (loadCount > 0 || !ins) return;
        Destroy(ins.gameObject);
        ins = null;
    }

    public void SetMode(RenderModuleMode mode)
    {
        this.mode = mode;
        model.localRotation = Quaternion.identity;
    }

    void Update()
    {
        // The gyro is calibrated with the device at rest, the magnetometer by turning it around.
        if (mode == RenderModuleMode.forCalibrate9Axis)
        {
            model.localRotation = Quaternion.AngleAxis(turnSpeed * Time.deltaTime, Vector3.up) * model.localRotation;
        }
    }
}
