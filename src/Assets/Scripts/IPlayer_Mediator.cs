/*
 * Player mediator contract: a chassis mediator that can pick things up, adding perk selection,
 * stats and end screens, missions and teleport map control.
 */
using UnityEngine;
using System;

public interface IPlayer_Mediator : IChassis_Mediator, IActor_Mediator, IPickerUp {
	void PostGenerate ();
	void PickUp (TextLog log);
	/// <summary>
	/// Callbacks default to null and closeOnDone to true.
	/// </summary>
	void SelectPerks (bool endOfLevel = false, Action<IPlayer_Mediator> onDone = null, bool closeOnDone = true) ;
	void ShowLevelStats (Action<IPlayer_Mediator> onDone = null, bool closeOnDone = true, bool won = false);
	void ShowEndLevelScreen (EndGameMode endMode, Action onDone = null, DamageEvent killData = null);
	void IncrementMission();
	void OpenTeleportMap (Action<MapCam> onMapReady);
	void CloseTeleportMap ();
	void OnTeleport();
	void PostTeleport ();
}
