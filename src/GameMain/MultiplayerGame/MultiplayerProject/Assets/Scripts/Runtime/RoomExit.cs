using System;
using UnityEngine;

[Serializable]
public class RoomExit
{
    // the exit game object
    public GameObject exit;

    // the original exit game object from a prefab
    public GameObject original;

    // the two vertices in the mesh of the main game object representing this room exit
    public int[] vertices;

    // the blocked exit game object
    public GameObject blockedExit;

    // the door between this exit and another
    public GameObject door;

    // the path node attached to the end of this exit
    public GameObject pathnode;

    // the pathnode placeholder id, which will be assigned to pathnode
    public int pathnodePlaceholderId;

    // exit that connects to this one
    public RoomExit connectingExit;

    // the room that has this exit
    [HideInInspector]
    public Room room;

    // width of the exit
    private float _width = -1;
    public float width
    {
        get
        {
            if (_width <= 0) CalculateSize();
            return _width;
        }
    }

    // height of the exit
    private float _height = -1;
    public float height
    {
        get
        {
            if (_height <= 0) CalculateSize();
            return _height;
        }
    }

    public float size
    {
        get
        {
            if (_size <= 0) CalculateSize();
            return _size;
        }
    }

    void CalculateSize()
    {
        Mesh mesh = room.mainMesh.GetComponent<MeshFilter>().sharedMesh;

        // initial smallx/y is maxvalue, initial bigx/y is minvalue
        var minx = float.MaxValue;
        var maxx = float.MinValue;
        var miny = float.MaxValue;
        var maxy = float.MinValue;

        var mroomVertices = mesh.vertices;

        // find minima and maxima of x/y
        foreach (var mvert in vertices)
        {
            Vector3 exitPos = exit.transform.InverseTransformPoint(room.mainMesh.transform.TransformPoint(mroomVertices[mvert]));
            minx = Mathf.Min(minx, exitPos.x);
            maxx = Mathf.Max(maxx, exitPos.x);
            miny = Mathf.Min(miny, exitPos.y);
            maxy = Mathf.Max(maxy, exitPos.y);
        }

        // calculate lengths in x/y and their magnitude
        _width = maxx - minx;
        _height = maxy - miny;
        _size = new Vector2(_width, _height).magnitude;
    }

    // size of the exit, which is magnitude of the width and height
    private float _size = -1;
}
