// Stand-in for the Unity engine's SystemInfo (UnityEngine): facts about the machine the player runs on.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // A PC has no model name of its own here: the machine's name stands for it.
        public static string deviceModel
        {
            get { return Environment.MachineName; }
        }
    }
}
