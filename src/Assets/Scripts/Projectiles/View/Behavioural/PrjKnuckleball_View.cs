/*
 * Makes a projectile wobble: Start gives it a random roll spin, a random tumble torque and a
 * random sideways push, and FixedUpdate reapplies that push every physics step.
 */
using UnityEngine;

public class PrjKnuckleball_View : Projectile_View
{
    private Vector3 _pushVector;

    [SerializeField, Header("Knuckleball Physics")]
    private float _spinRate = 6;
    [SerializeField] private float _pushForce = 100;
    [SerializeField] private float _kickTorque = 15;

    protected override void Start()
    {
        base.Start();

        _rigidbody.angularVelocity = transform.TransformDirection(new Vector3(0, 0, Random.Range(-_spinRate, _spinRate)));
        _rigidbody.AddRelativeTorque(Random.Range(-_kickTorque, _kickTorque), Random.Range(-_kickTorque, _kickTorque), 0);

        // The push is set once at Start and lies only on local x, so each shot keeps drifting to
        // the same side.
        _pushVector = new Vector3(Random.Range(-_pushForce, _pushForce), 0, 0);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        _rigidbody.AddRelativeForce(_pushVector * time.fixedDeltaTime);
    }
}
