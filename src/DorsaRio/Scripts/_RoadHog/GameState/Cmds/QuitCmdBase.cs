/*
 * Shared quit bookkeeping: stats always save, and a forfeit from inside a level either ends the
 * run or keeps it.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class QuitCmdBase : Command
{
	[Inject]
	public bool forfeit { get; set; }

	[Inject(SDifficulty.bALLOW_SAVE_ANYWHERE)]
    public ISetting<bool> _allowSave { get; set; }

	[Inject]
	public ILevelMgr _levelMgr { get; set; }

	[Inject]
	public IStatsMgr _statsMgr { get; set; }

	[Inject]
	public IPlayerManager _plyrMgr { get; set; }

	public override void Execute()
	{
		_statsMgr.ForceSaveStats();

		if(_levelMgr.currentLevel >= 0 && forfeit)
		{
			// Example: a forfeit in level 2 with save-anywhere on calls OnQuit(true). The same
			// forfeit at level 0, or with saving off, closes the run as a forfeit.
			if(!_allowSave.val || _levelMgr.currentLevel == 0)
			{
				_statsMgr.OnLevelEnd(false);
				_statsMgr.OnRunEnd(EndGameMode.FORFEIT);

				
				_plyrMgr.OnQuit(false);
			}	
			else
			{
				_plyrMgr.OnQuit(true);
			}						
		}
	}
}
