// Only a using line names this namespace (GameStartView.cs).
namespace VelnoVel.Localization
{
}
