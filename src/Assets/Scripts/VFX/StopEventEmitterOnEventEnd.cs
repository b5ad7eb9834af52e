/*
 * Once checking begins, watches an FMOD emitter and, when the emitter is no longer playing, stops
 * it and destroys its GameObject if destroy is set.
 */
using UnityEngine;
using FMODUnity;

public class StopEventEmitterOnEventEnd : MonoBehaviour {

	private const int FRAMES_PER_CHECK = 10;

	public bool pooled { get; set; }
	public StudioEventEmitter emitter;
	public bool beginCheckingOnStart;
	public bool destroy = true;

	private int _framesSinceCheck;
	private bool _checking;

	public void BeginChecking() {
		_checking = true;
	}

	private void Start() {
		if (beginCheckingOnStart) {
			BeginChecking();
		}
	}

	private void Update () {
		if (!_checking) return;
		_framesSinceCheck++;
		// Nothing is polled for the first FRAMES_PER_CHECK frames of checking; after that the
		// emitter is polled every frame.
		if (_framesSinceCheck > FRAMES_PER_CHECK) {
			if (!emitter.IsPlaying()) {
				emitter.Stop();
				if (destroy) Destroy(gameObject);
			}
		}
	}
}
