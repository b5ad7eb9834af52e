/*
 * On start it waits a few frames, flips the enabled state of every Behaviour on this object, waits
 * two more frames, then flips back those still in the flipped state. Each component therefore goes
 * through one toggle cycle and returns to how it was.
 */
using UnityEngine;
using System.Collections;

using Fusion;

public class FixImageEffects54 : MonoBehaviour {
	void Start() {
		Coroutiner.StartCoroutine(Fix(gameObject), null);
	}

	private IEnumerator Fix (GameObject go) {
		Behaviour[] components = go.GetComponents<Behaviour>();
		bool[] expectedState = new bool[components.Length];

		// Each yield of null waits one frame, so the first flip happens four frames after start.
		yield return null;

		yield return null;
		yield return null;
		yield return null;

		for(int i=0; i<components.Length; i++) {
			Behaviour c = components[i];

			if(c) {
				c.enabled = !c.enabled;
				expectedState[i] = c.enabled;
			}
		}

		yield return null;
		yield return null;

		for(int i=0; i<components.Length; i++) {
			Behaviour c = components[i];

			// A component changed again by other code in between is left as that code set it.
			// Destroyed components fail the check and are skipped.
			if(c && c.enabled == expectedState[i]) {
				c.enabled = !c.enabled;
			}
		}
	}
}
