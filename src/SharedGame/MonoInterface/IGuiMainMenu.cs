/*
 * A main menu with a settable active flag and a rebinding menu.
 */
using UnityEngine;

public interface IGuiMainMenu : IGuiBase
{
    bool active {get;set;}
    void SetupRebindingMenu (TELDANEX.RebindingMenu rm);
}
