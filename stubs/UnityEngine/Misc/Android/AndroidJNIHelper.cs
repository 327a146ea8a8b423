// Stand-in for the Unity engine's AndroidJNIHelper (UnityEngine): conversions of JNI handles. With no Java there is no
// array behind any handle, so a conversion gives the default (null).
using System;

namespace UnityEngine
{
    public static class AndroidJNIHelper
    {
        public static ArrayType ConvertFromJNIArray<ArrayType>(IntPtr array)
        {
            return default(ArrayType);
        }
    }
}
