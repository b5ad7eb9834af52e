using UnityEngine;

public class BiomeSettings : MonoBehaviour
{
    // the gap between rooms
    public float roomGap;

    // the maximum angle between clusters, in degrees
    public float clusterRandomAngle;
    // the chance that there will be a corridor between the cluster and the root of the next cluster
    public float clusterRoomCorridorChance;

    // the chunk prefabs in this biome
    // rooms
    [HideInInspector]
    public GameObject[] rooms;

    // spawning between tiers
    [Header("Spawning")]
    public MobSpawnTier[] mobTiers;

    // clusters which are corridors within clusters
    [HideInInspector]
    public GameObject[] clusterCorridors;

    // turning corridors
    [HideInInspector]
    public GameObject[] corridors;

    // blocked exits
    [HideInInspector]
    public GameObject[] blockedExits;

    // doors, go to end of blocked exit
    [HideInInspector]
    public GameObject[] doors;

    // flanges at either end of corridors, make angles between corridors less crazy
    [HideInInspector]
    public GameObject[] flanges;

    // corridor lights, half length of corridors will always have these
    [HideInInspector]
    public GameObject[] corridorLights;

    // loot crate chunks, the size of a corridor piece
    [HideInInspector]
    public GameObject[] lootCrates;

    // event rooms small pickup chunks. the size of a corridor piece
    [HideInInspector]
    public GameObject[] eventRoomCrates;

    // event rooms large pickup chunks. the size of a byte room
    [HideInInspector]
    public GameObject[] eventRoomsLarge;

    // basic settings for number of rooms and iterations
    [Header("Room Settings")]
    public int targetIterationsMax = 10;
    public int targetNumRoomsMin = 5;
    public int targetNumRoomsMax = 10;

    [Header("Tree Settings")]
    public int targetNumTreeLevels = 2;
    public float treeCorridorMinLength = 100.0f;
    public float treeCorridorMaxLength = 200.0f;

    // settings for how an individual biome is generated
    [Header("Cluster Settings")]
    // number of rooms to add to each cluster
    public int targetClusterSize = 7;
    // the number of adjacent rooms allowed in a single cluster
    public int targetClusterNumLevels = 4;
    // how much to randomise the cluster angle, in degrees
    public float clusterAngleSnap = 90.0f;
    // how much to randomise the translation by
    public float clusterRandomTranslation = 50.0f;
    // how much to random the room angle by
    public float clusterRoomAngleSnap = 360.0f;
    // number of times to attempt to add a cluster loop
    public int clusterLoopNumIterations = 50;
    // the min and max corridor lengths in a cluster loop
    public float clusterLoopMinLength = 80.0f;
    public float clusterLoopMaxLength = 250.0f;

    // settings for corridors, which are the gangways between everything
    [Header("Corridor and Door Settings")]
    // the curve multiplier, how steep corners are
    public float corridorCurveMultiplier = 2.0f;
    // the overtness of the corridor, or the number of segments it creates
    public float corridorNumSegmentsMultiplier = 0.1f;
    // the minimum number of segments in a corridor
    public int corridorMinNumSegments = 6;
    // segments per corridor light
    public int segmentsPerLight = 2;
    // max angle between branches
    public float corridorMaxAngle = 30;
    // percentage chance of a door at the end of a corridor
    public float doorChance = 0.75f;
    // amount to move door out
    public float doorMargin = 2.0f;
    // amount to move blocked door forwards, max
    public float blockedDoorMargin = 5.0f;

    [Header("Chunks")]
    public string biomePrefabPath = "Industrial/";

    // other biomes that should be included in doors and blocked exits
    public bool useAdditionalPaths;
    public string[] additionalBiomePaths;
}
