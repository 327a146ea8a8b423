// Stand-in for Unity's MonoPInvokeCallbackAttribute (AOT): marks a static method that native code calls back through a
// delegate of the given type (needed by IL2CPP builds; .NET marshals such delegates by itself).
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
            delegateType = type;
        }

        internal Type delegateType { get; }
    }
}
