/*
 * Tracks an on/off flag for every TutorialStage and broadcasts each change through onActivateStage
 * as (stage, on). Subclasses decide through the abstract tutorial property whether changes are
 * allowed; while it is false, ActivateStage and Skip do nothing. A change is applied at once, or
 * after a delay through a coroutine that calls ActivateStage again. Skip forces the listed stages
 * to their final states and then sets _forceOff for subclasses to read.
 */
using strange.extensions.signal.impl;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class TutorialMgr : ITutorialMgr {
    protected bool _forceOff;

    Signal<TutorialStage, bool> _onActivateStage = new Signal<TutorialStage, bool>();
    Dictionary<TutorialStage, bool> _activeStages;

    public Signal<TutorialStage, bool> onActivateStage { get { return _onActivateStage; } }

    /// <summary>
    /// Built on first access with every enum value set to false, so every stage has an entry.
    /// </summary>
    Dictionary<TutorialStage, bool> activeStages {
        get {
            if(_activeStages == null) {
                _activeStages = new Dictionary<TutorialStage, bool>();
                foreach(var stg in System.Enum.GetValues(typeof(TutorialStage)))
                    _activeStages.Add((TutorialStage)stg, false);
            }
            return _activeStages;
        }
    }

    public abstract bool tutorial { get; }

    public void ActivateStage(bool on, TutorialStage stage, float delay = -1f) {
        // A request that would not change the stage's state is dropped, so listeners only hear
        // real changes; activating an already active stage dispatches nothing.
        if(tutorial && activeStages[stage] != on) {
            // Any delay of zero or more, including 0, goes through the coroutine; only a negative
            // delay, such as the default -1, applies at once.
            if(delay >= 0f) {
                Coroutiner.StartCoroutine(Next(on, stage, delay));
            } else {
                activeStages[stage] = on;
                onActivateStage.Dispatch(stage, on);
            }
        }
    }

    public void Skip() {
        if (tutorial) {
            ActivateStage(true, TutorialStage.BOOST);
            ActivateStage(true, TutorialStage.ENGINE);
            ActivateStage(true, TutorialStage.HULL);
            ActivateStage(true, TutorialStage.INVENTORY);
            ActivateStage(true, TutorialStage.MAP);
            ActivateStage(true, TutorialStage.WEAPONS);

            ActivateStage(false, TutorialStage.CRAFTTIPS);
            ActivateStage(false, TutorialStage.INVTIPS);
            ActivateStage(false, TutorialStage.MHEALTH);
            ActivateStage(false, TutorialStage.MHEALTHPACKS);
            ActivateStage(false, TutorialStage.MINVENTORY);
            ActivateStage(false, TutorialStage.MLOOT);
            ActivateStage(false, TutorialStage.MMAP);
            ActivateStage(false, TutorialStage.MPICKUP);
            ActivateStage(false, TutorialStage.MWEAPONS);

            // Set after the calls above because TutorialMgrCmp's tutorial turns false once
            // _forceOff is set, which would turn those calls into no-ops.
            _forceOff = true;
        }
    }

    /// <summary>
    /// Calls ActivateStage again with no delay, so tutorial and the stage's state are checked when
    /// the wait ends, not when it was scheduled.
    /// </summary>
    IEnumerator Next(bool on, TutorialStage next, float delay) {
        yield return new WaitForSeconds(delay);
        ActivateStage(on, next);
    }
}
