/// <summary>
/// The controller chosen in the home top bar; the value is the tab index, 0 the bow and 1 the gun.
/// The bow tab goes by several names in the code (the bow model BaShou505, Archery, AirBow and
/// Stan), all of them 0.
/// </summary>
public enum DeviceMode
{
    BaShou505 = 0,
    Gun = 1,
    Archery = BaShou505,
    AirBow = BaShou505,
    Stan = BaShou505
}
