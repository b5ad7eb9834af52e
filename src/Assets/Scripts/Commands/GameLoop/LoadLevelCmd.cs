/*
 * Shows and hides a loading screen, and loads a level scene. LoadLevelCmd runs as a coroutine: it
 * ends the music, forces a stats save, sets the quitting flag, dispatches LoadScreenSignal to show
 * the screen, waits a frame, then loads the scene in single mode. LoadScreenCmd keeps the screen
 * in a static field, so a later instance can hide the screen an earlier one created.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.signal.impl;

using strange.extensions.injector.api;

/// <summary>
/// The payload is the level scene name and the level number.
/// </summary>
public class LoadLevelSignal : Signal<string, int> { }
/// <summary>
/// The payload is the sublevel index, whether to show (true) or hide (false), and the level name.
/// </summary>
public class LoadScreenSignal : Signal<int, bool, string> { }

public class LoadScreenCmd : Command
{
    [Inject]
    public int sublevel { get; set; }
    [Inject]
    public bool display { get; set; }
    [Inject]
    public string name { get; set; }
    [Inject]
    public ILevelMgr lvlMgr { get; set; }

    /// <summary>
    /// This is static because showing and hiding are done by separate command instances.
    /// </summary>
    static LoadingScreen _ls = null;

    public override void Execute()
    {
        if (display)
        {
            // Each show creates a fresh screen from the prefab and replaces _ls.
            _ls = UnityEngine.Object.Instantiate<LoadingScreen>(Resources.Load<LoadingScreen>("LoadingScreen/LoadingScreen"));
            _ls.Load(sublevel, lvlMgr.missions, name);
        }
        else if (_ls != null)
        {
            // Hiding when nothing is shown does nothing.
            _ls.Clear();
            Coroutiner.StartCoroutine(Destroy(_ls.gameObject));
            // Nulled at once, so a new show can start before the deferred destroy runs.
            _ls = null;
        }
    }

    // have to defer by one frame, too busy with things
    IEnumerator Destroy(GameObject ls)
    {
        yield return null;
        UnityEngine.Object.Destroy(ls);
    }
}

public class LoadLevelCmd : Command
{
    [Inject]
    public string level { get; set; }
    [Inject]
    public int num { get; set; }

    [Inject(GApp.bQUITTING)]
    public ISettingWriter<bool> isQuitting { get; set; }

    [Inject]
    public ISoundMgr music { get; set; }

    [Inject]
    public IStatsMgr _statsMgr { get; set; }

    // the reason this is here instead of in ModeStartCmd is because
    // restarting levels does not require resetting the game mode,
    // but a loading screen is useful too
    [Inject]
    public LoadScreenSignal _loadScreen { get; set; }

    public override void Execute()
    {
        Coroutiner.StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        music.OnEndLevel();

        _statsMgr.ForceSaveStats();

        // Set before the current scene is replaced.
        isQuitting.val = true;

        if (string.IsNullOrEmpty(level))
        {
            // A null or empty level name loads build index 1 and shows the screen with sublevel -1
            // and an empty name.
            _loadScreen.Dispatch(-1, true, string.Empty);
            // Waits one frame after showing the screen before starting the scene load.
            yield return null;
            SceneManager.LoadSceneAsync(1, LoadSceneMode.Single);
        }
        else
        {
            // The sublevel is one below the level number, e.g. num 3 shows sublevel 2.
            _loadScreen.Dispatch(num - 1, true, level);
            yield return null;
            SceneManager.LoadSceneAsync(level, LoadSceneMode.Single);
        }
    }
}
