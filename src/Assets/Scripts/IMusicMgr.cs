/// <summary>
/// Music contract: biome and corridor state, play by biome or track name, enemy alert count.
/// </summary>
public interface IMusicMgr {
	Biome biome { get; set; }
	bool inCorridor { get; set; }
	void Play (Biome b);
	void Play (string track);
    void AddAlertEnemy(int count);
	int enemiesAlert { get; }
}
