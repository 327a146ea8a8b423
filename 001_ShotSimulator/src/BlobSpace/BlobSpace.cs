// Only a using line (VirtualMouse.cs) names this namespace; it holds no types.
namespace BlobSpace { }
