/*
 * Orders candidate start rooms by ascending score, so sorting puts the lowest-scoring room first.
 */
using System;
using UnityEngine;

public class ZoneStartRoom : IComparable
{
    public float score;
    public Room room;

    public int CompareTo(object obj)
    {
        ZoneStartRoom start = (ZoneStartRoom)obj;

        if (score < start.score) return -1;
        if (score > start.score) return 1;
        return 0;
    }
}
