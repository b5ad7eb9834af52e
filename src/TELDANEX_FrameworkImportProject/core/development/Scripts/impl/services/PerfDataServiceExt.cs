/*
 * Stores graphics settings in two files, one for VR and one for desktop, and picks the file by the
 * VR manager's current state on every read and write. If the VR file is absent it is created with
 * VR defaults. Each VR switch reloads the matching file and broadcasts it.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class PerfDataServiceExt:ServiceSettingsBaseExt,IPerfDataService
{
	[Inject]
	public IVRManager _vrMgr{ get; set;}

	private PerfData _dat;
	private PerfData dat
	{
		get
		{
			if (_dat == null)
			{
				_dat = ReadData<PerfData>(FOLDER, file);
			}
			return _dat;
		}
		set
		{
			_dat = value;
		}
	}

	private const string FILE = "system";
	private const string FILE_VR = "systemVR";

	private string file
	{
		get
		{
			return _vrMgr.vrActive ? FILE_VR : FILE;
		}
	}
	
	/// <summary>
	/// Caches and writes only; no change signal is sent here.
	/// </summary>
	public void SetPerfSettings(PerfData data)
	{
		dat = data;
		WriteData<PerfData>(dat,FOLDER, file);
	}

	public PerfData GetPerfSettings()
	{
		return dat;
	}

	#region implementation
	
	private Signal<PerfData> _onDataChanged = new Signal<PerfData>();
	public Signal<PerfData> onDataChanged
	{
		get
		{
			return _onDataChanged;
		}
	}

	#endregion

	[PostConstruct]
	public void Init()
	{
		if (!Exists(FOLDER,FILE_VR))
		{
			WriteData<PerfData>(new PerfData(true),FOLDER, FILE_VR);
		}

		_vrMgr.onVrActivate.AddListener(OnVrActivate);
		OnVrActivate(_vrMgr.vrActive);
	}

	private void OnVrActivate(bool active)
	{
		_dat = ReadData<PerfData>(FOLDER, file);
		onDataChanged.Dispatch(dat);
	}
}
