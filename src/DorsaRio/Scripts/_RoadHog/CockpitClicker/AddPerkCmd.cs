/*
 * Spawns a perk by ID and parents it under the player, keeping its local transform. It then
 * registers, applies and reports the perk in that order.
 */
using strange.extensions.command.impl;
using strange.extensions.context.api;

public class AddPerkCmd : Command
{
    [Inject]
    public string perkID { get; set; }

    [Inject]
    public IPlayer_Mediator player { get; set; }

    [Inject]
    public IPerkMgr mgr { get; set; }


    public override void Execute()
    {
        UnityEngine.GameObject go = mgr.Spawn(perkID);
        IPerk p = go.GetInterface<IPerk>();
        go.transform.SetParent(player.gameObject.transform, false);
        player.RegisterPerk(p);
        p.Apply(player);
        mgr.OnApplyPerk(perkID, player);
        player.PostApplyPerk(p);
    }

}
