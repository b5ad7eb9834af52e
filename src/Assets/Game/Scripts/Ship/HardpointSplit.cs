/*
 * Leaf hardpoint holding one module of its configured type, mounted on the HardpointLeaf
 * transforms found under it. Equipping swaps any previous module out through the inventory, and
 * dequipping accepts only the module currently held. For primaries it keeps a LINKED or RIPPLE
 * fire mode pushed to the weapon, and a coroutine slides the mount forward or back when input is
 * toggled. Awake records the rest position before any slide. Setup must run before equipping so
 * that the mount list exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.injector;
using strange.extensions.mediation.impl;

public class HardpointSplit : Hardpoint {

    IModule_Mediator module;
    Transform[] mounts;

    private FireMode fireMode = FireMode.LINKED;

    private Vector3 _locPosOff;
    private Vector3 _locPosOn;

    /// <summary>
    /// Slide distance; with the defaults, slideRate is 0.05 / 0.1 = 0.5 units per second.
    /// </summary>
    private float _locPosDelta = 0.05f;

    private float _slideTime = 0.1f;

    private float _slideRate;

    private bool _activated = false;

    public override bool hasModule {
        get { return module != null; }
    }

    //-------------------------------

    public override FireMode SwitchFireMode() {
        // The stored mode toggles on every call, even when no module is held.
        if (fireMode == FireMode.LINKED) {
            fireMode = FireMode.RIPPLE;
        } else {
            fireMode = FireMode.LINKED;
        }

        if (module != null) {
            IModuleWeapon_Mediator ws = (module as IModuleWeapon_Mediator);
            // Returns the new mode only when the weapon had a different mode and took the new
            // value; otherwise returns NONE.
            if (ws.fireMode != fireMode) {
                ws.fireMode = fireMode;
                if (ws.fireMode == fireMode) {
                    return fireMode;
                }
            }
        }
        return FireMode.NONE;
    }

    //-------------------------------

    private Coroutine _slider;

    public override IModule_Mediator ToggleModuleInput(bool on) {
        if (module != null) {
            _activated = on;

            if (moduleType == ModuleType.PRIMARY) {
                // Any running slide is stopped first, so two coroutines never move the mount at
                // the same time.
                if (_slider != null) {
                    StopCoroutine(_slider);
                }
                _slider = StartCoroutine(SlideMount());
            }

            module.ToggleInput(on);
            if (on) {
                return module;
            }
        }
        return null;
    }

    private IEnumerator SlideMount() {
        if (_activated) {
            // When activating from the off position, the mount waits slideTime and then moves
            // forward 0.055, which is 0.005 past the rest position. It then creeps back at a tenth
            // of the speed until it is within 0.05 of off, and snaps to the rest position.
            yield return new WaitForSeconds(_slideTime);
            while (Vector3.Distance(transform.localPosition, _locPosOff) < _locPosDelta * 1.1f) {
                transform.localPosition += Vector3.forward * _slideRate * Time.deltaTime;
                yield return TELDANEX.Wait.eof;
            }
            while (Vector3.Distance(transform.localPosition, _locPosOff) > _locPosDelta) {
                transform.localPosition -= Vector3.forward * _slideRate * Time.deltaTime * 0.1f;
                yield return TELDANEX.Wait.eof;
            }
            transform.localPosition = _locPosOn;
        } else {
            // When deactivating from the rest position, the mount moves back until it is delta
            // away and then snaps to the off position.
            while(Vector3.Distance(transform.localPosition, _locPosOn) < _locPosDelta) {
                transform.localPosition -= Vector3.forward * _slideRate * Time.deltaTime;
                yield return TELDANEX.Wait.eof;
            }
            transform.localPosition = _locPosOff;
        }
    }

    //-------------------------------

    public override void OnEquipModule(IModule_Mediator mod, int slotID, bool hullActivating) {
        if (mod.moduleType != moduleType) {
            throw new Exception("Trying to add module of type " + mod.moduleType + " to hardpoint of type " + this.moduleType);
        }
        // The displaced module is reported to the inventory as dequipped before it is deactivated.
        if (module != null) {
            inventory.ModuleDequipped(module, module.currentSlot, hullActivating);
            module.MakeInactive();
        }
        module = mod;
        module.MakeActive(mounts, slotID);

        // Primary weapons take this hardpoint's current fire mode, so swapping weapons keeps the
        // mode.
        if (moduleType == ModuleType.PRIMARY) {
            (mod as IModuleWeapon_Mediator).fireMode = fireMode;
        }

        inventory.ModuleEquipped(module, module.currentSlot, hullActivating);
    }

    public override void OnDequipModule(IModule_Mediator mod, int slotID, bool hullDeactivating) {
        if (mod != module) {
            throw new Exception("Trying to remove non-equipped module from hardpoint");
        }
        // The slot is read before the module is deactivated and released, and is used in the
        // inventory report.
        int moduleSlot = module.currentSlot;
        module.ToggleInput(false);
        module.MakeInactive();
        module = null;
        inventory.ModuleDequipped(mod, moduleSlot, hullDeactivating);
    }

    protected override void Awake() {
        _locPosOn = transform.localPosition;
        // The off position sits delta behind the rest position along local forward.
        _locPosOff = _locPosOn - (Vector3.forward * _locPosDelta);
        _slideRate = _locPosDelta / _slideTime;
    }

    public override void Setup(IInventory inventory) {
        base.Setup(inventory);
        // Every HardpointLeaf under this object becomes a mount that MakeActive receives.
        HardpointLeaf [] ms = gameObject.GetComponentsInChildren<HardpointLeaf>();
        mounts = new Transform [ms.Length];
        for (int i = 0; i < ms.Length; i++) {
            mounts[i] = ms[i].transform;
        }
    }

    //--- Progenitor ---

    protected override void SubscribeTo(IInputReader ir) {

    }

    protected override void UnsubscribeTo(IInputReader ir) {

    }

    //-----------------------

    private void OnDestroy() {
        // Drops the handle to the slide coroutine.
        _slider = null;
    }
}
