/// <summary>
/// The operating company the build is made for (CommonConfig.OP).
/// </summary>
public enum OperatingPlatform
{
    A,
    B,
    C
}
