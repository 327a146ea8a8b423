// Only using lines name this namespace (PKMatchView.cs, RoleSelectView.cs).
namespace JCEngineCore.timer
{
}
