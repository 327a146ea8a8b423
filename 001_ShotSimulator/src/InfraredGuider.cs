using UnityEngine;

/// <summary>
/// Guide shown to a new infrared user: aim at the screen centre and press the device's button to
/// centre the aim, then press it again to confirm. A long press centres again.
/// </summary>
public class InfraredGuider : MonoBehaviour
{
    public TipStep mTipStep = TipStep.Calibrate;
    /// <summary>The title shown while centring, and the one shown after it.</summary>
    [SerializeField] private GameObject titleCalibrate;
    [SerializeField] private GameObject titleAfterCalibration;

    /// <summary>
    /// Short press of the device button: starts the centring countdown, or after it confirms and
    /// ends the guide.
    /// </summary>
    public void onClickDevice()
    {
        if (mTipStep == TipStep.Calibrate)
        {
            if (!AutoResetView.ins) AutoResetView.onInfraredGuiderAutoResetView();
        }
        else if (mTipStep == TipStep.Confirm)
        {
            mTipStep = TipStep.Finish;
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Long press: centre the aim again, over the guide's own background.
    /// </summary>
    public void onLongClickDevice()
    {
        if (mTipStep == TipStep.Finish || AutoResetView.ins) return;
        AutoResetView.onInfraredGuiderAutoResetViewOrBg();
    }

    /// <summary>
    /// Called once the aim centre has been stored: the guide now asks for confirmation.
    /// </summary>
    public void SetTitleAfterCalibration()
    {
        if (mTipStep == TipStep.Finish) return;
        mTipStep = TipStep.Confirm;
        titleCalibrate.SetActive(false);
        titleAfterCalibration.SetActive(true);
    }
}
