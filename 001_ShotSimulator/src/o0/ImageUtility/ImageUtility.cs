// Only a using line (zaldarel/Project/InfraredIdentification.cs) names this namespace; it holds no types.
namespace o0.ImageUtility { }
