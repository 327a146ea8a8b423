// Only using lines name this namespace (SettingsGameView.cs).
namespace UVCInfrared
{
}
