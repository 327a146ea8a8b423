// Stand-in for SRDebugger's SRF framework (SRF, Stompy Robot): only using lines name it (DuckHunter/GameUI.cs,
// HomeFrameView.cs, FriendView.cs, GameStartView.cs), so the namespace is declared empty.
namespace SRF
{
}
