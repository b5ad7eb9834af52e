// Stand-in for StrangeIoC: signals (Signal, Signal<T1> .. Signal<T1,T2,T3,T4>) and their base
using System;
using strange.extensions.signal.api;

namespace strange.extensions.signal.api
{
    /// <summary>
    /// StrangeIoC's IBaseSignal also declares Dispatch(object[]), AddOnce and GetTypes, and its
    /// BaseSignal keeps one-shot untyped listeners; this stub keeps only adding and removing one
    /// untyped listener list.
    /// </summary>
    public interface IBaseSignal
    {
        void AddListener(Action<IBaseSignal, object[]> callback);
        void RemoveListener(Action<IBaseSignal, object[]> callback);
    }
}

namespace strange.extensions.signal.impl
{
    // The untyped side that the command binder listens to; it hears every dispatch after the typed listeners.
    public class BaseSignal : IBaseSignal
    {
        Action<IBaseSignal, object[]> baseListener;

        void IBaseSignal.AddListener(Action<IBaseSignal, object[]> callback)
        {
            baseListener = Add(baseListener, callback);
        }

        void IBaseSignal.RemoveListener(Action<IBaseSignal, object[]> callback)
        {
            baseListener -= callback;
        }

        /// <summary>
        /// This stub makes the untyped dispatch protected, so only the typed Dispatch methods reach
        /// the untyped listeners, while StrangeIoC's BaseSignal has a public Dispatch(object[]).
        /// </summary>
        protected void DispatchBase(params object[] args)
        {
            baseListener?.Invoke(this, args);
        }

        protected static T Add<T>(T list, T callback) where T : Delegate
        {
            if (callback == null || (list != null && Array.IndexOf(list.GetInvocationList(), callback) >= 0))
            {
                return list;
            }
            return (T)Delegate.Combine(list, callback);
        }
    }

    public class Signal : BaseSignal
    {
        Action listener, once;

        public void AddListener(Action callback)
        {
            listener = Add(listener, callback);
        }

        public void AddOnce(Action callback)
        {
            once = Add(once, callback);
        }

        public void RemoveListener(Action callback)
        {
            listener -= callback;
            once -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            once = null;
        }

        public void Dispatch()
        {
            Action o = once;
            once = null;
            listener?.Invoke();
            o?.Invoke();
            DispatchBase(new object[0]);
        }
    }

    public class Signal<T1> : BaseSignal
    {
        Action<T1> listener, once;

        public void AddListener(Action<T1> callback)
        {
            listener = Add(listener, callback);
        }

        public void AddOnce(Action<T1> callback)
        {
            once = Add(once, callback);
        }

        public void RemoveListener(Action<T1> callback)
        {
            listener -= callback;
            once -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            once = null;
        }

        public void Dispatch(T1 type1)
        {
            Action<T1> o = once;
            once = null;
            listener?.Invoke(type1);
            o?.Invoke(type1);
            DispatchBase(type1);
        }
    }

    public class Signal<T1, T2> : BaseSignal
    {
        Action<T1, T2> listener, once;

        public void AddListener(Action<T1, T2> callback)
        {
            listener = Add(listener, callback);
        }

        public void AddOnce(Action<T1, T2> callback)
        {
            once = Add(once, callback);
        }

        public void RemoveListener(Action<T1, T2> callback)
        {
            listener -= callback;
            once -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            once = null;
        }

        public void Dispatch(T1 type1, T2 type2)
        {
            Action<T1, T2> o = once;
            once = null;
            listener?.Invoke(type1, type2);
            o?.Invoke(type1, type2);
            DispatchBase(type1, type2);
        }
    }

    public class Signal<T1, T2, T3> : BaseSignal
    {
        Action<T1, T2, T3> listener, once;

        public void AddListener(Action<T1, T2, T3> callback)
        {
            listener = Add(listener, callback);
        }

        public void AddOnce(Action<T1, T2, T3> callback)
        {
            once = Add(once, callback);
        }

        public void RemoveListener(Action<T1, T2, T3> callback)
        {
            listener -= callback;
            once -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            once = null;
        }

        public void Dispatch(T1 type1, T2 type2, T3 type3)
        {
            Action<T1, T2, T3> o = once;
            once = null;
            listener?.Invoke(type1, type2, type3);
            o?.Invoke(type1, type2, type3);
            DispatchBase(type1, type2, type3);
        }
    }

    public class Signal<T1, T2, T3, T4> : BaseSignal
    {
        Action<T1, T2, T3, T4> listener, once;

        public void AddListener(Action<T1, T2, T3, T4> callback)
        {
            listener = Add(listener, callback);
        }

        public void AddOnce(Action<T1, T2, T3, T4> callback)
        {
            once = Add(once, callback);
        }

        public void RemoveListener(Action<T1, T2, T3, T4> callback)
        {
            listener -= callback;
            once -= callback;
        }

        public void RemoveAllListeners()
        {
            listener = null;
            once = null;
        }

        public void Dispatch(T1 type1, T2 type2, T3 type3, T4 type4)
        {
            Action<T1, T2, T3, T4> o = once;
            once = null;
            listener?.Invoke(type1, type2, type3, type4);
            o?.Invoke(type1, type2, type3, type4);
            DispatchBase(type1, type2, type3, type4);
        }
    }
}
