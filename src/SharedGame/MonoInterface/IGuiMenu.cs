/*
 * A GUI menu that can be handed a rebinding menu.
 */
using UnityEngine;

public interface IGuiMenu : IGuiBase
{
    void SetupRebindingMenu (TELDANEX.RebindingMenu rm);
}
