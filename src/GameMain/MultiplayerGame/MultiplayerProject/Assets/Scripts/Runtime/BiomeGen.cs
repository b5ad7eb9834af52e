using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BiomeGen
{
    private SUBGEN2Config subgenConfig;
    public BiomeSettings biomeSettings;

    private ClusterGen clusterGen;
    private CorridorGen corridorGen;

    private SUBGEN2 subgen;

    public int highestLevel;

    public List<Cluster> clusters = new List<Cluster>();

    public BiomeGen(BiomeSettings biomeSettings, SUBGEN2Config subgenConfig, SUBGEN2 subgen)
    {
        this.biomeSettings = biomeSettings;
        this.subgenConfig = subgenConfig;
        this.subgen = subgen;
    }

    // destroys the old clusters
    // sets up a cluster generator
    // generates a new cluster
    public IEnumerator Generate(RoomExit biomeRoot = null)
    {
        // destroy old clusters
        foreach (var clusterToRemove in clusters)
        {
            UnityEngine.Object.DestroyImmediate(clusterToRemove.gameObject);
            yield return null;
        }
        clusters.Clear();
        yield return null;

        highestLevel = 0;

        // set up the corridor and cluster generators
        corridorGen = new CorridorGen(biomeSettings, subgenConfig, this);
        yield return null;
        clusterGen = new ClusterGen(biomeSettings, subgenConfig, this, subgen);
        yield return null;

        // generate clusters
        var generateEnumerator = GenerateCluster(biomeRoot, 0, new Boxed());
        while (generateEnumerator.MoveNext())
            yield return generateEnumerator.Current;
        yield return null;
    }

    public IEnumerator AddClusterLoops()
    {
        foreach (var cluster in clusters)
        {
            var loopEnumerator = clusterGen.GenerateClusterLoops(cluster);
            while (loopEnumerator.MoveNext())
                yield return loopEnumerator.Current;
            yield return null;
        }
    }

    // blocks up unused exits
    public IEnumerator BlockUnusedExits()
    {
        foreach (var cluster in clusters)
        {
            foreach (var unusedExit in cluster.unusedExits)
            {
                var blockEnumerator = BlockExit(unusedExit);
                while (blockEnumerator.MoveNext())
                    yield return blockEnumerator.Current;
                yield return null;
            }
        }
    }

    // generates a cluster connected to an exit, or as the root cluster
    IEnumerator GenerateCluster(RoomExit otherClusterExit, int level, Boxed clusterReturn)
    {
        Cluster cluster = null;
        bool clusterAdded = false;

        if (level < biomeSettings.targetNumTreeLevels)
        {
            highestLevel = level;

            // generate the root cluster if one doesn't exist
            if (otherClusterExit == null)
            {
                var boxedCluster = new Boxed();
                var clusterEnumerator = clusterGen.GenerateCluster(Vector3.zero, null, boxedCluster);
                while (clusterEnumerator.MoveNext())
                    yield return clusterEnumerator.Current;
                cluster = (Cluster)boxedCluster.otherValue;

                yield return null;

                if (cluster.rooms.Count > 0)
                {
                    clusters.Add(cluster);
                    clusterAdded = true;
                    yield return null;
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(cluster.gameObject);
                    yield return null;
                }
            }

            // otherwise, generate a new cluster along with a corridor, so long as the target length isn't larger than the distance between everything
            else
            {
                // get the corridor length to the next cluster
                float biomeCorridorLength = Rand.R(biomeSettings.treeCorridorMinLength, biomeSettings.treeCorridorMaxLength);
                yield return null;

                // calculate the position for the new cluster
                if (!Physics.Raycast(new Ray(otherClusterExit.exit.transform.position,
                    otherClusterExit.exit.transform.forward), biomeCorridorLength, SUBGEN2.collisionLayers.value))
                {
                    yield return null;

                    Vector3 clusterPosition = otherClusterExit.exit.transform.position +
                                              otherClusterExit.exit.transform.forward * biomeCorridorLength;

                    // generate a new cluster
                    var boxedCluster = new Boxed();
                    var clusterEnumerator = clusterGen.GenerateCluster(clusterPosition, otherClusterExit, boxedCluster);
                    while (clusterEnumerator.MoveNext())
                        yield return clusterEnumerator.Current;
                    cluster = (Cluster)boxedCluster.otherValue;
                    yield return null;

                    if (cluster.rooms.Count > 0)
                    {
                        clusters.Add(cluster);
                        yield return null;
                        clusterAdded = true;

                        var boxedBool = new Boxed();

                        // generate the corridor
                        var corridorEnumerator = corridorGen.Generate(otherClusterExit, cluster.rooms[0].GetComponent<Room>().zAlignedExit, cluster.gameObject, boxedBool);
                        while (corridorEnumerator.MoveNext())
                            yield return corridorEnumerator.Current;

                        // optimisation: if we can't generate the corridor, remove this cluster and fuck off early
                        // if we're fully brute-forcing it, we know the start and end of this gap block so we don't have to keep going
                        if (!boxedBool.boolValue)
                        {
                            yield return null;
                            UnityEngine.Object.DestroyImmediate(cluster.gameObject);
                            yield return null;
                            clusters.Remove(cluster);
                            yield return null;
                            clusterAdded = false;
                            cluster = null;
                        }
                    }
                    else
                    {
                        UnityEngine.Object.DestroyImmediate(cluster.gameObject);
                        yield return null;
                        cluster = null;
                    }
                }
            }

            // now, add clusters for each outstanding exit
            if (cluster != null)
            {
                for (int i = cluster.unusedExits.Count - 1; i >= 0; i--)
                {
                    // remove the exit from the list as a new one will be created
                    var exit = cluster.unusedExits[i];

                    // remove it so the cluster generation goes through
                    cluster.unusedExits.Remove(exit);
                    yield return null;

                    // box out a new sub-cluster
                    var boxedSub = new Boxed();

                    // generate it
                    var subEnumerator = GenerateCluster(exit, level + 1, boxedSub);
                    while (subEnumerator.MoveNext())
                        yield return subEnumerator.Current;
                    Cluster sub = (Cluster)boxedSub.otherValue;
                    yield return null;

                    if (sub == null)
                    {
                        // and return the exit to the old cluster if we couldn't add it
                        cluster.unusedExits.Add(exit);
                        yield return null;
                    }

                }
            }
        }

        if(clusterAdded == false)
            clusterReturn.otherValue = null;
        else
            clusterReturn.otherValue = cluster;
    }

    // blocks exits with doors and blocked exit pieces
    IEnumerator BlockExit(RoomExit exitToBlock)
    {
        // create a new blockage
        GameObject blockedExit = (GameObject)UnityEngine.Object.Instantiate(biomeSettings.blockedExits[Rand.R(0, biomeSettings.blockedExits.Length)]);

        // place it at the location of the exit
        blockedExit.transform.position = exitToBlock.exit.transform.position;
        blockedExit.transform.rotation = exitToBlock.exit.transform.rotation;
        blockedExit.transform.parent = exitToBlock.exit.transform;
        exitToBlock.blockedExit = blockedExit;
        yield return null;

        // fit it so it doesn't overlap with others
        ClusterGen.FitDoorToExit(blockedExit, exitToBlock, biomeSettings.blockedDoorMargin);
        yield return null;
    }

    // gets the number of rooms in the biome
    public int GetNumRooms()
    {
        var numRooms = 0;
        foreach (var cluster in clusters)
        {
            numRooms += cluster.rooms.Count;
        }
        return numRooms;
    }
}
