/*
 * Draws a beam weapon as a line renderer from the projectile to each hit point, with spark
 * particles at the hit. A burst runs OnStartFire, then repeated Fire calls that each do an instant
 * hitscan or spherescan, then OnEndFire, which stops the sparks and fades the trail.
 * _startedFiring lets only the first Fire after OnStartFire turn the trail on, and _firing lets a
 * new start cut a running fade short.
 */
using UnityEngine;
using System.Collections;

public class PrjBeam_View : Projectile_View
{
    private ParticleSystem[] _sparks;
    private LineRenderer _trail;
    [SerializeField] private Color _startCol;
    [SerializeField] private Color _endCol;

    [SerializeField] private float _fadeTime = 0.1f;

    private bool _startedFiring;
    private bool _firing;

    public override ProjectileMode mode
    {
        get
        {
            // Any stored mode other than the two scan modes is overwritten with HITSCAN on read,
            // so Fire only ever sees a ray or a sphere scan.
            if (base.mode != ProjectileMode.HITSCAN && base.mode != ProjectileMode.SPHERESCAN)
            {
                base.mode = ProjectileMode.HITSCAN;
            }
            return base.mode;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        _sparks = GetComponentsInChildren<ParticleSystem>();
        if (_sparks == null)
        {
            throw new MissingComponentException("PrjBeam must have particle system child");
        }

        _trail = GetComponentInChildren<LineRenderer>();
        if (_trail == null)
        {
            throw new MissingComponentException("PrjBeam must have line renderer child");
        }

        // The systems keep playing with emission off, so OnDie only has to switch emission on to
        // start sparks.
        foreach (ParticleSystem p in _sparks)
        {
            ParticleSystem.EmissionModule em = p.emission;
            em.enabled = false;
            p.Play();
        }

        _trail.enabled = false;
    }

    public void OnStartFire()
    {
        _startedFiring = true;
        _firing = true;
        _trail.SetPosition(0, Vector3.zero);
    }

    public void OnEndFire()
    {
        _firing = false;

        if (gameObject.activeInHierarchy)
        {
            // Coroutines cannot start on an inactive object, so an inactive beam skips the fade.
            StartCoroutine(Fade());
        }

        foreach (ParticleSystem p in _sparks)
        {
            ParticleSystem.EmissionModule em = p.emission;
            em.enabled = false;
        }
    }

    private IEnumerator Fade()
    {
        float t = _fadeTime;

        while (t > 0)
        {
            // A new OnStartFire during the fade restores the full colours and leaves the trail on.
            if (_firing)
            {
                _trail.SetColors(_startCol, _endCol);
                break;
            }

            // The colours fade linearly to black; with _fadeTime 0.1, after 0.05 s they sit
            // halfway between the set colours and black.
            _trail.SetColors(Color.Lerp(Color.black, _startCol, t / _fadeTime), Color.Lerp(Color.black, _endCol, t / _fadeTime));
            t -= Time.deltaTime;

            yield return TELDANEX.Wait.eof;
        }

        _trail.enabled = _firing;
    }

    public override void Fire(ProjectileData data, Vector3 initVel, IModuleWeapon_Mediator weapon, IChassis_Mediator chassis, 
        Collider[] ownerCols = null, DamageCallback dmgCallback = null, PlayerID player = PlayerID.NONE, Projectile_View.dShuntCollisionLayer onShuntCollisionLayer = null)
    {
        // Refills _wHits from _maxHits before each shot; Kill empties it rather than running a
        // base kill.
        _wHits = _maxHits;

        base.Fire(data, initVel, weapon, chassis, ownerCols, dmgCallback, player, onShuntCollisionLayer);

        if (_startedFiring)
        {
            _trail.enabled = true;
            _trail.SetColors(_startCol, _endCol);
            _startedFiring = false;
        }

        Hitscan(mode == ProjectileMode.SPHERESCAN);
    }

    protected override void OnDie(Vector3 pos, Vector3 normal, Vector3 reflected)
    {
        if (_firing)
        {
            foreach (ParticleSystem p in _sparks)
            {
                p.transform.position = pos;
                p.transform.forward = normal;

                ParticleSystem.EmissionModule em = p.emission;
                em.enabled = true;
            }

            // The hit point is turned into the beam's local space before it becomes the trail's
            // far end.
            _trail.SetPosition(1, transform.InverseTransformPoint(pos));
        }
    }

    public override void Kill()
    {
        _wHits = 0;
    }

    protected override void OnStart()
    {
        SetupCollision();
    }

    /// <summary>
    /// The empty override drops the base per-step update, so hits come only from Fire.
    /// </summary>
    protected override void FixedUpdate() { }
}
