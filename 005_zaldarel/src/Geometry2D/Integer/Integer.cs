// Only a using line (001 ScreenIdentification.cs) names this namespace; it holds no types.
namespace zaldarel.Geometry2D.Integer { }
