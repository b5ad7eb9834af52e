/*
 * Sets a Steam achievement and triggers a stats update, doing nothing when Steam isn't
 * initialized.
 */
using UnityEngine;
using Steamworks;

public class SteamAchievementMgr : IAchievementMgr {
	
	[Inject]
	public ISteamHelper _steamHelper {get; set;}
	
	public void SetAchievement(string cheevo) {
		if(SteamManager.Initialized) {
			SteamUserStats.SetAchievement(cheevo);
			_steamHelper.OnStatsUpdated(true);
		}
	}
}
