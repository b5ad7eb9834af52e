// Stand-in for UnityEngine: Object (identity, destroyed-is-null, Instantiate, Destroy, Find)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string _name;
        internal bool destroyed;
        internal bool destroyQueued;

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : _name ?? ""; }
            set { if (this is Component c && c.gameObject != null) c.gameObject.name = value; else _name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return id; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsAlive(Object o) { return (object)o != null && !o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool la = IsAlive(a), lb = IsAlive(b);
            if (!la || !lb) return la == lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return IsAlive(o); }

        internal Object CloneShallow()
        {
            var c = (Object)MemberwiseClone();
            c.id = ++nextId;
            c.destroyed = c.destroyQueued = false;
            return c;
        }

        /// <summary>
        /// Unity also has Instantiate(original, parent, instantiateInWorldSpace), which this stub
        /// lacks.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, null, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Cloner.Instantiate(original, parent, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.QueueDestroy(obj, t);
        }
        /// <summary>
        /// Only one form exists here; Unity also has DestroyImmediate(obj, allowDestroyingAssets)
        /// and refuses to destroy assets without it, while this stub makes no asset check.
        /// </summary>
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && go.transform.parent != null) Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else if (go != null) go.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = Engine.FindObjects(typeof(T), false);
            var r = new T[list.Count];
            for (int i = 0; i < r.Length; i++) r[i] = (T)list[i];
            return r;
        }
        public static Object FindObjectOfType(Type type)
        {
            var list = Engine.FindObjects(type, true);
            return list.Count > 0 ? list[0] : null;
        }
    }
}
