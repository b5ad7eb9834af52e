/*
 * Abandons the current campaign run and starts a new one. At once it ends the game state, fades to
 * black, sets level-out audio and evaluates global unlocks. After the fade it rebuilds player one
 * from its prefab, clears the levels, closes stats as a forfeit and dispatches the campaign start.
 */
using UnityEngine;
using System.Collections.Generic;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class CampaignRestartCmd : Command
{
    [Inject]
    public FadeSignal fadeOut { get; set; }

    [Inject]
    public CampaignStartSignal startCmpn { get; set; }

    [Inject]
    public ILevelMgr levelMgr { get; set; }

    [Inject]
    public IStatsMgr _statsMgr { get; set; }

    [Inject]
    public ISoundMgr _sndMgr { get; set; }

    [Inject]
    public IUnlockMgr _unlockMgr { get; set; }

    [Inject]
    public GameEndingSignal _gameEnding { get; set; }

    public override void Execute()
    {
        _gameEnding.Dispatch();

        fadeOut.Dispatch(
            new FadeStage[] {
                new FadeStage(Color.clear, Color.black, 2.0f, false, false, false, true)
            },
           OnEndFade,
            true);

        _sndMgr.state = AudioState.LEVELOUT;

        _unlockMgr.EvalGlobalUnlocks();
    }

    private void OnEndFade()
    {
        PlayerSpawnData player = levelMgr.GetPlayerSpawnData(PlayerID.ONE);

        // Only the name is kept from player one's existing spawn data; mode PREFAB and level 0
        // start the player fresh.
        PlayerSpawnData spawnData = new PlayerSpawnData
        {
            mode = SaveMode.PREFAB,
            name = player.name,
            level = 0
        };

        Dictionary<PlayerID, PlayerSpawnData> newPlayerSpawn = new Dictionary<PlayerID, PlayerSpawnData>()
        {
            { PlayerID.ONE, spawnData}
        };
        // campaign level should be zero because we are moving directly to first level and using the player stats for that
        levelMgr.Clear();

        _statsMgr.OnLevelEnd(false);
        _statsMgr.OnRunEnd(EndGameMode.FORFEIT);
        

        startCmpn.Dispatch(newPlayerSpawn, true);       
    }
}
