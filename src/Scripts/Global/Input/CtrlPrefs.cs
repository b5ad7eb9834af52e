/*
 * Holds one player's control preferences in a form that Newtonsoft.Json can save and load. The
 * public fields are written under their own names. Each underscore field carries [JsonProperty]
 * while its wrapping property carries [JsonIgnore], so every such value is stored once, under the
 * underscore name. The constructor sets the defaults that a fresh object starts with.
 */
using Newtonsoft.Json;
using UnityEngine;

public class CtrlPrefs
{
	public bool mInverted;

	public bool mSmoothed;

	public bool cInverted;

	[JsonProperty]
	private bool _mapZoom;

	public string kLayoutName;

	public string mLayoutName;

	public string cLayoutName;

	public bool customCtrlMap;

	public HudWeaponsLayout hudLayout;

	[JsonProperty]
	private float _mSensitivity = 1f;

	[JsonProperty]
	private float _mAccel = 0.5f;

	[JsonProperty]
	private float _mSmoothTime = 0.2f;

	[JsonProperty]
	private float _cSensitivityMove = 1f;

	[JsonProperty]
	private float _cSensitivityAim = 1f;

	[JsonProperty]
	private bool _autolevel = true;

	[JsonProperty]
	private bool _snapRoll = true;

	[JsonProperty]
	private bool _autoSwitchPrompts = true;

	[JsonIgnore]
	public float mSensitivity
	{
		get
		{
			return _mSensitivity;
		}
		set
		{
			_mSensitivity = value;
		}
	}

	[JsonIgnore]
	public float mAccel
	{
		get
		{
			return _mAccel;
		}
		set
		{
			_mAccel = value;
		}
	}

	[JsonIgnore]
	public float mSmoothTime
	{
		get
		{
			return _mSmoothTime;
		}
		set
		{
			_mSmoothTime = value;
		}
	}

	[JsonIgnore]
	public float cSensitivityMove
	{
		get
		{
			return _cSensitivityMove;
		}
		set
		{
			_cSensitivityMove = value;
		}
	}

	/// <summary>
	/// Aim sensitivity is stored as a magnitude and always read back as zero or negative. For
	/// example, setting 2 or -2 stores 2, and the getter returns -2.
	/// </summary>
	[JsonIgnore]
	public float cSensitivityAim
	{
		get
		{
			return 0f - Mathf.Abs(_cSensitivityAim);
		}
		set
		{
			_cSensitivityAim = Mathf.Abs(value);
		}
	}

	[JsonIgnore]
	public bool autolevel
	{
		get
		{
			return _autolevel;
		}
		set
		{
			_autolevel = value;
		}
	}

	[JsonIgnore]
	public bool snapRoll
	{
		get
		{
			return _snapRoll;
		}
		set
		{
			_snapRoll = value;
		}
	}

	[JsonIgnore]
	public bool mapZoom
	{
		get
		{
			return _mapZoom;
		}
		set
		{
			_mapZoom = value;
		}
	}

	[JsonIgnore]
	public bool autoSwitchPrompts
	{
		get
		{
			return _autoSwitchPrompts;
		}
		set
		{
			_autoSwitchPrompts = value;
		}
	}

	/// <summary>
	/// mAccel, autolevel, snapRoll and autoSwitchPrompts keep their field initializer values. The
	/// layout names, customCtrlMap and hudLayout stay at their type defaults.
	/// </summary>
	public CtrlPrefs()
	{
		mInverted = false;
		mSmoothed = true;
		mSmoothTime = 0.2f;
		mSensitivity = 1f;
		cInverted = false;
		cSensitivityAim = 1f;
		cSensitivityMove = 1f;
		mapZoom = false;
	}
}
