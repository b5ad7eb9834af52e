using Steamworks;
using System;
using System.Text;
using UnityEngine;

[DisallowMultipleComponent]
class SteamManager : MonoBehaviour {

	static SteamManager _instance;
	static SteamManager Instance {
		get { return _instance ?? new GameObject("SteamManager").AddComponent<SteamManager>(); }
	}

	static bool _newStats { get; set; }
	static bool _pushNow { get; set; }
	public static void OnStatsUpdated (bool pushNow = false) {
		_newStats = true;
		if (pushNow) _pushNow = true;
	}

	private float _statsUpdateTick = 2f;
	private float _timeLastStatPush = 0f;

	protected static bool s_EverInialized = false;

	protected bool m_bInitialized = false;

	public static bool Initialized {
		get {
			return Instance.m_bInitialized;
		}
	}

	protected SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

	protected static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText) {
		Debug.LogWarning(pchDebugText);
	}

	void Awake() {
		if (_instance != null) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		if (s_EverInialized) {
			throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
		}

		DontDestroyOnLoad(gameObject);

		if (!Packsize.Test()) {
			Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
		}

		if (!DllCheck.Test()) {
			Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
		}

		try {
			if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid)) {
				Application.Quit();
				return;
			}
		} catch (System.DllNotFoundException e) { // We catch this exception here, as it will be the first occurrence of it.
			Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

			Application.Quit();
			return;
		}

		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized) {
			Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);

			return;
		}
		
		s_EverInialized = true;
		SteamUserStats.RequestCurrentStats();
	}

	// This should only ever get called on first load and after an Assembly reload, You should never Disable the Steamworks Manager yourself.
	void OnEnable() {
		if (_instance == null) {
			_instance = this;
		}

		if (!m_bInitialized) {
			return;
		}
		if (m_SteamAPIWarningMessageHook == null) {
			// Set up our callback to recieve warning messages from Steam.
			// You must launch with "-debug_steamapi" in the launch args to recieve warnings.
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}
	}

	// OnApplicationQuit gets called too early to shutdown the SteamAPI.
	// Because the SteamManager should be persistent and never disabled or destroyed we can shutdown the SteamAPI here.
	// Thus it is not recommended to perform any Steamworks work in other OnDestroy functions as the order of execution can not be garenteed upon Shutdown. Prefer OnDisable().
	void OnDestroy() {
		if (_instance != this) {
			return;
		}

		_instance = null;

		if (!m_bInitialized) {
			return;
		}

		SteamAPI.Shutdown();
	}

	void Update() {
		if (!m_bInitialized) {
			return;
		}
		if (_newStats) {
			if (_pushNow || _timeLastStatPush + _statsUpdateTick < Time.time) {
				if (_pushNow) Debug.Log("Pushing stats NOW");
				if(SteamUserStats.StoreStats()) Debug.Log("Steam stats stored successfully");
				else Debug.Log("Steam stats storage failed");
				_newStats = false;
				_pushNow = false;
				_timeLastStatPush = Time.time;
			}
		}
		// Run Steam client callbacks
		SteamAPI.RunCallbacks();
	}
}
