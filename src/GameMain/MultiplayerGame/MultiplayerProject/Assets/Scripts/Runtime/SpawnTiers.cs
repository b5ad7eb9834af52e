// Room-score bands of the level generator: which mob pool (BiomeSettings.mobTiers) or loot pool (SUBGEN2Config.pickupTiers) a room uses.
[System.Serializable]
public class MobSpawnTier
{
    public float minScore;
    public float maxScore;
    public MobPoolName mobPool;
}

[System.Serializable]
public class PickupSpawnTier
{
    public float minScore;
    public float maxScore;
    public DropPoolName dropPool;
}
