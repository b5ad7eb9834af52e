/*
 * Drives a TrackIR head tracker and exposes its camera position and rotation. Init creates the
 * client, starts it to test for presence, and shuts it down again if the device is absent or
 * disabled. After that, the enabled setting starts or stops it. Update polls once per frame until
 * LateUpdate clears the flag. It pauses to TRACKING after repeated stale frames and resumes to
 * RUNNING when fresh data arrives.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using TrackIRUnity;
using UnityEngine.SceneManagement;

public class TrackIrMgr : ITrackIrMgr {

	private ISetting<bool> __enabled;
	[Inject(SInput.bTRACKIR_ENABLED)]
	public ISetting<bool> _enabled {
		private get { return __enabled; }
		// Injection subscribes to the setting and applies its value at once. If this runs before
		// Init creates _client, StartTrackIr and StopTrackIr return without effect.
		set {
			__enabled = value;
			__enabled.onChange.AddListener(OnSwitchTrackIr);
			OnSwitchTrackIr(__enabled.val);
		}
	}

	private bool _present;
	private TrackIRClient _client;

	public TrackIrStatus status {
		get {
			// Reports NONE whenever the device was not detected, whatever _status holds.
			if (!_present) return TrackIrStatus.NONE;
			return _status;
		}
		set {
			// Dispatches (new, old) only on a real change. old is read through the getter, so it
			// is NONE when the device is absent.
			if (value != _status) {
				TrackIrStatus old = status;
				_status = value;
				onChangeStatus.Dispatch(status, old);
			}
		}
	}
	private TrackIrStatus _status;

// IMPLEMENTATION

	private TrackIRClient.LPTRACKIRDATA _data;
	public Vector3 camPos { get; private set; }
	public Vector3 camRot { get; private set; }
	private bool _updated;

	private const int MAX_DROPPED_FRAMES = 5;
	private ushort _trackIrFrame;
	private int _droppedFrames = 0;
	
// RUNTIME

	private Signal<TrackIrStatus, TrackIrStatus> _onChangeStatus = new Signal<TrackIrStatus, TrackIrStatus>();
	public Signal<TrackIrStatus, TrackIrStatus> onChangeStatus { get { return _onChangeStatus; }}

	private void StartTrackIr (bool force = false) {
		// force lets Init run the start step even when the status already reads RUNNING.
		if (_client == null || (!force && status == TrackIrStatus.RUNNING)) return;
		// A device paused in TRACKING was never shut down, so resuming skips initialisation.
		if (status != TrackIrStatus.TRACKING) {
			_client.TrackIR_Enhanced_Init();
		}
		status = TrackIrStatus.RUNNING;
	}

	private void StopTrackIr (bool pause = false) {
		if (_client == null || status != TrackIrStatus.RUNNING) return;
		// A pause keeps the device initialised and marks it TRACKING, while a full stop shuts it
		// down and leaves it PRESENT.
		if (pause) {
			status = TrackIrStatus.TRACKING;
		} else {
			_client.TrackIR_Shutdown();
			status = TrackIrStatus.PRESENT;
		}
	}

	public void Update (float dT) {
		// _updated limits polling to one read per frame, and LateUpdate clears it.
		if (_updated || !_present || !_enabled.val || _client == null) return;
		_data = _client.client_HandleTrackIRData();
		camPos = new Vector3(_data.fNPX, _data.fNPY, _data.fNPZ);
		camRot = new Vector3(_data.fNPPitch, _data.fNPYaw, _data.fNPRoll);
		int droppedFrames = _droppedFrames;
		// An unchanged frame signature counts as a dropped frame. For example, with 4 drops
		// recorded, a fifth repeat makes 5 and crosses MAX_DROPPED_FRAMES, so tracking pauses. The
		// next new signature resets the count to 0, and because the old count was 5 or more,
		// tracking restarts.
		if (_data.wPFrameSignature == _trackIrFrame) {
			droppedFrames++;
		} else {
			droppedFrames = 0;
		}
		if (droppedFrames >= MAX_DROPPED_FRAMES && _droppedFrames < MAX_DROPPED_FRAMES) {
			StopTrackIr(true);
		} else if (droppedFrames == 0 && _droppedFrames >= MAX_DROPPED_FRAMES) {
			StartTrackIr();
		}
		_droppedFrames = droppedFrames;
		_trackIrFrame = _data.wPFrameSignature;
		_updated = true;
	}

	public void LateUpdate (float dT) {
		_updated = false;
	}

	[PostConstruct]
	public void Init () {
		try {
			_client = new TrackIRClient();
			StartTrackIr(true); // TrackIR_Enhanced_Init needs to be called to test for presence
			_client.client_TestTrackIRData();
			_present = true;
		} catch (System.Exception) {
			_present = false;
			onChangeStatus.Dispatch(TrackIrStatus.NONE, TrackIrStatus.NONE);
		}

		if (!_present || !_enabled.val) {
			// TrackIR wont reset itself until *after a Init call
			StopTrackIr();
		} 
		if (_present) {
			SceneManager.sceneUnloaded += OnSceneUnloaded;
		}
	}

	/// <summary>
	/// The first scene unload stops the device and unsubscribes from both the scene event and the
	/// setting, so later setting changes no longer start or stop it.
	/// </summary>
	private void OnSceneUnloaded (Scene s) {
		StopTrackIr();
		SceneManager.sceneUnloaded -= OnSceneUnloaded;
		_enabled.onChange.RemoveListener(OnSwitchTrackIr);
	}

	private void OnSwitchTrackIr(bool enable) {
		if (enable) {
			StartTrackIr();
		} else {
			StopTrackIr();
		}
	}
}
