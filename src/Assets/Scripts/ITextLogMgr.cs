/*
 * Text log unlockables manager: fetch a log, also by index, and record pickups.
 */
using UnityEngine;

public interface ITextLogMgr : IUnlockablesMgr {
	TextLog GetLog ();
	TextLog GetLog (int i);
	void OnPickup (TextLog log);
	bool allLogsFound { get; }
}
