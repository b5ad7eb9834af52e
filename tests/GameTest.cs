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

    // what a new run of the program starts without: registries, pools and caches of the game, and the input devices' state
    // ("null:" ones a new run has unset, built when first asked for)
    static readonly string[] statics =
    {
        "Spawner._all", "Visnode._all", "CameraFade._all", "LevelMgr._playerData", "ActorManager._cachedModels", "ActorManager._cachedViews",
        "CampaignMgr._difficulty", "CampaignMgr._difficultySet", "Projectile_View._pool", "Projectile_View._poolSizes",
        "Projectile_View._prePoolSizes", "Projectile_View._prePoolQueue", "Projectile_View._prePoolStack", "Projectile_View._prePoolCoroutine",
        "AmmoPickup._healthPool", "DamagePopper._pool", "DamagePopper._poolSize", "DamagePopper._fillLoop",
        "DamageZone._pool", "PoolablePrefab._pool", "HUDSensorBlip._pool", "ExplosionSplashFX._pool", "HUDWepDisplay._meshCache",
        "ItemViewer._meshCache", "null:AmmoPickup.__pool", "null:ItemPickup._dropPrefabs", "MusicMgr._track", "MusicMgr._trackPath",
        "SUBGEN2.tutorial",
    };

    // a new session: an empty engine, the game's statics as a new run has them, and the Steam API may be started again
    static void NewSession()
    {
        Engine.Reset();
        foreach (string entry in statics)
        {
            string s = entry.Replace("null:", "");
            int dot = s.LastIndexOf('.');
            FieldInfo f = Type.GetType(s.Substring(0, dot) + ", Game").GetField(s.Substring(dot + 1), BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
            object v = f.GetValue(null);
            MethodInfo clear = v == null ? null : v.GetType().GetMethod("Clear", Type.EmptyTypes);
            if (clear != null && s == entry) clear.Invoke(v, null);
            else f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        }
        ((System.Collections.IDictionary)typeof(Rewired.ReInput.PlayerHelper).GetField("_players", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Rewired.ReInput.players)).Clear();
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

    // a user's click on the button at that path below the menu
    protected static void Click(Component menu, string button)
    {
        menu.transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(_out);
        Directory.SetCurrentDirectory(_cwd);
        Directory.Delete(dataDir, true);
    }
}
