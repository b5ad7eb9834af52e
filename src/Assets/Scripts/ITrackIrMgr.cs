/*
 * TrackIR contract: status with a change signal carrying two statuses, camera rotation and
 * position, and Update and LateUpdate.
 */
using strange.extensions.signal.impl;
using UnityEngine;

public interface ITrackIrMgr {
	TrackIrStatus status { get; }
	Vector3 camRot { get; }
	Vector3 camPos { get; }
	Signal<TrackIrStatus, TrackIrStatus> onChangeStatus { get; }
	void Update (float dT);
	void LateUpdate (float dT);	
}
