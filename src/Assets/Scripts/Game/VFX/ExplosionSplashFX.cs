/*
 * Pools short splash effects per prefab. Get takes an inactive instance from a static list kept
 * for that prefab, or instantiates one when the list is empty. Explode scales, tints and activates
 * it for _lifetime seconds. When the time runs out, Update deactivates it, puts it back on its
 * list and parents it under a shared pool object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExplosionSplashFX : MonoBehaviour {

    Vector3 _initScale;
    float _wLifetime;

    [SerializeField]
    float _lifetime = 0.05f;

    static Transform __poolParent;
    /// <summary>
    /// The pool root is created on first use and kept through scene loads, so parked instances
    /// survive scene changes.
    /// </summary>
    static Transform _poolParent {
        get {
            if(__poolParent == null)
            {
                GameObject go = new GameObject("ESFX Pool");
                DontDestroyOnLoad(go);
                __poolParent = go.transform;
            }
            return __poolParent; }
    }

    /// <summary>
    /// Keyed by prefab; each instance also holds its own list in _myPool, so it can return itself
    /// without a lookup.
    /// </summary>
    static Dictionary<ExplosionSplashFX, List<ExplosionSplashFX>> _pool = new Dictionary<ExplosionSplashFX, List<ExplosionSplashFX>>();

    Material mat;
    List<ExplosionSplashFX> _myPool;
	public static ExplosionSplashFX Get(ExplosionSplashFX prefab)
    {
        List<ExplosionSplashFX> l = null;
        if (!_pool.TryGetValue(prefab, out l)) {
            l = new List<ExplosionSplashFX>();
            _pool.Add(prefab, l);
        }

        if(l.Count > 0)
        {
            ExplosionSplashFX r = l[l.Count - 1];
            l.RemoveAt(l.Count - 1);
            return r;
        } else {
            ExplosionSplashFX r = (ExplosionSplashFX)Instantiate(prefab);
            // Only new instances need the list assigned; reused ones keep the one set when they
            // were created.
            r._myPool = l;
            return r;
        }
    }

    void Awake()
    {
        // New instances switch themselves off at once, so everything Get returns is inactive until
        // Explode runs.
        gameObject.SetActive(false);
        _initScale = transform.localScale;
        mat = GetComponent<Renderer>().material;
    }

    public void Explode(float radius, Color col)
    {
        _wLifetime = _lifetime;
        // radius multiplies the scale captured in Awake; radius 3 on a unit prefab gives a scale
        // of 3.
        transform.localScale = _initScale * radius;
        mat.SetColor("_TintColor", col);
        gameObject.SetActive(true);
    }

    void Update()
    {
        // Update stops once the object is deactivated, so each Explode returns the instance to its
        // list once.
        if (_wLifetime <= 0)
        {
            gameObject.SetActive(false);
            _myPool.Add(this);
            transform.parent = _poolParent;
        }

        _wLifetime -= Time.deltaTime;
    }

    void OnDestroy()
    {
        Destroy(mat);
    }
}
