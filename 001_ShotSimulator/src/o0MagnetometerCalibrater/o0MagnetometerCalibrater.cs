// Only using lines name this namespace (HomeMgr.cs, WildAttack/GameMananger.cs).
namespace o0MagnetometerCalibrater
{
}
