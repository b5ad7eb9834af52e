/*
 * Wraps Unity's time values behind ITime and pauses by lowering the global time scale rather than
 * stopping it. The u-prefixed steps divide by the current scale, so they keep running at real
 * speed while paused.
 */
using UnityEngine;

using Fusion;

public class Retime : ITime {

	/// <summary>
	/// A tiny nonzero scale keeps the divisions in uDeltaTime and uFixedDeltaTime finite. At this
	/// scale a scaled step of 1.6e-8 gives back 0.016.
	/// </summary>
	private const float PAUSED_TIME_SCALE = 0.000001f;

	/// <summary>
	/// Construction resets the global scale to 1, overriding any earlier value.
	/// </summary>
	public Retime() {
		UnityEngine.Time.timeScale = 1;
	}

	public float deltaTime { 
		get { 
			return UnityEngine.Time.deltaTime;
		}
	}

	public float uDeltaTime { 
		get { 
			return UnityEngine.Time.deltaTime/ timescale;
		}
	}

	public float fixedDeltaTime { 
		get { 
			return UnityEngine.Time.fixedDeltaTime;
		}
	}

	public float uFixedDeltaTime { 
		get {
			return UnityEngine.Time.fixedDeltaTime / timescale;
		}
	}

	public float uTime { 
		get { 
			return UnityEngine.Time.unscaledTime;
		}
	}

	public int frame { 
		get {
			return UnityEngine.Time.frameCount;
		}
	}

	public float time { 
		get { 
			return UnityEngine.Time.time;
		}
	}

	private bool _isPaused;

	/// <summary>
	/// Returns the new paused state. Unpausing always restores a scale of 1.
	/// </summary>
	public bool Pause(bool pause = true) {
		isPaused = pause;

		if(_isPaused) {
			timescale = PAUSED_TIME_SCALE;
		} else {
			timescale = 1f;
		}

		return isPaused;
	}

	public bool isPaused { 
		get { 
			return _isPaused;
		}
		private set {
			_isPaused = value;
		}
	}

	public float timescale {
		get { 
			return UnityEngine.Time.timeScale;
		}

		private set {
			UnityEngine.Time.timeScale = value;
		}
	}
}
