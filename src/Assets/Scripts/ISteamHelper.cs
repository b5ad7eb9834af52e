/*
 * Single call taking a pushNow flag that defaults to false.
 */
using strange.extensions.signal.impl;

public interface ISteamHelper {
	void OnStatsUpdated (bool pushNow = false);
}
