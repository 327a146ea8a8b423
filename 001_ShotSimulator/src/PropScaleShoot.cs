/// <summary>
/// A shoot speed card: arrows fly scaleValue times as fast.
/// </summary>
public class PropScaleShoot : PropConfig
{
    public int scaleValue;

    public PropScaleShoot(int id, int scaleValue, int diamond)
    {
        this.id = id;
        type = (int)PropType.PropScaleShoot;
        iconID = id;
        this.scaleValue = scaleValue;
        name = new string[] { "101001", scaleValue.ToString() };
        detail = new string[] { "111001", scaleValue.ToString() };
        this.diamond = diamond;
    }
}
