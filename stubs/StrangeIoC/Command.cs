// Stand-in for StrangeIoC: commands and the signal command binder (Bind<TSignal>().To<TCmd>(), Once, Pooled)
using System;
using System.Collections.Generic;
using strange.framework.api;
using strange.extensions.command.api;
using strange.extensions.injector;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.pool.api;
using strange.extensions.pool.impl;
using strange.extensions.signal.api;
using strange.extensions.signal.impl;

namespace strange.extensions.command.api
{
    public interface ICommand
    {
        void Execute();
        void Retain();
        void Release();
        void Fail();
    }

    public interface ICommandBinding : IBinding
    {
        ICommandBinding To<T>();
        ICommandBinding Once();
        ICommandBinding Pooled();
    }

    public interface ICommandBinder
    {
        ICommandBinding Bind<T>();
    }
}

namespace strange.extensions.command.impl
{
    public class Command : ICommand, IPoolable
    {
        [Inject]
        public IInjectionBinder injectionBinder { get; set; }

        internal Action<Command> done;
        bool retained, finished;

        public bool retain
        {
            get { return retained; }
        }

        /// <summary>
        /// Execute left unoverridden does nothing in this stub, unlike StrangeIoC, whose
        /// Command.Execute throws a CommandException asking for an override.
        /// </summary>
        public virtual void Execute()
        {
        }

        // Keeps the command alive after Execute returns, until Release or Fail.
        public virtual void Retain()
        {
            retained = true;
        }

        public virtual void Release()
        {
            retained = false;
            Finish();
        }

        public virtual void Fail()
        {
            Release();
        }

        public virtual void Restore()
        {
            retained = finished = false;
        }

        internal void Finish()
        {
            if (finished || done == null)
            {
                return;
            }
            finished = true;
            Action<Command> d = done;
            done = null;
            d(this);
        }
    }

    public class CommandBinding : ICommandBinding
    {
        internal readonly List<Type> commands = new List<Type>();
        internal bool once, pooled;

        internal CommandBinding(Type signal)
        {
            key = signal;
        }

        public object key { get; }

        public ICommandBinding To<T>()
        {
            commands.Add(typeof(T));
            return this;
        }

        public ICommandBinding Once()
        {
            once = true;
            return this;
        }

        public ICommandBinding Pooled()
        {
            pooled = true;
            return this;
        }
    }

    // Binds signals to commands: a bound signal is an injectable singleton, and each dispatch runs the bound commands.
    public class SignalCommandBinder : ICommandBinder
    {
        readonly InjectionBinder injector;
        readonly Dictionary<Type, CommandBinding> bindings = new Dictionary<Type, CommandBinding>();
        readonly Dictionary<Type, Action<IBaseSignal, object[]>> listeners = new Dictionary<Type, Action<IBaseSignal, object[]>>();
        readonly Dictionary<Type, Pool<Command>> pools = new Dictionary<Type, Pool<Command>>();
        Dictionary<Type, object> pending;

        public SignalCommandBinder(IInjectionBinder injectionBinder)
        {
            injector = (InjectionBinder)injectionBinder;
        }

        public ICommandBinding Bind<T>()
        {
            Type st = typeof(T);
            if (bindings.TryGetValue(st, out CommandBinding b))
            {
                return b;
            }
            if (!injector.Has(st, null))
            {
                injector.Bind(st).ToSingleton();
            }
            IBaseSignal signal = (IBaseSignal)injector.GetInstance(st);
            b = bindings[st] = new CommandBinding(st);
            Action<IBaseSignal, object[]> listener = (s, args) => OnDispatch(b, s, args);
            listeners[st] = listener;
            signal.AddListener(listener);
            return b;
        }

        void OnDispatch(CommandBinding b, IBaseSignal signal, object[] args)
        {
            if (b.once)
            {
                signal.RemoveListener(listeners[(Type)b.key]);
                bindings.Remove((Type)b.key);
                listeners.Remove((Type)b.key);
            }
            Dictionary<Type, object> values = new Dictionary<Type, object>();
            Type[] types = ArgTypes((Type)b.key);
            for (int i = 0; i < types.Length && i < args.Length; i++)
            {
                if (values.ContainsKey(types[i]))
                {
                    throw new InjectionException("Signal " + ((Type)b.key).Name + " has two arguments of type " + types[i].Name + "; a command cannot tell them apart");
                }
                values[types[i]] = args[i];
            }
            foreach (Type ct in b.commands.ToArray())
            {
                Run(b, ct, values);
            }
        }

        static Type[] ArgTypes(Type t)
        {
            for (; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.Namespace == typeof(BaseSignal).Namespace && t.Name.StartsWith("Signal`"))
                {
                    return t.GetGenericArguments();
                }
            }
            return Type.EmptyTypes;
        }

        void Run(CommandBinding b, Type ct, Dictionary<Type, object> values)
        {
            Command cmd;
            if (b.pooled)
            {
                if (!pools.TryGetValue(ct, out Pool<Command> pool))
                {
                    pools[ct] = pool = new Pool<Command>(() => (Command)injector.Make(ct, pending));
                }
                bool reused = pool.available > 0;
                pending = values;
                cmd = pool.GetInstance();
                pending = null;
                if (reused)
                {
                    injector.Inject(cmd, values, false);
                }
                cmd.done = c => pool.ReturnInstance(c);
            }
            else
            {
                cmd = (Command)injector.Make(ct, values);
                cmd.done = c => { };
            }
            cmd.Execute();
            if (!cmd.retain)
            {
                cmd.Finish();
            }
        }
    }
}
