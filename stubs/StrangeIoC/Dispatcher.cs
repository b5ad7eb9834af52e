// Stand-in for StrangeIoC: the event dispatcher (IEventDispatcher, EventDispatcher, IEvent, TmEvent)
using System;
using System.Collections.Generic;
using strange.extensions.dispatcher;
using strange.extensions.dispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.api;

namespace strange.extensions.dispatcher
{
    public class DispatcherException : Exception
    {
        public DispatcherException(string message) : base(message)
        {
        }
    }
}

namespace strange.extensions.dispatcher.api
{
    public interface IDispatcher
    {
        void Dispatch(object eventType);
        void Dispatch(object eventType, object data);
    }
}

namespace strange.extensions.dispatcher.eventdispatcher.api
{
    public interface IEvent
    {
        object type { get; set; }
        object target { get; set; }
        object data { get; set; }
    }

    public interface IEventDispatcher : IDispatcher
    {
        void AddListener(object evt, Action callback);
        void AddListener(object evt, Action<IEvent> callback);
        void RemoveListener(object evt, Action callback);
        void RemoveListener(object evt, Action<IEvent> callback);
    }
}

namespace strange.extensions.dispatcher.eventdispatcher.impl
{
    public class TmEvent : IEvent
    {
        public TmEvent(object type, object target, object data)
        {
            this.type = type;
            this.target = target;
            this.data = data;
        }

        public object type { get; set; }
        public object target { get; set; }
        public object data { get; set; }
    }

    public class EventDispatcher : IEventDispatcher
    {
        readonly Dictionary<object, List<Delegate>> listeners = new Dictionary<object, List<Delegate>>();

        public void AddListener(object evt, Action callback)
        {
            Add(evt, callback);
        }

        public void AddListener(object evt, Action<IEvent> callback)
        {
            Add(evt, callback);
        }

        public void RemoveListener(object evt, Action callback)
        {
            Remove(evt, callback);
        }

        public void RemoveListener(object evt, Action<IEvent> callback)
        {
            Remove(evt, callback);
        }

        void Add(object evt, Delegate callback)
        {
            if (!listeners.TryGetValue(evt, out List<Delegate> list))
            {
                listeners[evt] = list = new List<Delegate>();
            }
            if (!list.Contains(callback))
            {
                list.Add(callback);
            }
        }

        void Remove(object evt, Delegate callback)
        {
            if (listeners.TryGetValue(evt, out List<Delegate> list))
            {
                list.Remove(callback);
            }
        }

        public void Dispatch(object eventType)
        {
            Dispatch(eventType, null);
        }

        // An IEvent passed as eventType is sent as it is; otherwise a TmEvent carries the type and data.
        public void Dispatch(object eventType, object data)
        {
            if (eventType == null)
            {
                throw new DispatcherException("EventDispatcher cannot dispatch a null event type");
            }
            IEvent evt = eventType as IEvent ?? new TmEvent(eventType, this, data);
            if (!listeners.TryGetValue(evt.type, out List<Delegate> list))
            {
                return;
            }
            foreach (Delegate d in list.ToArray())
            {
                if (d is Action<IEvent> withEvent)
                {
                    withEvent(evt);
                }
                else
                {
                    ((Action)d)();
                }
            }
        }
    }
}
