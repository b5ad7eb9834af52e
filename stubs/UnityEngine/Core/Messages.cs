// Stand-in for UnityEngine: reflection calls of magic methods and SendMessage
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo[] Candidates(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            found = Array.Empty<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                var l = new List<MethodInfo>();
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) l.Add(m);
                if (l.Count > 0) { l.Sort((a, b) => a.GetParameters().Length - b.GetParameters().Length); found = l.ToArray(); break; }
            }
            cache[(type, name)] = found;
            return found;
        }

        static MethodInfo Pick(Type type, string name, object arg)
        {
            var c = Candidates(type, name);
            if (c.Length == 0) return null;
            if (arg != null)
                foreach (var m in c)
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg)) return m;
                }
            return c[0];
        }

        internal static object Call(object target, string name, object arg)
        {
            var m = Pick(target.GetType(), name, arg);
            return m == null ? null : Call(target, m, arg);
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                object a = arg;
                if (a == null) a = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                else if (!pt.IsInstanceOfType(a))
                {
                    try { a = Convert.ChangeType(a, pt); }
                    catch (Exception) { Debug.LogError("Failed to call function " + m.Name + " of class " + target.GetType().Name + ": wrong argument type"); return null; }
                }
                args = new[] { a };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static bool Send(GameObject go, string name, object arg)
        {
            bool any = false;
            // Components of an inactive GameObject still receive the message here, while Unity's
            // SendMessage skips inactive objects.
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = Pick(c.GetType(), name, arg);
                if (m == null) continue;
                any = true;
                Call(c, m, arg);
            }
            return any;
        }
    }
}
