/*
 * Handles an event-mode level win. After the base bookkeeping, it grants a mission and saves the
 * player unless this is the end level, then shows level stats before moving on.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class EventWinLevelCmd : WinLevelCmd
{
    [Inject]
    public ILevelMgr _levelMgr { get; set; }

    [Inject]
    public SavePlayerSignal _savePlayer { get; set; }

    public override void Execute()
    {
        base.Execute();
               
        if(!_levelMgr.endLevel)
        {
            player.IncrementMission();
            _savePlayer.Dispatch(player);    
        }

                
        player.ShowLevelStats((IPlayer_Mediator p) => { nextLevel.Dispatch(); }, true, true);
        
    }

    
}
