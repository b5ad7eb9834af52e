/*
 * Perk manager contract extending IUnlockablesMgr: listing, random picks for a player, spawning by
 * perkID, applying and counting copies, and unlocks.
 */
using UnityEngine;
using System.Collections.Generic;


public interface IPerkMgr : IUnlockablesMgr {
	List<IPerk> GetPerks ();
	List<IPerk> GetRndPerks (int count, int level, IPlayer_Mediator player);
	IPerk GetRndMiniPerk (IPlayer_Mediator player);
	bool IsPerkMini (string perkID);
	bool IsPerkVisible (string perkID);
	GameObject Spawn (string perkID);
	void OnApplyPerk (string perkID, IPlayer_Mediator player);
	int CurrentCopies (string perkID, IPlayer_Mediator player);
	bool IsUnlocked (string perkID);
	/// <summary>
	/// IsUnlocked has overloads for a perkID string and an IPerk.
	/// </summary>
	bool IsUnlocked (IPerk p);	
	void Unlock (string perkID);
}
