using System.Collections.Generic;
using UnityEngine;

// A generated group of rooms, the corridors that loop them, and the exits still free.
public class Cluster : MonoBehaviour
{
    public List<GameObject> rooms = new List<GameObject>();
    public List<GameObject> corridors = new List<GameObject>();
    public List<RoomExit> unusedExits = new List<RoomExit>();
}
