/*
 * Boots the game context and asks its injection binder for the type of every [Inject] field and
 * property in the game's assembly, under the attribute's name. Failures are collected rather than
 * stopping at the first one. Members that a command gets from its signal, or a mediator from its
 * view, are skipped. Generic bases are checked through the concrete types that close them. Each
 * mode start command's named level-manager lookup is checked too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;
using strange.extensions.command.impl;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

public class InjectTests : GameTest
{
    /// <summary>
    /// DeclaredOnly keeps inherited members from being listed twice, and Chain decides which base
    /// types are walked.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // A command gets its signal's values, a mediator its view: those come with the dispatch or the view, not from a binding.
    static bool Handed(Type owner, Type member, HashSet<Type> signalArgs)
    {
        if (typeof(Command).IsAssignableFrom(owner) && signalArgs.Contains(member)) return true;
        return typeof(Mediator).IsAssignableFrom(owner) && (typeof(View).IsAssignableFrom(member) || member.IsInterface && member.Name.EndsWith("_View"));
    }

    static IEnumerable<Type> Chain(Type type)
    {
        // Stops at the first base outside the game's assembly. Non-generic game bases are skipped
        // because they are scanned as owners in their own right.
        for (Type t = type; t != null && t.Assembly == type.Assembly; t = t.BaseType)
        {
            if (t == type || t.IsGenericType) yield return t;
        }
    }

    [Fact]
    public void EveryInjectInSrcResolvesAgainstTheRunningGameContext()
    {
        MainContext context = Boot();
        Type[] types = typeof(GameContext).Assembly.GetTypes();
        // Only each signal's direct base is read, so a signal deriving from Signal<A, B> adds A
        // and B.
        HashSet<Type> signalArgs = new HashSet<Type>(types.Where(t => typeof(BaseSignal).IsAssignableFrom(t))
            .SelectMany(t => t.BaseType.IsGenericType ? t.BaseType.GetGenericArguments() : Type.EmptyTypes));
        List<string> missing = new List<string>();
        foreach (Type owner in types.Where(t => !t.ContainsGenericParameters))
        {
            // a generic base's members are checked as the concrete type closes it
            foreach (MemberInfo m in Chain(owner).SelectMany(t => t.GetMembers(Members)).Where(m => m is PropertyInfo || m is FieldInfo))
            {
                InjectAttribute inject = m.GetCustomAttribute<InjectAttribute>();
                Type type = m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
                if (inject == null || Handed(owner, type, signalArgs)) continue;
                try
                {
                    context.injectionBinder.GetInstance(type, inject.name);
                }
                catch (Exception e)
                {
                    missing.Add(owner.Name + "." + m.Name + ": " + e.GetBaseException().Message);
                }
            }
        }
        // named lookups that commands make: the level manager each mode's start command asks for by its mode
        foreach (Type cmd in types.Where(t => typeof(ModeStartCmd).IsAssignableFrom(t) && !t.IsAbstract))
        {
            // The instance is made without running a constructor, so the mode property must not
            // rely on constructor-set state.
            object mode = cmd.GetProperty("mode", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(cmd));
            try { context.injectionBinder.GetInstance(typeof(ILevelMgr), mode); }
            catch (Exception e) { missing.Add(cmd.Name + ": " + e.GetBaseException().Message); }
        }
        // Duplicate messages are collapsed before the failures are listed one per line.
        Assert.True(missing.Count == 0, string.Join("\n", missing.Distinct()));
    }
}
