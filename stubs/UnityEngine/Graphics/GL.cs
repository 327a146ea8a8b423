// Stand-in for the Unity engine's GL (UnityEngine): IssuePluginEvent calls a native plugin's render event function, as the
// render thread would.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class GL
    {
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void RenderEvent(int eventID);

        public static void IssuePluginEvent(IntPtr callback, int eventID)
        {
            Marshal.GetDelegateForFunctionPointer<RenderEvent>(callback)(eventID);
        }
    }
}
