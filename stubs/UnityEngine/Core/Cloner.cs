// Stand-in for UnityEngine: Instantiate (copies an object tree, its components and their serialized fields)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null) return CloneAsset(original, map);

            GameObject root;
            bool was = Engine.buildingTemplate;
            Engine.buildingTemplate = true;
            try
            {
                root = CloneTree(srcGo, map);
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyComponent(c, (Component)pair.Value, map);
                    else if (pair.Key is Transform t && t.GetType() != typeof(Transform)) CopyFields(t, pair.Value, map, false);
                root.name = srcGo.name + "(Clone)";
                if (parent != null) root.transformValue.SetParent(parent, false);
                if (pos.HasValue)
                {
                    root.transformValue.position = pos.Value;
                    root.transformValue.rotation = rot.Value;
                }
            }
            finally { Engine.buildingTemplate = was; }

            var tree = new List<GameObject>();
            Engine.Subtree(root, tree);
            foreach (var go in tree)
            {
                go.isTemplate = false;
                if (parent != null && parent.gameObject.dontDestroy) go.dontDestroy = true;
                Engine.objects.Add(go);
                foreach (var c in go.components) if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            }
            Engine.RefreshTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.activeSelfValue = src.activeSelfValue;
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            var st = src.transformValue;
            var t = st.GetType() == typeof(Transform) ? go.transformValue : (Transform)go.AddComponent(st.GetType());
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component nc;
                if (c is MonoBehaviour)
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    ((Behaviour)nc).enabledValue = ((Behaviour)c).enabledValue;
                }
                else nc = (Component)c.CloneShallow();
                go.Attach(nc);
                map[c] = nc;
            }
            foreach (var ch in st.children)
            {
                var cg = CloneTree(ch.gameObject, map);
                cg.transformValue.parentValue = t;
                t.children.Add(cg.transformValue);
            }
            return go;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            // Components that are not scripts get every declared field copied, not only the
            // serialized ones.
            if (src is MonoBehaviour) CopyFields(src, dst, map, true);
            else CopyFields(src, dst, map, false);
        }

        static Object CloneAsset(Object original, Dictionary<object, object> map)
        {
            Object copy;
            if (original is ScriptableObject)
            {
                copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, true);
                copy.name = original.name + "(Clone)";
                Messages.Call(copy, "Awake", null);
                Messages.Call(copy, "OnEnable", null);
                return copy;
            }
            copy = original.CloneShallow();
            CopyFields(original, copy, map, false);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static bool IsStop(Type t)
        {
            return t == null || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var f)) return f;
            var l = new List<FieldInfo>();
            for (var t = type; !IsStop(t); t = t.BaseType)
                foreach (var fi in t.GetFields(Flags)) if (!fi.IsLiteral) l.Add(fi);
            return fieldCache[type] = l.ToArray();
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        /// <summary>
        /// Unlike Unity, which does not serialize jagged arrays or nested containers, this stub
        /// counts an array or List of arrays or Lists as serialized.
        /// </summary>
        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType) return false;
            // Any struct counts as serialized here, while Unity serializes a custom struct only
            // when it carries [Serializable].
            return t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        // Unity's serializer never leaves a serialized array, list, string or serializable class null
        internal static void FillSerialized(object o, int depth = 0)
        {
            // This stub stops filling at nesting depth 7, while Unity's serialization depth limit
            // is 10 levels.
            foreach (var f in Fields(o.GetType()))
            {
                if (!IsSerialized(f) || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                object v = f.GetValue(o);
                Type t = f.FieldType;
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (depth < 7 && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
                    else continue;
                }
                else if (!t.IsValueType || t.IsPrimitive || t.IsEnum || depth >= 7) continue;
                if (!t.IsArray && t != typeof(string) && !(v is IList)) FillSerialized(v, depth + 1);
                f.SetValue(o, v);
            }
        }

        // serialized: Unity's rule for scripts (serialized fields, deep copies); otherwise every field, collections copied
        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool serialized, int depth = 0)
        {
            foreach (var f in Fields(src.GetType()))
            {
                if (serialized && !IsSerialized(f)) continue;
                f.SetValue(dst, CopyValue(f.GetValue(src), map, serialized, depth));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, bool serialized, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, serialized, depth + 1), i);
                return na;
            }
            var t = v.GetType();
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CopyValue(e, map, serialized, depth + 1));
                return nl;
            }
            if (!serialized)
            {
                if (v is ICollection && !t.IsValueType)
                {
                    try { return Activator.CreateInstance(t, v); }
                    catch (Exception) { return v; }
                }
                return v;
            }
            // Past depth 7 the object is returned as it is, so it is shared with the original,
            // while Unity's serializer limit is 10 levels.
            if (t.IsValueType || depth > 7) return v;
            object copy;
            try { copy = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, true, depth + 1);
            return copy;
        }
    }
}
