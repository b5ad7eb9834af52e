/*
 * Marks a map point whose first sighting is reported to its room. Each node disables its sphere
 * collider and registers in a static list on Awake. OnStart, run as a coroutine, then re-enables
 * one collider per frame, skipping destroyed nodes, and empties the list. A seen node deactivates
 * its GameObject until Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Visnode : MonoBehaviour
{
    public Room room;

    public List<int> mapVerts = new List<int>();

    bool seen;

    public bool all;

    void OnDrawGizmosSelected()
    {
        if (room == null)
            return;

        if (room.mapMesh == null)
            return;

        MeshFilter mapMesh = room.mapMesh.GetComponent<MeshFilter>();

        if (mapMesh == null)
            return;

        Vector3[] roomVertices = mapMesh.sharedMesh.vertices;

        for (int i = 0; i < mapVerts.Count; i++)
            Gizmos.DrawIcon(room.mapMesh.transform.TransformPoint(roomVertices[mapVerts[i]]), null);
    }

    static List<Visnode> _all = new List<Visnode>();
    public static IEnumerator OnStart()
    {
        for (int i = 0; i < _all.Count; i++)
        {
            if (_all[i] != null)
                _all[i].GetComponent<SphereCollider>().enabled = true;
            yield return null;
        }
        _all.Clear();
    }

    void Awake()
    {
        GetComponent<SphereCollider>().enabled = false;
        _all.Add(this);
    }

    public void OnSeen(IChassis_Mediator player)
    {
        // With this guard, repeated sightings reach the room only once, until Reset clears the
        // flag.
        if (seen)
            return;
        room.VisnodeSeen(this, player);
        gameObject.SetActive(false);
        seen = true;
    }

    public void Reset()
    {
        gameObject.SetActive(true);
        seen = false;
    }
}
