/*
 * Puts the game into its ending state and locks every registered player: each becomes
 * invulnerable, stops interacting and has its input paused.
 */
using UnityEngine;
using System.Collections.Generic;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class GameEndingCmd : Command
{
    [Inject(SInput.bPAUSE_PLAYER)]
    public ISettingWriter<Dictionary<PlayerID, bool>> _pauseInput { get; set; }

    [Inject]
    public ISetting<Dictionary<PlayerID, IPlayer_Mediator>> _players {get; set;}

    [Inject]
    public ISettingWriter<GameState> _gameState { get; set; }

    public override void Execute()
    {
        _gameState.val = GameState.ENDING;

        foreach(KeyValuePair<PlayerID, IPlayer_Mediator> kv in _players.val)
        {
            kv.Value.invulnerable = true;
            kv.Value.isInteracting = false;

            // The indexer adds the player's key when the pause map lacks it.
            _pauseInput.val[kv.Key] = true;
        }
    }
}
