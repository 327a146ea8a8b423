using System;
using System.Collections;
using UnityEngine;
using VelnoVel;
using zaldarel.Bow;
using zaldarel.IMU;

/// <summary>
/// Runs one of the zaldarel.Bow attitude filters on the aim device's IMU frames and hands each
/// attitude on: to AimHandler.SetNewRotation in the app, to AimHandler_SDK in the SDK. The subclass
/// owns the filter and its pre-processor; this class keeps the recentring, the calibration flow and
/// the calibration record (the pre-processor as AttitudeJson).
/// </summary>
public abstract class AxisBaseHandler
{
    /// <summary>
    /// A shot shakes the module: the last ShotTrackBack frames are filtered again and the next
    /// ShotShakeFrame frames take the accelerometer with ShotAccVariance, i.e. nearly ignore it.
    /// </summary>
    protected const int ShotTrackBack = 20, ShotShakeFrame = 20, ShotAccVariance = 1000;

    protected static readonly AttitudeJson Json = new AttitudeJson();

    readonly Action<zaldarel.Geometry.Quaternion> onRotation;
    readonly Action onGyrSample;
    readonly Action<string> saveRecord;
    Quaternion identity = Quaternion.identity;
    Quaternion last = Quaternion.identity;

    /// <summary>
    /// The app's handler: attitudes go to AimHandler.SetNewRotation, every frame taken while the
    /// gyroscope calibrates counts in gyrCalibrateCompleteCount, and records are saved through
    /// UserComp under the device's MAC.
    /// </summary>
    protected AxisBaseHandler(AimHandler aimHandler)
        : this(aimHandler.SetNewRotation, () => aimHandler.gyrCalibrateCompleteCount++, record => Singleton<UserComp>.Instance.saveCalibrateRecord(record))
    {
    }

    protected AxisBaseHandler(Action<zaldarel.Geometry.Quaternion> onRotation, Action onGyrSample, Action<string> saveRecord)
    {
        this.onRotation = onRotation;
        this.onGyrSample = onGyrSample;
        this.saveRecord = saveRecord;
    }

    /// <summary>
    /// Runs one frame through the filter and returns its attitude.
    /// </summary>
    protected abstract zaldarel.Geometry.Quaternion Fuse(byte[] bytes);

    protected abstract bool GyrCalibrate { get; set; }

    protected abstract MagnetometerAutoCalibrater MagCalibrater { get; set; }

    /// <summary>
    /// The calibration record: the pre-processor as JSON; setting it restores the pre-processor.
    /// </summary>
    protected abstract string Record { get; set; }

    /// <summary>
    /// Starts a fresh filter; the calibration is kept.
    /// </summary>
    public abstract void Init();

    public abstract void NotifyAxisOnShot();

    /// <summary>
    /// Applies a gyroscope mean (a MeanMaintainer as AttitudeJson); empty means none.
    /// </summary>
    public abstract void InitGyr(string record);

    public abstract void ResetGyr();

    public abstract bool IsGyrCompleted();

    public void Update(byte[] bytes)
    {
        last = Fuse(bytes).ToUnityQuaternion();
        if (GyrCalibrate) onGyrSample();
        onRotation((identity * last).Too0Quaternion());
    }

    /// <summary>
    /// Makes the current attitude the forward one.
    /// </summary>
    public void DoIdentity()
    {
        identity = Quaternion.Inverse(last);
        onRotation(zaldarel.Geometry.Quaternion.Identity);
    }

    public void CalibrateGyr(bool calibration)
    {
        GyrCalibrate = calibration;
    }

    /// <summary>
    /// Applies a magnetometer calibration (a MagnetometerAutoCalibrater as AttitudeJson); empty
    /// means none.
    /// </summary>
    public void InitMag(string record)
    {
        if (!string.IsNullOrEmpty(record)) MagCalibrater = Json.Parse<MagnetometerAutoCalibrater>(record);
    }

    public void ResetMag()
    {
        MagCalibrater = new MagnetometerAutoCalibrater();
    }

    /// <summary>
    /// Takes the magnetometer fit as it stands, however poor, as complete and stops refitting.
    /// </summary>
    public void ApplyImpreciseMag()
    {
        MagnetometerAutoCalibrater mag = MagCalibrater;
        if (mag.EllipsoidFitting == null) return;
        mag.CompleteVarianceThreshold = double.MaxValue;
        mag.Lock = true;
    }

    public bool IsMagCompleted()
    {
        return MagCalibrater.Complete;
    }

    public IEnumerator SaveGyr()
    {
        saveRecord(Record);
        yield break;
    }

    public IEnumerator SaveMag()
    {
        saveRecord(Record);
        yield break;
    }

    public void ResumeCalibrateRecord(string record)
    {
        Record = record;
    }
}
