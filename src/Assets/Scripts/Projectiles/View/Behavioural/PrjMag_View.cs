using UnityEngine;

public class PrjMag_View : Projectile_View
{
    [SerializeField]
    [Header("Mag")]
    private float _magForce = 100;

    [Inject] public IAutoAimer _aa { get; set; }

    protected override void Home(Vector3 target, Vector3 crumb, bool visible, float dT)
    {
        // mag has no crumb trail - visible status is determined by target position, not crumb
        if (visible)
        {
            base.Home(target, target, visible, dT);
            _rigidbody.AddForce((target - transform.position) * _magForce * dT);
        }
    }
}
