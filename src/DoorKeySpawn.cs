using UnityEngine;

// Placed by the level generator in the room that holds a zone's key; spawns the key pickup of its colour there.
public class DoorKeySpawn : MonoBehaviour
{
    public DoorKeyColour colour;

    public DoorKey key { get; private set; }

    void Start()
    {
        key = DoorKey.Spawn(colour, transform.position);
        Transform root = key.transform.parent != null ? key.transform.parent : key.transform;
        root.SetParent(transform, true);
    }
}
