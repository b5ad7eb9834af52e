/*
 * VR manager for OSVR that always reports VR as active at 60 load fps. Init instantiates the
 * OSVRManager resource and signals activation. Rig setup waits until the end of the frame, then
 * adds a VRViewer to the first camera found and a DisplayController to the rig.
 */
using UnityEngine;
using System.Collections;

public class OSVRManagerWrapper : VRManagerBase {

	public override float loadFps { get { return 60f; }}

	public override bool vrActive { get { return true; }}

	public override VrHmd device { get { return VrHmd.OSVR; } }

	[PostConstruct]
	public void Init () {
		Object.Instantiate(Resources.Load("OSVRManager") as GameObject);
		Debug.Log("OSVRManager created");
		onVrActivate.Dispatch(true);
	}

	public override void SetupRig (GameObject rig, VRCameraRig vcr) {
		Coroutiner.StartCoroutine(DelayedSetup(rig));
	}

	private IEnumerator DelayedSetup (GameObject rig) {
		yield return new WaitForEndOfFrame();
		// Inactive cameras are included, and the loop stops after the first one.
		foreach (Camera cam in rig.GetComponentsInChildren<Camera>(true)) {
			cam.gameObject.AddComponent<OSVR.Unity.VRViewer>();
			break;
		}
		rig.AddComponent<OSVR.Unity.DisplayController>();
	}

	public override void ResetTracking () {
		// Only dispatches the reset signals; no tracking state is changed here.
		preReset.Dispatch(false);
		Debug.LogWarning("WOMP WOMP");
		postReset.Dispatch(false);
	}
}
