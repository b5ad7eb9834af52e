/*
 * Root hardpoint that holds the ship's hull module. Equipping a hull, from Setup or from the
 * inventory's onEquipHull signal, deactivates the previous hull and activates the new one. It then
 * dispatches the new hull's hardpoint list so the controller can wire the rest.
 */
using System;
using UnityEngine;
using strange.extensions.injector;
using strange.extensions.mediation.impl;

public class HardpointHull : Hardpoint, IHardpointHull {

    [SerializeField]
    private Transform _hudHullModelMount;

    public IModuleHull_Mediator hull { get; private set; }

    public override bool hasModule {
        get { return hull != null; }
    }

    private HardpointsSetupSignal _setupHardpoints = new HardpointsSetupSignal();
    public HardpointsSetupSignal setupHardpoints {
        get { return _setupHardpoints; }
    }

    public void Setup(IInventory inv, IModuleHull_Mediator hullMed) {
        Setup(inv);
        // The given hull is equipped only when none is held yet.
        if (hull == null) {
            OnEquipModule(hullMed, 0);
        }
    }

    public override void Setup(IInventory inv) {
        base.Setup(inv);
        // The hull hardpoint must stay a leaf; any child hardpoint is an error.
        if (children.Count != 0) {
            throw new FormatException("Hull hardpoint cannot have child hardpoints");
        }
    }

    public override void OnEquipModule(IModule_Mediator module, int slotID, bool hullEquipping = false) {
        if (hull != null) {
            hull.MakeInactive();
        }
        if (module != null) {
            hull = module as IModuleHull_Mediator;
            // The hull is shown on this hardpoint and, when the HUD mount is set, on that mount
            // too.
            if (_hudHullModelMount) {
                hull.MakeActive(new Transform[]{transform, _hudHullModelMount}, slotID);
            } else {
                hull.MakeActive(new Transform[]{transform}, slotID);
            }
            setupHardpoints.Dispatch(hull.hardpoints);
        }
    }

    /// <summary>
    /// Empty override so that the base Awake does not throw.
    /// </summary>
    protected override void Awake() {

    }

    protected override void SubscribeTo(IInventory inv) {
        base.SubscribeTo(inv);
        inv.onEquipHull.AddListener(OnEquipModule);
    }

    protected override void UnsubscribeTo(IInventory inv) {
        base.UnsubscribeTo(inv);
        inv.onEquipHull.RemoveListener(OnEquipModule);
    }
}
