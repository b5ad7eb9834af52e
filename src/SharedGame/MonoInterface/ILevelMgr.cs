/*
 * Reports level names and numbers, difficulty and GameMode, and stores spawn data per player. It
 * also computes perks earned and perk bounds from nanite totals.
 */
using System.Collections.Generic;

public interface ILevelMgr
{
    string introLevel {get;}
    string firstLevel {get;}
    string nextLevel {get;}
	int nextLevelNum {get;}
    bool endLevel {get;}
    int currentLevel {get;}
    int missions {get;}
    int difficulty {get;}
    int maxDifficulty {get;}
	GameMode mode {get;}
    PlayerSpawnData GetPlayerSpawnData (PlayerID pid = PlayerID.ONE);
    void SetPlayerSpawnData (Dictionary<PlayerID, PlayerSpawnData> playerData);
	void SetPlayerSaved (PlayerID pid = PlayerID.ONE);
    int PerksEarned (int levelNanites, int totalNanites);
    /// <summary>
    /// Both bounds come back through out parameters rather than as a return value.
    /// </summary>
    void PerkBounds (int totalNanites, out int prevBound, out int nextBound);
	string GetLevel (int l);
    void Clear ();
}
