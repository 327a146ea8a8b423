// Stand-in for the Unity engine's SortingLayer (UnityEngine): sorting layer names and ids. "Default" is 0; any other name
// gets the next id the first time it is asked for.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int> { { "Default", 0 } };

        public static int NameToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id))
            {
                id = s_Ids.Count;
                s_Ids[name] = id;
            }
            return id;
        }
    }
}
