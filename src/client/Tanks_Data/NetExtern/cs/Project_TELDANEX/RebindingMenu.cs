/*
 * Finds the RebindingMenu components under the spawned Rewired manager clone, including inactive
 * children, and assigns the first one to the injected RebindingMenuParent, which the signal
 * carries.
 */
using UnityEngine;
using Behave.Runtime.StrangeIoC.API;
using strange.extensions.command.impl;
using TELDANEX;

//deal with reparenting the RebindingMenu generated with the rewired manager!!
public class ReparentRebindingMenuCmd : Command
{
    [Inject]
    public RebindingMenuParent parent { get; set; }
    public override void Execute()
    {
        RebindingMenu[] cmp = null;
        cmp = GameObject.Find("RewiredInputManager(Clone)").GetComponentsInChildren<RebindingMenu>(true);
        if (cmp != null && cmp.Length > 0 && cmp[0] != null)
        {
            parent.menu = cmp[0];
        }
    }
}

public class ReparentRebindingMenuSignal : strange.extensions.signal.impl.Signal<RebindingMenuParent>
{
}
