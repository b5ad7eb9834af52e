/*
 * Keeps the controller assignment and control preferences for players ONE to FOUR. The data and
 * prefs properties each build a dictionary the first time they are accessed, reading every
 * player's entry through the base class's ReadData. Entries live under FOLDER, named "ctrl_" or
 * "pref_" followed by PlayerString. Every setter updates the cached dictionary and then writes
 * that player's entry with WriteData.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Rewired;
using Newtonsoft.Json;

public class PlayerCtrlDataServiceExt : ServiceCtrlBaseExt, IPlayerCtrlDataService
{
	private Dictionary<PlayerID, CtrlData> _data;

	private Dictionary<PlayerID, CtrlPrefs> _prefs;

	private Dictionary<PlayerID, CtrlData> data
	{
		get
		{
			if (_data == null)
			{
				_data = new Dictionary<PlayerID, CtrlData>(new PlayerIDComparer());
				_data.Add(PlayerID.ONE, ReadPlayerCtrlData(PlayerID.ONE));
				_data.Add(PlayerID.TWO, ReadPlayerCtrlData(PlayerID.TWO));
				_data.Add(PlayerID.THREE, ReadPlayerCtrlData(PlayerID.THREE));
				_data.Add(PlayerID.FOUR, ReadPlayerCtrlData(PlayerID.FOUR));
			}
			return _data;
		}
	}

	private Dictionary<PlayerID, CtrlPrefs> prefs
	{
		get
		{
			if (_prefs == null)
			{
				_prefs = new Dictionary<PlayerID, CtrlPrefs>(new PlayerIDComparer());
				_prefs.Add(PlayerID.ONE, ReadPlayerPrefData(PlayerID.ONE));
				_prefs.Add(PlayerID.TWO, ReadPlayerPrefData(PlayerID.TWO));
				_prefs.Add(PlayerID.THREE, ReadPlayerPrefData(PlayerID.THREE));
				_prefs.Add(PlayerID.FOUR, ReadPlayerPrefData(PlayerID.FOUR));
			}
			return _prefs;
		}
	}

	/// <summary>
	/// Ignores a null controller. It also skips the write when the same controller object with the
	/// same id is already assigned, so repeated calls don't rewrite storage.
	/// </summary>
	public void SetController(Controller ctrl, PlayerID pid = PlayerID.ONE)
	{
		CtrlData value = data[pid];
		if (ctrl == null || (value.ctrl == ctrl && value.ctrlID == ctrl.id))
		{
			return;
		}
		value.ctrl = ctrl;
		value.type = ctrl.type;
		value.ctrlName = ctrl.name;
		value.ctrlID = ctrl.id;
		data[pid] = value;
		SavePlayerCtrlData(value, pid);
	}

	/// <summary>
	/// Replaces the entry with a default CtrlData and saves it, clearing the stored assignment.
	/// </summary>
	public void UnsetController(PlayerID pid = PlayerID.ONE)
	{
		CtrlData value = new CtrlData();
		data[pid] = value;
		SavePlayerCtrlData(value, pid);
	}

	/// <summary>
	/// NONE and AI throw ArgumentOutOfRangeException here. Any other PlayerID with no entry makes
	/// the dictionary indexer throw KeyNotFoundException.
	/// </summary>
	public CtrlData GetControllerData(PlayerID pid = PlayerID.ONE)
	{
		if (pid == PlayerID.NONE || pid == PlayerID.AI)
		{
			throw new ArgumentOutOfRangeException("Cannot load/save control prefs for non-human players");
		}
		return data[pid];
	}

	public void SetPrefs(CtrlPrefs p, PlayerID pid = PlayerID.ONE)
	{
		prefs[pid] = p;
		SavePlayerPrefData(p, pid);
	}

	/// <summary>
	/// Unlike GetControllerData, this has no guard for NONE or AI, so those fall through to the
	/// dictionary lookup.
	/// </summary>
	public CtrlPrefs GetPrefs(PlayerID pid = PlayerID.ONE)
	{
		return prefs[pid];
	}

	private string CtrlPath(PlayerID pid = PlayerID.ONE)
	{
		return string.Format("ctrl_{0}", PlayerString(pid));
	}

	private string PrefPath(PlayerID pid = PlayerID.ONE)
	{
		return string.Format("pref_{0}", PlayerString(pid));
	}

	private CtrlData ReadPlayerCtrlData(PlayerID pid)
	{
		return ReadData<CtrlData>(FOLDER, CtrlPath(pid));
	}

	private void SavePlayerCtrlData(CtrlData ctrl, PlayerID pid)
	{
		WriteData(ctrl, FOLDER, CtrlPath(pid));
	}

	private CtrlPrefs ReadPlayerPrefData(PlayerID pid)
	{
		return ReadData<CtrlPrefs>(FOLDER, PrefPath(pid));
	}

	private void SavePlayerPrefData(CtrlPrefs prefs, PlayerID pid)
	{
		WriteData(prefs, FOLDER, PrefPath(pid));
	}
}
