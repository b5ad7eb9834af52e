/*
 * Pulses the shock trail's particle start size between _minSize and _maxSize as the projectile
 * travels, with one rise and fall per 1/_oscPerMetre metres. The distance is offset by a random
 * phase chosen once collision setup is done, and the size is refreshed every frame and every
 * physics step.
 */
using UnityEngine;

public class PrjShockpulse : Projectile_View
{
    private Vector3 _initPos;
    private float _initPhase;

    [SerializeField] private ParticleSystem _shockTrail;
    [SerializeField, Header("Particle Oscillation")]
    private float _minSize = 0.5f;
    [SerializeField] private float _maxSize = 2;
    [SerializeField] private float _oscPerMetre = 0.2f;

    private float startSize
    {
        get
        {
            // For example, with 0.2 per metre, phase 0 and 1.25 m travelled, d = 0.25 is halfway
            // up, so the size is 1.25 with the default limits.
            float d = (Vector3.Distance(transform.position, _initPos) + _initPhase) * _oscPerMetre;
            d %= 1;

            if (d < 0.5f)
            {
                return Mathf.Lerp(_minSize, _maxSize, d / 0.5f);
            }
            else
            {
                return Mathf.Lerp(_maxSize, _minSize, (d - 0.5f) / 0.5f);
            }
        }
    }

    protected override void PostSetupCollision()
    {
        base.PostSetupCollision();
        _initPos = transform.position;
        _initPhase = Random.Range(0f, 1f);
    }

    private void Update()
    {
        _shockTrail.startSize = startSize;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        _shockTrail.startSize = startSize;
    }
}
