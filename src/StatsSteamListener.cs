/*
 * Pushes matched stat events to Steam by adding their value onto the current Steam stat, with
 * specs read from the SteamStats resource. Ending a level or run calls the helper's OnStatsUpdated
 * with true; a matched stat event calls it with false.
 */
using UnityEngine;

using System.Collections.Generic;
using Steamworks;


public class StatsSteamListener : StatsListenerBase {

	[Inject]
	public ISteamHelper _steamHelper { get; set; }

	public StatsSteamListener() {

	}

	protected override string LISTFILE {
		get {
			return "SteamStats";
		}
	}

	public override void OnEndLevel(bool won) {
		base.OnEndLevel(won);
		_steamHelper.OnStatsUpdated(true);
	}

	public override void OnEndRun(EndGameMode mode) {
		base.OnEndRun(mode);
		_steamHelper.OnStatsUpdated(true);
	}

	public override void OnStatAdded(StatName name, float stat, PlayerID pid, Dictionary<StatCat, string> tags) {
		base.OnStatAdded(name, stat, pid, tags);
		// The && short-circuits, so no spec is processed while Steam isn't initialized.
		if(SteamManager.Initialized && Query(name, tags, stat)) {
			_steamHelper.OnStatsUpdated(false);
		}
	}

	protected override void ProcessQueryResult(string key, StatPushSpec.ServiceStatType type, float stat) {
		switch(type) {
		case StatPushSpec.ServiceStatType.INT:
			int outStatInt = 0;
			// Read, add, write: the stat is truncated to int first, so 2.7 added to a stored 10
			// sets 12. If either call fails, a warning is logged and no further step runs.
			if(SteamUserStats.GetStat(key, out outStatInt)) {
				if(!SteamUserStats.SetStat(key, (int)stat + outStatInt)) { Debug.LogWarning("Steam SetStat("+key+") failed."); }
			} else { Debug.LogWarning("Steam GetStat("+key+") failed."); }
			break;
		case StatPushSpec.ServiceStatType.FLOAT:
			float outStatFloat = 0f;
			if(SteamUserStats.GetStat(key, out outStatFloat)) {
				if(!SteamUserStats.SetStat(key, stat + outStatFloat)) { Debug.LogWarning("Steam SetStat("+key+") failed."); }
			} else { Debug.LogWarning("Steam GetStat("+key+") failed."); }
			break;
		case StatPushSpec.ServiceStatType.AVG:
			break;
		}
	}

}
