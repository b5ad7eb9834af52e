/*
 * Boots a MainContext and dispatches its signals, checking their effects on the shared log text,
 * Engine's quit flag, a scene component and settings resolved from the injection binder. Each test
 * calls Boot first, because the signals and command bindings come from the context it returns. The
 * last test reads the command binder's private fields by reflection and reads the src sources from
 * disk. It therefore depends on those field names and on src sitting four levels above the test
 * output directory.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

public class SignalTests : GameTest
{
    [Fact]
    public void StartSignalRunsItsOnceBoundStartCommandOnlyOnce()
    {
        MainContext context = Boot();
        context.injectionBinder.GetInstance<StartSignal>().Dispatch();

        // Assert.Single fails on zero matches as well as on two, so the once-bound command must
        // have run exactly once.
        Assert.Single(log.Split('\n'), l => l.Trim() == "Bootstrapped");
    }

    [Fact]
    public void TogglePixelSignalFlipsThePixelEffectOnEachDispatch()
    {
        MainContext context = Boot();
        context.injectionBinder.GetInstance<SpawnPlayerSignal>().Dispatch(new GameObject("Spawn").transform, PlayerID.ONE, new PlayerSpawnData { mode = SaveMode.PREFAB, name = "Striker" });
        // The effect sits under the spawned ship, so a player is spawned and five frames run
        // before FindObjectOfType searches for its mediator.
        Engine.Run(5);
        // the ship's cockpit camera holds the effect, off until toggled
        PixelImageEffect effect = UnityEngine.Object.FindObjectOfType<Player_Mediator>().transform.Find("CameraRig/Mount/World").GetComponent<PixelImageEffect>();
        TogglePixelSignal toggle = context.injectionBinder.GetInstance<TogglePixelSignal>();

        Assert.False(effect.enabled);
        toggle.Dispatch(default(SignalDummy));
        Assert.True(effect.enabled);
        toggle.Dispatch(default(SignalDummy));
        Assert.False(effect.enabled);
    }

    [Fact]
    public void QuitSignalRunsQuitCmdWithItsForfeitValue()
    {
        MainContext context = Boot();
        // The argument is false, yet the test expects quitting to be set and a quit to be
        // requested anyway.
        context.injectionBinder.GetInstance<QuitSignal>().Dispatch(false);

        Assert.True(context.injectionBinder.GetInstance<ISetting<bool>>(GApp.bQUITTING).val);
        Assert.True(Engine.quitRequested);
    }

    // A dispatch hands its values to the command by type: each command's [Inject] must be bound or carried by its signal,
    // and a signal cannot carry two values of one type. Signals that nothing in src injects are never dispatched.
    [Fact]
    public void EveryInjectedSignalCarriesWhatItsBoundCommandsNeed()
    {
        MainContext context = Boot();
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        Type[] types = typeof(GameContext).Assembly.GetTypes();
        // Collects the type of every [Inject] field or property in the game assembly; other member
        // kinds yield null.
        var injected = types.SelectMany(t => t.GetMembers(all)).Where(m => m.GetCustomAttribute<InjectAttribute>() != null)
            .Select(m => m is PropertyInfo p ? p.PropertyType : (m as FieldInfo)?.FieldType).ToHashSet();
        // The private bindings field maps each signal type to a binding whose private commands
        // list is read below; renaming either field makes this test throw.
        IDictionary bindings = (IDictionary)typeof(SignalCommandBinder).GetField("bindings", all).GetValue(context.commandBinder);
        var faults = new System.Collections.Generic.List<string>();
        foreach (DictionaryEntry e in bindings)
        {
            Type signal = (Type)e.Key;
            if (!injected.Contains(signal)) continue;
            Type t = signal;
            while (t != null && !(t.IsGenericType && t.Name.StartsWith("Signal`"))) t = t.BaseType;
            Type[] args = t == null ? Type.EmptyTypes : t.GetGenericArguments();
            if (args.Distinct().Count() < args.Length) faults.Add(signal.Name + " carries two values of one type");
            foreach (Type cmd in (IList)e.Value.GetType().GetField("commands", all).GetValue(e.Value))
            {
                foreach (MemberInfo m in cmd.GetMembers(all).Where(m => m.GetCustomAttribute<InjectAttribute>() != null))
                {
                    InjectAttribute inject = m.GetCustomAttribute<InjectAttribute>();
                    Type type = m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
                    // An unnamed injection of a carried type comes from the dispatch; any other
                    // must resolve from the binder, and its exception message becomes the fault.
                    if (inject.name == null && args.Contains(type)) continue;
                    try { context.injectionBinder.GetInstance(type, inject.name); }
                    catch (Exception x) { faults.Add(signal.Name + " -> " + cmd.Name + "." + m.Name + ": " + x.GetBaseException().Message); }
                }
            }
        }
        // a signal that no command is bound to is handled only by the listeners that src adds to it
        string code = string.Concat(System.IO.Directory.GetFiles(System.IO.Path.Combine(AppContext.BaseDirectory, "../../../../src"), "*.cs",
            System.IO.SearchOption.AllDirectories).Select(System.IO.File.ReadAllText));
        // A signal with no bound command passes if any member injecting it is followed by
        // .AddListener or .AddOnce somewhere in src.
        foreach (var signal in types.SelectMany(t => t.GetMembers(all)).Where(m => m.GetCustomAttribute<InjectAttribute>() != null)
            .GroupBy(m => m is PropertyInfo p ? p.PropertyType : (m as FieldInfo)?.FieldType)
            .Where(g => typeof(BaseSignal).IsAssignableFrom(g.Key) && !bindings.Contains(g.Key)))
        {
            if (!signal.Any(m => System.Text.RegularExpressions.Regex.IsMatch(code, @"\b" + m.Name + @"\s*\.\s*(AddListener|AddOnce)\b")))
                faults.Add(signal.Key.Name + " is handled by nothing");
        }
        Assert.True(faults.Count == 0, string.Join("\n", faults));
    }
}
