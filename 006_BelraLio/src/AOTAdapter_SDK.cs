using System.Runtime.CompilerServices;
using UnityEngine;

namespace BelraLio
{
    /// <summary>
    /// The SDK's hold on the vector operators of zaldarel.Num: its static constructor runs the app's
    /// AOTAdapter registration, and Preserve keeps both from being stripped.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class AOTAdapter_SDK : MonoBehaviour
    {
        static AOTAdapter_SDK()
        {
            RuntimeHelpers.RunClassConstructor(typeof(AOTAdapter).TypeHandle);
        }
    }
}
