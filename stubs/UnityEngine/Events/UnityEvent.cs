// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with listeners that really run, and the calls set in
// the inspector (a prefab description's "calls": a public method without arguments of a component on the target object)
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string method;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> listeners = new List<Delegate>();
        [SerializeField] List<PersistentCall> calls = new List<PersistentCall>();

        protected void Add(Delegate d)
        {
            if (d != null) listeners.Add(d);
        }

        protected void Remove(Delegate d)
        {
            listeners.RemoveAll(l => l.Equals(d));
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        // the inspector's calls run after the listeners added in code, and RemoveAllListeners leaves them
        protected void InvokePersistent()
        {
            foreach (PersistentCall call in calls.ToArray())
                foreach (Component c in call.target.GetComponents<Component>())
                {
                    MethodInfo m = c.GetType().GetMethod(call.method, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                    if (m == null) continue;
                    ((Action)Delegate.CreateDelegate(typeof(Action), c, m))();
                    break;
                }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke()
        {
            foreach (UnityAction a in listeners.ToArray()) a();
            InvokePersistent();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
            InvokePersistent();
        }
    }
}
