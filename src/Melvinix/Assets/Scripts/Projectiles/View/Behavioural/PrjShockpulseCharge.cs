/*
 * Acts as an expanding spherical shockwave. Each physics step grows the radius by speed, damages
 * every damageable collider inside it once, and pushes hit rigidbodies outward with a random
 * torque. Hits are skipped if they belong to the owner's chassis or have a solid layer in the way.
 * Damage and push fall off past the shoulder radius, and force and torque scale with charge. Every
 * frame, the effect is scaled to the radius and its tint fades toward black past the shoulder.
 * PrePool resets all of this for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrjShockpulseCharge : Projectile_View
{
    [Header("Shockwave")]
    [SerializeField] private float _shockForceMin = 100;
    [SerializeField] private float _shockForceMax = 500;
    [SerializeField] private float _shockTorqueMin = 100;
    [SerializeField] private float _shockTorqueMax = 500;
    [SerializeField] private float _shoulderRadiusFactor = 0.5f;
    private float _shockForce = -1;
    private float _shockTorque = -1;
    private float _radius;
    private float _wRadius;

    [SerializeField] private GameObject _shockEffect;
    private Vector3 _initFxScale;
    private Dictionary<Material, Color> _matCols;
    private Color _endCol = Color.black;

    private List<IDamageable> _alreadyHit = new List<IDamageable>();

    private float shockForce
    {
        get
        {
            if (_shockForce < 0)
            {
                // The charge factor sets the force between min and max on first read; -1 marks it
                // unread, and PrePool resets it so a reused projectile picks up its new charge.
                _shockForce = Mathf.Lerp(_shockForceMin, _shockForceMax, _pData.chargeFactor);
            }
            return _shockForce;
        }
    }

    private float shockTorque
    {
        get
        {
            if (_shockTorque < 0)
            {
                _shockTorque = Mathf.Lerp(_shockTorqueMin, _shockTorqueMax, _pData.chargeFactor);
            }
            return _shockTorque;
        }
    }

    private Dictionary<Material, Color> matCols
    {
        get
        {
            if (_matCols == null)
            {
                _matCols = new Dictionary<Material, Color>();
                Renderer[] ren = _shockEffect.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in ren)
                {
                    // Renderer.materials yields per-renderer material instances; their original
                    // tints are kept so PrePool can restore them and PreDestroy can destroy the
                    // instances.
                    foreach (Material m in r.materials)
                    {
                        _matCols.Add(m, m.GetColor("_TintColor"));
                    }
                }
            }

            return _matCols;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _initFxScale = _shockEffect.transform.localScale;
        _wRadius = _radius;
    }

    protected override void PrePool()
    {
        _shockTorque = -1;
        _shockForce = -1;

        _alreadyHit.Clear();

        _wRadius = _radius;

        foreach (KeyValuePair<Material, Color> kv in matCols)
        {
            kv.Key.SetColor("_TintColor", kv.Value);
        }
    }

    private void Update()
    {
        // For example, with wDistance 10, shoulder 0.5 and f 0.75, the tint is lerped 0.25 of the
        // way toward black.
        float f = (_wRadius + (speed * Time.deltaTime)) / wDistance;
        if (f > _shoulderRadiusFactor)
        {
            foreach (KeyValuePair<Material, Color> kv in matCols)
            {
                kv.Key.SetColor("_TintColor", Color.Lerp(kv.Value, _endCol, f - (wDistance * _shoulderRadiusFactor) / wDistance));
            }
        }

        _shockEffect.transform.localScale = _initFxScale * _wRadius;
    }

    protected override void FixedUpdate()
    {
        _wRadius += speed * Time.fixedDeltaTime;

        // The pulse dies once its shell passes wDistance.
        if (_wRadius > wDistance)
        {
            Die(transform.position, transform.forward);
        }

        Collider[] cols = Physics.OverlapSphere(transform.position, _wRadius, _colMask.value);
        foreach (Collider col in cols)
        {
            if (col.transform.RootMinusOne() == _chassis.transform) { continue; }
            IDamageable d = GetDamageable(col);
            if (d != null && !_alreadyHit.Contains(d))
            {
                // The target is recorded before the line-of-sight test, so a target blocked once
                // is not checked again during this pulse.
                _alreadyHit.Add(d);

                uint solidLayers;
                // Only layers outside penetratableLayers block line of sight.
                solidLayers = ~(uint)layers.val.penetratableLayers.value;
                if (Physics.Linecast(transform.position, col.transform.position, (int)solidLayers)) { continue; }

                float dmgFactor = Vector3.Distance(transform.position, col.transform.position) / wDistance;
                // For example, with wDistance 10 and shoulder 0.5, anything within 5 m gets factor
                // 1, and a target at 8 m gets 1 - 0.3 = 0.7.
                dmgFactor = Mathf.Lerp(1, 0, dmgFactor - _shoulderRadiusFactor);

                d.Damage(this, dmgFactor, col.transform.position, col);

                Rigidbody rb = col.gameObject.GetComponentInParent<Rigidbody>();
                if (rb != null)
                {
                    rb.AddForce(shockForce * dmgFactor * (col.transform.position - transform.position).normalized);
                    float torque = shockTorque * dmgFactor;
                    // ClampMagnitude keeps the random torque vector's length within torque.
                    rb.AddTorque(Vector3.ClampMagnitude(new Vector3(
                        Random.Range(-torque, torque), Random.Range(-torque, torque), Random.Range(-torque, torque)), torque));
                }
            }
        }
    }

    protected override void PreDestroy()
    {
        base.PreDestroy();

        if (_matCols != null)
        {
            foreach (KeyValuePair<Material, Color> kv in _matCols)
            {
                Destroy(kv.Key);
            }
        }
    }
}
