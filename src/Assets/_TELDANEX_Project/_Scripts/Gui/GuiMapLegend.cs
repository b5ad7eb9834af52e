/*
 * Shows one player's map legend: hints for the zoom and move controls, icons for the door keys
 * picked up, and a line naming the current level. SetupInput makes the item input toggle the
 * legend, but only while mapOpen is true. SetupPlayer records the player, hides all three key
 * icons, listens for key pickups and then calls OnActivateMap to fill in the text. OnActivateMap
 * rewrites the hints only when the player's zoom setting differs from the last value seen.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.injector.api;
using strange.extensions.mediation.impl;
using TELDANEX;
using System.Collections.Generic;

public class GuiMapLegend : View
{
	const string LEVEL_FMT = "{0}::{1}::{2}";
	/// <summary>
	/// Starts false, so if the setting is also false on the first call the hint labels keep their
	/// editor text until the setting turns true.
	/// </summary>
	bool _lastMapZoom = false;
	[Inject(SInput.bMAP_ZOOM)]
	public ISetting<Dictionary<PlayerID, bool>> _mapZoom { get; set; }

	[Inject]
	public ILevelMgr _levelMgr { get; set; }

	[Inject]
	public IInjectionBinder _injectionBinder { get; set; }

	IInputReader _input;
	PlayerID _playerID;

	public bool mapOpen;

	[SerializeField]
	GameObject _legend;
	[SerializeField]
	LangText _zoomCtrls;
	[SerializeField]
	LangText _moveCtrls;
	[SerializeField]
	Image _blueKey;
	[SerializeField]
	Image _yellowKey;
	[SerializeField]
	Image _redKey;
	[SerializeField]
	Text _levelString;
	bool _levelStringSet;

	public void SetupInput(IInputReader input)
	{
		_input = input;
		_input.onItem.AddListener(OnToggleLegend);
	}

	public void SetupPlayer(IPlayer_Mediator p)
	{
		_playerID = p.playerID;
		_blueKey.enabled = false;
		_redKey.enabled = false;
		_yellowKey.enabled = false;

		p.onPickupKey.AddListener(OnKey);
		OnActivateMap();
	}

	public void OnActivateMap()
	{
		// Skipped before SetupPlayer has set a player ID, but the level string below is still
		// written.
		if (_mapZoom != null && _playerID != PlayerID.NONE)
		{
			if (_mapZoom.val[_playerID] != _lastMapZoom)
			{
				_lastMapZoom = _mapZoom.val[_playerID];
				if (_lastMapZoom)
				{
					_zoomCtrls.Set(LangObjs.MAP, "zoom_axis", new string[] { "[MoveZ]" });
					_moveCtrls.Set(LangObjs.MAP, "move_fire", new string[] { "[Fire1]", "[Fire2]" });
				}
				else
				{
					_zoomCtrls.Set(LangObjs.MAP, "zoom_fire", new string[] { "[Fire1]", "[Fire2]" });
					_moveCtrls.Set(LangObjs.MAP, "move_axis", new string[] { "[MoveZ]" });
				}
			}
		}

		if (!_levelStringSet)
		{
			// The current level, its GetLevel result and the subgen seed, joined by "::"; the flag
			// makes this happen on the first call only.
			_levelString.text = string.Format(LEVEL_FMT, _levelMgr.currentLevel.ToString(), _levelMgr.GetLevel(_levelMgr.currentLevel), SL0Wrapper.subgenSeed.ToString());
			_levelStringSet = true;
		}
	}

	void OnToggleLegend(InputEvent evt)
	{
		if (mapOpen)
		{
			_legend.SetActive(!_legend.activeSelf);
		}
	}

	void OnKey(DoorKey key, Transform t)
	{
		// Icons are only ever enabled here, so a key stays shown once picked up.
		switch (key.colour)
		{
			case DoorKeyColour.BLUE:
				_blueKey.enabled = true;
				break;
			case DoorKeyColour.YELLOW:
				_yellowKey.enabled = true;
				break;
			case DoorKeyColour.RED:
				_redKey.enabled = true;
				break;
		}
	}
}
