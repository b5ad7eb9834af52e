/*
 * Shows or hides this GameObject: state 0 flips it, -1 only hides an active object and 1 only
 * shows an inactive one. onToggle reports the new state only when it changed.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class GreyOut : MonoBehaviour {
	/* INTERFACE */
	public Signal<bool> onToggle { get { return _onToggle; } }
	private Signal<bool> _onToggle = new Signal<bool>();

	/* INTERFACE */
	public void Toggle(int state = 0) {
		if (state == 0 || state == -1 && gameObject.activeSelf || state == 1 && !gameObject.activeSelf) {
			gameObject.SetActive(!gameObject.activeSelf);
			onToggle.Dispatch(gameObject.activeSelf);
		}
	}
}
