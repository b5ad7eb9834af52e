/*
 * Base of a tree of ship hardpoints. Each node finds hardpoint components on its direct child
 * transforms and forwards setup, input and fire-mode calls down to them, while subclasses hold the
 * modules. Setup must run first, since it fills the child list that SetInput, hasModule,
 * ToggleModuleInput and SwitchFireMode walk. Input subscriptions are dropped while a menu is open
 * and restored when it closes. Both input and inventory subscriptions are released on disable, and
 * the subscribe hooks are left empty for subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.injector;
using strange.extensions.mediation.impl;

public class Hardpoint : MonoBehaviour, IHardpoint {

    [SerializeField]
    protected ModuleType moduleType;

    bool listeningToMenu = false;
    IInputReader input;

    protected IInventory inventory;

    protected List<IHardpoint> children = new List<IHardpoint>();

    public virtual void Setup(IInventory inv) {
        inventory = inv;
        children.Clear();
        // Only direct children are scanned; deeper hardpoints are reached through their own Setup.
        foreach (Transform c in transform) {
            IHardpoint hp;
            if ((hp = c.gameObject.GetInterface<IHardpoint>()) != null) {
                children.Add(hp);
            }
        }
        foreach (IHardpoint hp in children) {
            hp.Setup(inv);
        }
        SubscribeTo(inv);
    }

    public virtual void OnEquipModule(IModule_Mediator mod, int slotID, bool hullActivating) {
        throw new NotImplementedException("Must be overriden");
    }

    public virtual void OnDequipModule(IModule_Mediator mod, int slotID, bool hullDeactivating) {
        throw new NotImplementedException("Must be overriden");
    }

    /// <summary>
    /// The old reader is unsubscribed before the new one is stored, so a node never listens to two
    /// readers.
    /// </summary>
    public void SetInput(IInputReader ir, MenuToggleSignal omt) {
        if (input != null) {
            UnsubscribeTo(input);
        }

        foreach (IHardpoint hp in children) {
            hp.SetInput(ir, omt);
        }

        SubscribeTo(ir);
        this.input = ir;

        // The menu signal is hooked only once per node, even if SetInput runs again with another
        // reader.
        if (!listeningToMenu) {
            omt.AddListener(OnMenuToggle);
            listeningToMenu = true;
        }
    }

    private void OnMenuToggle(bool open) {
        if (open) {
            UnsubscribeTo(input);
        } else {
            SubscribeTo(input);
        }
    }

    public virtual bool hasModule {
        get {
            foreach (IHardpoint hp in children) {
                if (hp.hasModule) {
                    return true;
                }
            }
            return false;
        }
    }

    public virtual int numSlots {
        get { return -1; }
    }

    /// <summary>
    /// Returns the module of the last child that handed one back, or null if none did.
    /// </summary>
    public virtual IModule_Mediator ToggleModuleInput(bool on) {
        IModule_Mediator mod = null;
        foreach (IHardpoint hp in children) {
            IModule_Mediator hpm = hp.ToggleModuleInput(on);
            if (hpm != null) {
                mod = hpm;
            }
        }
        return mod;
    }

    public virtual FireMode SwitchFireMode() {
        // The result is the last child's mode, but NONE if there are no children or if any child
        // returned NONE.
        bool anyModules = children.Count > 0;
        FireMode fm = FireMode.NONE;
        foreach (IHardpoint hp in children) {
            fm = hp.SwitchFireMode();
            anyModules = anyModules && !(fm == FireMode.NONE);
        }
        if (!anyModules) {
            return FireMode.NONE;
        }
        return fm;
    }

    protected virtual void Awake() {
        // Subclasses override Awake, so a plain Hardpoint component fails as soon as it is
        // created.
        throw new AccessViolationException("Hardpoint base class cannot be instantiated");
    }

    //--- Unity ---

    protected void OnDisable() {
        if (input != null) {
            UnsubscribeTo(input);
        }
        if (inventory != null) {
            UnsubscribeTo(inventory);
        }
    }

    //--- Progenitor ---

    protected virtual void SubscribeTo(IInputReader ir) {}

    protected virtual void UnsubscribeTo(IInputReader ir) {}

    protected virtual void SubscribeTo(IInventory inventory) {}

    protected virtual void UnsubscribeTo(IInventory inventory) {}

    GameObject IHardpoint.gameObject {
        get { return this.gameObject; }
    }
}
