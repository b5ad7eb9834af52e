/*
 * Plays FMOD events, either fire-and-forget through RuntimeManager or through pooled
 * StudioEventEmitter objects attached to a transform. Emitters are kept in a list per event path.
 * PlayLocal takes one from the pool, creating one if the pool is empty, parents it, plays it and
 * moves it to a playing list. Update checks one playing emitter per frame and returns it to its
 * pool under an inactive parent once it has stopped.
 */
using UnityEngine;
using System.Collections.Generic;
using FMODUnity;
using FMOD.Studio;

public class Sound : MonoBehaviour {

	private static Transform __poolParent;
	/// <summary>
	/// Created on first use under the Sound instance and deactivated, so emitters parented to it
	/// stay inactive while pooled.
	/// </summary>
	private static Transform _poolParent {
		get {
			if (__poolParent == null) {
				__poolParent = new GameObject("Pool").transform;
				__poolParent.SetParent(_instance.transform);
				__poolParent.gameObject.SetActive(false);
			}
			return __poolParent;
		}
	}
	private static Sound __instance;
	/// <summary>
	/// Reuses any Sound already in the scene; otherwise it creates a SoundPool object that survives
	/// scene loads.
	/// </summary>
	private static Sound _instance {
		get {
			if (__instance == null) {
				__instance = FindObjectOfType<Sound>();
				if (__instance == null) {
					GameObject go = new GameObject("SoundPool");
					__instance = go.AddComponent<Sound>();
					DontDestroyOnLoad(go);
				}
			}
			return __instance;
		}
	}

	private Dictionary<string, List<StudioEventEmitter>> _pool = new Dictionary<string, List<StudioEventEmitter>>();
	private List<StudioEventEmitter> _playing = new List<StudioEventEmitter>();
	private int _loopIndex = 0;
	[SerializeField] private int _checksPerFrame = 10;

	/// <summary>
	/// Examines one playing emitter per frame, cycling through the list, and the index wraps to 0
	/// once it passes the end.
	/// </summary>
	private void Update () {
		if (_loopIndex >= _playing.Count) {
			_loopIndex = 0;
		}
		if (_playing.Count == 0) return;
		StudioEventEmitter see = _playing[_loopIndex];
		// Destroyed emitters leave null entries, and these are dropped here.
		if (see == null) {
			_playing.Remove(see);
			return;
		}
		// A finished emitter goes back to its event's pool. The index is not advanced because the
		// removal shifts the next emitter into this slot.
		if (!see.IsPlaying()) {
			Pooled(see.Event).Add(see);
			_playing.Remove(see);
			see.transform.SetParent(_poolParent, false);
		} else {
			_loopIndex++;
		}
	}

	public static void PlayOneShot(string s, Vector3 p) {
		if (!string.IsNullOrEmpty(s)) {
			RuntimeManager.PlayOneShot(s, p);
		}
	}

	/// <summary>
	/// Returns null for a null or empty path instead of calling FMOD.
	/// </summary>
	public static EventInstance CreateInstance(string s) {
		if (!string.IsNullOrEmpty(s)) {
			return RuntimeManager.CreateInstance(s);
		} else {
			return null;
		}
	}

	public static void PlayLocal (string evt, Transform parent, string paramName = null, float paramVal = 0) {
		if (!parent.gameObject.activeInHierarchy || evt == null) return; // local sounds wont play when they are pooled?
		StudioEventEmitter see = Retrieve(evt);
		// Passing worldPositionStays false places the emitter at the parent's local origin, so the
		// sound follows the parent.
		see.transform.SetParent(parent, false);
		if (paramName != null) {
			// handle sounds that have their playback parameters
			see.SetParameter(paramName, paramVal);
		}
		Play(see);
	}

	private static StudioEventEmitter Retrieve (string evt, bool forceSpawn = false) {
		StudioEventEmitter see = null;
		// When the pool is empty or forceSpawn is set, a new emitter is created and added to the
		// pool, so Play can remove it from there just like a reused one.
		if (forceSpawn || Pooled(evt).Count == 0) {
			GameObject go = new GameObject("LocalSound");
			see = go.AddComponent<StudioEventEmitter>();
			Pooled(evt).Add(see);
			see.Event = evt;
			return see;
		} else {
			return Pooled(evt)[0];
		}
	}

	/// <summary>
	/// Creates an empty list the first time an event path is seen. The path is the dictionary key,
	/// so it must not be null.
	/// </summary>
	private static List<StudioEventEmitter> Pooled (string evt) {
		List<StudioEventEmitter> pld = null;
		if (!_instance._pool.TryGetValue(evt, out pld)) {
			pld = new List<StudioEventEmitter>();
			_instance._pool.Add(evt, pld);
		}
		return pld;
	}

	/// <summary>
	/// Moves the emitter from its pool list to _playing, where Update watches it until it stops.
	/// </summary>
	private static void Play (StudioEventEmitter see) {
		see.Play();
		_instance._playing.Add(see);
		Pooled(see.Event).Remove(see);
	}
}
