/*
 * Builds a corridor between two room exits as a coroutine that yields between steps so the work is
 * spread over frames; the result comes back through boolReturn.boolValue. Generate fits a cubic
 * Hermite curve between points pushed out from both exits and rejects it if the sampled turn angle
 * is too sharp. Along the curve it places stretched corridor prefabs and links each to its
 * neighbour with AlignVertices. It adds flanges and triggers at both ends and tears the whole
 * corridor down if any segment intersects its neighbours. MakeVerticesUnique and GetAngledVertices
 * prepare meshes and exit vertex rings for that welding.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CorridorGen {
    /// <summary>
    /// Settings, config and biome generator are held for Generate and CreateRoomTrigger; only
    /// Generate reads subgenConfig, for light scaling.
    /// </summary>
    private BiomeSettings biomeSettings;
    private SUBGEN2Config subgenConfig;
    private BiomeGen biomeGen;
    public CorridorGen(BiomeSettings biomeSettings, SUBGEN2Config subgenConfig, BiomeGen biomeGen) {
        this.biomeSettings = biomeSettings;
        this.subgenConfig = subgenConfig;
        this.biomeGen = biomeGen;
    }
    
    /// <summary>
    /// Run as a coroutine; boolValue is set to false when the curve turns too sharply or a segment
    /// collides, and to true only after every segment, both flanges and both connections are in
    /// place.
    /// </summary>
    public IEnumerator Generate(RoomExit start, RoomExit end, GameObject cluster, Boxed boolReturn) {
        // Both ends start roomGap units out along each exit's forward so the corridor leaves the
        // room cleanly before it bends.
        Vector3 startExitWithGap = start.exit.transform.position + start.exit.transform.forward * (biomeSettings.roomGap);
        Vector3 endExitWithGap = end.exit.transform.position + end.exit.transform.forward * (biomeSettings.roomGap);

        yield return null;
        
        // Segment count grows with the gap distance but never drops below the minimum, e.g.
        // multiplier 0.1 over 50 units gives 5, raised to a minimum of 8.
        int curveSegments = Mathf.RoundToInt(biomeSettings.corridorNumSegmentsMultiplier * Vector3.Distance(startExitWithGap, endExitWithGap));
        curveSegments = Mathf.Max(biomeSettings.corridorMinNumSegments, curveSegments);

        // Tangent length scales with distance, e.g. 0.5 × 50 gives 25, so long corridors bow out
        // as much as short ones relative to their length.
        float curveStrength = biomeSettings.corridorCurveMultiplier * Vector3.Distance(startExitWithGap, endExitWithGap);

        yield return null;
        
        CubicHermiteCurve curve = new CubicHermiteCurve(
            startExitWithGap, start.exit.transform.forward * curveStrength, // Tangent direction is same as the exit's
            endExitWithGap, end.exit.transform.forward * -(curveStrength), // Tangent direction is reversed since it's pointing away from the exit
            curveSegments
        );
        yield return null;
        
        {
            // Check if the curve follows the max angle for turns
            float maxAngleBetweenSegments = 0;
            // Samples every third point: with 10 points it checks triples starting at 0, 3 and 6,
            // comparing the direction i→i+1 with i+1→i+2.
            for (int i = 0; i < curve.curvePoints.Count - 2; i += 3) {
                Vector3 first = (curve.curvePoints[i + 1] - curve.curvePoints[i]).normalized;
                Vector3 second = (curve.curvePoints[i + 2] - curve.curvePoints[i + 1]).normalized;
                float angleBetweenSegments = Vector3.Angle(first, second);

                maxAngleBetweenSegments = Mathf.Max(maxAngleBetweenSegments, angleBetweenSegments);
                yield return null;
            }
            
            // Nothing has been created yet, so rejecting here needs no cleanup.
            if (maxAngleBetweenSegments > biomeSettings.corridorMaxAngle) {
                boolReturn.boolValue = false;
                yield break;
            }
        }
        
        {
            // Create the corridor
            List<GameObject> allCorridorSegments = new List<GameObject>();
            GameObject lastCorridorSegment = null;
            yield return null;

            int lightSegments = 0;

            // One segment per pair of neighbouring curve points, so there are curvePoints.Count −
            // 1 segments and containers.
            for (int i = 0; i < curve.curvePoints.Count - 1; i++) {
                Vector3 p0 = curve.curvePoints[i];
                Vector3 p1 = curve.curvePoints[i + 1];

                // Local up for segment
                Vector3 segmentUp = Vector3.zero;

                // Create the gameobject for the corridor
                GameObject corridorSegmentContainer = new GameObject("corridor");
                // The container sits on p0 and carries rotation and z stretch, while the prefab
                // inside keeps its own unscaled layout.
                corridorSegmentContainer.transform.position = p0;
                allCorridorSegments.Add(corridorSegmentContainer);
                yield return null;

                GameObject corridorSegment = Object.Instantiate(biomeSettings.corridors[Rand.R(0, biomeSettings.corridors.Length)]);
                Room cs = corridorSegment.GetComponent<Room>();
                corridorSegment.transform.parent = corridorSegmentContainer.transform;
                // Offsets the prefab by its z-aligned exit's local position so that exit lands on
                // the container origin, that is on p0.
                corridorSegment.transform.localPosition = -cs.zAlignedExit.exit.transform.localPosition;
                corridorSegment.transform.localRotation = Quaternion.identity; 
                yield return null;
                
                cs.biomeGen = biomeGen;

                lightSegments++;
                // Each segmentsPerLight-th segment gets a light, e.g. with 3 the segments at i =
                // 2, 5, 8 get one and the counter resets.
                if (lightSegments == biomeSettings.segmentsPerLight) {
                    GameObject corridorLight = Object.Instantiate(biomeSettings.corridorLights[Rand.R(0, biomeSettings.corridorLights.Length)]);
                    corridorLight.transform.parent = corridorSegment.transform;
                    corridorLight.transform.position = corridorSegment.transform.position;
                    lightSegments = 0;
                    yield return null;
                }

                // Exits get a back reference to their room; AlignVertices and GetAngledVertices
                // reach the room meshes through it.
                cs.zAlignedExit.room = cs;
                foreach (var otherExit in cs.otherExits) {
                    otherExit.room = cs;
                    yield return null;
                }

                // Attempt to point the up of the corridor towards one of:
                // ^ the curve's plane
                // ^ the start/end exit's tangent plane
                if (i == 0) {
                    // The first segment takes the start exit's up, and middle segments copy the
                    // previous container's up so the roll carries along the curve.
                    segmentUp = start.exit.transform.up;
                    yield return null;
                } else if (i < curve.curvePoints.Count - 2) {
                    segmentUp = lastCorridorSegment.transform.up;
                    yield return null;
                } else {
                    // Pick the closest up out of the 4 choices
                    float closestUp = float.MaxValue;

                    // Only the last segment looks at the end exit: of its ±up and ±right the one
                    // closest in angle to the previous segment's up is used, so the corridor meets
                    // the end room with the least roll. Strict less-than keeps the earlier
                    // candidate on ties.
                    if (Vector3.Angle(end.exit.transform.up, lastCorridorSegment.transform.up) < closestUp) {
                        closestUp = Vector3.Angle(end.exit.transform.up, lastCorridorSegment.transform.up);
                        segmentUp = end.exit.transform.up;
                        yield return null;
                    }

                    if (Vector3.Angle(-end.exit.transform.up, lastCorridorSegment.transform.up) < closestUp) {
                        closestUp = Vector3.Angle(-end.exit.transform.up, lastCorridorSegment.transform.up);
                        segmentUp = -end.exit.transform.up;
                        yield return null;
                    }

                    if (Vector3.Angle(end.exit.transform.right, lastCorridorSegment.transform.up) < closestUp) {
                        closestUp = Vector3.Angle(end.exit.transform.right, lastCorridorSegment.transform.up);
                        segmentUp = end.exit.transform.right;
                        yield return null;
                    }

                    if (Vector3.Angle(-end.exit.transform.right, lastCorridorSegment.transform.up) < closestUp) {
                        closestUp = Vector3.Angle(-end.exit.transform.right, lastCorridorSegment.transform.up);
                        segmentUp = -end.exit.transform.right;
                        yield return null;
                    }
                }

                // The container's +z points from p1 back to p0, toward the previous point.
                Vector3 segmentForward = (p0 - p1).normalized;
                corridorSegmentContainer.transform.rotation = Quaternion.LookRotation(segmentForward, segmentUp);
                // Parenting after the rotation keeps the world pose just set, since assigning
                // transform.parent preserves world position and rotation.
                corridorSegmentContainer.transform.parent = cluster.transform;
                yield return null;

                // Use the distance between the origin and end exit to make this up with the segments so they dont overlap or have gaps
                float corridorSize = Vector3.Distance(cs.zAlignedExit.exit.transform.position, cs.otherExits[0].exit.transform.position);
                // Stretch so the prefab spans exactly p0 to p1, e.g. points 6 units apart and a
                // prefab 4 units between exits gives a z scale of 1.5. The size is measured before
                // this scale is applied.
                float corridorZScale = Vector3.Distance(p0, p1) / corridorSize;
                corridorSegmentContainer.transform.localScale = new Vector3(1, 1, corridorZScale);
                yield return null;
                
                // The first loop leaves this pointing at the final container; the second loop
                // resets it to each previous container as it goes.
                lastCorridorSegment = corridorSegmentContainer;
            }

            bool collided = false;

            // Check collision and add flanges, exit from the start and entrance to the end
            for (int i = 0; i < curve.curvePoints.Count - 1; i++) {
                // Each container has the corridor prefab as child 0; lights and flanges are nested
                // under that prefab, not the container.
                GameObject corridorSegmentContainer = allCorridorSegments[i];
                GameObject corridorSegment = corridorSegmentContainer.transform.GetChild(0).gameObject;
                Room cs = corridorSegment.GetComponent<Room>();
                yield return null;

                if (i == 0) {
                    // The first segment gets a flange at its z-aligned exit, welded on one side to
                    // the start exit and on the other to the segment.
                    GameObject startFlange = Object.Instantiate(biomeSettings.flanges[Rand.R(0, biomeSettings.flanges.Length)]);
                    Room sf = startFlange.GetComponent<Room>();
                    startFlange.transform.parent = corridorSegment.transform;
                    startFlange.transform.localPosition = cs.zAlignedExit.exit.transform.localPosition;
                    startFlange.transform.localRotation = cs.zAlignedExit.exit.transform.localRotation;

                    sf.zAlignedExit.room = sf;
                    sf.otherExits[0].room = sf;
                    yield return null;

                    // connect flange -> flange -> start exit
                    AlignVertices(sf.zAlignedExit, start, true); yield return null;
                    AlignVertices(sf.otherExits[0], cs.zAlignedExit, true); yield return null;

                    // make mesh vertices unique for editing 'z'
                    sf.mapMesh.GetComponent<MeshFilter>().mesh = MakeVerticesUnique(Object.Instantiate(sf.mapMesh.GetComponent<MeshFilter>().sharedMesh));
                    // The flange gets its collider right away, while corridor segments get one
                    // only after passing their collision check.
                    sf.mainMesh.AddComponent<MeshCollider>(); yield return null;

                    cs.zAlignedExit.connectingExit = start; start.connectingExit = cs.zAlignedExit;
                    // The start exit and first segment are linked both ways before collisions are
                    // checked, which is why the collision branch below unlinks them again.
                    start.room.ConnectWith(cs); yield return null;
                   
                    CreateRoomTrigger(cs.zAlignedExit.exit.transform, cs, 10); yield return null;
                } else {
                    // Middle and last segments weld their z-aligned exit onto the previous
                    // segment's far exit. Without the flange flag, both rooms are set to identity
                    // rotation while exit vertex angles are read.
                    AlignVertices(cs.zAlignedExit, lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0]); yield return null;

                    cs.zAlignedExit.connectingExit = lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0];
                    lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0].connectingExit = cs.zAlignedExit;
                    yield return null;

                    cs.ConnectWith(lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>()); yield return null;
                }

                yield return null; 

                // check collision
                bool intersects = false;
                // The first segment is checked against the start room, middle ones against the
                // previous segment, and the last against both the previous segment and the end
                // room.
                if (i == 0) {
                    intersects = CollisionCheck.Intersects(cs, new GameObject[] { start.room.mainMesh });
                    yield return null;
                } else if (i < curve.curvePoints.Count - 2) {
                    intersects = CollisionCheck.Intersects(cs, new GameObject[] { lastCorridorSegment.transform.GetChild(0).GetComponent<Room>().mainMesh });
                    yield return null;
                } else {
                    // last seg
                    intersects = CollisionCheck.Intersects(cs, new GameObject[] { lastCorridorSegment.transform.GetChild(0).GetComponent<Room>().mainMesh, end.room.mainMesh });
                    yield return null;
                }

                if (intersects) {
                    collided = true;
                    break;
                }

                // The collider is added only after the segment passes its check, so a failed
                // segment never gets one.
                cs.mainMesh.AddComponent<MeshCollider>();
                lastCorridorSegment = corridorSegmentContainer;
            }

            // Teardown undoes the start-side link and destroys every container in reverse order;
            // flanges, lights and triggers are children and go with their containers.
            if (collided) {
                start.connectingExit = null;
                start.room.neighbours.Remove(allCorridorSegments[0].transform.GetChild(0).GetComponent<Room>());
                for (int i = allCorridorSegments.Count-1; i >= 0; --i) {
                    Object.DestroyImmediate(allCorridorSegments[i]);
                    yield return null;
                }
                boolReturn.boolValue = false;
                yield break;
            }

            // Add exit flange
            GameObject endFlange = Object.Instantiate(biomeSettings.flanges[Rand.R(0, biomeSettings.flanges.Length)]);
            {
                Room ef = endFlange.GetComponent<Room>();
                endFlange.transform.parent = lastCorridorSegment.transform.GetChild(0).gameObject.transform;
                endFlange.transform.localPosition = lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0].exit.transform.localPosition;
                endFlange.transform.localRotation = lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0].exit.transform.localRotation;
                
                ef.zAlignedExit.room = ef;
                ef.otherExits[0].room = ef;
                yield return null;
            
                // connect
                AlignVertices(ef.zAlignedExit, end, true); yield return null;
                AlignVertices(ef.otherExits[0], lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0], true); yield return null;

                // make mesh vertices unique for editing 'z'
                ef.mapMesh.GetComponent<MeshFilter>().mesh = MakeVerticesUnique(Object.Instantiate(ef.mapMesh.GetComponent<MeshFilter>().sharedMesh));
                ef.mainMesh.AddComponent<MeshCollider>(); yield return null;

                // Links are set both ways between the last segment and the end exit, then the end
                // room records the corridor as a neighbour.
                lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0].connectingExit = end;
                end.connectingExit = lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0];
                yield return null;

                end.room.ConnectWith(lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>()); yield return null;
                CreateRoomTrigger(lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>().otherExits[0].exit.transform, lastCorridorSegment.transform.GetChild(0).gameObject.GetComponent<Room>(), 10); yield return null;
            }

            // Only on success are the containers registered with the cluster's corridors list,
            // their lights scaled by worldScale and their prop colliders disabled.
            foreach (var segment in allCorridorSegments) {
                cluster.GetComponent<Cluster>().corridors.Add(segment);
                yield return null;

                // scale lights on corridors
                segment.transform.GetChild(0).gameObject.GetComponent<Room>().ScaleLights(subgenConfig.worldScale);
                yield return null;

                // disable static on colliders that are contained in attachments
                yield return null;
                segment.transform.GetChild(0).gameObject.GetComponent<Room>().DisablePropColliders();
                yield return null;
            }

            // Renames the last segment's Room game object so it can be told apart in the
            // hierarchy.
            lastCorridorSegment.GetComponentInChildren<Room>().name = "LASTCORRIDORSEGMENT";
            boolReturn.boolValue = true;
        }
    }
    
    // useful in vertex based editing, get around unity mesh optimization
    public static Mesh MakeVerticesUnique(Mesh mesh) {
        // Splits shared vertices so each triangle corner owns its own vertex, e.g. a quad with 4
        // vertices and 6 indices becomes 6 vertices. The uv array must have an entry for every
        // vertex, since it is indexed the same way.
        var tris = mesh.triangles;
        var vertices = mesh.vertices;
        var uv = mesh.uv;
 
        var newVerts = new Vector3[tris.Length];
        var newUV = new Vector2[newVerts.Length];
        for (int i = 0; i < tris.Length; ++i) {
            newVerts[i] = vertices[tris[i]];
            newUV[i] = uv[tris[i]];
            // After the copy, each index points at its own slot, so the triangle list becomes 0,
            // 1, 2, …
            tris[i] = i;
        }
 
        mesh.vertices = newVerts;
        mesh.uv = newUV;
        mesh.triangles = tris;
        // Normals are recomputed because vertex count and order changed; with unshared vertices
        // each face gets flat normals.
        mesh.RecalculateNormals();
 
        return mesh;
    }

    // expects fromExit is in the global context
    // might be dangerous if the exit vertices are not mapping the same vertex in the mesh
    public static void AlignVertices(RoomExit fromExit, RoomExit toExit, bool flange = false) {
        // set rotation to identity temporarily
        Quaternion fromRotation = fromExit.room.gameObject.transform.rotation;
        Quaternion toRotation = toExit.room.gameObject.transform.rotation;
        // For flanges the live rotations are used as they are; otherwise both rooms are briefly
        // set to identity rotation while angles are read, then restored.
        if (!flange) {
            fromExit.room.gameObject.transform.rotation = Quaternion.identity;
            toExit.room.gameObject.transform.rotation = Quaternion.identity;
        }

        // vertexes in the context of exit space
        var fromAngledVertices = GetAngledVertices(fromExit);
        var toAngledVertices = GetAngledVertices(toExit);

        // restore temp local rotations
        if (!flange) {
            fromExit.room.gameObject.transform.rotation = fromRotation;
            toExit.room.gameObject.transform.rotation = toRotation;
        }

        // gameobject being edited
        MeshFilter fromMeshFilter = fromExit.room.mainMesh.GetComponent<MeshFilter>();
        // Edits go to an instantiated copy, so the shared asset mesh is not changed for other
        // instances.
        Mesh fromMesh = Object.Instantiate(fromMeshFilter.sharedMesh);
        var fromVertices = fromMesh.vertices;

        // target gameobject
        MeshFilter toMeshFilter = toExit.room.mainMesh.GetComponent<MeshFilter>();
        Mesh toMesh = toMeshFilter.sharedMesh;
        var toVertices = toMesh.vertices;

        // select vertices based on min distance between them
        int offsetIndex = 0;
        int optimalIndex = 0;
        bool optimalReversed = false;
        float optimalSum = float.MaxValue;
        
        // Tries every starting offset d into the target ring in both winding directions and keeps
        // the pairing with the smallest total world-space distance. The cost is 2 × target count ×
        // source count distance checks.
        for (int dir = 0; dir < 2; dir++) {
            for (int d = 0; d < toAngledVertices.Count; d++) {
                float current = 0;
                for (int i = 0; i < fromAngledVertices.Count; i++) {
                    Vector3 b;
                    if (dir == 1) {
                        // Wraps the reversed index into range, e.g. d = 1, i = 3 and 4 target
                        // vertices gives −2, which becomes 2.
                        int index = (d - i) % toAngledVertices.Count;
                        if (index < 0) index = toAngledVertices.Count + index;
                        b = toExit.room.mainMesh.transform.TransformPoint(toVertices[toAngledVertices[index].index]);
                    } else {
                        b = toExit.room.mainMesh.transform.TransformPoint(toVertices[toAngledVertices[(d + i) % toAngledVertices.Count].index]);
                    }
                    current += Vector3.Distance(b, fromExit.room.mainMesh.transform.TransformPoint(fromVertices[fromAngledVertices[i].index]));
                }

                if (current < optimalSum) {
                    optimalSum = current;
                    optimalIndex = d;
                    optimalReversed = dir == 1;
                }
            }
        }

        // apply vertex edit to mesh
        foreach (var vertexI in fromAngledVertices) {
            var o = vertexI.index;
            Vector3 b;

            if (optimalReversed) {
                int index = (optimalIndex - offsetIndex) % toAngledVertices.Count;
                if (index < 0) index = toAngledVertices.Count + index;
                b = toExit.room.mainMesh.transform.TransformPoint(toVertices[toAngledVertices[index].index]);
            } else {
                b = toExit.room.mainMesh.transform.TransformPoint(toVertices[toAngledVertices[(optimalIndex + offsetIndex) % toAngledVertices.Count].index]);
            }
            
            // expensive (needs an optimization)
            // also some risk where vertex isn't there or a different object is there based on a faulty offset
            Vector3 originalVertex = fromVertices[o];
            // Every vertex sharing the original position is moved, so split copies of one corner
            // at seams stay together instead of tearing.
            for (int k = 0; k < fromVertices.Length; k++) {
                if (fromVertices[k] == originalVertex) {
                    // The target's world position is brought back into the from mesh's local space
                    // before it is stored.
                    fromVertices[k] = fromExit.room.mainMesh.transform.InverseTransformPoint(b);
                }
            }
            offsetIndex++;
        }

        // apply to original mesh
        fromMesh.vertices = fromVertices;
        // Bounds are recomputed because vertex positions changed.
        fromMesh.RecalculateBounds();
        fromMeshFilter.mesh = fromMesh;

        // apply to map mesh & destroy wall children
        if (fromExit.room.mapMesh != null) {
            // The map mesh is given the same edited mesh, and its children are removed.
            fromExit.room.mapMesh.GetComponent<MeshFilter>().mesh = fromMesh;

            GameObject mapMesh = fromExit.room.mapMesh;
            for (int i = mapMesh.transform.childCount - 1; i >= 0; i--) Object.DestroyImmediate(mapMesh.transform.GetChild(i).gameObject);
        }
    }
    
    /// <summary>
    /// Returns the exit's valid vertices, each tagged with an angle around the exit's forward axis,
    /// as a list sorted with AngledVertex's own ordering. Indices outside the mesh are logged and
    /// left out, so the list can be shorter than exit.vertices.
    /// </summary>
    private static List<AngledVertex> GetAngledVertices(RoomExit exit) {
        MeshFilter meshFilter = exit.room.mainMesh.GetComponent<MeshFilter>();
        Vector3[] meshVertices = meshFilter.sharedMesh.vertices;
        List<AngledVertex> angledVertices = new List<AngledVertex>();

        foreach (int index in exit.vertices) {
            if (index < 0 || index >= meshVertices.Length) {
                Debug.LogWarning("Vertex: " + index + " not found on " + exit.room.gameObject.name);
                continue;
            }

            Vector3 worldVertex = meshVertices[index];
            // The vertex is carried from mesh space to world and then into the exit's local space,
            // so x and y are its position across the opening.
            worldVertex = exit.exit.transform.InverseTransformPoint(exit.room.mainMesh.transform.TransformPoint(worldVertex));
            Vector2 vector2 = new Vector2(worldVertex.x, worldVertex.y);

            // The angle is measured from exit-local +y and signed by x, then wrapped to 0–360:
            // (1,0) gives 90, (−1,0) gives −90 and so 270, and (0,−1) gives 180 since
            // Mathf.Sign(0) is 1.
            float angle = Vector2.Angle(vector2, new Vector2(0, 1).normalized) * Mathf.Sign(worldVertex.x);
            angle = angle < 0 ? 360 + angle : angle;

            AngledVertex angleVert = new AngledVertex();
            angleVert.angle = angle;
            angleVert.index = index;
            angledVertices.Add(angleVert);
        }

        angledVertices.Sort();
        return angledVertices;
    }

    /// <summary>
    /// Places a RoomMetaTrigger prefab at the exit, moves it moveBack units against the exit's
    /// forward, parents it to the exit, and records it in room.triggers. The prefab is loaded from
    /// Resources on each call.
    /// </summary>
    private void CreateRoomTrigger(Transform exit, Room room, float moveBack = 0) {
        GameObject roomMetaTrigger = Resources.Load<GameObject>("RoomMetaTrigger");
        GameObject metaTrigger = Object.Instantiate(roomMetaTrigger, exit.transform.position, exit.transform.rotation) as GameObject;
        metaTrigger.transform.position -= exit.transform.forward * moveBack;
        metaTrigger.transform.parent = exit.transform;
        metaTrigger.GetComponent<RoomTrigger>().room = room;
        
        room.triggers.Add(metaTrigger);
    }
}
