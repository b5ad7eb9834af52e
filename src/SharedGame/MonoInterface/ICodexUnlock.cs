/*
 * Describes a codex entry's visibility, category, module type and kill threshold.
 */
using UnityEngine;

public interface ICodexUnlock : IUnlockable
{
	bool visible {get;}
	UnlockCat codexType {get;}
	ModuleType moduleType {get;}
	int killsToUnlock {get;}
}
