/*
 * Unity view for an AI-controlled chassis. It holds inspector settings for sounds, death effects,
 * explosion and stun tuning, meshes, telegraph effects and lights, and exposes many of them as
 * read-only properties. OnDamaged sums the damage dealt by anyone other than the AI player.
 * FixedUpdate turns that sum into one popup per physics step, on a damage canvas built lazily from
 * a prefab that all instances share. ClearDamageCanvas detaches the canvas so it can outlive the
 * chassis briefly. Start disables drop-on-destroy children when the chassis was dropped.
 */
using UnityEngine;

public class AIChassis_View : Chassis_View
{
	static GameObject _canvasPrefab;
	/// <summary>
	/// The prefab is loaded from Resources on first access and then reused by every instance.
	/// </summary>
	static GameObject canvasPrefab {
		get {
			if ( _canvasPrefab == null ) {
				_canvasPrefab = Resources.Load<GameObject>( "GUI/DamageCanvas" );
			}
			return _canvasPrefab;
		}
	}
	[Tooltip( "Pre-pool this many projectiles for attached weapons" )]
	[SerializeField][Header( "Misc" )] uint _prePoolProjectiles;
	[SerializeField] string _nameOverride;
	[SerializeField] bool _forceRigidbodyOn;

	[SerializeField] [FMODUnity.EventRef] [Header( "Sound" )]string _alertSound;
	[SerializeField] [FMODUnity.EventRef] string _fireSound;
	[SerializeField] [FMODUnity.EventRef] string _specialSound;
	[SerializeField] [FMODUnity.EventRef] string _splodeSound;

	[SerializeField] [Header( "Death" )] GameObject[] _minisplosms;
	[SerializeField] float _minisplosmSpawnRadiusMin = 1.5f;
	[SerializeField] float _minisplosmSpawnRadiusMax = 2.5f;
	public bool forceDeath;

	[Header( "Damage Things" )]
	public float explosionDamage = 25;
	public float explosionForce = 500;
	public float explosionRadius = 10;
	public float explosionStunChance = 0.2f;
	public float explosionStunTimeMin = 0.2f;
	public float explosionStunTimeMax = 1.0f;

	[Header( "Stunning" )]
	[SerializeField] float _stunChanceFactor = 1.0f;
	[SerializeField] float _stunTimeFactor = 1.0f;

	[Header( "Meshes" )]
	[SerializeField] Transform _hullMesh;
	[SerializeField] Transform _weaponMesh;
	[SerializeField] Transform _specialMesh;

	[Header( "Telegraphing FX" )]
	[SerializeField] MobTelegraphFX[] _preFireFX;
	[SerializeField] MobTelegraphFX[] _preSpecialFX;

	[Header( "Lights" )]
	[SerializeField] Light[] _lights;
	/// <summary>
	/// The playerID setter ignores assignment, so this view always reports the AI player.
	/// </summary>
	public override PlayerID playerID { get { return PlayerID.AI; } set { } }
	public uint prePoolProjectiles { get { return _prePoolProjectiles; } }
	public string nameOverride { get { return _nameOverride; } }
	public bool forceRigidbodyOn { get { return _forceRigidbodyOn; } }

	public float stunChanceFactor { get { return _stunChanceFactor; } }
	public float stunTimeFactor { get { return _stunTimeFactor; } }

	public Transform hullMesh { get { return _hullMesh; } }
	public Transform weaponMesh { get { return _weaponMesh; } }
	public Transform specialMesh { get { return _specialMesh; } }

	Canvas _canvas = null;
	GameObject canvasParent;
	/// <summary>
	/// The first access instantiates the prefab, takes its first child Canvas and parents it under
	/// this chassis with worldPositionStays false, so it keeps the prefab's local offset.
	/// </summary>
	Canvas canvas { get{
		if ( _canvas == null ) {
			canvasParent = (GameObject)Instantiate( canvasPrefab );
			_canvas = canvasParent.GetComponentInChildren<Canvas>();
			canvasParent.transform.SetParent ( transform, false );
		}
		return _canvas;
	} }

	/// <summary>
	/// Damage accumulated since the last FixedUpdate; it is reset every physics step.
	/// </summary>
	float _dmgThisFrame = 0.0f;
	public bool dropped = false;
	public Room room = null;

	void Play( string evt ) {
		Sound.PlayLocal( evt, transform );
	}
	public void PlayAlertSound() {
		Play( _alertSound );
	}
	public void PlayFireSound() {
		Play( _fireSound );
	}
	public void PlaySpecialSound() {
		Play( _specialSound );
		Rand.N();
	}
	public void PlaySplodeSound() {
		Play( _splodeSound );
	}

	public void PreFireFX ( bool on ) 				{ foreach( MobTelegraphFX fx in _preFireFX ) fx.Fire( on ); }
	public void PreSpecialFX ( bool on ) 			{ foreach( MobTelegraphFX fx in _preSpecialFX ) fx.Fire( on ); }

	public void SpawnMinisplosm() {
		// The integer Random.Range excludes its maximum, so the index falls in [0, Length);
		// _minisplosms needs at least one entry.
		int i = UnityEngine.Random.Range( 0, _minisplosms.Length );
		// A random rotation of Vector3.one, whose length is about 1.73, is scaled by the radius. A
		// radius of 2 therefore places the effect about 3.46 units from the chassis.
		PoolablePrefab.Get( _minisplosms[i], transform.position + UnityEngine.Random.rotation * Vector3.one * UnityEngine.Random.Range( _minisplosmSpawnRadiusMin, _minisplosmSpawnRadiusMax ), UnityEngine.Random.rotation, true );
	}
	public void OnDamaged( DamageEvent de ) {
		// Zero damage is ignored, and so is damage whose damager is the AI player itself.
		if ( de.damage != 0 && de.damagerPlayer != playerID ) _dmgThisFrame += de.damage;
	}
	void FixedUpdate() {
		if ( _dmgThisFrame > 0 ) {
			// The second argument is the damage as a fraction of maxHealth: 25 damage against a
			// maxHealth of 100 gives 0.25.
			DamagePopper.Pop( canvas, _dmgThisFrame, _dmgThisFrame / maxHealth, Random.Range( 1f, 2f ) );
		}
		_dmgThisFrame = 0;
	}

	public void ClearDamageCanvas() {
		// The canvas exists only if damage was ever popped.
		if ( canvasParent ) {
			// The canvas is detached while keeping its world position, so destroying the chassis
			// does not remove it; it is destroyed three seconds later.
			canvasParent.transform.SetParent( null, true );
			GameObject.Destroy( canvasParent, 3.0f );
		}
	}

	protected override void Start() {
		base.Start();
		if ( dropped ) {
			// Passing true also finds components on inactive children.
			TEMPDropOnDestroy[] dods = GetComponentsInChildren<TEMPDropOnDestroy>( true );
			if ( dods != null ) {
				foreach ( TEMPDropOnDestroy dod in dods )
					dod.Disable();
			}
		}
	}

	public void OnChangeLightmode( LightMode lm ) {
		for ( int i = 0; i < _lights.Length; i++ ) {
			// Null entries are skipped, and lights are on in every mode except LOW.
			if ( _lights[i] != null ) _lights[i].enabled = lm != LightMode.LOW;
		}
	}

}
