/*
 * Wires a ship's hardpoints in two stages. Public Setup finds the hull hardpoint and equips the
 * hull. The hull's setupHardpoints signal then hands back the engine, primary and secondary
 * hardpoints, which the private Setup prepares. Input reaches the hardpoints only for players
 * other than AI and NONE.
 */
using UnityEngine;
using strange.extensions.injector;
using strange.extensions.mediation.impl;

public class HardpointController : MonoBehaviour, IHardpointController {

    private IHardpointHull hullHP;
    private IHardpoint engineHP;
    private IHardpoint primsHP;
    private IHardpoint secsHP;

    private IInventory inventory;

    private IInputReader input;
    private MenuToggleSignal onMenuToggle;

    public void Setup(IModuleHull_Mediator hullMed, IInventory inv) {
        inventory = inv;
        hullHP = gameObject.GetInterfaceInChildren<IHardpointHull>(false);
        if (hullHP == null) {
            throw new MissingComponentException("HardpointController must have child IHardpointHull object");
        }
        // Listening must begin before hullHP.Setup, because equipping the hull dispatches the
        // hardpoint list during that call.
        hullHP.setupHardpoints.AddListener(Setup);

        hullHP.Setup(inventory, hullMed);
        // The hull hardpoint reports hasModule once a hull is held.
        if (!hullHP.hasModule) {
            throw new MissingComponentException("HardpointController must have Hull module before Setup() called");
        }
    }

    private void Setup(HardpointSetupList hp) {
        engineHP = hp.engine;
        primsHP = hp.primaries;
        secsHP = hp.secondaries;

        engineHP.Setup(inventory);
        primsHP.Setup(inventory);
        secsHP.Setup(inventory);

        if (inventory.chassis.playerID != PlayerID.AI && inventory.chassis.playerID != PlayerID.NONE) {
            // Passes the reader stored by SetInput; if SetInput has not run yet, this value is
            // null.
            hullHP.SetInput(input, onMenuToggle);
            engineHP.SetInput(input, onMenuToggle);
            primsHP.SetInput(input, onMenuToggle);
            secsHP.SetInput(input, onMenuToggle);
        }
    }

    public void SetInput(IInputReader ir, MenuToggleSignal omt, PlayerID pid) {
        if (pid == PlayerID.AI || pid == PlayerID.NONE) {
            return;
        }
        onMenuToggle = omt;
        // Repeated calls with the same reader do nothing; the null checks cover calls made before
        // the hardpoints are known.
        if (input != ir) {
            input = ir;
            if (hullHP != null)
                hullHP.SetInput(ir, omt);
            if (engineHP != null)
                engineHP.SetInput(ir, omt);
            if (primsHP != null)
                primsHP.SetInput(ir, omt);
            if (secsHP != null)
                secsHP.SetInput(ir, omt);
        }
    }
}
