/// <summary>
/// An item the player owns, and whether it is equipped.
/// </summary>
public class PropInfo
{
    public PropConfig config;
    public bool inuse;
}
