// Stand-in for the Scratch Card asset (ScratchCardAsset): only a using line names it (FriendView.cs), so the
// namespace is declared empty.
namespace ScratchCardAsset
{
}
