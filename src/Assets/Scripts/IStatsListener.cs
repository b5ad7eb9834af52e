/*
 * Listener for added stats, with tags by StatCat, and level and run ends.
 */
using System.Collections.Generic;

public interface IStatsListener {
	void OnStatAdded (StatName name, float stat, PlayerID pid, Dictionary<StatCat, string> tags);
	void OnEndLevel (bool won);
	void OnEndRun (EndGameMode mode);
}
