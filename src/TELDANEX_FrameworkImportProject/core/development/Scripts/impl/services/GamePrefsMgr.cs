/*
 * Exposes each saved preference as a property backed by one GamePrefs object, which is loaded
 * lazily from the prefs data service. Most setters update the GamePrefs field, publish the value
 * to a matching injected setting writer or the language manager, then save the whole object
 * through the service. Init replays the stored values through these setters so that listeners
 * start with the saved state. VR switches move camera roll between separate VR and non-VR fields.
 * Tunnelling presets are derived from, and expand into, four individual tunnelling settings.
 */
using System.Collections.Generic;
using strange.extensions.signal.impl;

public class GamePrefsMgr : IGamePrefsMgr
{
	#region dependencies

	[Inject]
	public IGamePrefsDataService _service{ get; set;}

	[Inject]
	public ILangMgr _lang{ get; set;}

	[Inject(SGame.eSCREEN_SHAKE)]
	public ISettingWriter<ScreenShakeSetting> _screenShake{ get; set;}

	[Inject(SGame.eVR_CAM_ROLL)]
	public ISettingWriter<ScreenShakeSetting> _camRoll{ get; set;}

	[Inject]
	public ISettingWriter<VrTunnelStrength> _vrTunnelStrength {get;set;}

	[Inject]
	public ISettingWriter<VrTunnelMotion> _vrTunnelMotion {get;set;}

	[Inject(SGame.bVR_TUNNELLING_GRID)]
	public ISettingWriter<bool> _vrTunnelGrid {get;set;}

	[Inject(SGame.bVR_TUNNELLING_MASKCP)]
	public ISettingWriter<bool> _vrTunnelMask {get;set;}

	[Inject]
	public ISettingWriter<ReticleMode> _vrReticleMode {get;set;}

	[Inject(SGame.bTUTORIAL)]
	public ISettingWriter<bool> _tutorial {get;set;}

	[Inject(SGame.bVR_TIPS)]
	public ISettingWriter<bool> _vrTips {get;set;}

	[Inject(SInput.bTRACKIR_ENABLED)]
	public ISettingWriter<bool> _trackIr {get;set;}

	[Inject]
	public ILevelMgr _levelMgr{ get; set;}

	/// <summary>
	/// Injecting the VR manager subscribes to its activation signal and applies camera roll for the
	/// current mode at once. The backing field is assigned first because the camRoll setter reads
	/// vrActive through it.
	/// </summary>
	IVRManager __vrMgr;
	[Inject]
	public IVRManager _vrMgr{
		get
		{
			return __vrMgr;
		}
		set
		{
			__vrMgr = value;
			__vrMgr.onVrActivate.AddListener(OnSwitchVr);
			OnSwitchVr(__vrMgr.vrActive);
		}
	}
		
	#endregion dependencies

	#region implementation

	/// <summary>
	/// One named combination of the four tunnelling settings.
	/// </summary>
	private struct VrTunnelPreset
	{
		public VrTunnelPresetName name;
		public VrTunnelStrength strength;
		public VrTunnelMotion motion;
		public bool grid;
		public bool mask;
		
		public VrTunnelPreset(VrTunnelPresetName name, VrTunnelStrength strength, VrTunnelMotion motion, bool grid, bool mask)
		{
			this.name = name;
			this.strength = strength;
			this.motion = motion;
			this.grid = grid;
			this.mask = mask;
		}
	}


	GamePrefs _data;
	/// <summary>
	/// The first read fetches from the service. Later reads share that object, and the setters
	/// mutate it and save it back.
	/// </summary>
	GamePrefs data 
	{
		get
		{
			if (_data == null)
			{
				_data = _service.GetPrefs();
			}
			return _data;
		}
		set
		{
			_data = value;
		}
	}

	public ScreenShakeSetting shake 
	{
		get
		{
			return data.shake;
		}
		set
		{
			data.shake = value;
			_screenShake.val = value;
			_service.SetPrefs(data);
		}
	}

	/// <summary>
	/// VR and non-VR play keep separate stored camera roll values. The current VR state picks which
	/// field is read or written, while the published setting receives the value in either case.
	/// </summary>
	public ScreenShakeSetting camRoll 
	{
		get
		{
			return _vrMgr.vrActive ? data.camRoll : data.monoCamRoll;
		}
		set
		{
			if(_vrMgr.vrActive)
				data.camRoll = value;
			else
				data.monoCamRoll = value;
			_camRoll.val = value;
			_service.SetPrefs(data);
		}
	}

	public ReticleMode vrReticleMode 
	{
		get
		{
			return data.reticleMode;
		}
		set
		{
			data.reticleMode = value;
			_vrReticleMode.val = value;
			_service.SetPrefs(data);
		}
	}

	private static readonly Dictionary<VrTunnelPresetName, VrTunnelPreset> _vrTunnelPresets = new Dictionary<VrTunnelPresetName, VrTunnelPreset>
	{
		{VrTunnelPresetName.OFF,	new VrTunnelPreset(VrTunnelPresetName.OFF, VrTunnelStrength.OFF, VrTunnelMotion.ROTATION, false, true)},
		{VrTunnelPresetName.LOW,	new VrTunnelPreset(VrTunnelPresetName.LOW, VrTunnelStrength.LOW, VrTunnelMotion.ROTATION, false, true)},
		{VrTunnelPresetName.NORMAL,	new VrTunnelPreset(VrTunnelPresetName.NORMAL, VrTunnelStrength.HIGH, VrTunnelMotion.ROTATION, false, true)},
		{VrTunnelPresetName.HIGH,	new VrTunnelPreset(VrTunnelPresetName.HIGH, VrTunnelStrength.HIGH, VrTunnelMotion.ACCELERATION, true, true)},
		{VrTunnelPresetName.ULTRA,	new VrTunnelPreset(VrTunnelPresetName.ULTRA, VrTunnelStrength.HIGH, VrTunnelMotion.VELOCITY, true, false)}
	};
	/// <summary>
	/// Strength OFF always reads as OFF. Otherwise the getter returns the preset matching strength,
	/// motion, mask and grid, or NONE if none match. The five combinations are distinct, so at most
	/// one can match; for example HIGH strength, ACCELERATION motion, grid on and mask on gives
	/// HIGH.
	/// </summary>
	public VrTunnelPresetName vrTunnelPreset
	{
		get
		{
			if(vrTunnelStrength == VrTunnelStrength.OFF)
			{
				return VrTunnelPresetName.OFF;
			}

			foreach(KeyValuePair<VrTunnelPresetName, VrTunnelPreset> kvp in _vrTunnelPresets)
			{
				if(vrTunnelStrength == kvp.Value.strength && vrTunnelMotion == kvp.Value.motion && vrTunnelMask == kvp.Value.mask && vrTunnelGrid == kvp.Value.grid)
				{
					return kvp.Key;
				}
			}

			return VrTunnelPresetName.NONE;
		}
		set
		{
			// NONE has no table entry, so it is ignored. Any other preset writes four properties,
			// and each of them publishes and saves separately.
			if(value == VrTunnelPresetName.NONE)
				return;
			VrTunnelPreset p = _vrTunnelPresets[value];
			vrTunnelGrid = p.grid;
			vrTunnelMask = p.mask;
			vrTunnelMotion = p.motion;
			vrTunnelStrength = p.strength;
		}
	}

	public VrTunnelStrength vrTunnelStrength
	{
		get
		{
			return data.tunnellingMode;
		}
		set
		{
			data.tunnellingMode = value;
			_vrTunnelStrength.val = value;
			_service.SetPrefs(data);
		}
	}

	public VrTunnelMotion vrTunnelMotion 
	{
		get
		{
			return data.tunnellingMotion;
		}
		set
		{
			data.tunnellingMotion = value;
			_vrTunnelMotion.val = value;
			_service.SetPrefs(data);
		}
	}

	public bool vrTunnelMask 
	{
		get
		{
			return data.tunnelMask;
		}
		set
		{
			data.tunnelMask = value;
			_vrTunnelMask.val = value;
			_service.SetPrefs(data);
		}
	}

	public bool vrTunnelGrid 
	{
		get
		{
			return data.tunnelGrid;
		}
		set
		{
			data.tunnelGrid = value;
			_vrTunnelGrid.val = value;
			_service.SetPrefs(data);
		}
	}

	public Language language 
	{
		get
		{
			return data.language;
		}
		set
		{
			data.language = value;
			_lang.ChangeLanguage(value);
			_service.SetPrefs(data);
		}
	}

	public bool tutorial 
	{
		get
		{
			return data.tutorial;
		}
		set
		{
			data.tutorial = value;
			_tutorial.val = value;
			_service.SetPrefs(data);
		}
	}

	public string lastUpdateNews 
	{
		get
		{
			return data.lastUpdateNews;
		}
		set
		{
			// Only stored and saved; no setting is published.
			data.lastUpdateNews = value;
			_service.SetPrefs(data);
		}
	}

	public bool vrTipsOnStartup
	{
		get
		{
			return false;//never change val to true
		}
		set
		{
			// Whatever is assigned, only false is published, and nothing is stored or saved.
			_vrTips.val = false;
		}
	}

	public bool useTrackIr
	{
		get
		{
			return data.useTrackIr;
		}
		set
		{
			_trackIr.val = value;
			data.useTrackIr = value;
			_service.SetPrefs(data);
		}
	}

	public int campaignDifficulty 
	{
		get
		{
			return data.campaignDifficulty;
		}
		set
		{
			data.campaignDifficulty = value;
			_service.SetPrefs(data);
		}
	}

	#endregion

	/// <summary>
	/// Re-runs the camRoll setter with the value stored for the new mode, which publishes it and
	/// saves.
	/// </summary>
	void OnSwitchVr(bool vr)
	{
		camRoll = vr ? data.camRoll : data.monoCamRoll;
	}

	/// <summary>
	/// Runs after injection. Assigning each stored value to its own property publishes it and saves
	/// once per property. Camera roll is absent here because the VR manager injection already
	/// applies it.
	/// </summary>
	[PostConstruct]
	public void Init()
	{
		shake = data.shake;
		language = data.language;
		tutorial = data.tutorial;
		vrReticleMode = data.reticleMode;
		vrTunnelStrength = data.tunnellingMode;
		vrTunnelMotion = data.tunnellingMotion;
		vrTunnelGrid = data.tunnelGrid;
		vrTunnelMask = data.tunnelMask;
		vrTipsOnStartup = data.vrTipsOnStartup;
		useTrackIr = data.useTrackIr;
		campaignDifficulty = data.campaignDifficulty;
	}
}
