// Stand-in for the Unity engine's Resources (UnityEngine): assets by path under EngineHost.AssetsFolder/Resources.
// A GameObject (or component) path gives a prefab named after the last path segment, carrying the project
// MonoBehaviour of that name when one exists (the one in the namespace that the path's first folder names, else the
// one with no namespace) and what EngineHost.RegisterPrefab gives that path, or else that name, with its
// serialized references filled (a RectTransform root when that class holds UI fields). A TextAsset is the
// file of that name (any extension), null where none exists. A ScriptableObject is a .json file of its
// serialized fields ("m_Script" may name a subclass). Other assets (Sprite, Texture2D, AudioClip, Material,
// Shader, Font...) are blank objects made by their parameterless constructor. Each path loads once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_ProjectTypes = new Dictionary<string, Type>();

        static string Root { get { return Path.Combine(EngineHost.AssetsFolder, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string key = type.FullName + ":" + path;
            if (s_Loaded.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = LoadNew(path, type);
            if (asset != null) s_Loaded[key] = asset;
            return asset;
        }

        static Object LoadNew(string path, Type type)
        {
            string file = FindFile(path);
            string name = Path.GetFileName(path.TrimEnd('/'));
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
            {
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return file == null ? null : LoadScriptableObject(file, type);
            }
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                return Prefab(path, name, null);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return Prefab(path, name, type).GetComponent(type);
            }
            Object blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        static GameObject Prefab(string path, string name, Type component)
        {
            string key = typeof(GameObject).FullName + ":" + path;
            GameObject prefab = s_Loaded.TryGetValue(key, out Object cached) ? cached as GameObject : null;
            PlayerLoop.s_Building++;
            try
            {
                if (prefab == null)
                {
                    Type project = ProjectType(name, path.Split('/')[0]);
                    prefab = new GameObject(name, project != null && SerializedReferences.UsesUI(project));
                    prefab.m_IsPrefab = true;
                    if (project != null) prefab.AddComponentInternal(project);
                    if (EngineHost.s_Prefabs.TryGetValue(path, out Action<GameObject> build) || EngineHost.s_Prefabs.TryGetValue(name, out build)) build(prefab);
                    s_Loaded[key] = prefab;
                }
                if (component != null && prefab.GetComponent(component) == null) prefab.AddComponentInternal(component);
                SerializedReferences.Fill(prefab);
            }
            finally
            {
                PlayerLoop.s_Building--;
            }
            return prefab;
        }

        // The project's MonoBehaviour class of that simple name, from the loaded assemblies: the one in that namespace,
        // else the one with no namespace, else any.
        static Type ProjectType(string name, string space)
        {
            if (s_ProjectTypes.TryGetValue(space + "/" + name, out Type found)) return found;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly == typeof(Object).Assembly || assembly.IsDynamic) continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (Type t in types)
                {
                    if (t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && (found == null || t.Namespace == null && found.Namespace != space || t.Namespace == space)) found = t;
                }
            }
            s_ProjectTypes[space + "/" + name] = found;
            return found;
        }

        static string FindFile(string path)
        {
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            string stem = Path.GetFileName(full);
            foreach (string f in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
            }
            return null;
        }

        static Object LoadScriptableObject(string file, Type type)
        {
            JObject json = JObject.Parse(File.ReadAllText(file));
            string script = (string)json["m_Script"];
            Type concrete = script == null ? type : JsonUtility.ScriptClass(script, type);
            if (concrete == null || concrete.IsAbstract) return null;
            ScriptableObject so = ScriptableObject.CreateInstance(concrete);
            JsonUtility.FromJsonOverwrite(json.ToString(), so);
            so.name = Path.GetFileNameWithoutExtension(file);
            return so;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return found.ToArray();
            foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                if (file.EndsWith(".meta")) continue;
                string relative = Path.GetRelativePath(Root, file).Replace('\\', '/');
                relative = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                if (Load(relative, typeof(T)) is T asset) found.Add(asset);
            }
            return found.ToArray();
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(path, typeof(T)); }

        // Nothing stays loaded that the garbage collector does not free, so the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation(op => true);
        }
    }
}
