/*
 * Extends the unlockables manager with codex spawning and visibility by guid, plus per-category
 * unlock lists.
 */
using UnityEngine;
using System.Collections.ObjectModel;
using strange.extensions.signal.impl;
using strange.extensions.injector.api;


public interface ICodexMgr : IUnlockablesMgr
{
	GameObject Spawn(string guid);
	bool IsVisible (string guid);
	ReadOnlyCollection<ICodexUnlock> GetUnlockables(UnlockCat cat);
}
