/*
 * Command that finds the input manager clone by its exact object name and gives the injected
 * parent the first RebindingMenu found under it, counting inactive children.
 */
using UnityEngine;
using TELDANEX;

public class XB1_ReparentRebindingMenuCmd : strange.extensions.command.impl.Command
{
    [Inject]
    public RebindingMenuParent parent { get; set; }

    public override void Execute()
    {
        RebindingMenu[] menus = null;

        menus = GameObject.Find("RewiredInputManager_XB1(Clone)").GetComponentsInChildren<RebindingMenu>(true);

        if (menus != null && menus.Length > 0)
        {
            if (menus[0] != null)
            {
                parent.menu = menus[0];
            }
        }
    }
}
