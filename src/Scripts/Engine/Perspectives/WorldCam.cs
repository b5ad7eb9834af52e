/*
 * Ties the cameras in cams to injected performance settings and, when a SUBGEN2 instance exists,
 * drives per-room and per-exit visibility through Unity CullingGroups. Start builds one
 * CullHandler and one ExitCullHandler per qualifying room. Index i of the room list, _cullers,
 * _exitCullers and _boundSpheres all refer to the same room. The shared _cullDistances array
 * carries the draw distance into every culling group and is refreshed whenever that setting
 * changes. Start reads _drawDistance.val, so the draw-distance setting must be injected before
 * Start runs, and PreDestroy removes the listeners and disposes the groups.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;
using Smaa;

public class WorldCam : WorldCamBase
{
	private Light[]						_lights;
	private bool						autoCulling = false;
	private CullingGroup 				_culling;
	private CullHandler[]				_cullers;
	private ExitCullHandler[]			_exitCullers;
	private BoundingSphere[] 			_boundSpheres;
	/// <summary>
	/// Holds a single distance band; index 0 is overwritten with the draw distance, and this same
	/// array is handed to every exit culler.
	/// </summary>
	private float[]						_cullDistances = new float[] {300};

	private ISetting<float>				_drawDistance;
	private ISetting<bool>				_bloom;
	private ISetting<bool>				_vertexLit;
	[SerializeField]
	private bool						_ignoreDrawDistance;
	private int							_guiAA = 1;
	private bool						_aaForced;
	private DirectionalBlur				_blur;
	private DepthFog					_fog;

	/// <summary>
	/// Built once on first read, so it includes only lights that were enabled at that moment;
	/// lights enabled later are never added.
	/// </summary>
	private Light[] lights {
		get {
			if(_lights == null) {
				List<Light> tmp = new List<Light>();
				Light[] all = FindObjectsOfType<Light>();
				for(int i = 0; i < all.Length; i++) {
					if(all[i].enabled) {
						tmp.Add( all[i] );
					}
				}
				_lights = tmp.ToArray();
			}
			return _lights;
		}
	}

	[Inject(SPerf.fDRAW_DISTANCE)]
	public ISetting<float>	drawDistance {
		set {
			_drawDistance = value;
			value.onChange.AddListener( OnChangeDrawDistance );
		}
	}

	protected override void Start () 
	{
		base.Start ();

		// With no SUBGEN2, autoCulling stays false, _culling and _exitCullers stay null, and
		// OnChangeDrawDistance skips all culling updates.
		if (SUBGEN2.GET == null) { return; }

		autoCulling = true;

		// Only rooms that are isRoom and not cluster corridors get cullers, so the culling arrays
		// are sized to this filtered list rather than to SUBGEN2.GET.rooms.
		var rooms  = new List<Room>();
		foreach (var r in SUBGEN2.GET.rooms) {
			if (r.isRoom && !r.isClusterCorridor)
				rooms.Add(r);
		}

		_cullers = new CullHandler[rooms.Count];
		_exitCullers = new ExitCullHandler[rooms.Count];

		var exits = new List<RoomExit>();
		for (int r = 0; r < rooms.Count; r++) {

			var room = rooms[r];
			if (room == null) continue;

			// The list is reused for each room; ExitCullHandler copies it with ToArray, so
			// clearing it here does not change earlier handlers.
			exits.Clear();

			int cr = r;
			_cullers[cr] = new CullHandler(room, room.radius, room.center);
            
            // Only exits that have a connecting exit are watched.
            if (room.zAlignedExit.connectingExit != null)
                exits.Add(room.zAlignedExit);

			for (int ex = 0; ex < room.otherExits.Count; ex++) {
				if (room.otherExits[ex].connectingExit != null)
                    exits.Add(room.otherExits[ex]);
			}

			_exitCullers[r] = new ExitCullHandler(exits, cams[0], _cullDistances);
			room.SetExitCullHandler(_exitCullers[r]);
			// Exit culling starts disabled; each room receives its handler through
			// SetExitCullHandler.
			_exitCullers[r].enabled = false;
        }
			

		_culling = new CullingGroup();

		_boundSpheres = new BoundingSphere[_cullers.Length];
		for(int i = 0; i < _cullers.Length; i++) {
			_boundSpheres[i] = _cullers[i].sphere;
		}
		_culling.SetBoundingSpheres(_boundSpheres);
		_culling.onStateChanged = OnCullChange;

		// Seeds the band from the current setting; afterwards OnChangeDrawDistance keeps it in
		// step.
		_cullDistances[0] = _drawDistance.val;
		_culling.SetBoundingDistances( _cullDistances );

		_culling.SetBoundingSphereCount(_cullers.Length);
		_culling.targetCamera = cams[0];
		_culling.SetDistanceReferencePoint(cams[0].transform);
	}

	/// <summary>
	/// evt.index is the bounding-sphere index, which matches the _cullers index because both arrays
	/// were filled in the same order.
	/// </summary>
	private void OnCullChange( CullingGroupEvent evt ) {
		_cullers[evt.index].OnStateChange( evt );
	}

	[Inject(SPerf.bBLOOM)]
	public ISetting<bool> bloom {
		set {
			_bloom = value;
			value.onChange.AddListener(OnSwitchBloom);
		}
	}
	[Inject(SPerf.bVERTEX_LIT)]
	public ISetting<bool> vertexLit {
		set {
			_vertexLit = value;
			value.onChange.AddListener(OnSwitchVertexLit);
		}
	}

	[Inject(SPerf.eANTIALIASING)]
	public ISetting<AntialiasingMode>	antialiasing { get; set; }

	private DirectionalBlur blur {
		get {
			if(_blur == null) {
				_blur = GetComponent<DirectionalBlur>();
			}
			return _blur;
		}
	}

	/// <summary>
	/// Also runs when the setting changes before Start; the autoCulling check keeps it from
	/// touching culling groups that do not exist yet.
	/// </summary>
	private void OnChangeDrawDistance( float dd ) {
		if(!_ignoreDrawDistance) {
			foreach(Camera cam in cams	) {
				cam.farClipPlane = dd;
			}
		}
		if( autoCulling ) {
			_cullDistances[0] = _drawDistance.val;
			_culling.SetBoundingDistances( _cullDistances );

			for (int i = 0; i < _exitCullers.Length; i++) {
				_exitCullers[i].SetBoundingDistances(_cullDistances);
			}
		}

		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.ExponentialSquared;
		double c = 1e22;
		// ExponentialSquared fog with density ln(1e22)/dd²; for example, dd = 300 gives about
		// 50.66 / 90000 ≈ 0.000563.
		RenderSettings.fogDensity = Mathf.Log( (float)c )/(dd*dd);
	}

	private void OnSwitchBloom( bool on ) {
		foreach(Camera cam in cams	) {
			cam.GetComponent<SENaturalBloomAndDirtyLens>().enabled = on;
		}
	}

	private void OnSwitchVertexLit( bool on ) {
		// The player's AA level is saved only while not already forced, so turning vertex-lit on
		// twice cannot save the forced value 1. For example, with AA 4, on saves 4 and sets 1, and
		// off restores 4.
		if (!_aaForced) {
			_guiAA = QualitySettings.antiAliasing;
		}
		_aaForced = on;
		foreach(Camera cam in cams	) {
			cam.renderingPath = on ? RenderingPath.VertexLit : RenderingPath.UsePlayerSettings;
			Tonemapping t = cam.GetComponent<Tonemapping>();
			if (t) {
				t.enabled = !on;
			}
			SMAA s = cam.GetComponent<SMAA>();
			if (s) {
				s.enabled = !on;
			}
			Antialiasing a = cam.GetComponent<Antialiasing>();
			if (a) {
				a.enabled = !on;
			}
			if (on) {
				// Replaces each material's shader by matching its RenderType tag.
				cam.SetReplacementShader(Shader.Find("Custom/ReplaceVertexLit"), "RenderType");
				QualitySettings.antiAliasing = 1;
			} else {
				cam.ResetReplacementShader();
				QualitySettings.antiAliasing = _guiAA;
			}
		}
	}

	protected override void Awake() {
		base.Awake();

		_fog = GetComponent<DepthFog>();
	}

	/// <summary>
	/// Does nothing when no DepthFog was found in Awake, so RenderSettings.fogColor is then left
	/// unchanged as well.
	/// </summary>
	public void SetFog( Color c ) {
		if(_fog != null) {
			_fog.color = c;
			RenderSettings.fogColor = c;
		}
	}

	public void SetMotionBlurShipFwd( Vector3 fwd ) {
		blur.shipFwd = fwd;
	}

	public void Activate(bool on) {
		foreach(Camera cam in cams	) {
			cam.gameObject.SetActive(on);
		}
	}

	protected override void PreDestroy ()
	{
		base.PreDestroy ();
		if (_drawDistance != null) {
			// Listeners are removed only for settings that were injected, since each field is set
			// by its injection setter.
			_drawDistance.onChange.RemoveListener( OnChangeDrawDistance );
		}
		if (_bloom != null)
			_bloom.onChange.RemoveListener(OnSwitchBloom);
		if (_vertexLit != null)
			_vertexLit.onChange.RemoveListener(OnSwitchVertexLit);

		if (_culling != null)
			_culling.Dispose ();
		if (_exitCullers != null) {
			for (int i = 0; i < _exitCullers.Length; i++) {
				_exitCullers[i].Cleanup();
			}
		}
	}

	/// <summary>
	/// Forwards visibility changes from the main culling group to one room; only the room
	/// constructor is used here.
	/// </summary>
	private class CullHandler {
		public enum CullHandlerType {
			NONE,
			LIGHT,
			ROOM,
			GAMEOBJECT
		}

		private BoundingSphere				_sphere;
		private Room						_r;
		private Light 						_l;
		private RoomExit					_re;
		private bool						_visible;

		public CullHandler( Room r, float radius, Vector3 pos ) {
			_r = r;
			_sphere = new BoundingSphere( pos, radius );
			type = CullHandlerType.ROOM;
		}

		public CullHandler( Light l, float radius, Vector3 pos ) {
			_l = l;
			_sphere = new BoundingSphere( pos, radius );
			type = CullHandlerType.LIGHT;
		}

		public CullHandlerType type { get; private set; }
		public BoundingSphere sphere {
			get {
				return _sphere;
			}
		}

		public void OnStateChange( CullingGroupEvent evt ) {
			_visible = evt.isVisible;
			_r.SetCullingVisibility( evt.isVisible );
		}

	}

	/// <summary>
	/// Watches one room's exits with its own CullingGroup and reports each exit's visibility change
	/// to SUBGEN2. Every exit must belong to the same room, or the constructor throws a
	/// UnityException.
	/// </summary>
	public class ExitCullHandler {
		private CullingGroup 		_cg;
		private BoundingSphere[] 	_spheres;
		private RoomExit[]			_exits;
		private Room 				_room;

		public ExitCullHandler( List<RoomExit> exits, Camera c, float[] cullDistances) {
			_exits = exits.ToArray();
			_room = _exits [0].room;

			for (int i = 1; i < _exits.Length; i++) {
				if (_exits[i].room != _room) {
					throw new UnityException("All RoomExits passed to ExitCullHandler ctor must share same room");
				}
			}

			_spheres = new BoundingSphere[_exits.Length];
			for (int i = 0; i < _exits.Length; i++) {
				// Each exit gets a sphere at its exit transform's position with radius equal to
				// its size.
				_spheres[i] = new BoundingSphere(_exits[i].exit.transform.position, _exits[i].size);
			}

			_cg = new CullingGroup();

			_cg.SetBoundingSpheres(_spheres);
			_cg.SetBoundingSphereCount(_spheres.Length);
			_cg.targetCamera = c;
			_cg.SetDistanceReferencePoint(c.transform);
			_cg.SetBoundingDistances(cullDistances);

			_cg.onStateChanged = OnStateChanged;
		}

		/// <summary>
		/// Reads and writes the CullingGroup directly, so it must not be used after Cleanup has set
		/// _cg to null.
		/// </summary>
		public bool enabled {
			get { 
				return _cg.enabled; 
			} set {
				_cg.enabled = value;
			}
		}

		public void SetBoundingDistances( float[] distances ) {
			_cg.SetBoundingDistances (distances);
		}

		public void Cleanup() {
			_cg.Dispose ();
			_cg = null;
		}

		private void OnStateChanged( CullingGroupEvent evt ) {
			// Only real transitions are forwarded; events that merely change distance band are
			// ignored.
			if (evt.hasBecomeInvisible || evt.hasBecomeVisible) {
				SUBGEN2.GET.UpdateExitVisibility (_exits[evt.index], evt.isVisible);
			}
		}
	}

}
