/*
 * A HUD panel wired to a chassis model, a player mediator and an inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;

public interface IGuiHud : IGuiBase
{
    void SetupChassis (IChassis_Model mod, IPlayer_Mediator med);
    void SetupInventory (IInventory inv);
}
