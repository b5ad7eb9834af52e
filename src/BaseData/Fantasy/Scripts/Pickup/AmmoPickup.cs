/*
 * Implements a pooled pickup that carries an ammo type and amount, or a health amount through
 * HealthShardPickup. The static Drop overloads reuse a pooled instance of the requested kind or
 * build one from a blank prefab, then place it, set its payload, start the decay coroutine and
 * fling it with a random impulse. Trigger colliders start disabled, and FixedUpdate enables them
 * once enough physics time has passed. Attract lets a picker-up claim the pickup: its solid
 * colliders turn off and its rigidbody is pulled toward that picker each physics step. Die parks
 * the object back in its pool under a persistent parent instead of destroying it.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using System.Collections.Generic;

public class AmmoPickup : Pickup
{
	[SerializeField]
	AmmoType _ammoType;
	[SerializeField]
	float _ammo = 0.0f; 

	/// <summary>
	/// Set by Attract. While it is set, only this picker can take the pickup and FixedUpdate pulls
	/// toward it.
	/// </summary>
	private IPickerUp _track;
	
	
	
	/// <summary>
	/// Built once with a list for every AmmoType value, so indexing by any type finds a list.
	/// </summary>
	private static Dictionary<AmmoType, List<AmmoPickup>> __pool;
	private static Dictionary<AmmoType, List<AmmoPickup>> _pool
	{
		get
		{
			if(__pool == null)
			{
				__pool = new Dictionary<AmmoType, List<AmmoPickup>>(new AmmoTypeComparer());
				foreach(AmmoType at in Tools.EnumValues<AmmoType>())
				{
					__pool.Add(at, new List<AmmoPickup>());
				}
			}
			return __pool;
		}
	}

	/// <summary>
	/// Health shards share this single pool, separate from the per-ammo-type pools.
	/// </summary>
	private static List<AmmoPickup> _healthPool = new List<AmmoPickup>();
	
	private Rigidbody __rigidbody;
	
	private static Transform __poolParent;
	/// <summary>
	/// Created on first use and kept across scene loads, so pooled pickups survive scene changes.
	/// </summary>
	private static Transform _poolParent
	{
		get
		{
			if(__poolParent == null)
			{
				GameObject g = new GameObject("PickupPool");
				__poolParent = g.transform;
				DontDestroyOnLoad(g);
			}
			return __poolParent;
		}
	}
	/// <summary>
	/// The Rigidbody is read from the root _parent, not from the object this component sits on.
	/// </summary>
	private Rigidbody _rigidbody
	{
		get
		{
			if(__rigidbody == null)
			{
				__rigidbody = _parent.GetComponent<Rigidbody>();
			}
			return __rigidbody;
		}
	}
	

	private string kObj { get { return LangObjs.AMMOTYPE; } }
	[Inject(SWorld.fAMMO_DECAY)]
	public ISetting<float> _ammoDecay { get; set; }
    [Inject(SWorld.fNANITE_DECAY)]
	public ISetting<float> _naniteDecay { get; set; }

    [Inject(WorldFactor.AMMO_DECAY)]
	public ISetting<float> _ammoDecayFactor { get; set; }
    [Inject(WorldFactor.NANITE_DECAY)]
	public ISetting<float> _naniteDecayFactor { get; set; }
	

	private static GameObject _blank;
	private static GameObject blank
	{
		get
		{
			if(_blank == null)
			{
				_blank = Resources.Load<GameObject>("Pickups/Blank/BlankAmmoPickup");
			}
			return _blank;
		}
	}

	private float _t = 0.0f;

	static WaitForSeconds _fadeEndTime = new WaitForSeconds(3);

	bool _active = false;
	public bool active { get { return _active; } }

	List<Collider> _triggers;
	/// <summary>
	/// Collected once from the whole parent hierarchy, inactive children included; FixedUpdate and
	/// SetTriggers toggle these.
	/// </summary>
	private List<Collider> triggers
	{
		get
		{
			if(_triggers == null)
			{
				_triggers = new List<Collider>();
				foreach(Collider col in transform.parent.GetComponentsInChildren<Collider>(true))
				{
					if(col.isTrigger)
					{
						_triggers.Add(col);
					}
				}
			}
			return _triggers;
		}
	}
	List<Collider> _colliders;
	private List<Collider> colliders
	{
		get
		{
			if(_colliders == null)
			{
				_colliders = new List<Collider>();
				foreach(Collider col in transform.parent.GetComponentsInChildren<Collider>(true))
				{
					if(!col.isTrigger)
					{
						_colliders.Add(col);
					}
				}
			}
			return _colliders;
		}
	}

	/// <summary>
	/// X and Y are random in [-1, 1]. Z is in [0.8, 1] when fwd is set, so the push leans forward
	/// in local space; otherwise Z is also in [-1, 1]. The vector is scaled by ejectionForce and
	/// forceScale.
	/// </summary>
	protected static void Eject(GameObject go, float forceScale, bool fwd)
	{
		go.GetComponent<Rigidbody>().AddRelativeForce(new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), fwd ? UnityEngine.Random.Range(0.8f, 1.0f) : UnityEngine.Random.Range(-1.0f, 1.0f))*ejectionForce*forceScale);
	}

	List<AmmoPickup> _myPool;
	GameObject _parent;

	/// <summary>
	/// Restarts the fade timer and stops any earlier fade loop first. With fade false, no new timer
	/// starts.
	/// </summary>
	public void SetAmmo(AmmoType ammoType, float ammo, bool fade = true)
	{
		_ammoType = ammoType;
		_ammo = ammo;
        _fade = fade;
        if(_fade)
        {
            if(_flashLoop != null)
            {
                StopCoroutine(_flashLoop);
            }
            _flashLoop = StartCoroutine(Fade());
        }
	}

	/// <summary>
	/// Pops the last pooled instance of this ammo type. If the pool is empty, it builds a new one,
	/// names it after the type and halves its scale for NANITES. The new instance stores its pool
	/// so Die returns it there.
	/// </summary>
	public static GameObject Drop(AmmoType ammoType, float ammo, Vector3 pos, Quaternion rot, float forceScale = 1, bool fwd = false, bool fade = true)
	{
		GameObject go = null;
		AmmoPickup ap = null;
		List<AmmoPickup> pool = _pool[ammoType];
		if(pool.Count > 0)
		{
			int index = pool.Count-1;
			ap = pool[index];
			go = ap._parent;
			pool.RemoveAt(index);
			go.SetActive(true);
			// Detached from the pool parent before placing, so pos and rot are applied in world
			// space.
			go.transform.parent = null;
			go.transform.position = pos;
			go.transform.rotation = rot;
		}
		else
		{
			go = Instantiate(blank, pos, rot) as GameObject;
			go.name = Tools.ToString(ammoType) + "Pickup";
			ap = AddPUCompToThisGO(go).AddComponent<AmmoPickup>();
			ap._parent = go;
			if(ammoType == AmmoType.NANITES)
			{
				go.transform.localScale *= 0.5f;
			}
			ap._myPool = pool;
		}
		ap.SetAmmo(ammoType, ammo, fade);

		Eject(go, forceScale, fwd);

		return go;
	}

	/// <summary>
	/// The health counterpart of the ammo Drop: the pooled entry is cast to HealthShardPickup
	/// because the pool list is typed AmmoPickup.
	/// </summary>
	public static GameObject Drop(float hp, Vector3 pos, Quaternion rot, float forceScale = 1)
	{
		GameObject go = null;
		HealthShardPickup hp_pu = null;
		if(_healthPool.Count > 0)
		{
			int index = _healthPool.Count-1;
			hp_pu = _healthPool[index] as HealthShardPickup;
			go = hp_pu._parent;
			_healthPool.RemoveAt(index);
			go.SetActive(true);
			go.transform.parent = null;
			go.transform.position = pos;
			go.transform.rotation = rot;
		}
		else
		{
			go = Instantiate(blank, pos, rot) as GameObject;
			go.name = "HealthShardPickup";
			hp_pu = AddPUCompToThisGO(go).AddComponent<HealthShardPickup>();
			hp_pu._parent = go;
			hp_pu._myPool = _healthPool;
		}
		hp_pu.SetHP(hp, true);

		Eject(go, forceScale, false);

		return go;
	}

    bool _fade = true;

	Flasher _flasher;
    Coroutine _flashLoop;

	protected override void Awake ()
	{
		base.Awake();

		_flasher = GetComponentInParent<Flasher>();
	}

    /// <summary>
    /// Waits until both nanite settings are non-null, then computes the decay as base times factor.
    /// For example, a base of 10 and a factor of 1.5 wait 15 seconds. It then flashes, waits the
    /// fixed 3 seconds, and calls Die.
    /// </summary>
    IEnumerator Fade()
	{
        float decay = 0;
        while(_naniteDecay == null || _naniteDecayFactor == null)
        {
            yield return null;
        }
        if(_ammoType == AmmoType.NANITES)
        {
            decay = _naniteDecay.val*_naniteDecayFactor.val;
        }
        else
        {
            decay = _ammoDecay.val*_ammoDecayFactor.val;
        }

        yield return new WaitForSeconds(decay);

		_flasher.Flash(3.0f, 20.0f, true, false);

 		yield return _fadeEndTime;

 		Die();
	}

	float _timeTilActive = 0.5f;
	/// <summary>
	/// While _timeTilActive is positive, triggers are switched off and the pickup is inactive.
	/// Solid colliders are always re-enabled because Attract turns them off.
	/// </summary>
	private void SetTriggers()
	{ 
		if(_timeTilActive > 0.0f)
		{
			foreach(Collider col in triggers)
			{
				col.enabled = false;
			}
			_active = false;
		}
		else
		{
			_active = true;
		}
		for(int i = 0; i < colliders.Count; i++)
		{
			colliders[i].enabled = true;
		}
	}

	protected override void Start ()
	{
		base.Start();
		SetupView();
		SetTriggers();
	}

	protected virtual void SetupView()
	{
		SetupView(_ammoType, true, _ammo);
	}

	protected override void PostLabel()
	{
		base.PostLabel();
		ToggleLabel(false);
	}

	/// <summary>
	/// Parks the object under the pool parent and deactivates it. It clears contacts and the
	/// tracked picker so the next Drop starts unclaimed, then resets the flasher and stops the fade
	/// loop.
	/// </summary>
	protected override void Die()
	{
		_parent.transform.parent = _poolParent;
		_parent.SetActive(false);
		_myPool.Add(this);
		_touching.Clear();
		_track = null;
		SetTriggers();
		_flasher.Reset(1.0f);
        if(_flashLoop != null)
        {
            StopCoroutine(_flashLoop);
        }
	}

	protected override void PreDestroy()
	{
		base.PreDestroy();
		// Keeps a destroyed instance from being handed out again by Drop.
		_myPool.Remove(this);
	}

	protected virtual bool PickerCanPickUp(IPickerUp ipu, bool delayed = false)
	{
		return ipu.CanPickUp(_ammoType, _ammo, delayed);
	}

	protected virtual void PickerPickUp(IPickerUp ipu, bool delayed = false)
	{
		ipu.PickUp(_ammoType, _ammo, delayed);
	}

	/// <summary>
	/// Once a picker is tracking the pickup, only that picker qualifies.
	/// </summary>
	protected override bool CanBePickedUp(IPickerUp ipu)
	{
		if(_track != null)
		{
			return ipu == _track;
		}

		return PickerCanPickUp(ipu);
	}
	 
	/// <summary>
	/// A picker already touching it that can take the payload now picks it up at once. Otherwise,
	/// if a delayed pickup is allowed, the solid colliders are disabled and the picker starts
	/// tracking it.
	/// </summary>
	public void Attract(IPickerUp ipu)
	{
		if(_touching.Contains(ipu) && PickerCanPickUp(ipu))
		{
			PickUp(ipu);
		}
		else if(PickerCanPickUp(ipu, true))
		{
			foreach(Collider col in colliders)
			{
				col.enabled = false;
			}
			_track = ipu;	
		}
	}

	/// <summary>
	/// Passes delayed as true when the pickup reached the picker by tracking.
	/// </summary>
	protected override void OnPickUp (IPickerUp ipu, bool equip = false)
	{
		if(_track == null)
		{
			PickerPickUp(ipu);
		}
		else
		{
			PickerPickUp(ipu, true);
		}
	}

	private void FixedUpdate()
	{
		if(!_active)
		{
			_t += Time.fixedDeltaTime;
			if(_timeTilActive < _t)
			{
				_active = true;
				foreach(Collider col in triggers)
				{
					col.enabled = true;
				}
			}
		}
		if(_track != null)
		{
			// The force along the unit direction is 30000 × fixedDeltaTime, so a 0.02 step gives
			// 600.
			_rigidbody.AddForce((_track.pos - transform.position).normalized*30000*Time.fixedDeltaTime);
		}
	}
}
