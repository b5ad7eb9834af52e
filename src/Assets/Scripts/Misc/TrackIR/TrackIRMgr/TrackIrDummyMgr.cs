/*
 * No-op ITrackIrMgr that always reports status NONE and zero camera position and rotation. Its
 * signal is never dispatched here, and Update and LateUpdate do nothing.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class TrackIrDummyMgr : ITrackIrMgr {

	private Signal<TrackIrStatus, TrackIrStatus> _onChangeStatus = new Signal<TrackIrStatus, TrackIrStatus>();

	public TrackIrStatus status { get { return TrackIrStatus.NONE; }}

	public Vector3 camPos { get { return Vector3.zero; }}

	public Vector3 camRot { get { return Vector3.zero; }}

	public Signal<TrackIrStatus, TrackIrStatus> onChangeStatus { get { return _onChangeStatus; }}

	public void Update(float dT) {}
	public void LateUpdate(float dT) {}
}
