/*
 * Registers a world-space canvas with the injected camera-effects list on Start and removes it on
 * PreDestroy, so the owner of that list can call PreRender and RemoveCamera on it. Awake finds the
 * canvas on this object or else its children, and removes this component if that canvas is not in
 * world space.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.UI;

public class CameraWorldCanvas : View, ICamFX {

	/* INJECT */
	[Inject(GCamFX.UI)] public ISettingWriter<System.Collections.Generic.List<ICamFX>> fx { get; set; }

	private IVRManager _vrMgr;
	/// <summary>
	/// Subscribing and then applying the current vrActive value means a VR state set before
	/// injection is still handled, as well as any later change.
	/// </summary>
	[Inject] public IVRManager vrMgr { get { return _vrMgr; } set { 
			_vrMgr = value; 
			value.onVrActivate.AddListener(SwitchVR);
			SwitchVR(value.vrActive);
		} }
	
	/* OVERRIDE */
	protected override void Awake() {
		_canvas = GetComponent<Canvas>();
		if (_canvas == null) _canvas = GetComponentInChildren<Canvas>();
		if (_canvas.renderMode != RenderMode.WorldSpace) Destroy(this);
		_transform = transform;
	}
	protected override void Start() {
		base.Start();
		fx.val.Add(this);
	}
	private void SwitchVR(bool vr) {
	}
	protected override void PreDestroy() {
		base.PreDestroy();
		if (fx != null) fx.val.Remove(this);
	}

	/* AUX */
	protected Canvas _canvas;
	protected Transform _transform;
	/** Smoothing value for turning canvas to face camera (seconds) */
	protected float _smoothTime = 0.5f;
	protected Vector3 _curRotRate = Vector3.zero;
	
	public virtual void PreRender(Camera[] cams) {
	}

	/* INDIVIDUAL */
	public virtual void RemoveCamera(Camera cam) {}
}
