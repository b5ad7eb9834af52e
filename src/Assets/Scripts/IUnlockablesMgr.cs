/*
 * Base for managers with unlockables: read-only list, lookup by guid, and evaluation against
 * stats.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public interface IUnlockablesMgr {
	ReadOnlyCollection<IUnlockable> unlockables { get; }
	IUnlockable GetUnlockable (string guid);
	ReadOnlyCollection<IUnlockable> EvalMiscUnlocks (Dictionary<StatName, StatNameData> stats);
}
