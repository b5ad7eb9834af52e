/*
 * Base level win: records the level as ended successfully and sets the death audio state.
 * Subclasses add the rest using player and nextLevel.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class WinLevelCmd : Command
{
    [Inject]
    public IPlayer_Mediator player { get; set; }

    [Inject]
    public NextLevelSignal nextLevel { get; set; }

    [Inject]
    public IStatsMgr _statsMgr { get; set; }

    [Inject]
    public ISoundMgr _soundMgr { get; set; }

    public override void Execute()
    {       
        _statsMgr.OnLevelEnd(true);
        _soundMgr.state = AudioState.DEATH;     
    }

    
}
