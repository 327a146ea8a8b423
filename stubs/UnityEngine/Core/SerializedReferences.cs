// Stand-in for the references that Unity's scene and prefab files hold (UnityEngine, internal). The repo has no
// such files, so when a prefab or scene root is built, each serialized field (public or [SerializeField], not
// [NonSerialized]) that is still null gets a value: a GameObject, Transform or Component field gets a child
// object named after the field, carrying that component, filled the same way; a component field whose type
// already stands on the object or its parents up to the root points at that one; arrays and lists become
// empty; a [Serializable] plain class (UnityEvent...) gets a new instance, filled the same way. Value fields keep the values the code gives them. An object under a RectTransform, or whose
// component holds UI fields, gets a RectTransform, as it would under a Canvas.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedReferences
    {
        internal static void Fill(GameObject root)
        {
            FillObject(root, root);
        }

        static void FillObject(GameObject go, GameObject root)
        {
            Transform[] children = go.m_Transform.m_Children.ToArray();
            foreach (Component c in go.m_Components.ToArray()) FillComponent(c, go, root);
            foreach (Transform child in children) FillObject(child.gameObject, root);
        }

        static void FillComponent(Component c, GameObject go, GameObject root)
        {
            foreach (FieldInfo field in Object.SerializedFields(c.GetType()))
            {
                // A reference hidden from the inspector ([HideInInspector]) is one the editor cannot set: it stays null.
                if (field.GetValue(c) != null || FillPlain(c, field, 0) || field.IsDefined(typeof(HideInInspector), false)) continue;
                Type type = field.FieldType;
                if (type == typeof(GameObject))
                {
                    field.SetValue(c, NewChild(go, field.Name, go.m_Transform is RectTransform));
                }
                else if (type == typeof(Transform) || type == typeof(RectTransform))
                {
                    field.SetValue(c, NewChild(go, field.Name, type == typeof(RectTransform) || go.m_Transform is RectTransform).m_Transform);
                }
                else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
                    && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour))
                {
                    Component existing = FindOnChain(go, root, type);
                    if (existing != null)
                    {
                        field.SetValue(c, existing);
                        continue;
                    }
                    GameObject holder = NewChild(go, field.Name, go.m_Transform is RectTransform || UsesUI(type));
                    field.SetValue(c, holder.AddComponentInternal(type));
                    FillObject(holder, root);
                }
            }
        }

        // Gives a null array or list field an empty one and a null field of a [Serializable] plain class with a
        // parameterless constructor a new instance whose null fields are filled the same way, as Unity's serializer
        // never leaves those null (to its depth limit of 10). False for other fields.
        static bool FillPlain(object owner, FieldInfo field, int depth)
        {
            Type type = field.FieldType;
            if (type.IsArray)
            {
                field.SetValue(owner, Array.CreateInstance(type.GetElementType(), 0));
            }
            else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                field.SetValue(owner, (IList)Activator.CreateInstance(type));
            }
            else if (depth < 10 && type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object value = Activator.CreateInstance(type, true);
                field.SetValue(owner, value);
                foreach (FieldInfo f in Object.SerializedFields(type))
                {
                    if (f.GetValue(value) == null) FillPlain(value, f, depth + 1);
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        // Whether the class has serialized fields of UI types (UnityEngine.UI, TMPro) or a RectTransform.
        internal static bool UsesUI(Type type)
        {
            foreach (FieldInfo field in Object.SerializedFields(type))
            {
                Type t = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
                if (t == typeof(RectTransform) || (t.Namespace != null && (t.Namespace.StartsWith("UnityEngine.UI") || t.Namespace == "TMPro"))) return true;
            }
            return false;
        }

        static Component FindOnChain(GameObject go, GameObject root, Type type)
        {
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
            {
                Component found = t.m_GameObject.GetComponent(type);
                if (found != null) return found;
                if (t.m_GameObject == root) break;
            }
            return null;
        }

        static GameObject NewChild(GameObject parent, string name, bool rectTransform)
        {
            GameObject child = new GameObject(name, rectTransform);
            child.m_Transform.AttachTo(parent.m_Transform);
            return child;
        }
    }
}
