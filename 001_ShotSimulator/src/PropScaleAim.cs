/// <summary>
/// A scope: while aiming, the view is magnified by level scaleValue (1 to 5).
/// </summary>
public class PropScaleAim : PropConfig
{
    public int scaleValue;

    public PropScaleAim(int id, int scaleValue, int diamond)
    {
        this.id = id;
        type = (int)PropType.PropScaleAim;
        iconID = id;
        this.scaleValue = scaleValue;
        name = new string[] { "101000", scaleValue.ToString() };
        detail = new string[] { "111000", scaleValue.ToString() };
        this.diamond = diamond;
    }
}
