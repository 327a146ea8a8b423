// Stand-in for the Unity engine's assertions (UnityEngine.Assertions): only using lines name this namespace; the smallest declaration that makes it exist.
namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception { }
}
