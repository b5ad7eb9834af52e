using UnityEngine;

using strange.extensions.context.api;

public class CraftDummyCmd : CraftBaseCmd
{
    [Inject]
    public CraftDummyParent parent { get; set; }

    // no checks

    protected override void Parent(GameObject go)
    {
        base.Parent(go);

        // pass it on to crafting dummy, and tell it it's holding a crafted item now
        parent.Populate(go);
    }
}
