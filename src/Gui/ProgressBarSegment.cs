/*
 * Base for one segment of a progress bar, with a no-op on/off switch and a plain colour property
 * for subclasses to override.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarSegment : MonoBehaviour {
	public virtual void Switch(bool on) { }

	public virtual Color col {
		get; set;
	}
}
