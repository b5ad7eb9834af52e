/*
 * Serializable unlock records grouped by category and key, with per-key lists of unlock progress.
 */
using System.Collections.Generic;

[System.Serializable]
public class UnlockData {
    public Dictionary<UnlockCat, Dictionary<string, string>> unlocks = new Dictionary<UnlockCat, Dictionary<string, string>>();
    public Dictionary<string, List<string>> unlockListProgress = new Dictionary<string, List<string>>();
}
