// Stand-in for Devion Games' UI Widgets (DevionGames.UIWidgets): only a using line names it (HomeFrameView.cs),
// so the namespace is declared empty.
namespace DevionGames.UIWidgets
{
}
