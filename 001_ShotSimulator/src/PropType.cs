/// <summary>
/// The kind of a shop item (PropConfig.type).
/// </summary>
public enum PropType
{
    PropScaleAim = 1,
    PropScaleShoot = 2
}
