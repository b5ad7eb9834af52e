// Stand-in for UnityEngine: Resources (text assets from the Resources folder, prefabs from their descriptions or as templates, placeholder art)
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExts = { ".json", ".txt", ".bytes" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            // A path with no asset does not give null here as it does in Unity's Resources.Load:
            // Make builds a text asset, a prefab from its description, a template GameObject or a
            // blank instance instead, and null comes back only for cases such as a text type with
            // no file or an abstract type.
            var asset = Make(path, type);
            if (asset != null) cache[key] = asset;
            return asset;
        }

        static Object Make(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
            {
                string file = TextFile(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string description = PrefabDescription.FileOf(path);
                var go = description != null ? PrefabDescription.Build(description, name) : Template(name, type);
                return type == typeof(Object) || type == typeof(GameObject) ? go : go.GetComponent(type);
            }
            if (type.IsAbstract) return null;
            var obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Blank(type);
            obj.name = name;
            return obj;
        }

        // placeholder art: the simplest constructor, with default arguments
        static object Blank(Type type)
        {
            ConstructorInfo best = null;
            foreach (var c in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
            try
            {
                if (best != null)
                    return best.Invoke(Array.ConvertAll(best.GetParameters(), p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null));
            }
            catch (TargetInvocationException) { }
            return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        static string TextFile(string path)
        {
            string b = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var e in textExts) if (File.Exists(b + e)) return b + e;
            return null;
        }

        /// <summary>
        /// Unlike Unity, where a loaded prefab is a stored asset, a template here is a new
        /// GameObject named after the path's last part, given the component whose simple name
        /// matches that part, plus the asked component type.
        /// </summary>
        static GameObject Template(string name, Type asked)
        {
            bool was = Engine.buildingTemplate;
            Engine.buildingTemplate = true;
            try
            {
                var go = new GameObject(name);
                var t = FindComponentType(name, asked);
                if (t != null && IsUiScript(t)) go.AddComponent<RectTransform>();
                if (t != null) go.AddComponent(t);
                if (typeof(Component).IsAssignableFrom(asked) && !asked.IsAbstract && go.GetComponent(asked) == null) go.AddComponent(asked);
                return go;
            }
            finally { Engine.buildingTemplate = was; }
        }

        // a script that keeps a RectTransform or UI parts lives on a UI object, as its prefab did
        static bool IsUiScript(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(RectTransform).IsAssignableFrom(f.FieldType) || f.FieldType.Namespace == "UnityEngine.UI") return true;
            return false;
        }

        static Dictionary<string, List<Type>> componentTypes;
        static int indexedAssemblies;

        // the Component type of that simple name: one of the asked type first, then one in the global namespace
        internal static Type FindComponentType(string name, Type asked)
        {
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            if (componentTypes == null || asms.Length != indexedAssemblies)
            {
                componentTypes = new Dictionary<string, List<Type>>();
                indexedAssemblies = asms.Length;
                foreach (var asm in asms)
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var t in types)
                    {
                        if (t == null || t.IsAbstract || t.IsGenericTypeDefinition || !typeof(Component).IsAssignableFrom(t)) continue;
                        if (!componentTypes.TryGetValue(t.Name, out var l)) componentTypes[t.Name] = l = new List<Type>();
                        l.Add(t);
                    }
                }
            }
            Type best = null;
            int bestRank = -1;
            if (componentTypes.TryGetValue(name, out var found))
                foreach (var t in found)
                {
                    int rank = (asked.IsAssignableFrom(t) ? 2 : 0) + (t.Namespace == null ? 1 : 0);
                    if (rank > bestRank) { best = t; bestRank = rank; }
                }
            return best;
        }

        internal static void Clear() { cache.Clear(); }
    }
}
