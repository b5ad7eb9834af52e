// Stand-in for StrangeIoC: the injection binder (Bind/To/ToName/ToValue/ToSingleton, GetInstance, [Inject], [PostConstruct], [Construct])
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using strange.framework.api;
using strange.extensions.implicitBind;
using strange.extensions.injector;
using strange.extensions.injector.api;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
    public object name;

    public InjectAttribute()
    {
    }

    public InjectAttribute(object name)
    {
        this.name = name;
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PostConstructAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Constructor)]
public class ConstructAttribute : Attribute
{
}

namespace strange.framework.api
{
    public interface IBinding
    {
        object key { get; }
    }
}

namespace strange.extensions.implicitBind
{
    // On an interface or abstract class: the concrete type to make when nothing is bound to it.
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
    public class ImplementedByAttribute : Attribute
    {
        public Type defaultType;

        public ImplementedByAttribute(Type defaultType)
        {
            this.defaultType = defaultType;
        }
    }
}

namespace strange.extensions.injector
{
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message)
        {
        }
    }
}

namespace strange.extensions.injector.api
{
    public interface IInjectionBinding : IBinding
    {
        object name { get; }
        IInjectionBinding To<T>();
        IInjectionBinding To(Type type);
        IInjectionBinding ToName(object name);
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
    }

    public interface IInjectionBinder
    {
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type type);
        T GetInstance<T>();
        T GetInstance<T>(object name);
        object GetInstance(Type type, object name = null);
    }
}

namespace strange.extensions.injector.impl
{
    public class InjectionBinding : IInjectionBinding
    {
        readonly InjectionBinder binder;
        internal Type concrete;
        internal object value;
        internal bool hasValue, valueInjected, singleton;

        internal InjectionBinding(InjectionBinder binder, Type key)
        {
            this.binder = binder;
            this.key = key;
            concrete = key;
        }

        public object key { get; }
        public object name { get; internal set; }

        public IInjectionBinding To<T>()
        {
            return To(typeof(T));
        }

        public IInjectionBinding To(Type type)
        {
            concrete = type;
            return this;
        }

        public IInjectionBinding ToName(object name)
        {
            binder.Rename(this, name);
            return this;
        }

        public IInjectionBinding ToValue(object value)
        {
            this.value = value;
            hasValue = true;
            valueInjected = false;
            return this;
        }

        public IInjectionBinding ToSingleton()
        {
            singleton = true;
            return this;
        }
    }

    public class InjectionBinder : IInjectionBinder
    {
        class Point
        {
            public Type type;
            public object name;
            public Action<object, object> set;
        }

        class Info
        {
            public List<Point> points = new List<Point>();
            public List<MethodInfo> post = new List<MethodInfo>();
        }

        static readonly Dictionary<Type, Info> infos = new Dictionary<Type, Info>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Per key and name, the bindings in the order made: the last one counts, and moving it away by ToName uncovers the one before.
        readonly Dictionary<(Type, object), List<InjectionBinding>> bindings = new Dictionary<(Type, object), List<InjectionBinding>>();
        int depth;

        public InjectionBinder()
        {
            Bind<IInjectionBinder>().ToValue(this);
        }

        public IInjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public IInjectionBinding Bind(Type type)
        {
            InjectionBinding b = new InjectionBinding(this, type);
            Add(b);
            return b;
        }

        void Add(InjectionBinding b)
        {
            var k = ((Type)b.key, b.name);
            if (!bindings.TryGetValue(k, out List<InjectionBinding> list))
            {
                bindings[k] = list = new List<InjectionBinding>();
            }
            list.Add(b);
        }

        internal void Rename(InjectionBinding b, object name)
        {
            if (bindings.TryGetValue(((Type)b.key, b.name), out List<InjectionBinding> list))
            {
                list.Remove(b);
            }
            b.name = name;
            Add(b);
        }

        InjectionBinding Find(Type type, object name)
        {
            if (bindings.TryGetValue((type, name), out List<InjectionBinding> list) && list.Count > 0)
            {
                return list[list.Count - 1];
            }
            // An unbound, unnamed type marked ImplementedBy gets a singleton binding to its
            // default type on its first lookup here, unlike StrangeIoC, which makes such bindings
            // only when its implicit binder scans the namespaces listed for the context.
            ImplementedByAttribute impl = name == null ? type.GetCustomAttribute<ImplementedByAttribute>(false) : null;
            if (impl != null)
            {
                return (InjectionBinding)Bind(type).To(impl.defaultType).ToSingleton();
            }
            return null;
        }

        internal bool Has(Type type, object name)
        {
            return Find(type, name) != null;
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T), null);
        }

        public T GetInstance<T>(object name)
        {
            return (T)GetInstance(typeof(T), name);
        }

        public object GetInstance(Type type, object name = null)
        {
            InjectionBinding b = Find(type, name);
            if (b == null)
            {
                throw new InjectionException("InjectionBinder has no binding for " + type.FullName + (name == null ? "" : " named " + Describe(name)));
            }
            if (b.hasValue)
            {
                if (!b.valueInjected)
                {
                    b.valueInjected = true;
                    Inject(b.value, null, true);
                }
                return b.value;
            }
            if (depth > 64)
            {
                throw new InjectionException("Circular dependency while making " + type.FullName);
            }
            depth++;
            try
            {
                return Make(b.concrete, null, b);
            }
            finally
            {
                depth--;
            }
        }

        static string Describe(object name)
        {
            return name is Enum ? name.GetType().Name + "." + name : name.ToString();
        }

        // Makes an instance of the type (constructor injection), injects it and calls its [PostConstruct] methods.
        internal object Make(Type type, IDictionary<Type, object> args, InjectionBinding singletonOf = null)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InjectionException("InjectionBinder cannot make an instance of abstract type " + type.FullName);
            }
            ConstructorInfo[] ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
            ConstructorInfo ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(ConstructAttribute), false))
                ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            object obj;
            if (ctor == null)
            {
                obj = type.IsValueType ? Activator.CreateInstance(type) : throw new InjectionException("No public constructor on " + type.FullName);
            }
            else
            {
                object[] values = ctor.GetParameters().Select(p => GetInstance(p.ParameterType)).ToArray();
                obj = Call(() => ctor.Invoke(values));
            }
            if (singletonOf != null && singletonOf.singleton)
            {
                singletonOf.value = obj;
                singletonOf.hasValue = singletonOf.valueInjected = true;
            }
            Inject(obj, args, true);
            return obj;
        }

        // Fills the [Inject] members; an unnamed member whose type is a key of args takes that value instead of a binding.
        internal object Inject(object target, IDictionary<Type, object> args, bool postConstruct)
        {
            if (target == null)
            {
                return null;
            }
            Info info = InfoOf(target.GetType());
            foreach (Point p in info.points)
            {
                object v = p.name == null && args != null && args.TryGetValue(p.type, out object a) ? a : GetInstance(p.type, p.name);
                Call(() => { p.set(target, v); return null; });
            }
            if (postConstruct)
            {
                foreach (MethodInfo m in info.post)
                {
                    Call(() => m.Invoke(target, null));
                }
            }
            return target;
        }

        static object Call(Func<object> f)
        {
            try
            {
                return f();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static Info InfoOf(Type type)
        {
            lock (infos)
            {
                if (infos.TryGetValue(type, out Info info))
                {
                    return info;
                }
                info = new Info();
                HashSet<MethodInfo> setters = new HashSet<MethodInfo>();
                // a property hidden by a derived one of the same name ("new") is not an injection point of its own
                HashSet<string> names = new HashSet<string>();
                HashSet<MethodInfo> posts = new HashSet<MethodInfo>();
                List<MethodInfo> post = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (PropertyInfo p in t.GetProperties(All))
                    {
                        InjectAttribute a = (InjectAttribute)Attribute.GetCustomAttribute(p, typeof(InjectAttribute), true);
                        MethodInfo setter = p.GetSetMethod(true);
                        if (a != null && setter != null && p.GetIndexParameters().Length == 0 && setters.Add(setter.GetBaseDefinition()) && names.Add(p.Name))
                        {
                            PropertyInfo pi = p;
                            info.points.Add(new Point { type = p.PropertyType, name = a.name, set = (o, v) => pi.SetValue(o, v) });
                        }
                    }
                    foreach (FieldInfo f in t.GetFields(All))
                    {
                        InjectAttribute a = f.GetCustomAttribute<InjectAttribute>();
                        if (a != null)
                        {
                            FieldInfo fi = f;
                            info.points.Add(new Point { type = f.FieldType, name = a.name, set = (o, v) => fi.SetValue(o, v) });
                        }
                    }
                    foreach (MethodInfo m in t.GetMethods(All))
                    {
                        if (m.IsDefined(typeof(PostConstructAttribute), true) && m.GetParameters().Length == 0 && posts.Add(m.GetBaseDefinition()))
                        {
                            post.Add(m);
                        }
                    }
                }
                post.Reverse();
                info.post = post;
                infos[type] = info;
                return info;
            }
        }
    }
}
