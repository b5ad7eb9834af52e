// Stand-in for StrangeIoC: contexts (Context, MVCSContext with signal commands), ContextView, ContextKeys, ContextEvent
using UnityEngine;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;

namespace strange.extensions.context.api
{
    public enum ContextKeys
    {
        CONTEXT,
        CONTEXT_VIEW,
        CONTEXT_DISPATCHER
    }

    public enum ContextEvent
    {
        START
    }

    public interface IContext
    {
        void AddView(object view);
        void RemoveView(object view);
        void OnRemove();
    }
}

namespace strange.extensions.context.impl
{
    // The scene object that holds a context; destroying it removes the context.
    public class ContextView : MonoBehaviour
    {
        public IContext context { get; set; }

        protected virtual void OnDestroy()
        {
            if (context != null)
            {
                context.OnRemove();
            }
        }
    }

    // Start-up: the constructor calls addCoreComponents(), then Start(): mapBindings(), postBindings(), Launch().
    public class Context : IContext
    {
        public static IContext firstContext;

        public Context(object view)
        {
            if (firstContext == null)
            {
                firstContext = this;
            }
            contextView = view as GameObject ?? (view as Component)?.gameObject;
            addCoreComponents();
            Start();
        }

        public GameObject contextView { get; protected set; }

        public IInjectionBinder injectionBinder { get; set; }

        protected virtual void addCoreComponents()
        {
            injectionBinder = new InjectionBinder();
            injectionBinder.Bind<IContext>().ToName(ContextKeys.CONTEXT).ToValue(this);
            injectionBinder.Bind<GameObject>().ToName(ContextKeys.CONTEXT_VIEW).ToValue(contextView);
        }

        public virtual Context Start()
        {
            mapBindings();
            postBindings();
            Launch();
            return this;
        }

        protected virtual void mapBindings()
        {
        }

        protected virtual void postBindings()
        {
        }

        public virtual void Launch()
        {
        }

        public virtual void AddView(object view)
        {
            if (view is View v)
            {
                v.registeredWithContext = true;
                v.context = this;
            }
            ((InjectionBinder)injectionBinder).Inject(view, null, true);
        }

        public virtual void RemoveView(object view)
        {
        }

        public virtual void OnRemove()
        {
            if (firstContext == this)
            {
                firstContext = null;
            }
        }
    }

    // The signal flavour: commandBinder binds signals to commands, mediationBinder views to mediators.
    public class MVCSContext : Context
    {
        public MVCSContext(object view) : base(view)
        {
        }

        public ICommandBinder commandBinder { get; set; }
        public IMediationBinder mediationBinder { get; set; }
        public IEventDispatcher dispatcher { get; set; }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            // Signal commands work here with no further setup, unlike StrangeIoC, whose
            // MVCSContext binds ICommandBinder to an event command binder, so a context there must
            // unbind it and bind SignalCommandBinder itself to use signals.
            commandBinder = new SignalCommandBinder(injectionBinder);
            injectionBinder.Bind<ICommandBinder>().ToValue(commandBinder);
            mediationBinder = new MediationBinder(this, injectionBinder);
            injectionBinder.Bind<IMediationBinder>().ToValue(mediationBinder);
            dispatcher = new EventDispatcher();
            injectionBinder.Bind<IEventDispatcher>().ToName(ContextKeys.CONTEXT_DISPATCHER).ToValue(dispatcher);
        }

        public override void Launch()
        {
            dispatcher.Dispatch(ContextEvent.START);
        }

        public override void AddView(object view)
        {
            ((MediationBinder)mediationBinder).Register((View)view);
        }

        public override void RemoveView(object view)
        {
            ((MediationBinder)mediationBinder).Remove((View)view);
        }
    }
}
