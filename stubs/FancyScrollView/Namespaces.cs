// Stand-in for FancyScrollView's Example06 sample (FancyScrollView.Example06, setchi): only a using line
// (HomeView.cs) names it, so the namespace is declared empty.
namespace FancyScrollView.Example06
{
}
