/*
 * Holds one pool entry loaded through Newtonsoft: its name, guid, type, selection weight,
 * difficulty bounds and quantity range. The private fields carry defaults that stay in place when
 * the JSON leaves them out. The read-only properties expose those fields but are marked to be
 * ignored, so they are not serialized a second time.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class SL0PoolData<TEnum> where TEnum : struct
{
    [JsonProperty]
    private int _weight = 1;

    [JsonProperty]
    private int _minDifficulty = -1;

    [JsonProperty]
    private int _maxDifficulty = -1;

    [JsonProperty]
    private int _min = 1;

    [JsonProperty]
    private int _max = 1;

    [JsonProperty]
    public string name { get; private set; }

    [JsonProperty]
    public string guid { get; private set; }
    
    [JsonProperty]
    public TEnum type { get; private set; }
    
    [JsonIgnore]
    public int weight
    {
        get
        {
            return _weight;
        }
    }

    [JsonIgnore]
    public int minDifficulty
    {
        get
        {
            return _minDifficulty;
        }
    }

    [JsonIgnore]
    public int maxDifficulty
    {
        get
        {
            return _maxDifficulty;
        }
    }

    [JsonIgnore]
    public int num
    {
        get
        {
            // The int overload of Range excludes its upper bound, so adding one makes _max
            // inclusive. With the defaults 1 and 1 it returns 1, and each read rolls a new value.
            return UnityEngine.Random.Range(_min, _max + 1);
        }
    }
}
