/*
 * Enables or disables every Button under this object, including inactive ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuiModal : MonoBehaviour {
	public void ToggleButtons(bool enable) {
		Button[] buttons = GetComponentsInChildren<Button>(true);
		foreach (Button b in buttons) {
			b.interactable = enable;
		}
	}
}
