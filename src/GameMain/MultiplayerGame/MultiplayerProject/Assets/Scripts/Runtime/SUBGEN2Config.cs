using System;
using UnityEngine;

[Serializable]
public class SUBGEN2Config : ISerializationCallbackReceiver
{
    [Header("OBSOLETE")]
    public AnimationCurve densityVsScore;

    [Header("Main")]
    public string seed = string.Empty;
    public bool randomizeSeed = true;

    public float worldScale = 1.0f;

	// maximum number of iterations trying to generate the SUBGEN2
	public int maxIterations = 10;

    // maximum number of iterations trying to connect subsubgens outside of the generation algorithm
    public int usedRoomCheckIterations = 20;

    public CollisionCheckMethod collisionCheckMethod;

    // the minimum number of mobs that can spawn in a single room
    public int minNumSpawnsPerRoom;

    public Teleporter teleporterPrefab;

    [Header("Pathnodes")]
    // size of the grid to probe in, in units
    public float pathnodeGridSize = 10;

    // size of the pathnodes, in chunks
    public float pathnodeSize = 1f;

    // max size of distance to link
    public float pathnodeLinkSize = 4;

    // number of pathnodes in a subgen before reducing density
    public int pathnodesBeforeReduce = 350;

    // reduction factor
    public float pathnodeReduceFactor = 0.25f;

    [Header("Spawning")]
    // density minimum/maximum values (per square metre)
    public float spawnDensityMin = 0.04f;
    public float spawnDensityMax = 0.05f;

    public float GetSpawnDensity(float roomScore)
    {
        return 1.0f - Mathf.Pow(1.0f - roomScore, densityPower);
    }

    // override mob spawn set for testing
    public string mobTestOverride = string.Empty;

    // the maximum number of mobs that can spawn in a single room
    public int maxNumSpawnsPerRoom = 12;

    // min/max types of mobs that can spawn in a room, currently...
    public int minNumMobTypesPerRoom = 1;
    public int maxNumMobTypesPerRoom = 4;

    // power to raise the density to, higher singificantly changes closeness to average between factors
    [Range(0.5f, 2.0f)]
    public float densityPower = 1.0f;

    // how much of an influence world factor flatness should have
    // 0 = spawn chances equal between rooms
    // 1 = spawn chances linear determined by world factor
    [Range(0.0f, 1.0f)]
    public float worldFactorFlatnessInfluence = 1.0f;

    // size of the sphere used to check for colliders in a room before spawning a mob
    public float spawnCheckSphereRadius = 2.0f;
    public int spawnCheckSphereIterations = 10;

    [Header("Pickups")]
    // reweights loot drops. 0 uses regular weights, 1 is completely flat, -1 squares all weights
    [Tooltip("Reweights loot drops. 0 uses regular weights, 1 is completely flat, -1 squares all weights")]
    public float dropFlatness;

    // size of the sphere used to check for colliders in a room before spawning a pickup
    public float pickupCheckSphereRadius = 5.0f;
    public int pickupCheckSphereIterations = 10;

    public PickupSpawnTier[] pickupTiers;

    public float pickupRoomChance = 1.0f;

    [Header("Text Logs")]
    public float textLogChance = 1.0f;
    public int maxTextLogIterations = 10;

    [Header("Zones")]

    // number of zones to create
    public int numZones = 3;

    // maximum number of rooms per zone
    public int maxRoomsPerZone = 3;

    // minimum progress along the critical path in critical path zones
    public float minimumZoneCriticalPathProgress = 0.4f;

    // min critical path zones that are locked
    public int minLockedCriticalPathZones = 1;

    // max critical path zones that are locked
    public int maxLockedCriticalPathZones = 1;

    // the ideal distance of the first key room from the start room
    public int idealFirstKeyDistance = 4;

    // ideal distance from lock zones
    public int idealZoneDistance = 4;

    [Header("Start and End Rooms")]
    public GameObject[] tutorialRooms;

    public GameObject[] startRooms;
    [HideInInspector][SerializeField]
    private string[] _tutorialRoomPaths;
    [HideInInspector][SerializeField]
    private string[] _startRoomPaths;

    public GameObject[] endRooms;
    [SerializeField][HideInInspector]
    private string[] _endRoomPaths;

    [Header("Event Rooms")]

    public int minLevelForEventRooms = 2;
    
    public float smallScore;

    public float largeScore = 0.5f;

    public int maxMinibosses = 1;

    public MobPoolName eventMobPool;

    public MobPoolName eventMinibossMobPool;

    public DropPoolName eventLootPool;

    public int minEventMobs = 3;

    public int maxEventMobs = 6;

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
}
