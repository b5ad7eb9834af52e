/*
 * VR manager contract: active state, headset, antialiasing limits, activation and reset signals,
 * camera rig registration, and tracking reset.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public interface IVRManager {
	bool vrActive { get; }
	VrHmd device { get; }
	bool aaSupported { get; }
	float loadFps { get; }
	AntialiasingMode EnforceAllowedPostAA (AntialiasingMode am);
	Signal<bool> onVrActivate { get; }
	/// <summary>
	/// ForceVR takes an explicit state, ToggleVR none.
	/// </summary>
	void ForceVR (bool on);
	void ToggleVR ();
	void ResetTracking ();
	void SetupRig (GameObject rig, VRCameraRig vcr);
	void UnregisterRig (GameObject rig, VRCameraRig vcr);
	Signal<bool> preReset { get; }
	Signal<bool> postReset { get; }
}
