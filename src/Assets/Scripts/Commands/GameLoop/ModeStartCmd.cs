/*
 * Base command for starting a game mode. Execute turns off UI navigation, resolves the mode's
 * level manager by the subclass's mode key, starts a 2-second fade to black, and sets audio and
 * game state to their loading values. When the fade ends, OnFadeEnd re-enables navigation and
 * resets the level manager with the spawn data. From the first player entry it decides on a save
 * wipe and a stats report, and takes the level number. Subclasses adjust that number in PreLoad
 * before LoadLevelSignal is dispatched.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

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
/// The payload is the per-player spawn data and the restart flag.
/// </summary>
public class ModeStartSignal : Signal<Dictionary<PlayerID, PlayerSpawnData>, bool> { }

public class ModeRestartSignal : Signal<SignalDummy> { }

public abstract class ModeStartCmd : Command
{
    /// <summary>
    /// Set in Execute and read when the fade ends.
    /// </summary>
    protected ILevelMgr levelMgr; // the mode's specified Level Manager

    [Inject]
    public Dictionary<PlayerID, PlayerSpawnData> playerData { get; set; }

    [Inject]
    public bool restart { get; set; }
    
    [Inject]
    public LoadLevelSignal loadLevel { get; set; }

    [Inject]
    public FadeSignal fadeOut { get; set; }
    
    [Inject]
    public IStatsMgr statsMgr { get; set; }

    [Inject]
    public ISoundMgr sndMgr { get; set; }

    [Inject]
    public IPlayerManager plyrMgr { get; set; }

    [Inject]
    public ISettingWriter<GameState> gameState { get; set; }

    abstract protected GameMode mode { get; }

    /// <summary>
    /// Subclasses return false to keep existing player data when the first player starts without a
    /// save.
    /// </summary>
    virtual protected bool allowSaveWipe { get { return true; } }

    public override void Execute()
    {
        EventSystem.current.sendNavigationEvents = false;

        // Uses a named binding keyed by the subclass's GameMode.
        levelMgr = injectionBinder.GetInstance<ILevelMgr>(mode);

        fadeOut.Dispatch(
            new FadeStage[]
            {
                new FadeStage(
                    start: Color.clear,
                    end: Color.black,
                    time: 2f,
                    render: false,
                    audio: true,
                    block: false,
                    final: false)
            },
            new FadeEndCallback(OnFadeEnd),
            true);

        sndMgr.state = AudioState.LEVELOUT;

        gameState.val = GameState.LOADING;
    }

    void OnFadeEnd()
    {
        EventSystem.current.sendNavigationEvents = true;

        // clear all level info charted thus far
        levelMgr.Clear();

        levelMgr.SetPlayerSpawnData(playerData);

        bool haveSaveFile = false;
        // Only the first dictionary entry is examined, because of the break. A non-SAVE entry
        // wipes player data when allowed, and a SAVE entry sets haveSaveFile. An empty dictionary
        // does neither.
        foreach (var e in playerData)
        {
            if (e.Value.mode != SaveMode.SAVE)
            {
                if (allowSaveWipe)
                {
                    plyrMgr.OnNewGame();
                }
            }
            else
            {
                haveSaveFile = true;
            }
            break;
        }

        statsMgr.OnRunStart(levelMgr.mode, haveSaveFile);

        // Stays -1 if playerData is empty, and is then passed to PreLoad and GetLevel unchanged.
        int level = -1;
        foreach (var e in playerData)
        {
            level = e.Value.level;
            break;
        }

        PreLoad(ref level);

        loadLevel.Dispatch(levelMgr.GetLevel(level), level);
    }

    /// <summary>
    /// A no-op hook that lets subclasses change the level number before it is loaded.
    /// </summary>
    virtual protected void PreLoad(ref int level)
    {

    }
}
