// Stand-in for the Unity engine's AndroidJavaClass (UnityEngine): a Java class, with no Java behind it (see AndroidJavaObject).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
