/*
 * Handles a campaign level win, after the base has recorded the level end and set the audio.
 * Mid-campaign, the player gains a mission, picks perks, is saved, then continues from the end
 * screen. On the end level, the run closes as a win, and continuing clears the levels first.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class CampaignWinLevelCmd : WinLevelCmd
{
    [Inject]
    public ILevelMgr _levelMgr { get; set; }

    [Inject]
    public IUnlockMgr _unlockMgr { get; set; }

    [Inject]
    public SavePlayerSignal _savePlayer { get; set; }

    [Inject]
    public GameEndingSignal _gameEnding { get; set; }

    [Inject]
    public IPlayerManager _plyrMgr { get; set; }

    public override void Execute()
    {
        base.Execute();

        _gameEnding.Dispatch();
        
        if(!_levelMgr.endLevel)
        {
            // grant a mission complete
            player.IncrementMission();

            // show perk screen
            player.SelectPerks(true, (IPlayer_Mediator p) => { 
                _savePlayer.Dispatch(player);    
                
                // nextLevel is dispatched only from the end screen's callback.
                player.ShowEndLevelScreen(EndGameMode.NONE, 
                    () => { nextLevel.Dispatch(); });
            }, true);
        }
        else
        {
            _statsMgr.OnRunEnd(EndGameMode.WIN);

            _plyrMgr.OnWinRun();

            player.ShowEndLevelScreen(EndGameMode.WIN, () => { _levelMgr.Clear(); nextLevel.Dispatch(); });
        }        

    }

    
}
