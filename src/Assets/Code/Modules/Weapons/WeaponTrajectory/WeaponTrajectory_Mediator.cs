/*
 * Trajectory variant of the secondary mediator that exposes the injected view as its trajectory
 * subclass and hides the aim line once input is unsubscribed.
 */
using UnityEngine;

public class WeaponTrajectory_Mediator : WeaponSecondary_Mediator {
    //
    [Inject]
    public new WeaponTrajectory_View view {
        get {
            return base.view as WeaponTrajectory_View;
        }
        set {
            base.view = value;
        }
    }

    protected override void UnsubscribeTo(IInputReader ir) {
        base.UnsubscribeTo(ir);
        view.EndTrajVis();
    }
}
