/// <summary>
/// Steps of the infrared guide: centre the aim, confirm it, done.
/// </summary>
public enum TipStep
{
    Calibrate,
    Confirm,
    Finish,
}
