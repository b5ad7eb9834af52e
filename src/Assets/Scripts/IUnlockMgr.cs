/*
 * Unlock manager contract: evaluate global or level unlocks, read unlocked items per UnlockCat as
 * read-only lists, and check unlock and availability by category and guid.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public interface IUnlockMgr {
	List<IUnlockable> EvalGlobalUnlocks ();
	List<IUnlockable> EvalLevelUnlocks (bool won);
	ReadOnlyCollection<IUnlockable> GetUnlocked (UnlockCat cat);
	bool Unlock (IUnlockable iul);
	bool IsUnlocked (UnlockCat cat, string guid);
	bool IsDropUnlocked (string name);
	bool IsAvailable (UnlockCat cat, string guid);
	bool IsAvailable (IUnlockable iul);
}
