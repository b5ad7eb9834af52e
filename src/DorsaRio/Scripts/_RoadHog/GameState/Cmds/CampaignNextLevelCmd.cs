/*
 * Campaign next-level command; its PreLoadLevel hook does nothing, so it fades and loads exactly
 * as the base does.
 */
using UnityEngine;
using System.Collections.Generic;

using strange.extensions.context.api;

public class CampaignNextLevelCmd : NextLevelCmd
{
    [Inject]
    public ISetting<Dictionary<PlayerID, IPlayer_Mediator>> playerMediators { get; set; }

    [Inject]
    public SavePlayerSignal savePlayer { get; set; }

    protected override void PreLoadLevel()
    {
    }
    
}
