/*
 * Drives a camera transform from head-tracking data supplied by an injected manager. Assigning the
 * manager subscribes to its status changes and applies the current status at once. The component
 * disables itself when status is NONE, and resets the camera to its cached start pose whenever
 * status leaves RUNNING. Each frame it ticks the manager, mirrors and scales the reported offsets,
 * optionally clamps them, and applies them on top of the start pose.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class TrackIRCamera : View {

	private ITrackIrMgr __mgr;
	[Inject]
	public ITrackIrMgr _mgr {
		private get { return __mgr; }
		set { 
			__mgr = value;
			__mgr.onChangeStatus.AddListener(OnTrackIrChangeStatus);
			// Passing the status as both current and old applies the present state immediately,
			// for example disabling when status is NONE.
			OnTrackIrChangeStatus(__mgr.status, __mgr.status);
		}
	}

	public Transform cam;
	public bool usePositionLimits, useRotationLimits;

	[Header("Position")]
	public float positionFactor;
	public Vector3 posMin, posMax;
	
	[Header("Rotation")]
	public Vector3 rotMin;
	public Vector3 rotMax;

	
	private Vector3 _initPosLocal;
	private Quaternion _initRotLocal;
	private bool _initTransformCached;

	private void OnTrackIrChangeStatus(TrackIrStatus current, TrackIrStatus old) {
		if (current != TrackIrStatus.RUNNING && _initTransformCached) {
			cam.localPosition = _initPosLocal;
			cam.localRotation = _initRotLocal;
		}
		enabled = current != TrackIrStatus.NONE;
	}

	protected override void Awake () {
		base.Awake();
		_initPosLocal = cam.localPosition;
		_initRotLocal = cam.localRotation;
		_initTransformCached = true;
	}
	
	void Update() {
		_mgr.Update(Time.deltaTime);
		if (_mgr.status != TrackIrStatus.RUNNING) return;
		Vector3 pos = _mgr.camPos;
		pos.x = -pos.x; // halves are flipped
		pos.z = -pos.z;
		pos *= positionFactor;
		Vector3 rot = _mgr.camRot;
		rot.y = -rot.y; // pitch is flipped
		// A raw value of 16383 maps to 180 degrees and 8191.5 to 90.
		rot = rot / 16383f * 180f; // convert to degrees
		if (useRotationLimits) {
			rot.y = Mathf.Clamp(rot.y, rotMin.y, rotMax.y);
			rot.x = Mathf.Clamp(rot.x, rotMin.x, rotMax.x);
			rot.z = Mathf.Clamp(rot.z, rotMin.z, rotMax.z);
		} 
		if (usePositionLimits) {
			pos.x = Mathf.Clamp(pos.x, posMin.x, posMax.x);
			pos.y = Mathf.Clamp(pos.y, posMin.y, posMax.y);
			pos.z = Mathf.Clamp(pos.z, posMin.z, posMax.z);
		}
		// Offsets are relative to the pose cached in Awake, so the limits are measured from that
		// start pose.
		cam.localRotation = _initRotLocal * Quaternion.Euler(rot);
		cam.localPosition = _initPosLocal + pos;
	}

	void LateUpdate () {
		_mgr.LateUpdate(Time.deltaTime);
	}

	void OnDrawGizmosSelected () {
		Color old = Gizmos.color;
		Gizmos.color = usePositionLimits ? Color.yellow : Color.blue;

		Matrix4x4 mtx = Gizmos.matrix;
		Gizmos.matrix = cam.parent.localToWorldMatrix;
		Vector3 init = _initTransformCached ? _initPosLocal : cam.transform.localPosition;
		Vector3 center = init + (posMin + posMax) / 2f;
		Gizmos.DrawWireCube(center, posMax - posMin);
		Gizmos.matrix = mtx;
		Gizmos.color = old;
	}
}
