using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using strange.extensions.context.impl;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh engine, a fresh data folder as the working folder, and reads what the game logs.
public abstract class GameTest : IDisposable
{
    readonly StringWriter _log = new StringWriter();
    readonly TextWriter _out = Console.Out;
    readonly string _cwd = Directory.GetCurrentDirectory();
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Directory.CreateDirectory(dataDir);
        Directory.SetCurrentDirectory(dataDir);
        NewSession();
        Console.SetOut(_log);
    }

    // a new session: an empty engine, and the Steam API may be started again
    static void NewSession()
    {
        Engine.Reset();
        Type.GetType("SteamManager, Game").GetField("s_EverInialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
    }

    protected string log { get { return _log.ToString(); } }

    // quits and starts the game again on the same data folder, as a new session
    protected MainContext Restart()
    {
        Application.Quit();
        NewSession();
        return Boot();
    }

    protected MainContext Boot()
    {
        GameBootstrap boot = new GameObject("Bootstrap").AddComponent<GameBootstrap>();
        Engine.Run(3);
        return (MainContext)boot.context;
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(_out);
        Directory.SetCurrentDirectory(_cwd);
        Directory.Delete(dataDir, true);
    }
}
