/*
 * Shakes every camera controller within _maxRadius when the object is destroyed, or when disabled
 * if _onDisable is set. The shake amplitude falls off linearly from full strength at _minRadius to
 * zero at _maxRadius.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// shakes all player controllers
/// </summary>
public class ShakeOnDestroy : ActionOnDestroy {
    [SerializeField] bool _onDisable;

    [SerializeField] float _amp = 2f, _time = .5f,
        _maxRadius = 100f, _minRadius = 50f;

    [SerializeField] ShakeType _shakeType = ShakeType.EXPLODE;

    [Inject] public ISetting<Dictionary<PlayerID, ICameraController>> _camCtrls { get; set; }

    protected override void DoOnDestroy() {
        foreach(var kvp in _camCtrls.val) {
            var dist = Vector3.Distance(transform.position, kvp.Value.pos);
            if(dist <= _maxRadius) {
                // With radii 50 and 100, a distance of 75 gives m = 1 - 25/50 = 0.5, so the
                // default amplitude of 2 becomes 1; anything nearer than 50 clamps to 1.
                var m = Mathf.Clamp(1f - (dist - _minRadius) / (_maxRadius - _minRadius), 0f, 1f);
                kvp.Value.Shake(_amp * m, _time,_shakeType);
            }
        }
    }

    protected override void DoOnDisable() {
        if(_onDisable) DoOnDestroy();
    }
}
