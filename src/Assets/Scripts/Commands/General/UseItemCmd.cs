/*
 * Hands the item to the nearest inventory above it for use. If there is no inventory parent, it
 * throws a MissingComponentException.
 */
using UnityEngine;

using strange.extensions.command.impl;

public class UseItemCmd : Command
{
    [Inject]
    public IModuleItem_Mediator item { get; set; }

    public override void Execute()
    {
        var inv = item.gameObject.GetInterfaceInParent<IInventory>();
        if (inv != null)
        {
            inv.UseItem(item);
        }
        else
        {
            throw new MissingComponentException("Item is not parented to inventory - cannot auto-use");
        }
    }
}
