// Stand-in for the Unity engine's AndroidJavaProxy (UnityEngine): a C# object standing for a Java interface; with no Java,
// nothing calls it.
namespace UnityEngine
{
    public class AndroidJavaProxy
    {
        internal readonly string javaInterface;

        public AndroidJavaProxy(string javaInterface)
        {
            this.javaInterface = javaInterface;
        }
    }
}
