/*
 * Static wrappers over Unity's Debug logging that prefix each message with the context object's
 * runtime type name and print nothing unless isDebug is true.
 */
using UnityEngine;

namespace BelraLio
{
    public class ValsaNiaLogger
    {
        public static bool isDebug = false;

        public static void Log(object context, string message)
        {
            if (!isDebug)
                return;

            // A null context throws here when isDebug is true.
            Debug.Log(string.Format("[{0}] {1}", context.GetType().Name, message));
        }

        public static void LogWarning(object context, string message)
        {
            if (!isDebug)
                return;

            Debug.LogWarning(string.Format("[{0}] {1}", context.GetType().Name, message));
        }

        public static void LogError(object context, string message)
        {
            if (!isDebug)
                return;

            Debug.LogError(string.Format("[{0}] {1}", context.GetType().Name, message));
        }
    }
}
