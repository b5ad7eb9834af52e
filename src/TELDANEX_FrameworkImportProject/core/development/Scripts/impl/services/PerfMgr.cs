/*
 * Applies and persists graphics settings. Each property reads from a PerfData cached from the perf
 * data service. Setters update that data, push the value to Unity's QualitySettings or Screen or
 * to an injected setting writer, then save through the service. When the service broadcasts new
 * data, as on a VR switch, the cache is replaced and ApplyAll runs every setter again. VR state
 * and quality level limit volumetrics and anti-aliasing.
 */
using UnityEngine;
using UnityEngine.Rendering;
using strange.extensions.signal.impl;

public class PerfMgr : IPerfMgr
{
	#region dependencies

	IPerfDataService __service;
	/// <summary>
	/// Subscribing inside the injection setter means new data from the service is applied from the
	/// moment of injection.
	/// </summary>
	[Inject]
	public IPerfDataService _service{ 
		get
		{
			return __service;
		}	
		set
		{
			__service = value;
			__service.onDataChanged.AddListener(OnPerfDataChanged);
		}
	}

	[Inject]
	public IVRManager _vrMgr { get; set;}

	[Inject(SPerf.eVOLUMETRIC)]
	public ISettingWriter<VolumetricMode> _volumetric{ get; set;}

	[Inject(SPerf.bLOW_QUALITY_VOLUMETRICS)]
	public ISettingWriter<bool> _lowQualityVolumetric{ get; set;}

	[Inject(SPerf.eANTIALIASING)]
	public ISettingWriter<AntialiasingMode> _aa{ get; set;}

	[Inject]
	public ISettingWriter<MSAAMode> _msaa { get; set; }

	[Inject(SPerf.fDRAW_DISTANCE)]
	public ISettingWriter<float> _drawDistance{ get; set;}

	[Inject(SPerf.bBLOOM)]
	public ISettingWriter<bool> _bloom{ get; set;}

	[Inject(SPerf.bVERTEX_LIT)]
	public ISettingWriter<bool> _vertexLit{ get; set;}

	[Inject(SPerf.fFOV)]
	public ISettingWriter<float> _fov{ get; set;}

	[Inject(SPerf.fVR_RENDER_SCALE)]
	public ISettingWriter<float> _vrRenderScale{ get; set;}

	[Inject(SPerf.eLIGHTMODE)]
	public ISettingWriter<LightMode> _lightMode{ get; set;}

	[Inject(SPerf.eBLOOM_MODE)]
	public ISettingWriter<BloomMode> _bloomMode{ get; set;}

	#endregion dependencies

	private Signal<Resolution,bool> _onChangeRes = new Signal<Resolution, bool>();
	public Signal<Resolution,bool> onChangeRes
	{
		get
		{
			return _onChangeRes;
		}
	}

	#region implementation

	const BloomMode CONSOLE_BLOOM = BloomMode.HIGH;
	const AntialiasingMode CONSOLE_AA = AntialiasingMode.FXAA;
	const MSAAMode CONSOLE_MSAA = MSAAMode.X2;
	const LightMode CONSOLE_LIGHTMODE = LightMode.LOW;
	const float CONSOLE_DRAWDISTANCE = 200f;

	PerfData _data;

	PerfData data
	{
		get
		{
			if (_data == null)
			{
				_data = _service.GetPerfSettings();
			}
			return _data;
		}
	}

	/// <summary>
	/// False when the active quality level is named noaa or the VR manager reports no AA support.
	/// </summary>
	public bool aaSupported
	{
		get
		{
			if (QualitySettings.names[QualitySettings.GetQualityLevel()] == "noaa")
			{
				Debug.Log("NOAA");
			}
			return QualitySettings.names[QualitySettings.GetQualityLevel()] != "noaa" && _vrMgr.aaSupported;
		}
 	}

	public VolumetricMode volumetricLights 
	{
		get
		{
			return _vrMgr.vrActive ? VolumetricMode.OFF : data.volumetrics;
		}
		set
		{
			// In VR only the published value changes; the stored choice is kept and nothing is
			// saved.
			if(_vrMgr.vrActive)
			{	// volumetrics are forced off in VR
				_volumetric.val = VolumetricMode.OFF;
				return;
			}
			data.volumetrics = value;
			_volumetric.val = data.volumetrics;
			_service.SetPerfSettings(data);
		}
	}

	public AntialiasingMode antialiasing 
	{
		get
		{
			return _vrMgr.EnforceAllowedPostAA(data.antialiasing);
		}
		set
		{
			// Reads and writes both pass through the VR manager's EnforceAllowedPostAA, so the
			// stored value is the enforced one.
			data.antialiasing = _vrMgr.EnforceAllowedPostAA(value);
			_aa.val = data.antialiasing;
			_service.SetPerfSettings(data);
		}
	}

	public MSAAMode guiAntialiasing
	{
		get
		{
			return aaSupported ? data.guiAntialiasing : MSAAMode.X1;
		}
		set
		{
			// When AA is unsupported, the stored value becomes X1 with no save. Otherwise the
			// enum's numeric value goes straight to QualitySettings.antiAliasing.
			if(!aaSupported)
			{	// if AA is disabled no antialiasing
				data.guiAntialiasing = MSAAMode.X1;
				QualitySettings.antiAliasing = 1; // turn off anti aliasing
				_msaa.val = MSAAMode.X1;
			}
			else
			{
				data.guiAntialiasing = value;
				QualitySettings.antiAliasing = (int)value;
				_msaa.val = value;
				_service.SetPerfSettings(data);
			}
		}
	}

	public Resolution resolution
	{
		get
		{
			return data.resolution;
		}
		set
		{
			data.resolution = value;
			SetRes();
			_service.SetPerfSettings(data);
		}
	}

	public Resolution[] resolutions
	{
		get
		{
			return Screen.resolutions;
		}
	}

	public bool fullscreen
	{
		get
		{
			return data.fullscreen;
		}
		set
		{
			data.fullscreen = value;
			// SetRes runs only when the window mode actually differs.
			if(Screen.fullScreen != data.fullscreen)
			{
				SetRes();
			}
			_service.SetPerfSettings(data);
		}
	}

	public bool vsync
	{
		get
		{
			return data.vsync;
		}
		set
		{
			data.vsync = value;
			bool checkd = data.vsync;
			// One vertical blank per frame when vsync is on, none when it is off.
			QualitySettings.vSyncCount = checkd ? 1 : 0;
			_service.SetPerfSettings(data);
		}
	}

	public int lights
	{
		get
		{
			return data.lights;
		}
		set
		{
			data.lights = value;
			QualitySettings.pixelLightCount = value;
			_service.SetPerfSettings(data);
		}
	}

	public LightMode lightMode 
	{
		get
		{
			return data.lightMode;
		}
		set
		{
			data.lightMode = value;
			_lightMode.val = data.lightMode;
			_service.SetPerfSettings(data);
		}
	}

	public BloomMode bloomMode
	{
		get
		{
			return data.bloomMode;
		}
		set
		{
			data.bloomMode = value;
			_bloomMode.val = data.bloomMode;
			_service.SetPerfSettings(data);
		}
	}

	public float drawDistance
	{
		get
		{
			return data.drawDistance;
		}
		set
		{
			data.drawDistance = value;
			_drawDistance.val = value;
			_service.SetPerfSettings(data);
		}
	}

	/// <summary>
	/// Fixed values: bloom always reads true and vertexLit always reads false, and assignments to
	/// either are ignored.
	/// </summary>
	public bool bloom
	{
		get
		{
			return true;
		}
		set
		{
		}
	}
	public bool vertexLit
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	public float fov
	{
		get
		{
			return data.fov;
		}
		set
		{
			data.fov = value;
			_fov.val = value;
			_service.SetPerfSettings(data);
		}
	}

	public float vrRenderScale
	{
		get
		{
			return data.vrRenderScale;
		}
		set
		{
			data.vrRenderScale = value;
			_vrRenderScale.val = value;
			_service.SetPerfSettings(data);
		}
	}

	#endregion

	[PostConstruct]
	public void Init()
	{
		ApplyAll();
	}

	/// <summary>
	/// Each setter republishes and saves, so this writes the data back to the service once per
	/// property. SetPerfSettings sends no change signal, so re-applying after OnPerfDataChanged
	/// does not loop.
	/// </summary>
	public void ApplyAll()
	{
		volumetricLights = data.volumetrics;
		antialiasing = data.antialiasing;
		fullscreen = data.fullscreen;
		resolution = data.resolution;
		vsync = data.vsync;
		guiAntialiasing = data.guiAntialiasing;
		lights = data.lights;
		lightMode = data.lightMode;
		bloomMode = data.bloomMode;
		drawDistance = data.drawDistance;
		fov = data.fov;
		vrRenderScale = data.vrRenderScale;
	}

	void OnPerfDataChanged(PerfData pd)
	{
		_data = pd;
		ApplyAll();
	}

	/// <summary>
	/// If the display lists the stored width and height, that resolution is applied. Otherwise the
	/// last listed entry is assigned through the resolution setter, which calls SetRes again.
	/// Example: stored 1000x700 is not listed and the last entry is 1920x1080; the inner call
	/// applies 1920x1080 and dispatches, then this call dispatches again, so onChangeRes fires
	/// twice.
	/// </summary>
	private void SetRes()
	{
		bool hasResolution = false;
		foreach(Resolution res in resolutions)
		{
			if(res.width == data.resolution.width && res.height == data.resolution.height)
			{
				hasResolution = true;
				break;
			}
		}
		if(!hasResolution)
		{
			resolution = resolutions[resolutions.Length - 1];  // initialize to higher resolutions
		}
		else
		{
			Screen.SetResolution(data.resolution.width, data.resolution.height, data.fullscreen);
		}
		onChangeRes.Dispatch(data.resolution,data.fullscreen);
	}
}
