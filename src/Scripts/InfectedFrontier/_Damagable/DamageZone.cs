/*
 * Deals environmental damage in a trigger or collision volume, and also deals instant one-shot
 * area damage from pooled instances. In zone mode, entering colliders add IDamageable targets to a
 * list, and a coroutine damages them all on a fixed tick until the list empties or the component
 * is disabled. In one-hit mode, instances come from a static per-prefab pool through Get. On its
 * first FixedUpdate after Start, an instance overlaps a sphere, damages and pushes what it finds,
 * optionally spawns effects, and then deactivates itself back into the pool. The component also
 * acts as the IDamager handed to targets, reporting fixed, environment-only damage data.
 */
using Neko;
using Neko.FX;
using TELDANEX.Behave;
using strange.extensions.mediation.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DamageZone : View, IDamagerBase, IDamager {

    //Pooling
    private static Transform __poolParent;
    /// <summary>
    /// Lazily creates one persistent root object for idle pooled instances. Because the root is
    /// marked DontDestroyOnLoad, its children persist across scene loads. If the root has been
    /// destroyed, Unity's null check makes this create a new one.
    /// </summary>
    private static Transform _poolParent
    {
        get
        {
            if (__poolParent == null)
            {
                GameObject parentObj = new GameObject("DamageZone Pool");
                DontDestroyOnLoad(parentObj);
                __poolParent = parentObj.transform;
            }
            return __poolParent;
        }
    }
    /// <summary>
    /// Maps each prefab to its list of inactive instances, so instances of different prefabs never
    /// mix.
    /// </summary>
    private static Dictionary<DamageZone, List<DamageZone>> _pool = new Dictionary<DamageZone, List<DamageZone>>();
    /// <summary>
    /// Points at the pool list of the prefab this instance was made from, which lets Die return it
    /// to the right list.
    /// </summary>
    private List<DamageZone> _myPool;
    /// <summary>
    /// Only one-hit prefabs may be pooled and it throws otherwise. It reuses the most recently
    /// returned instance (last in, first out) or instantiates and tags a new one. The instance is
    /// positioned before it is activated, so its first FixedUpdate hits at the requested spot.
    /// </summary>
    public static DamageZone Get(DamageZone prefab, Vector3 pos, Quaternion rot)
    {
        if (!prefab._oneHit)
        {
            throw new Exception("Attempting to get pooled instance of non-one-hit DamageZone is not allowed");
        }

        List<DamageZone> otherParents = null;
        DamageZone DZ = null;
        if (!_pool.TryGetValue(prefab, out otherParents))
        {
            otherParents = new List<DamageZone>();
            _pool.Add(prefab, otherParents);
        }

        if (otherParents.Count > 0)
        {
            //Get from pool
            DZ = otherParents[otherParents.Count - 1];
            otherParents.RemoveAt(otherParents.Count - 1);
        }
        else
        {
            //spawn and tag
            DZ = Instantiate(prefab);
            // Only freshly instantiated copies get their pool set here; reused ones already carry
            // it.
            DZ._myPool = otherParents;
            
        }
        DZ.transform.position = pos;
        DZ.transform.rotation = rot;
        DZ.gameObject.SetActive(true);
        return DZ;
    }



    public string kObjName { get { return "damagezone"; } }
    [Inject(SWorld.lAUTOAIM_LAYERS)] public ISetting<LayerMask> _oneHitLayers { get; set; }
    [SerializeField] private float _defaultRadius = 15;
    private float _actualRadius = -1;
    /// <summary>
    /// Resolved on first read, with -1 meaning not yet computed. A trigger SphereCollider supplies
    /// its radius; otherwise _defaultRadius (15) is used, and the value is then cached for the life
    /// of the instance.
    /// </summary>
    private float radius
    {
        get
        {
            if (_actualRadius < 0)
            {
                var s = GetComponent<SphereCollider>();
                if (s != null && s.isTrigger)
                {
                    _actualRadius = s.radius;
                }
                else
                {
                    _actualRadius = _defaultRadius;
                }
            }
            return _actualRadius;
        }
    }
    /// <summary>
    /// The loop waits 1 / _loopRate = 1/3 s between ticks, so this value is the number of ticks per
    /// second.
    /// </summary>
    private float _loopRate = 3; //how often to run damage loop, in seconds


    public enum DamageZoneType { LAVA, CRYSTAL, ACID, ELECTRIC }
    /// <summary>
    /// Every zone type currently deals the same base damage of 15.
    /// </summary>
    private static readonly Dictionary<DamageZoneType, float> _damageDefaults = new Dictionary<DamageZoneType, float>
    {
        {DamageZoneType.LAVA, 15},
        {DamageZoneType.CRYSTAL, 15},
        {DamageZoneType.ACID, 15},
        {DamageZoneType.ELECTRIC, 15}
    };

    public DamageZoneType _damageType;
    /// <summary>
    /// Lazily builds and caches a composite text key from "damagezone" and the damage type name.
    /// </summary>
    public string kDamageZoneName { get { return Tools.ToString(_damageType); } }
    public string entityName
    {
        get
        {
            if (_entityName == null)
            {
                _entityName = LangText.ToCompKey(kObjName, kDamageZoneName);
            }
            return _entityName;
        }
    }
    public string weaponName
    {
        get
        {
            if (_weaponName == null)
            {
                _weaponName = LangText.ToCompKey(kObjName, "environment");
            }
            return _weaponName;
        }
    }

    [SerializeField] private float _radialForce;

    //lifecycle
    [Header("One hit mode")]
    [SerializeField] private bool _oneHit;
    [SerializeField] private PoolablePrefab _spawnOnHit;
    /// <summary>
    /// One static buffer is shared by all instances, so at most 1000 overlaps are processed per
    /// hit.
    /// </summary>
    private static Collider[] _overlapHits = new Collider[1000];
    private Collider _col;

    //splash visuals
    [Header("Splash")]
    [SerializeField] private ExplosionSplashFX _splashFX;
    [SerializeField] private Color _splashColor;

    private string _entityName;
    private string _weaponName;

    /// <summary>
    /// True while DmgLoop runs, which keeps a second entry from starting a parallel loop.
    /// </summary>
    private bool _active = false;

    //supplied to player/enemies/turrets when we damage them
    public bool chainDamage { get { return false; } }
    public bool envDamage { get { return true; } }
    /// <summary>
    /// A one-hit zone deals the full base value, e.g. 15. A standing zone deals 15 / 3 = 5 per
    /// tick, which at three ticks a second is 15 per second.
    /// </summary>
    public float damage { get { return _damageDefaults[_damageType] / (_oneHit ? 1 : _loopRate); } }
    public ModuleType moduleType { get { return ModuleType.NONE; } }
    public AmmoType ammoType { get { return AmmoType.NONE; } }
    public float stunChance { get { return 0; } }
    public float stunTimeMin { get { return 0; } }
    public float stunTimeMax { get { return 0; } }
    public void Kill() { }
    private Dictionary<DamageType, float> _damageMods = new Dictionary<DamageType, float>();
    public Dictionary<DamageType, float> damageMods { get { return _damageMods; } }
    public PlayerID playerID { get { return PlayerID.NONE; } }

    public int layer { get { return this.gameObject.layer; } }
    public DamageCallback onDamageOther { get { return null; } }

    private List<IDamageable> _targets = new List<IDamageable>();
    private bool _injected = false;
    /// <summary>
    /// Every entering collider whose parent chain has an IDamageable adds an entry, so a target
    /// with several colliders is listed once per collider. The loop starts only if it is not
    /// already running.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {
        IDamageable tgt = col.gameObject.GetInterfaceInParent<IDamageable>();
        if (tgt != null)
        {
            _targets.Add(tgt);
            if (!_active)
            {
                StartCoroutine(DmgLoop());
                _active = true;
            }
        }
    }
    /// <summary>
    /// Removes a single entry per exiting collider, matching the one added on entry.
    /// </summary>
    private void OnTriggerExit(Collider col)
    {
        IDamageable tgt = col.gameObject.GetInterfaceInParent<IDamageable>();
        if (tgt != null)
        {
            if (_targets.Contains(tgt))
            {
                _targets.Remove(tgt);
            }
        }
    }
    /// <summary>
    /// Routes solid collisions into the trigger handlers, so zones work with or without isTrigger.
    /// </summary>
    private void OnCollisionEnter(Collision c)
    {
        OnTriggerEnter(c.collider);
    }
    private void OnCollisionExit(Collision c)
    {
        OnTriggerExit(c.collider);
    }

    /// <summary>
    /// Each tick, the loop pushes every listed target away from the zone centre (when _radialForce
    /// &gt; 0) and then damages it. It stops once the list is empty or the component is disabled,
    /// and clearing _active lets the next entry start it again.
    /// </summary>
    private IEnumerator DmgLoop()
    {
        WaitForSeconds wait = new WaitForSeconds(1 / _loopRate);
        while (_targets.Count > 0 && this.enabled)
        {
            foreach (IDamageable tgt in _targets)
            {
                if (_radialForce > 0)
                {
                    tgt.AddForce(_radialForce * (tgt.transform.position - this.transform.position).normalized, this);
                }
                tgt.Damage(this, this.transform.position, null);
            }
            yield return wait;
        }

        _active = false;
    }

    /// <summary>
    /// Deactivation stops coroutines, so this resets the flag and list and the zone starts clean
    /// when it is re-enabled or reused from the pool.
    /// </summary>
    private void OnDisable()
    {
        _active = false;
        _targets.Clear();
    }

    /// <summary>
    /// FixedUpdate waits for this flag, so a freshly spawned one-hit zone does not fire before
    /// base.Start has run and the injected _oneHitLayers is available.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        _col = GetComponent<Collider>();

        _injected = true;
    }

    /// <summary>
    /// The splash is sized at two thirds of the damage radius; with the default radius, 15 / 1.5 =
    /// 10.
    /// </summary>
    private void Explode()
    {
        ExplosionSplashFX splash = ExplosionSplashFX.Get(_splashFX);
        splash.transform.position = this.transform.position;
        splash.transform.rotation = UnityEngine.Random.rotation;

        splash.Explode(radius / 1.5f, _splashColor);

    }
    /// <summary>
    /// Zone mode does nothing here. In one-hit mode the whole hit happens on the first FixedUpdate
    /// after Start, and the instance then returns to its pool.
    /// </summary>
    void FixedUpdate () {
        if (!_injected) return;
        if (_oneHit)
        {
            if(_spawnOnHit != null)
            {
                PoolablePrefab.Get(_spawnOnHit.gameObject, this.transform.position, this.transform.rotation, true);
            }

            //Sanity check - someone forgot to make this w/o a collider in the editor
            if(_col == null || !_col.enabled) {

                //this mode is designed to instantly deal damage
                int hitCount = Physics.OverlapSphereNonAlloc(transform.position, radius, _overlapHits, _oneHitLayers.val.value);
                // Only colliders on _oneHitLayers within the radius are returned. Here the target
                // is damaged before any push, the reverse of the order in DmgLoop.
                for (int i = 0; i < hitCount; ++i)
                {
                    IDamageable tgt = _overlapHits[i].gameObject.GetInterfaceInParent<IDamageable>();
                    if (tgt != null)
                    {
                        tgt.Damage(this, transform.position, null);
                        if (_radialForce > 0)
                        {
                            tgt.AddForce(_radialForce * (tgt.transform.position - this.transform.position).normalized, this);
                        }
                    }
                }

                if(_splashFX) { Explode(); }

                Die();
            }
            else
            {
                throw new Exception("Active collider found on OneHit DamageZone!");
            }
        }
    }

    /// <summary>
    /// Deactivating triggers OnDisable, which clears its state. The instance then goes back to its
    /// prefab's list and under the persistent root so it outlives scene loads.
    /// </summary>
    private void Die()
    {
        this.gameObject.SetActive(false);
        _myPool.Add(this);
        transform.parent = _poolParent;
    }


    #region IDamager Aliases
    /// <summary>
    /// Explicitly maps the interface tag onto the GameObject's Unity tag.
    /// </summary>
    string IDamagerBase.tag { get { return this.tag; } }
    #endregion IDamager Aliases
}
