/*
 * Keys a generic pool by chassis type, with each entry adding a subpool flag and an instance cap
 * read from JSON.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class MobPool : SL0Pool<ChassisType, MobPoolData>
{
}

public class MobPoolData : SL0PoolData<ChassisType>
{
    [JsonProperty]
    public bool subpool { get; private set; }

    [JsonProperty]
    public int maxInstances { get; private set; }
}
