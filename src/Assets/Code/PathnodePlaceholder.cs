using UnityEngine;
using System.Collections.Generic;

// Serialisable form of a baked pathnode: its index, its position in the room mesh's space and its neighbours' indices.
[System.Serializable]
public class PathnodePlaceholder
{
    public int id;
    public Vector3 localPosition;
    public List<int> neighbours = new List<int>();
}
