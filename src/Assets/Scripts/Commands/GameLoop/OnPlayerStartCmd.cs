/*
 * Handles a player starting in a level. The base command reports the level start to stats and
 * invokes the callback at once when immediate is true. The campaign subclass is not immediate: it
 * pauses that player's input and fades from black to clear over 2 seconds. It also enables the
 * player's messages, applies performance settings and enables audio. When the fade ends, it
 * unpauses input, activates two tutorial stages, sets the game state to running and only then
 * invokes the callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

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
/// The payload is the starting player's id and the callback to run once the start completes.
/// </summary>
public class OnPlayerStartSignal : Signal<PlayerID, Action> {}

public abstract class OnPlayerStartCmd : Command
{
    [Inject]
    public PlayerID pid { get; set; }

    [Inject]
    public Action callback { get; set; }

    [Inject]
    public IStatsMgr statsMgr { get; set; }

    abstract protected bool immediate { get; }

    public override void Execute()
    {
        statsMgr.OnLevelStart();
        // The callback is invoked here only when immediate is true. Subclasses returning false
        // must invoke it themselves.
        if (immediate)
        {
            callback.Invoke();
        }
    }
}

public class OnPlayerStartCmpCmd : OnPlayerStartCmd
{
    [Inject]
    public FadeSignal fade { get; set; }

    [Inject]
    public IMsgMgr msgMgr { get; set; }

    [Inject]
    public IPerfMgr perfMgr { get; set; }

    [Inject(SInput.bPAUSE_PLAYER)]
    public ISettingWriter<Dictionary<PlayerID, bool>> pauseInput { get; set; }

    [Inject]
    public ISoundMgr soundMgr { get; set; }

    [Inject]
    public ITutorialMgr tutorial { get; set; }

    [Inject]
    public ISettingWriter<GameState> gameState { get; set; }

    protected override bool immediate { get { return false; } }

    public override void Execute()
    {
        base.Execute();

        // The dictionary indexer adds the player's entry if it is missing.
        pauseInput.val[pid] = true;

        fade.Dispatch(
            new FadeStage[]
            {
                new FadeStage(
                    start: Color.black,
                    end: Color.clear,
                    time: 2f,
                    render: false,
                    audio: true,
                    block: false,
                    final: false)
            },
            new FadeEndCallback(() =>
            {
                pauseInput.val[pid] = false;
                tutorial.ActivateStage(true, TutorialStage.HULL, -1f);
                tutorial.ActivateStage(true, TutorialStage.ENGINE, 6f);
                gameState.val = GameState.RUNNING;
                callback.Invoke();
            }),
            true);
        // These run right after the fade is dispatched, not when it ends.
        msgMgr.EnablePlayerMsgs(pid, true);
        perfMgr.ApplyAll();

        soundMgr.audioEnabled = true;
        soundMgr.state = AudioState.LEVELIN;
    }
}
