/*
 * Drives a map camera rig that the player can fly around while the normal HUD is hidden. ToggleMap
 * scales the rig up by _mapScale, subscribes to the input reader and flags a transition. During
 * the transition FixedUpdate slerps the rotation, lerps the zoom offset and fades in the shared
 * ship material along _transitionCurve, then fires the one-shot map-ready callback. After that,
 * FixedUpdate turns the stored thrust, torque and button axis into smoothed velocities and writes
 * them into two SmoothUpdate components: one on this object for position, rotation and scale, and
 * one on the camera mount for the zoom offset. SetupInput and SetupPlayer must run before
 * ToggleMap or FixedUpdate, because both use _input and _playerID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SmoothSensor = ControlFreak2.SmoothMouseSensor;
using strange.extensions.mediation.impl;
using Behave.Runtime;

public class MapCam : View
{
	private const string 	SHIP_MAT_COL_PROP = "_Color";
	/// <summary>
	/// Multiplier applied to the rig scale while in the map; zoom distances are divided by it to
	/// get local offsets, e.g. 100 / 5 = 20 local units.
	/// </summary>
	[SerializeField] private float 	_mapScale = 5f;
	[SerializeField] [Header("Transition")] private float	_transitionInTime = 0.5f;
	[SerializeField] [Header("Motion")]	private float 	_speed = 250f;
	[SerializeField] private float 	_rotRate = 0.5f;
	[SerializeField] private float 	_moveSmoothTime = 0.2f;
	[SerializeField] private float	_rotSmoothTime = 0.2f;
	[SerializeField] private float	_zoomSmoothTime = 0.2f;
	[SerializeField] [Header("Zoom")] private float	_zoomRate = 20f;
	[SerializeField] private float	_initZoomDistance = 100f;
	[SerializeField] private float	_minZoomDistance = 10f;
	/// <summary>
	/// Zoom distance at which the interpolation factor t in FixedUpdate reaches 1; between min and
	/// this value, zoom steps and move speed shrink linearly.
	/// </summary>
	[SerializeField] private float	_threshZoomDistance = 100f;
	[SerializeField] private float	_maxZoomDistance = 500f;
	/// <summary>
	/// Shared material, so colour changes reach every renderer using it; PreDestroy puts the opaque
	/// colour back.
	/// </summary>
	[SerializeField] private Material _shipMatShared;
	[SerializeField] private Transform _cursor;
	[SerializeField] private GameObject _hudToDeactivate;
	[TooltipAttribute ("Used for zoom, rotation and ship alpha") ]
	[SerializeField] private AnimationCurve _transitionCurve;
	[SerializeField] private GameObject _teleportPrompts;
	[SerializeField] [Header("Teleport")] private float _teleportSpeed = 100f;
	[SerializeField] private EaseType _teleportEaseType = EaseType.EaseInOutCubic;
	
	private bool _activeBeforeReset = false;

	private IInputReader _input;
	private PlayerID _playerID;

	private Transform _camRoot;

	//cached variables
	private Vector3 _initScale;
	private Vector3 _initPos = Vector3.zero;
	private Quaternion _initRot = Quaternion.identity;
	private Color _shipMatCol, _shipMatClear;
	private Vector3 _startZoom = Vector3.zero;
	private Quaternion _startRot = Quaternion.identity;
	private Vector3 _targetZoom;
	/// <summary>
	/// Map orientation (pitch 45, yaw -45); it is the end of the transition slerp and the rotation
	/// OnCentre snaps to.
	/// </summary>
	private Quaternion _targetRot = Quaternion.Euler(45, -45, 0);
	//----------

	private float _elapsed;

	private bool _transitioning = false;
	
	#region increments
	/// <summary>
	/// _fwd and _back hold the button states, and _z is the axis they combine into: -1, 0 or 1.
	/// </summary>
	private bool _fwd;
	private bool _back;
	private float _z;
	private float _zoomThrust;
	private Vector3 _torque = Vector3.zero;
	
	/// <summary>
	/// The _d* fields are the velocity references that SmoothDamp carries from one tick to the
	/// next.
	/// </summary>
	private Vector3 _angVel = Vector3.zero;
	private Vector3 _dAngVel = Vector3.zero;
	private float _zoomVel;
	private float _dZoomVel;
	
	private Vector3 _thrust = Vector3.zero;
	private Vector3 _vel = Vector3.zero;
	private Vector3 _dVel = Vector3.zero;
	#endregion

	private bool _inMap = false;
	private bool _centering = false;

	private SmoothUpdate	_mySmoothUpdate;
	private SmoothUpdate	_camSmoothUpdate;

	#region injections
	[Inject]
	public IVRManager 			_vrMgr { set {
			value.preReset.AddListener (PreVRReset);
			value.postReset.AddListener (PostVRReset);
		}}
	[Inject (SInput.bMAP_ZOOM)]
	public ISetting<Dictionary<PlayerID,bool>>	_zoomMode { get; set; }
	[Inject]
	public ITime				time { get; set; }

	[Inject]
	public IFlightModel 		_flightModel { get; set; }
	#endregion

	/// <summary>
	/// Lazily takes the first MapCamMount found among the children, including inactive ones; it
	/// throws if there is none.
	/// </summary>
	Transform camRoot {
		get {
			if (_camRoot == null) {
				_camRoot = GetComponentsInChildren<MapCamMount>(true)[0].transform;
			}
			return _camRoot;
		}
	}

	protected override void Awake ()
	{
		base.Awake ();

		_mySmoothUpdate = gameObject.AddComponent<SmoothUpdate>();
		_camSmoothUpdate = camRoot.gameObject.AddComponent<SmoothUpdate>();

		_initScale = _mySmoothUpdate.currentLocalScale;
		_shipMatCol = _shipMatShared.GetColor(SHIP_MAT_COL_PROP	);
		_shipMatClear = _shipMatCol;
		_shipMatClear.a = 0;

		// Shrinking the cursor by _mapScale cancels the rig's upscale in ToggleMap, so the cursor
		// keeps its world size.
		_cursor.localScale /= _mapScale;
	}

	public void SetupInput( IInputReader input ) {
		_input = input;
	}

	public void SetupPlayer( PlayerID pid ) {
		_playerID = pid;
	}

	/// <summary>
	/// Listeners and HUD change only when the state flips, but the transition flag is set on every
	/// call.
	/// </summary>
	public void ToggleMap( bool on ) {
		if (_inMap != on) {
			if (on) {
				// Camera offset behind the rig: with the defaults, -100 / 5 gives z = -20.
				_targetZoom = -Vector3.forward * _initZoomDistance / _mapScale;
				_mySmoothUpdate.targetLocalScale = _initScale * _mapScale;
				_mySmoothUpdate.ApplyNow();

				_input.onRotate	.AddListener( this.OnRotate );
				_input.onThrust	.AddListener( this.OnThrust );
				_input.onFire1	.AddListener( this.BtnAxisFwd );
				_input.onFire2	.AddListener( this.BtnAxisBack );
				_input.onUse	.AddListener( this.OnCentre );

				_hudToDeactivate.SetActive(false);

			} else {
				_mySmoothUpdate.targetLocalPosition = _initPos;
				_mySmoothUpdate.targetLocalRotation = _initRot;
				_mySmoothUpdate.targetLocalScale = _initScale;
				_camSmoothUpdate.targetLocalPosition = Vector3.zero;
				_mySmoothUpdate.ApplyNow();
				_camSmoothUpdate.ApplyNow();

				// Clears every motion state so the next time the map opens it starts still.
				_torque = _angVel = _dAngVel = Vector3.zero;
				_thrust = _vel = _dVel = Vector3.zero;
				_z = _zoomVel = _dZoomVel = 0;

				// Rotation is unsubscribed here rather than in DisableMovement, so DisableMovement
				// called alone leaves rotation working.
				_input.onRotate	.RemoveListener( this.OnRotate );
				DisableMovement();

				_hudToDeactivate.SetActive(true);

				_shipMatShared.SetColor(SHIP_MAT_COL_PROP, _shipMatClear);
			}
		}
		_inMap = on;
		_transitioning = true;
	}

	public void DisableMovement() {
		_input.onThrust	.RemoveListener( this.OnThrust );
		_input.onFire1	.RemoveListener( this.BtnAxisFwd );
		_input.onFire2	.RemoveListener( this.BtnAxisBack );
		_input.onUse	.RemoveListener( this.OnCentre );
	}

	/// <summary>
	/// One-shot: invoked once when a transition finishes, then cleared.
	/// </summary>
	private System.Action<MapCam> _onMapReady;
	public void SetZoomCallback( System.Action<MapCam> onMapReady ) {
		_onMapReady = onMapReady;
	}

	/// <summary>
	/// Starts the eased move; onMoved is called without a null check when it ends.
	/// </summary>
	public void MoveTo( Vector3 target, System.Action<MapCam> onMoved ) {
		StartCoroutine(MoveLoop( target, onMoved ));
	}

	private System.Action _onConfirmTeleport;
	private System.Action _onCancelTeleport;

	public void EnableTeleportInput(System.Action onConfirm, System.Action onCancel) {
		_teleportPrompts.SetActive(true);
		_onConfirmTeleport = onConfirm;
		_onCancelTeleport = onCancel;
		_input.onUIConfirm.AddListener(OnConfirmTeleport);
		_input.onMenu.AddListener(OnCancelTeleport);
		_input.onUICancel.AddListener(OnCancelTeleport);
	}
	private void OnConfirmTeleport(InputEvent e) {
		OnTeleportAction(_onConfirmTeleport);
	}
	private void OnCancelTeleport(InputEvent e) {
		OnTeleportAction(_onCancelTeleport);
	}
	/// <summary>
	/// A null action returns early, so the prompts and all three listeners stay in place; otherwise
	/// any of the three events removes all of them first.
	/// </summary>
	private void OnTeleportAction(System.Action a) {
		if(a == null) return;
		_input.onUIConfirm.RemoveListener(OnConfirmTeleport);
		_input.onMenu.RemoveListener(OnCancelTeleport);
		_input.onUICancel.RemoveListener(OnCancelTeleport);
		_teleportPrompts.SetActive(false);
		a();
	}

	#region Events


	private void OnRotate( InputRotate rotate ) {
		// Clamping keeps diagonal input from going faster: (1,1,0) becomes magnitude 1.
		_torque = Vector3.ClampMagnitude( new Vector3(rotate.pitch, rotate.yaw, rotate.roll), 1f );
	}

	private void OnThrust( InputThrust inThrust ) {
		_thrust = Vector3.ClampMagnitude( new Vector3(inThrust.x, inThrust.y, inThrust.z), 1 );
	}
		
	/// <summary>
	/// Both buttons held cancel out; releasing one hands over to the other. For example: fwd down
	/// gives z=1, back down gives 0, fwd up gives -1.
	/// </summary>
	private void BtnAxisFwd( InputEvent evt ) {
		if (evt.state == InputState.STARTED) {
			_fwd = true;
			if (!_back) {
				_z = 1;
			} else {
				_z = 0;
			}
		} else if (evt.state == InputState.ENDED) {
			_fwd = false;
			if (_back) {
				_z = -1;
			} else {
				_z = 0;
			}
		}
	}
	private void BtnAxisBack( InputEvent evt ) {
		if (evt.state == InputState.STARTED) {
			_back = true;
			if (!_fwd) {
				_z = -1;
			} else {
				_z = 0;
			}
		} else if (evt.state == InputState.ENDED) {
			_back = false;
			if (_fwd) {
				_z = 1;
			} else {
				_z = 0;
			}
		}
	}

	/// <summary>
	/// Zeroes all velocities and snaps the rig and camera to the start position, map rotation and
	/// target zoom.
	/// </summary>
	private void OnCentre( InputEvent evt ) {
		_angVel = Vector3.zero;
		_vel = Vector3.zero;
		_dAngVel = Vector3.zero;
		_dVel = Vector3.zero;
		_zoomVel = _dZoomVel = 0;

		_mySmoothUpdate.targetLocalPosition = _initPos;
		_mySmoothUpdate.targetLocalRotation = _targetRot;
		_camSmoothUpdate.targetLocalPosition = _targetZoom;
		_mySmoothUpdate.ApplyNow();
		_camSmoothUpdate.ApplyNow();
	}

	#endregion
	#region Update Loops

	void FixedUpdate () {
		if (_transitioning) {

			// Progress in units of the transition length: at 0.5 s and a delta of 0.02, each tick
			// adds 0.04, so it passes 1 after about 25 ticks.
			_elapsed += time.deltaTime / _transitionInTime;
			_mySmoothUpdate.targetLocalRotation = Quaternion.Slerp	( _startRot, 
			                                                   		_targetRot, 
			                                                      	_transitionCurve.Evaluate(_elapsed) );
			_camSmoothUpdate.targetLocalPosition = Vector3.Lerp( _startZoom, _targetZoom, _transitionCurve.Evaluate(_elapsed) );
			_shipMatShared.SetColor(SHIP_MAT_COL_PROP, Color.Lerp(_shipMatClear, _shipMatCol, _transitionCurve.Evaluate(_elapsed)));
			if (_elapsed > 1) {
				_elapsed = 0;
				_transitioning = false;
				if(_onMapReady != null) {
					_onMapReady( this );
					_onMapReady = null;
				}
			}

		} else {
			float dT = time.deltaTime;

			if( !_centering ) {
				// With zoom mode on, the stick's z drives zoom and the buttons drive forward
				// movement; with it off, the buttons zoom.
				if( _zoomMode.val[_playerID] ) {
					_zoomThrust = Mathf.Clamp(_thrust.z, -1, 1);
					_thrust.z = _z;	
				} else {
					_zoomThrust = _z;
				}
				// Degrees per second: full torque 1 × 360 × 0.5 gives 180°/s.
				_angVel = Vector3.SmoothDamp(_angVel, _torque * 360 * _rotRate, ref _dAngVel, _rotSmoothTime, 999f, dT);
				_angVel.z = 0; //No roll in this context
				_vel = Vector3.SmoothDamp(_vel, _thrust, ref _dVel, _moveSmoothTime);
				_zoomVel = Mathf.SmoothDamp(_zoomVel, _zoomThrust * _zoomRate, ref _dZoomVel, _zoomSmoothTime, 999f, dT);


				float t;
				// Current zoom distance in world terms.
				float fZoom = Mathf.Abs(_camSmoothUpdate.targetLocalPosition.z * _mapScale);
				// Zoom moves only above 1.1 × min or when _zoomVel is negative. With min 10,
				// thresh 100 and fZoom 55, t = 0.5 and the step is halved; Lerp clamps t, so past
				// the threshold the step is full size.
				if (fZoom > _minZoomDistance * 1.1
				    || _zoomVel < 0) {
					t = (fZoom - _minZoomDistance) / (_threshZoomDistance - _minZoomDistance);
				
					_camSmoothUpdate.targetLocalPosition += Vector3.forward * Mathf.Lerp(0, _zoomVel / _mapScale, t);
					Vector3 tmp = _camSmoothUpdate.targetLocalPosition;
					// Caps the zoom distance at _maxZoomDistance.
					if (Mathf.Abs(tmp.z  * _mapScale) > _maxZoomDistance) {
						_camSmoothUpdate.targetLocalPosition = Vector3.forward * -_maxZoomDistance / _mapScale;
					}
				} else {
					// Near the minimum while zooming in, zoom stops and movement drops to a third.
					t = 0;
				}


				Vector3 worldVel = camRoot.TransformDirection (_vel);

				// Movement follows the camera's orientation, scaled from a third to full speed by
				// t, times _speed.
				_mySmoothUpdate.targetPosition += Vector3.Lerp(worldVel / 3, worldVel, t) * dT * _speed;

				// Stops pitch once camera forward is within about 8° of the parent's up or down
				// axis and pitching further toward it.
				float dotUp = Vector3.Dot( camRoot.forward, transform.parent.up );
				if ((dotUp > 0.99 && _angVel.x < 0) || (dotUp < -0.99 && _angVel.x > 0)) {
					_angVel.x = 0;
				}
				_mySmoothUpdate.targetLocalEulerAngles += _angVel * dT;

			} else {
				Vector3 tmp = _mySmoothUpdate.targetLocalPosition;
				if(tmp.magnitude > 0.01f) {	
					_mySmoothUpdate.targetLocalPosition = Vector3.zero;
				} else {
					_centering = false;
				}
			}
		}

		// Thrust is cleared every tick, so movement lasts only while OnThrust keeps supplying
		// values.
		_thrust.x = _thrust.y = _thrust.z = 0;
	}

	protected override void PreDestroy ()
	{
		_shipMatShared.SetColor(SHIP_MAT_COL_PROP, _shipMatCol);
	}
	#endregion
	#region VR Events
	/// <summary>
	/// Acts only on the delayed call: it turns an inactive object on for the reset, and PostVRReset
	/// turns it back off.
	/// </summary>
	private void PreVRReset( bool delayed ) {
		if(!delayed) return; //wait for delayed
		_activeBeforeReset = gameObject.activeSelf;
		if(!_activeBeforeReset) {
			gameObject.SetActive(true);
		}
	}

	private void PostVRReset( bool delayed ) {
		if(!delayed) return; //wait for delayed
		if(!_activeBeforeReset) {
			gameObject.SetActive(false);
		}
	}
	#endregion
	#region Coroutines
	IEnumerator MoveLoop( Vector3 target, System.Action<MapCam> onMoved ) {
		
		// Duration is distance / speed, e.g. 500 units at 100 takes 5 s; zero distance skips the
		// loop.
		float time = Vector3.Distance(_mySmoothUpdate.targetPosition, target) / _teleportSpeed;
		float t = 0;
		Vector3 startPos = _mySmoothUpdate.targetPosition;
		Interpolate.EaseFunction ease = Interpolate.Ease(_teleportEaseType);
		while(t < time) {
			_mySmoothUpdate.targetPosition = Vector3.Lerp(startPos, target, Interpolate.EaseStateless(ease, t / time));
			t += Time.deltaTime;
			yield return null;
		}
		// The loop stops short of t = time, so the final position is set exactly.
		_mySmoothUpdate.targetPosition = target;
		onMoved( this );
	}
	#endregion
}
