/*
 * A useable crate that, once used, plays its child animations, waits, then spawns the drops for
 * its pool and flings them out of a drop point before fading its light to black. On Start it snaps
 * itself to the ground below by raycasting against the environment layers. Its top-level trigger
 * collider tracks chassis mediators coming and going and tells each one when it can or can no
 * longer reach the crate. Use marks the crate spent and starts the drop coroutine. PostUse acts
 * only after that, turning off the trigger, the particle emission and the map item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Collider))]
public class LootBox : strange.extensions.mediation.impl.View, IUseable
{
    public DropPoolName pool;

    [SerializeField]
    [Tooltip("Point from which drops will be ejected upon use. Drops will be ejected along the z axis of this transform.")]
    private Transform _dropPoint;
    [SerializeField]
    [Tooltip("Maximum ejection angle from Drop Point z-axis")]
    private float _dropCone = 10;
    [SerializeField]
    private float _dropForceMin = 1000;
    [SerializeField]
    private float _dropForceMax = 2000;
    [SerializeField]
    private float _animTime = 1.5f;
    [SerializeField]
    private float _dropDelay = 1.2f;
    [SerializeField]
    private float _lightFadeTime = 2f;

    private ParticleSystem _particles;
    private bool _used = false;
    private Collider _trigger;

    [Inject]
    public IDropMgr _dropMgr { get; set; }
    [Inject(SWorld.lMARKER_ENV_LAYERS)]
    public ISetting<LayerMask> _envLayers { get; set; }

    public UseableType type { get { return UseableType.CRATE; } }

    private ParticleSystem particles
    {
        get
        {
            if (_particles == null)
            {
                _particles = GetComponentInChildren<ParticleSystem>();
            }
            return _particles;
        }
    }

    public virtual bool canUse { get { return !_used; } }

    private Collider trigger
    {
        get
        {
            if (_trigger == null)
            {
                _trigger = GetComponent<Collider>();
            }
            return _trigger;
        }
    }

    public float range
    {
        get
        {
            SphereCollider sc = trigger as SphereCollider;
            Vector3 s = transform.lossyScale;
            // The sphere radius is scaled by the largest absolute axis of the world scale, so a
            // radius of 2 with a scale of (1, -3, 2) gives 6. Any other collider type gives -1.
            return sc == null ? -1 : sc.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
        }
    }

    protected override void Awake() 
    {
        base.Awake();
        // Touch tracking relies on OnTriggerEnter and OnTriggerExit, so a solid collider is
        // rejected at once.
        if (!trigger.isTrigger) throw new UnityException("LootBox must have a trigger on top level gameobject!");
    }

    protected override void Start() 
    {
        base.Start();
        RaycastHit hit;
        // The ray goes 1000 units along the box's own down axis. If it hits nothing, the position
        // stays as placed.
        if (Physics.Raycast(transform.position, -transform.up, out hit, 1000, _envLayers.val.value)) transform.position = hit.point;
    }

    public LangKeyData label { get { return null; } }
    public LangKeyData info { get { return null; } }
    
    /// <summary>
    /// Each mediator is held at most once, so it gets one touch-true call per entry and one
    /// touch-false call when it is removed on exit.
    /// </summary>
    private List<IChassis_Mediator> _touching = new List<IChassis_Mediator>();
    
    public virtual void Use(IPlayer_Mediator user)
    {
        if (canUse)
        {
            foreach (SimpleAnimation anim in GetComponentsInChildren<SimpleAnimation>())
            {
                anim.Fire(_animTime, true);
            }
            // The flag is set before the coroutine starts, so canUse turns false at once and any
            // further Use call does nothing.
            _used = true;
            StartCoroutine(Drop());
        }
    }

    public virtual void PostUse()
    {
        if (!canUse)
        {
            trigger.enabled = false;
            if (particles != null)
            {
                ParticleSystem.EmissionModule em = particles.emission;
                em.enabled = false;
            }
            MapItem item = GetComponentInChildren<MapItem>(true);
            if (item) item.MakeInvisible();
        }
    }

    private IEnumerator Drop()
    {
        yield return new WaitForSeconds(_dropDelay);

        // instantiate drops
        List<GameObject> drops = _dropMgr.Drop(pool);
        for (int i = 0; i < drops.Count; i++)
        {
            GameObject drop = drops[i];
            drop.transform.position = _dropPoint.position;
            drop.transform.rotation = Random.rotation;
            Vector3 force = _dropPoint.forward;
            // A random normalized axis is scaled by an angle within plus or minus _dropCone
            // degrees, so each drop leaves at most that far off the drop point's forward axis.
            Quaternion rot = Quaternion.Euler((new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized) * (Random.Range(-_dropCone, _dropCone)));
            force = rot * force;
            // The push strength is picked at random between the min and max forces, for example
            // 1000 to 2000.
            force *= Random.Range(_dropForceMin, _dropForceMax);
            drop.GetComponent<Rigidbody>().AddForce(force);
            // Drops are launched one per frame.
            yield return TELDANEX.Wait.eof;
        }

        Light l = GetComponent<Light>();
        if (l != null)
        {
            Color init = l.color;
            float t = 0f;
            while (t < _lightFadeTime)
            {
                t += Time.deltaTime;
                // The light fades from its first color to black over _lightFadeTime. With 2
                // seconds, half a second in puts it a quarter of the way.
                l.color = Color.Lerp(init, Color.black, t / _lightFadeTime);
                yield return TELDANEX.Wait.eof;
            }
            l.enabled = false;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        IChassis_Mediator cm = Ext_MB_GetInterface.GetInterfaceInParent<IChassis_Mediator>(col.gameObject);
        if (cm != null && !_touching.Contains(cm))
        {
            cm.OnTouchUseable(this, true);
            _touching.Add(cm);
        }
    }

    private void OnTriggerExit(Collider col)
    {
        IChassis_Mediator cm = Ext_MB_GetInterface.GetInterfaceInParent<IChassis_Mediator>(col.gameObject);
        if (cm != null && _touching.Contains(cm))
        {
            cm.OnTouchUseable(this, false);
            _touching.Remove(cm);
        }
    }

    Transform IUseable.transform
    {
        get { return transform; }
    }

    GameObject IUseable.gameObject
    {
        get { return gameObject; }
    }
}
