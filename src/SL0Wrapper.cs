using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.injector.api;

// Bridge between the level generator (SUBGEN2, Behave actions) and the game's services. Bound as a singleton and
// instantiated eagerly by the contexts; the generator reaches it through the static members.
public class SL0Wrapper
{
    private static SL0Wrapper _instance;
    private const int MAX_PLAYER_WAIT_FRAMES = 600;

    [Inject]
    public IInjectionBinder injectionBinder { get; set; }

    [Inject]
    public LoadScreenSignal loadScreen { get; set; }

    [Inject]
    public ISetting<Dictionary<PlayerID, IPlayer_Mediator>> players { get; set; }

    [PostConstruct]
    public void Init()
    {
        _instance = this;
    }

    // seed of the current level (the generator sets it; the map legend shows it)
    public static int subgenSeed { get; set; }

    // frame rate the generator spreads its work over while the loading screen shows
    public static float loadFps
    {
        get { return _instance != null ? Get<IVRManager>().loadFps : 60f; }
    }

    // world factor that flattens the spawn weights of the mob pools
    public static float spawnFlatnessScale
    {
        get { return _instance != null ? Get<ISetting<float>>(WorldFactor.ELITE_FLATNESS_SCALE).val : 1f; }
    }

    public static List<string> RollMob(MobPoolName pool, int minTypes, int maxTypes, int count, float flatness)
    {
        return Get<IMobPoolMgr>().Roll(pool, minTypes, maxTypes, count, flatness);
    }

    public static void SetDropFlatness(float flatness)
    {
        Get<ISettingWriter<float>>(SWorld.fDROP_FLATNESS).val = flatness;
    }

    public static void OnPreGenerate()
    {
        LoadingScreen.loadPercent = 0f;
    }

    // the level is built: run the spawners (players and mobs), hide the loading screen and start the players
    public static void OnPostGenerate()
    {
        if (_instance != null)
        {
            Coroutiner.StartCoroutine(_instance.PostGenerate());
        }
    }

    private IEnumerator PostGenerate()
    {
        yield return Spawner.StartSpawn();
        yield return Visnode.OnStart();
        int frames = 0;
        while (players.val.Count == 0 && frames++ < MAX_PLAYER_WAIT_FRAMES)
        {
            yield return null;
        }
        loadScreen.Dispatch(0, false, string.Empty);
        foreach (IPlayer_Mediator p in new List<IPlayer_Mediator>(players.val.Values))
        {
            p.PostGenerate();
        }
    }

    private static T Get<T>(object name = null)
    {
        return name == null ? _instance.injectionBinder.GetInstance<T>() : _instance.injectionBinder.GetInstance<T>(name);
    }
}
