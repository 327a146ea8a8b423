// Stand-in for the Unity engine's AndroidJavaObject (UnityEngine): a Java object, with no Java behind it. Fields are plain
// state; a method call runs nothing, is kept in the object's call log and gives the Java default (null, 0, false).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private static readonly Dictionary<string, Dictionary<string, object>> s_StaticFields = new Dictionary<string, Dictionary<string, object>>();

        private readonly Dictionary<string, object> m_Fields = new Dictionary<string, object>();

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            constructorArgs = args;
        }

        internal string className { get; }

        internal object[] constructorArgs { get; }

        // Each method called on this object or its class, with its arguments, in order.
        internal List<KeyValuePair<string, object[]>> calls { get; } = new List<KeyValuePair<string, object[]>>();

        private Dictionary<string, object> staticFields
        {
            get
            {
                if (!s_StaticFields.TryGetValue(className, out Dictionary<string, object> fields))
                {
                    fields = new Dictionary<string, object>();
                    s_StaticFields[className] = fields;
                }
                return fields;
            }
        }

        private static T Read<T>(Dictionary<string, object> fields, string name)
        {
            return fields.TryGetValue(name, out object value) && value is T t ? t : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(new KeyValuePair<string, object[]>(methodName, args));
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return default(T);
        }

        public T Get<T>(string fieldName)
        {
            return Read<T>(m_Fields, fieldName);
        }

        public T GetStatic<T>(string fieldName)
        {
            return Read<T>(staticFields, fieldName);
        }

        public void SetStatic<T>(string fieldName, T val)
        {
            staticFields[fieldName] = val;
        }

        // The JNI handle of the Java object: none.
        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        public void Dispose()
        {
            calls.Clear();
        }
    }
}
