/*
 * Player manager contract combining unlockables, actor and chassis managers, with spawning by
 * SaveMode and run lifecycle callbacks.
 */
using UnityEngine;

public interface IPlayerManager : IUnlockablesMgr, IActorManager, IChassisManager {
	int levelToLoad { get; }
	int difficulty { get; }
    void Load (IActor_Mediator med);
	GameObject Spawn (SaveMode mode, string modelName = null, bool wipe = false);	
	void OnQuit (bool save);
	void OnDie ();	
	void OnNewGame ();	
	void OnWinRun ();
}
