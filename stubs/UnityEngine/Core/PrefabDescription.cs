// Stand-in for UnityEngine: a prefab as Unity serialized it, built from its description src/Resources/<path>.prefab.json
// (objects, their components and inspector values; "#A/B" names an object of the prefab, "@path" a Resources asset)
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabDescription
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        internal static string FileOf(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab.json");
            return File.Exists(file) ? file : null;
        }

        internal static GameObject Build(string file, string name)
        {
            bool was = Engine.buildingTemplate;
            Engine.buildingTemplate = true;
            try
            {
                using (var doc = JsonDocument.Parse(File.ReadAllText(file), options))
                {
                    var values = new List<KeyValuePair<Component, JsonElement>>();
                    var root = Node(doc.RootElement, name, null, values);
                    foreach (var pair in values) SetMembers(pair.Key, pair.Value, root, file);
                    return root;
                }
            }
            finally { Engine.buildingTemplate = was; }
        }

        static GameObject Node(JsonElement e, string name, Transform parent, List<KeyValuePair<Component, JsonElement>> values)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : name);
            if (e.TryGetProperty("active", out var a)) go.activeSelfValue = a.GetBoolean();
            if (e.TryGetProperty("layer", out var l)) go.layer = l.GetInt32();
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (parent != null)
            {
                go.transformValue.parentValue = parent;
                parent.children.Add(go.transformValue);
            }
            var claimed = new List<Component>();
            if (e.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    var type = Resources.FindComponentType(typeName, typeof(Component));
                    if (type == null) throw new InvalidOperationException("Prefab " + go.name + ": no component type " + typeName);
                    // one that a RequireComponent already added stands for the entry
                    Component comp = null;
                    foreach (var have in go.components)
                        if (have.GetType() == type && !claimed.Contains(have)) { comp = have; break; }
                    comp = comp ?? go.AddComponent(type);
                    claimed.Add(comp);
                    values.Add(new KeyValuePair<Component, JsonElement>(comp, c));
                }
            var t = go.transformValue;
            if (e.TryGetProperty("position", out var p)) t.localPosition = (Vector3)Value(p, typeof(Vector3), null, null);
            if (e.TryGetProperty("rotation", out var r)) t.localRotation = (Quaternion)Value(r, typeof(Quaternion), null, null);
            if (e.TryGetProperty("scale", out var s)) t.localScale = (Vector3)Value(s, typeof(Vector3), null, null);
            if (e.TryGetProperty("children", out var children))
                foreach (var ch in children.EnumerateArray()) Node(ch, "GameObject", t, values);
            return go;
        }

        static void SetMembers(object target, JsonElement e, GameObject root, string file)
        {
            foreach (var m in e.EnumerateObject())
            {
                if (m.Name == "type" && target is Component) continue;
                if (!SetMember(target, m.Name, m.Value, root))
                    throw new InvalidOperationException(Path.GetFileName(file) + ": " + target.GetType().Name + " has no field " + m.Name);
            }
        }

        /// <summary>
        /// Sets any field, public or not, and any writable property whose name matches; Unity's
        /// serializer fills only public or [SerializeField] fields and never calls property
        /// setters.
        /// </summary>
        static bool SetMember(object target, string name, JsonElement v, GameObject root)
        {
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                var f = t.GetField(name, Flags);
                if (f != null)
                {
                    f.SetValue(target, Value(v, f.FieldType, root, f.GetValue(target)));
                    return true;
                }
                var p = t.GetProperty(name, Flags);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Value(v, p.PropertyType, root, p.CanRead ? p.GetValue(target) : null));
                    return true;
                }
            }
            return false;
        }

        static float F(JsonElement a, int i) { return i < a.GetArrayLength() ? a[i].GetSingle() : 0f; }

        static object Value(JsonElement v, Type t, GameObject root, object current)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(v.GetDouble(), t);
            if (t == typeof(LayerMask)) return (LayerMask)v.GetInt32();
            if (t == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
            if (t == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
            if (t == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
            if (t == typeof(Quaternion)) return Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
            if (t == typeof(Color)) return new Color(F(v, 0), F(v, 1), F(v, 2), v.GetArrayLength() > 3 ? F(v, 3) : 1f);
            if (t == typeof(Mesh) && v.ValueKind == JsonValueKind.Object)
            {
                var mesh = new Mesh();
                SetMembers(mesh, v, root, "mesh");
                return mesh;
            }
            if (typeof(Object).IsAssignableFrom(t)) return Reference(v.GetString(), t, root);
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var arr = Array.CreateInstance(et, v.GetArrayLength());
                int i = 0;
                foreach (var item in v.EnumerateArray()) arr.SetValue(Value(item, et, root, null), i++);
                return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in v.EnumerateArray()) list.Add(Value(item, et, root, null));
                return list;
            }
            // a [Serializable] class or struct: its fields by name, over what it holds already
            object o = current;
            if (o == null)
            {
                try { o = Activator.CreateInstance(t, true); }
                catch (MissingMethodException) { o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            }
            SetMembers(o, v, root, t.Name);
            return o;
        }

        static object Reference(string s, Type t, GameObject root)
        {
            if (string.IsNullOrEmpty(s)) return null;
            if (s.StartsWith("@")) return Resources.Load(s.Substring(1), t == typeof(Object) ? typeof(GameObject) : t);
            if (!s.StartsWith("#")) throw new InvalidOperationException("Prefab " + root.name + ": a reference starts with # or @: " + s);
            // A reference inside the prefab is resolved by name path through Transform.Find, so of
            // two siblings with the same name it reaches only the one Find returns; Unity's
            // serialized references name the exact object by file ID.
            var tr = s.Length == 1 ? root.transformValue : root.transformValue.Find(s.Substring(1));
            if (tr == null) throw new InvalidOperationException("Prefab " + root.name + ": no object " + s);
            if (t == typeof(GameObject) || t == typeof(Object)) return tr.gameObject;
            var c = tr.gameObject.GetComponent(t);
            if (c == null) throw new InvalidOperationException("Prefab " + root.name + ": " + s + " holds no " + t.Name);
            return c;
        }
    }
}
