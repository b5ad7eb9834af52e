// Stand-in for StrangeIoC: views, mediators and the mediation binder (Bind<TView>().To<TMediator>())
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.framework.api;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.view.api;

namespace strange.extensions.view.api
{
    public interface IView
    {
        bool registeredWithContext { get; set; }
    }
}

namespace strange.extensions.mediation.api
{
    public interface IMediationBinding : IBinding
    {
        IMediationBinding To<T>();
    }

    public interface IMediationBinder
    {
        IMediationBinding Bind<T>();
    }
}

namespace strange.extensions.mediation.impl
{
    // The project's View: registers on Awake with the context of a ContextView among its parents; on Start, its last
    // try, with the first context made if none is found;
    // OnDestroy calls PreDestroy and then removes the view's mediators.
    public class View : MonoBehaviour, IView
    {
        [NonSerialized]
        bool registered;

        [NonSerialized]
        internal IContext context;

        [NonSerialized]
        internal List<Mediator> mediators;

        public bool registeredWithContext
        {
            get { return registered; }
            set { registered = value; }
        }

        protected virtual void Awake()
        {
            if (!registered)
            {
                Register(false);
            }
        }

        protected virtual void Start()
        {
            if (!registered)
            {
                Register(true);
            }
        }

        protected void OnDestroy()
        {
            PreDestroy();
            if (registered && context != null)
            {
                context.RemoveView(this);
            }
        }

        protected virtual void PreDestroy()
        {
        }

        // The context of the nearest ContextView among this object and its parents, else, on the last try, the first context made.
        void Register(bool finalTry)
        {
            IContext found = null;
            for (Transform t = transform; t != null && found == null; t = t.parent)
            {
                ContextView cv = t.GetComponent<ContextView>();
                if (cv != null)
                {
                    found = cv.context;
                }
            }
            if (found == null && finalTry)
            {
                found = Context.firstContext;
            }
            if (found != null)
            {
                found.AddView(this);
            }
        }
    }

    public class Mediator : MonoBehaviour
    {
        [Inject(ContextKeys.CONTEXT_VIEW)]
        public GameObject contextView { get; set; }

        public virtual void OnRegister()
        {
        }

        public virtual void OnRemove()
        {
        }
    }

    public class MediationBinding : IMediationBinding
    {
        internal readonly List<Type> mediators = new List<Type>();

        internal MediationBinding(Type view)
        {
            key = view;
        }

        public object key { get; }

        public IMediationBinding To<T>()
        {
            mediators.Add(typeof(T));
            return this;
        }
    }

    public class MediationBinder : IMediationBinder
    {
        readonly IContext owner;
        readonly InjectionBinder injector;
        readonly Dictionary<Type, MediationBinding> bindings = new Dictionary<Type, MediationBinding>();

        public MediationBinder(IContext owner, IInjectionBinder injectionBinder)
        {
            this.owner = owner;
            injector = (InjectionBinder)injectionBinder;
        }

        public IMediationBinding Bind<T>()
        {
            if (!bindings.TryGetValue(typeof(T), out MediationBinding b))
            {
                bindings[typeof(T)] = b = new MediationBinding(typeof(T));
            }
            return b;
        }

        // Registers the view and the not yet registered views below it (inactive ones too, deepest last first),
        // injects each, adds its bound mediators, injects them with the view and calls OnRegister.
        public void Register(View view)
        {
            View[] views = view.GetComponentsInChildren<View>(true);
            view.registeredWithContext = true;
            view.context = owner;
            for (int i = views.Length - 1; i >= 0; i--)
            {
                if (views[i] != view && views[i] != null && !views[i].registeredWithContext)
                {
                    Register(views[i]);
                }
            }
            injector.Inject(view, null, true);
            if (!bindings.TryGetValue(view.GetType(), out MediationBinding b))
            {
                return;
            }
            foreach (Type mt in b.mediators)
            {
                Mediator m = (Mediator)view.gameObject.AddComponent(mt);
                (view.mediators = view.mediators ?? new List<Mediator>()).Add(m);
                Dictionary<Type, object> args = new Dictionary<Type, object>();
                args[view.GetType()] = view;
                args[(Type)b.key] = view;
                injector.Inject(m, args, true);
                m.OnRegister();
            }
        }

        public void Remove(View view)
        {
            List<Mediator> list = view.mediators;
            view.mediators = null;
            if (list != null)
            {
                foreach (Mediator m in list)
                {
                    m.OnRemove();
                }
            }
        }
    }
}
