// Only using lines name this namespace (PKMatchView.cs, RoleSelectView.cs, RankView.cs).
namespace VelnoVel.Example
{
}
