/*
 * Ship menu contract: setup calls for input, player, cameras and rebinding menu, and open and
 * close calls for perks, stats, end screen, logs and teleport map.
 */
using System;
using UnityEngine;

public interface IShipMenuMgr {
	GameObject gameObject { get; }
	void SetupInput (IInputReader input);
	void SetupPlayer (IPlayer_Mediator chassis, IInventory inventory);
	void SetupCamera (Camera mono, Camera stereo);	
	void SetupRebindingMenu (TELDANEX.RebindingMenu rbm);
	/// <summary>
	/// perks and nanites default to -1; callbacks default to null and closeOnDone to true.
	/// </summary>
	void OpenPerksMenu (int choices, 
		int perks = -1, int nanites = -1,
		Action<IPlayer_Mediator> onDone = null, bool closeOnDone = true);
	void OpenLevelStats (Action<IPlayer_Mediator> onDone = null, bool closeOnDone = true, bool won = false);
	void OpenEndRunScreen (EndGameMode endMode, Action onDone = null, DamageEvent killData = null);
	void OpenLog (TextLog log);
	void CloseAll ();
	void OpenTeleportMap (Action<MapCam> onMapReady);
	void CloseTeleportMap ();
	void PostTeleport();
}
