// Stand-in for UnityEngine: GameObject (components, active state, tag/layer, finding)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isTemplate;
        internal bool dontDestroy;
        internal Transform transformValue;
        string tagValue = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isTemplate = Engine.buildingTemplate;
            transformValue = new Transform();
            Attach(transformValue);
            if (!isTemplate) Engine.objects.Add(this);
            foreach (var t in components) AddComponent(t);
        }

        internal void Attach(Component c)
        {
            c.gameObjectValue = this;
            components.Add(c);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string becomes the tag and null becomes Untagged; Unity throws for a tag not defined
        /// in the Tag Manager.
        /// </summary>
        public string tag { get { return tagValue; } set { tagValue = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return tagValue == tag; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && !destroyed && (transformValue.parentValue == null || transformValue.parentValue.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            activeSelfValue = value;
            Engine.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // A destroyed object gives null here, where Unity throws a MissingReferenceException.
            if (destroyed) return null;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("Cannot add component of type " + type.Name + " to " + name);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && req != type && !req.IsAbstract && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(transformValue)) return transformValue;
                var nt = (Transform)Activator.CreateInstance(type, true);
                nt.CopyFrom(transformValue);
                components[components.IndexOf(transformValue)] = nt;
                nt.gameObjectValue = this;
                transformValue.destroyed = true;
                transformValue = nt;
                return nt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is MonoBehaviour) Cloner.FillSerialized(c);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>() { return Collect<T>(false, false, true, false); }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var a = Collect<T>(true, false, includeInactive, true);
            return a.Length > 0 ? a[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Collect<T>(true, false, includeInactive, false); }
        public T GetComponentInParent<T>()
        {
            var a = Collect<T>(false, true, false, true);
            return a.Length > 0 ? a[0] : default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return Collect<T>(false, true, includeInactive, false); }

        T[] Collect<T>(bool down, bool up, bool includeInactive, bool first)
        {
            var result = new List<T>();
            CollectInto(result, down, up, includeInactive, first);
            return result.ToArray();
        }

        void CollectInto<T>(List<T> result, bool down, bool up, bool includeInactive, bool first)
        {
            if (first && result.Count > 0) return;
            if (includeInactive || (isTemplate ? activeSelfValue : activeInHierarchy))
                foreach (var c in components)
                    if (!c.destroyed && c is T t) { result.Add(t); if (first) return; }
            if (down)
                foreach (var ch in transformValue.children.ToArray())
                    ch.gameObject.CollectInto(result, true, false, includeInactive, first);
            if (up && transformValue.parentValue != null)
                transformValue.parentValue.gameObject.CollectInto(result, false, true, includeInactive, first);
        }

        /// <summary>
        /// Only this overload exists here; Unity also offers SendMessage with just a name, with a
        /// name and value, or with a name and options.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rootOnly = name.StartsWith("/");
            string n = name.TrimStart('/');
            int i = n.IndexOf('/');
            string first = i < 0 ? n : n.Substring(0, i);
            foreach (var go in Engine.objects.ToArray())
            {
                if (go.destroyed || go.name != first || rootOnly && go.transformValue.parentValue != null) continue;
                var t = i < 0 ? go.transformValue : go.transformValue.Find(n.Substring(i + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
