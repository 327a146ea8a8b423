// Stand-in for the SimpleJSON parser (SimpleJSON): only a using line names it (HomeFrameView.cs), so the
// namespace is declared empty.
namespace SimpleJSON
{
}
