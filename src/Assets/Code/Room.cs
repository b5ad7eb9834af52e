/*
 * Builds and restores this room's navigation graph, tracks which players are inside, drives the
 * room's minimap mesh and renderer visibility, and runs event-room encounters. During generation,
 * AddPathnodes seeds candidate nodes at each exit and on a grid over the main mesh bounds.
 * LinkPathnodes then flood-links reachable candidates into pathnodes, and
 * ConvertPathnodesToPlaceholders and RevertPlaceholders turn that graph into id-based data and
 * back. At runtime Init must run before RoomEntered, because it builds the exit-vertex colour map
 * that RoomEntered reads. Start prepares the map vertex colours and the renderer list that
 * DoVisibility toggles. RoomEntered and RoomExited maintain _containedPlayers, which
 * ActivateEventRoom checks, and OnMobSpawned and OnMobDie count event mobs down until
 * DeactivateEventRoom releases the crate and door.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Derives from Pathnode so a whole room can stand in a path graph; its GetLocked override reports
/// the room as locked while zoneLocked is set.
/// </summary>
public class Room : Pathnode
{
    //alignment
    public bool isDiorama = false;

    //components
    public GameObject mainMesh;
    public GameObject mapMesh;    
    public RoomExit zAlignedExit;
    /// <summary>
    /// Cache filled on the first read of allExits, with zAlignedExit first and then otherExits in
    /// order; it is not rebuilt, so exits added to otherExits after that first read are missing
    /// from it.
    /// </summary>
    private List<RoomExit> _allExits;

    public bool isClusterCorridor = false;

    public bool isFlange = false;

    public bool isRoom = true;

    [HideInInspector]
    public Room parentRoom;

    /// <summary>
    /// Stored by AddPathnodes and read by LinkPathnode for the overlap radius and the sphere-cast
    /// radius, so AddPathnodes must run before LinkPathnodes.
    /// </summary>
    private float pathnodeGridSize;
    private float pathnodeSize;

    private MeshCollider _mainCol;
    /// <summary>
    /// Looks up the first MeshCollider under mainMesh once and caches it.
    /// </summary>
    public MeshCollider mainCol { get { if (_mainCol == null) _mainCol = mainMesh.GetComponentInChildren<MeshCollider>(); return _mainCol; } }

    
    [HideInInspector]
    public int criticalPathRoomIndex = 0;
    [HideInInspector]
    public bool criticalPathRoom = false;
    [HideInInspector]
    public int criticalPathLevel = 0;
    [HideInInspector]
    public float criticalPathRoomProgress = 1.0f;
    [HideInInspector]
    public float roomScore = 0;


    [Tooltip("Force the max number of spawns in this room. Leave at zero for no effect")]
    public int forceMaxSpawns;
    [Tooltip("Force the spawn density of this room lower or higher by this factor")]
    public float forceDensityFactor = 1.0f;

    public Zone zone;

    [System.NonSerialized]
    public DoorKeyColour debugZoneColour;

    [HideInInspector]
    public bool zoneLocked;

    public BiomeGen biomeGen;
    public bool disableSpawning = false;

    [HideInInspector]
    public List<GameObject> spawnedPickups = new List<GameObject>();
    [HideInInspector]
    public List<Collider> disabledPropColliders = new List<Collider>();

    [HideInInspector]
    public List<GameObject> markers = new List<GameObject>();
    [HideInInspector]
    public List<MobSpawner> eventMobs = new List<MobSpawner>();

    [HideInInspector]
    public bool deadEnd;

    [HideInInspector]
    public bool isEventRoom;

    [HideInInspector]
    public DoorKeyColour keyColour;

    public GameObject hulls;

    public MobSpawner[] manualMobs;
    public MobSpawner[] manualMobs2;

    [HideInInspector]
    public GameObject[] pathnodeColliderIgnore;
    [HideInInspector]
    public bool eventRoomAdded = false;
    Door _eventDoor;
    /// <summary>
    /// Lazily finds the first Door anywhere under the room; ActivateEventRoom locks it and
    /// DeactivateEventRoom clears its permaLock.
    /// </summary>
    Door eventDoor
    {
        get
        {
            if (_eventDoor == null) _eventDoor = GetComponentInChildren<Door>();
            return _eventDoor;
        }
    }
    [HideInInspector]
    public GameObject eventCrate;
    [HideInInspector]
    public bool eventRoomActivated = false;
    [HideInInspector]
    public bool eventRoomDeactivated = false;
    [HideInInspector]
    private List<IAIInterface> spawnedEventMobs = new List<IAIInterface>();
    [HideInInspector]
    private List<IAIInterface> killedEventMobs = new List<IAIInterface>();

    public Biome biome;

    public List<GameObject> triggers = new List<GameObject>();
    /// <summary>
    /// Players currently inside, kept free of duplicates by RoomEntered; an empty list disables the
    /// EnableOnRoomEnter children.
    /// </summary>
    private List<IChassis_Mediator> _containedPlayers = new List<IChassis_Mediator>();
    /// <summary>
    /// Snapshot of the room's right, up and forward axes, refreshed each time Trigger sees a
    /// player.
    /// </summary>
    public Vector3 x { get; private set; }
    public Vector3 y { get; private set; }
    public Vector3 z { get; private set; }

    /// <summary>
    /// Key colour to map-mesh vertex indices of the exits, built once by Init through
    /// GetMapExitVertices and used by the first RoomEntered to tint exits.
    /// </summary>
    private Dictionary<DoorKeyColour, List<int>> mapKeyExitVerts;
    /// <summary>
    /// Makes the one-time first-entry work in RoomEntered (exit tinting, map items, blocked exits,
    /// reactor, chests) run only once.
    /// </summary>
    private bool roomHasBeenEntered;
    private EnableOnRoomEnter[] _childrenToTrigger;
    /// <summary>
    /// Cached at first access; the call has no includeInactive argument, so children inactive at
    /// that moment are left out.
    /// </summary>
    private EnableOnRoomEnter[] childrenToTrigger { get { if (_childrenToTrigger == null) _childrenToTrigger = GetComponentsInChildren<EnableOnRoomEnter>(); return _childrenToTrigger; } }

    private MapItem[] _mapItems;
    /// <summary>
    /// Unlike childrenToTrigger, this includes inactive children, so hidden map items can still be
    /// made visible.
    /// </summary>
    private MapItem[] mapItems { get { if (_mapItems == null) _mapItems = GetComponentsInChildren<MapItem>(true); return _mapItems; } }

    private Renderer[] _meshRenderers;
    public Bounds bounds { get; private set;}
    public Vector3 center { get; private set; }
    public Vector3 extents { get; private set; }
    public float radius { get; private set; }
    private List<Light> __lights;
    /// <summary>
    /// Holds only spot lights that are enabled at first access, inactive objects included; the list
    /// is then fixed, so lights DoVisibility later switches off stay in it and can be switched back
    /// on.
    /// </summary>
    private List<Light> _lights { get {
            if (__lights == null)
            {
                Light[] ls = GetComponentsInChildren<Light>(true);
                __lights = new List<Light>(ls.Length);
                for (int i = 0; i < ls.Length; i++)
                {
                    var l = ls[i];
                    if (l.enabled && l.type == LightType.Spot)
                    {
                        __lights.Add(l);
                    }
                }
            }
            return __lights;
        }
    }

    /// <summary>
    /// Kept in room-local space so GetTeleportTarget stays correct if the room is moved or scaled
    /// after SetTeleportTarget.
    /// </summary>
    public Vector3 localTeleportTarget;

	[System.NonSerialized]
	public Room teleportRoom;
	[System.NonSerialized]
	public Teleporter teleporter;

    private Mesh _mapMeshInstance;
    private Color[] _mapMeshColors;
    /// <summary>
    /// Reading MeshFilter.mesh gives this room its own mesh copy, so vertex-colour writes affect
    /// only this map; OnDestroy destroys that copy.
    /// </summary>
    private Mesh mapMeshInstance { get { if (_mapMeshInstance == null)  _mapMeshInstance = mapMesh.GetComponent<MeshFilter>().mesh; return _mapMeshInstance; } }
    
    /// <summary>
    /// Entry 0 is the map renderer's own shared materials, which RoomExited restores after
    /// discarding the tinted instances.
    /// </summary>
    public List<Material[]> _mapMeshSharedMats = new List<Material[]>();

    public bool isReactorRoom;


    [HideInInspector]
    public DoorKeySpawn key;

    //encounter
    [HideInInspector]
    public GameObject reactor;
    [HideInInspector]
    public bool isChallengeRoom;

    /// <summary>
    /// Three independent hide reasons; the room counts as visible only when all three are false.
    /// </summary>
    bool _isCulled;
    bool _isOccluded;
    bool _isExitCulled;

    WorldCam.ExitCullHandler _exitCullHandler;

    /// <summary>
    /// Tint applied to the per-entry map material instances while a player is inside.
    /// </summary>
    Color activeMapMeshColor = new Color(0, 0.3f, 0.25f);

    private Material[] _mapMatInstances;

    /// <summary>
    /// Converts the main mesh's local bounds to world space. Example with no rotation and
    /// localScale (2,1,2): local extents (5,3,5) become (10,3,10), the radius is sqrt(209), about
    /// 14.5, and bounds becomes a box of size (20,6,20) around the world centre.
    /// </summary>
    public void Init()
    {
		// Must come first in the runtime setup, because RoomEntered iterates this map on the first
		// entry.
		mapKeyExitVerts = GetMapExitVertices();
        bounds = mainMesh.GetComponent<MeshFilter>().sharedMesh.bounds;
        center = mainMesh.transform.TransformPoint(bounds.center);
        extents = mainMesh.transform.TransformVector(bounds.extents);
        radius = extents.magnitude;
        bounds = new Bounds(center, extents * 2);
    }

    /// <summary>
    /// Runs as a coroutine so the map mesh copy is created a frame after the shared materials are
    /// recorded.
    /// </summary>
    IEnumerator Start()
    {
        if (mapMesh)
        {
            // The map stays hidden until Trigger or VisnodeSeen switches it on for a human player.
            mapMesh.SetActive(false);
            // Captured before RoomEntered reads renderer.materials and creates instances, so the
            // shared set can be put back on exit.
            _mapMeshSharedMats.Add(mapMesh.GetComponent<Renderer>().sharedMaterials);
            foreach (var item in mapMesh.GetComponentsInChildren<Renderer>(true))
            {
                _mapMeshSharedMats.Add(item.sharedMaterials);
            }
            yield return null;
            // Every vertex starts as Color.clear with alpha 0. VisnodeSeen later raises alpha to 1
            // for seen vertices, and the first RoomEntered sets the RGB of exit vertices while
            // keeping alpha 0.
            _mapMeshColors = new Color[mapMeshInstance.vertexCount];
            for (int i = 0; i < _mapMeshColors.Length; i++)
            {
                _mapMeshColors[i] = Color.clear;
            }

            mapMeshInstance.colors = _mapMeshColors;
        }

        // Collects renderers that are enabled now and are not part of the map, so culling never
        // switches the minimap; renderers disabled at this point are never toggled later.
        List<Renderer> renderers = new List<Renderer>();
        List<Renderer> mapRenderers = mapMesh.GetComponentsInChildren<Renderer>(true).ToList();
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            if (r.enabled && !mapRenderers.Contains(r))
            {
                renderers.Add(r);
            }
        }
        _meshRenderers = renderers.ToArray();
    }
    /// <summary>
    /// Frees the mesh copy made by mapMeshInstance and any material copies still held from the last
    /// RoomEntered.
    /// </summary>
    void OnDestroy()
    {
        Destroy(mapMeshInstance);
        if (_mapMatInstances != null)
        {
            foreach (var item in _mapMatInstances)
            {
                Destroy(item);
            }
        }
    }
    /// <summary>
    /// Each of the three setters updates one hide flag and recomputes combined visibility at once.
    /// </summary>
    public void SetCullingVisibility(bool visible)
    {
        _isCulled = !visible;
        DoVisibility();
    }
    public void SetOcclusionVisibility(bool visible)
    {
        _isOccluded = !visible;
        DoVisibility();
    }
    /// <summary>
    /// Clears the exit-cull flag without re-applying, so renderers only change on the next call
    /// that reaches DoVisibility.
    /// </summary>
    public void ResetExitCullingVisibility()
    {
        _isExitCulled = false;
    }
    public void SetExitCullingVisibility(bool visible)
    {
        _isExitCulled = !visible;
        DoVisibility();
    }
    /// <summary>
    /// Starts true because renderers and lights begin enabled; only a change of the combined state
    /// touches components.
    /// </summary>
    bool _wasVisible = true;
    private void DoVisibility()
    {
        // Flange rooms never have their renderers or lights switched.
        if (isFlange) return;
        bool visible = !_isCulled && !_isOccluded && !_isExitCulled;
        // Example: not culled, occluded and not exit-culled gives visible false; if the last state
        // was true, every tracked renderer and spot light is disabled once, and repeated calls do
        // nothing.
        if (visible != _wasVisible)
        {
            for (int i = 0; i < _meshRenderers.Length; i++)
            {
                // Skips renderers destroyed since Start collected them.
                if (_meshRenderers[i] == null) continue;
                _meshRenderers[i].enabled = visible;
            }
            for (int i = 0; i < _lights.Count; i++)
            {
                if (_lights[i] == null) continue;
                _lights[i].enabled = visible;
            }
		}
		_wasVisible = visible;
	}

    public void SetExitCullHandler(WorldCam.ExitCullHandler ech)
    {
        _exitCullHandler = ech;
    }

	public void ToggleEventDoorColliders(bool on)
	{
		if (eventDoor)
		{
			eventDoor.ToggleColliders(on);
		}
	}

    /// <summary>
    /// Succeeds only once and only for a player already recorded by RoomEntered; it returns true
    /// when it shields the crate, locks the door and starts the staggered spawns, and false
    /// otherwise.
    /// </summary>
    public bool ActivateEventRoom(IPlayer_Mediator player)
    {
        if (_containedPlayers.Contains((IChassis_Mediator)player) && !eventRoomActivated)
        {
            eventRoomActivated = true;
            eventCrate.GetComponentInChildren<EnemyShieldShell>().ToggleShield(true);
			eventDoor.Lock();
            StartCoroutine(ActivateEventSpawns());
            return true;
        }
        return false;
    }

    /// <summary>
    /// For each event spawner in list order, places a portal from Prefabs at the spawner, parents
    /// it to the room and has both portal and mob finish after 2 seconds. It waits 0.1 to 0.5 s
    /// between spawners, so three spawners start within at most about 1 s.
    /// </summary>
    IEnumerator ActivateEventSpawns()
    {
        foreach (var eventMob in eventMobs)
        {
            GameObject enemyPortal = Prefabs.Fetch("EnemyPortal");
            enemyPortal.transform.position = eventMob.transform.position;
            enemyPortal.transform.parent = transform;
            enemyPortal.GetComponent<EnemyPortal>().DelayedStop(2);
            eventMob.DelayedSpawn(2);
            yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        }
        yield break;
    }

    /// <summary>
    /// Guarded by eventRoomDeactivated so it runs once. It unlocks the crate, drops its shield,
    /// clears the door's permaLock and shows the teleporter if one is assigned; OnMobDie calls it
    /// when the last tracked event mob dies.
    /// </summary>
    public void DeactivateEventRoom()
    {
        if (!eventRoomDeactivated)
        {
            eventRoomDeactivated = true;
            eventCrate.GetComponent<LootBoxLocked>().Unlock();
            eventCrate.GetComponentInChildren<EnemyShieldShell>().ToggleShield(false);
            eventDoor.permaLock = false;
            if (teleporter)
            {
                teleporter.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Multiplies the range of each cached spot light, so repeated calls compound; a range of 10
    /// scaled by 0.5 twice ends at 2.5.
    /// </summary>
    public void ScaleLights(float worldScale)
    {
        for (int i = 0; i < _lights.Count; i++)
        {
            _lights[i].range *= worldScale;
        }
    }
    
    /// <summary>
    /// Checks direct children only, with a case-insensitive "marker" substring match; calling it
    /// again adds the same children again.
    /// </summary>
    public void InitMarkers()
    {
		for (int i=0; i<gameObject.transform.childCount; i++)
		{
			GameObject c = gameObject.transform.GetChild(i).gameObject;
			if (c.name.ToLower().Contains("marker"))
			{
				markers.Add(c);
			}
		}
	}

    /// <summary>
    /// Only direct children whose name contains "prop" (any case) are searched, but all their
    /// active descendants are included. Only enabled non-trigger colliders are switched off, and
    /// each is recorded so EnablePropColliders restores exactly those.
    /// </summary>
    public void DisablePropColliders()
    {
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            GameObject c = gameObject.transform.GetChild(i).gameObject;
            if (c.name.ToLower().Contains("prop"))
            {
                Collider[] colliders = c.GetComponentsInChildren<Collider>();
                foreach (Collider collider in colliders)
                {
                    if (!collider.isTrigger && collider.enabled)
                    {
                        collider.enabled = false;
                        disabledPropColliders.Add(collider);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The list is not cleared, so every collider ever disabled here is switched back on at each
    /// call.
    /// </summary>
    public void EnablePropColliders()
    {
        foreach (Collider collider in disabledPropColliders)
        {
            collider.enabled = true;
        }
    }

    
    /// <summary>
    /// Switches each listed object on or off.
    /// </summary>
    public void TogglePathnodeColliderIgnore(bool val)
    {
        foreach (GameObject g in pathnodeColliderIgnore)
        {
            g.SetActive(val);
        }
    }

    /// <summary>
    /// Adds a convex MeshCollider on the object of the first MeshFilter under each exit's
    /// blocked-exit object; each call adds another collider.
    /// </summary>
    public void AddBlockedExitColliders()
    {
        if (zAlignedExit.blockedExit != null)
        {
            zAlignedExit.blockedExit.GetComponentInChildren<MeshFilter>().gameObject.AddComponent<MeshCollider>().convex = true;
        }
        foreach (var otherExit in otherExits)
        {
            if (otherExit.blockedExit != null)
            {
                otherExit.blockedExit.GetComponentInChildren<MeshFilter>().gameObject.AddComponent<MeshCollider>().convex = true;
            }
        }
    }
	
    [HideInInspector]
    public List<GameObject> blockedExits = new List<GameObject>();

    /// <summary>
    /// Final linked nodes in link order, built by LinkPathnode; tempPathnodes holds every candidate
    /// from AddPathnodes, and only those reached from an exit end up here.
    /// </summary>
    public List<GameObject> pathnodes = new List<GameObject>();
    public List<GameObject> tempPathnodes = new List<GameObject>();
    public List<PathnodePlaceholder> placeholderPathnodes = new List<PathnodePlaceholder>();

	//temp variable used when generating pathnodes
	public List<GameObject> traversedNodes = new List<GameObject>();

    /// <summary>
    /// Each placeholder's id is its index in pathnodes, and its position is stored relative to
    /// mainMesh. A second pass is needed because neighbour ids can only be looked up once every
    /// node has a placeholder. Example: for pathnodes [A,B,C] where A links to B and C, placeholder
    /// 0 gets neighbours [1,2]. Every neighbour and exit node must be in pathnodes, or the
    /// dictionary lookup throws.
    /// </summary>
    public void ConvertPathnodesToPlaceholders()
    {
        int i = 0;
        Dictionary<Pathnode, PathnodePlaceholder> tempDict = new Dictionary<Pathnode, PathnodePlaceholder>();
        foreach (var pathnode in pathnodes)
        {
            PathnodePlaceholder placeholder = new PathnodePlaceholder();
            placeholder.id = i;
            placeholder.localPosition = mainMesh.transform.InverseTransformPoint(pathnode.transform.position);
            tempDict.Add(pathnode.GetComponent<Pathnode>(), placeholder);
            placeholderPathnodes.Add(placeholder);
            i++;
        }
        foreach (var pathnode in pathnodes)
        {
            Pathnode pn = pathnode.GetComponent<Pathnode>();
            PathnodePlaceholder placeholder = tempDict[pn];
            foreach (var n in pn.neighbours)
            {
                placeholder.neighbours.Add(tempDict[n].id);
            }
        }
        // Exits keep their node as an id so RevertPlaceholders and SetTeleportTarget can find it
        // again.
        zAlignedExit.pathnodePlaceholderId = tempDict[zAlignedExit.pathnode.GetComponent<Pathnode>()].id;
        foreach (var otherExit in otherExits)
        {
            otherExit.pathnodePlaceholderId = tempDict[otherExit.pathnode.GetComponent<Pathnode>()].id;
        }
    }

    /// <summary>
    /// Does nothing when there are no placeholders. Otherwise it instantiates one prefab per
    /// placeholder under mainMesh at the stored local position, rebuilds neighbour links from ids
    /// in a second pass, then moves each exit's node under that exit and renames it. New nodes are
    /// appended to pathnodes and the placeholders are kept.
    /// </summary>
    public void RevertPlaceholders()
    {
        if (placeholderPathnodes.Count > 0)
        {
            Object pathnodePrefab = Resources.Load("SUBGEN2Prefabs/Pathnode");
            Dictionary<int, Pathnode> tempDict = new Dictionary<int, Pathnode>();
            foreach (var placeholder in placeholderPathnodes)
            {
                GameObject pathnode = (GameObject)Instantiate(pathnodePrefab);
                pathnode.transform.parent = mainMesh.transform;
                pathnode.transform.localPosition = placeholder.localPosition;
                pathnodes.Add(pathnode);
                tempDict.Add(placeholder.id, pathnode.GetComponent<Pathnode>());
            }
            foreach (var placeholder in placeholderPathnodes)
            {
                Pathnode pn = tempDict[placeholder.id];
                foreach (var n in placeholder.neighbours)
                {
                    pn.neighbours.Add(tempDict[n]);
                }
            }
            zAlignedExit.pathnode = tempDict[zAlignedExit.pathnodePlaceholderId].gameObject;
            zAlignedExit.pathnode.transform.parent = zAlignedExit.exit.transform;
            zAlignedExit.pathnode.gameObject.name = "PathnodeZ";
            foreach (var otherExit in otherExits)
            {
                otherExit.pathnode = tempDict[otherExit.pathnodePlaceholderId].gameObject;
                otherExit.pathnode.transform.parent = otherExit.exit.transform;
                otherExit.pathnode.gameObject.name = "PathnodeO";
            }
        }
    }

    //creates pathnodes at all exits, and attempts to cover the floor of the room with nodes in a grid
    public IEnumerator AddPathnodes(float gridSize, float nodeSize)
    {
        // The prefab is loaded by Resources path, so it must sit under a Resources folder at that
        // path.
        Object pathnodePrefab = Resources.Load("SUBGEN2Prefabs/Pathnode");
        pathnodeGridSize = gridSize;
        pathnodeSize = nodeSize;
        //create the most forward pathnode
        GameObject zNode = (GameObject)Instantiate(pathnodePrefab);
        zNode.gameObject.name = "PathnodeZ";
        zNode.transform.parent = zAlignedExit.exit.transform;
        // The exit node is placed 2 node sizes against the exit's forward axis; with nodeSize 0.5
        // that is 1 unit from the exit.
        zNode.transform.position = zAlignedExit.exit.transform.position + zAlignedExit.exit.transform.forward * -pathnodeSize * 2;
        zAlignedExit.pathnode = zNode;
        tempPathnodes.Add(zNode);
		// The yields spread instantiation over frames, one node per frame.
		yield return null;
        foreach (var otherExit in otherExits)
        {
            GameObject oNode = (GameObject)Instantiate(pathnodePrefab);
            oNode.gameObject.name = "PathnodeO";
            oNode.transform.parent = otherExit.exit.transform;
            oNode.transform.position = otherExit.exit.transform.position + otherExit.exit.transform.forward * -pathnodeSize * 2;
            otherExit.pathnode = oNode;
            tempPathnodes.Add(oNode);
			yield return null;
        }
        float nodeGridSize = gridSize;
		Bounds mainMeshBounds = mainMesh.GetComponent<MeshFilter>().sharedMesh.bounds;
		// The grid walks the main mesh's local bounds, and each local step is the world grid size
		// divided by local scale, so nodes are gridSize apart in world space. For gridSize 4 and
		// localScale.x 2 the local step is 2. Abs keeps the step positive under negative scale.
		// The whole box is filled, including solid space; only nodes linked from an exit are kept.
		for (float x = mainMeshBounds.min.x; x < mainMeshBounds.max.x; x += Mathf.Abs(nodeGridSize / mainMesh.transform.localScale.x))
		{
			for (float y = mainMeshBounds.min.y; y < mainMeshBounds.max.y; y += Mathf.Abs(nodeGridSize / mainMesh.transform.localScale.y))
			{
				for (float z = mainMeshBounds.min.z; z < mainMeshBounds.max.z; z += Mathf.Abs(nodeGridSize / mainMesh.transform.localScale.z))
				{
					GameObject node = (GameObject)Instantiate(pathnodePrefab);
					node.transform.parent = mainMesh.transform;
					node.transform.localPosition = new Vector3(x, y, z);
					tempPathnodes.Add(node);
					yield return null;
				}
			}
		}
    }

    //attempts to connect pathnodes together that are within a certain distance of one another and have a line of sight between them
    public IEnumerator LinkPathnodes(float linkSize)
    {
        // Door parents are switched off so door colliders do not block the line and sphere casts;
        // the same objects are switched back on at the end.
        Door[] doors = gameObject.GetComponentsInChildren<Door>();
        List<GameObject> disabledDoors = new List<GameObject>();
        foreach (var door in doors)
        {            
            door.transform.parent.gameObject.SetActive(false);
            disabledDoors.Add(door.transform.parent.gameObject);
        }

        // The inner enumerator is advanced by hand because C# forbids yield return inside a try
        // block that has a catch. An exception logs a warning and ends only the linking for this
        // exit.
        IEnumerator e = LinkPathnode(zAlignedExit.pathnode, linkSize, true);
        bool success = true;
        while (success)
        {
            try
            {
                success = e.MoveNext();
            }
            catch
            {
                Debug.LogWarning("LINK PATHNODES FAILED for " + name);
                break;
            }
            yield return e.Current;
        }
		// Nodes already traversed from an earlier exit are skipped by LinkPathnode, so each
		// further exit only adds nodes not yet reached.
		foreach (var otherExit in otherExits)
        {
			IEnumerator e2 = LinkPathnode(otherExit.pathnode, linkSize, true);
			bool success2 = true;
			while (success2)
			{
				try
				{
					success2 = e2.MoveNext();
				}
				catch (System.Exception ex)
				{
					Debug.LogWarning("LINK PATHNODES FAILED for " + name + "\n" + ex.Message + "\n" + ex.StackTrace + "\n");
					break;
				}
				yield return e2.Current;
			}
        }
        foreach (var door in disabledDoors)
        {            
            door.SetActive(true);
        }
    }

	//small bit of recursion
    public IEnumerator LinkPathnode(GameObject node, float linkSize, bool recursive)
    {
		// Visits a node only if it is a candidate from AddPathnodes and has not been visited, then
		// appends it to pathnodes, named by its index.
		if (!traversedNodes.Contains(node) && tempPathnodes.Contains(node))
		{
			yield return null;
			traversedNodes.Add(node);
			yield return null;
			node.name = "Pathnode " + pathnodes.Count.ToString();
			pathnodes.Add(node);
			yield return null;
			// Search radius is grid size times linkSize. With gridSize 4, exit nodes use whatever
			// linkSize the caller passes, while recursive calls use 1.1, giving 4.4. That reaches
			// straight grid neighbours 4 apart but not diagonal ones about 5.66 apart.
			Collider[] nodes = Physics.OverlapSphere(node.transform.position, pathnodeGridSize * linkSize, LayerMask.GetMask("Pathnode"));
			yield return null;
			foreach (Collider c in nodes)
			{
				// Pathnode-layer colliders sit on a child of the node object, so the Pathnode is
				// read from the collider's parent; the node's own sphere and existing neighbours
				// are skipped.
				if (c != node.GetComponentInChildren<SphereCollider>() && !node.GetComponent<Pathnode>().neighbours.Contains(c.transform.parent.gameObject.GetComponent<Pathnode>()))
				{
					yield return null;
					// Layers whose geometry blocks a link between two nodes.
					int mask = LayerMask.GetMask(new string[]{"Default", "TransparentFX", "Ignore Raycast", "Water", "UI", "Environment", "StaticProps", "Props", "PlayerShields", "EnemyShields", "IgnorePickups", "DoorTrigger", "Transparent", "Map"});
					RaycastHit hitInfo;
					// A link is made only if line casts in both directions and sphere casts of
					// half the node size in both directions hit nothing on those layers.
					if (!Physics.Linecast(node.transform.position, c.gameObject.transform.position, mask) && !Physics.Linecast(c.gameObject.transform.position, node.transform.position, mask) && !Physics.SphereCast(node.transform.position, pathnodeSize * 0.5f, c.gameObject.transform.position - node.transform.position, out hitInfo, Vector3.Distance(node.transform.position, c.gameObject.transform.position), mask) && !Physics.SphereCast(c.gameObject.transform.position, pathnodeSize * 0.5f, node.transform.position - c.gameObject.transform.position, out hitInfo, Vector3.Distance(node.transform.position, c.gameObject.transform.position), mask))
					{
						yield return null;
						node.GetComponent<Pathnode>().ConnectWith(c.transform.parent.gameObject.GetComponent<Pathnode>());
						yield return null;
						if (recursive)
						{
							if (!pathnodes.Contains(c.transform.parent.gameObject))
							{
								// Depth-first recursion into the newly linked node, forwarding its
								// yields so the whole walk stays spread across frames.
								IEnumerator e = LinkPathnode(c.transform.parent.gameObject, 1.1f, true);
								while(e.MoveNext()) { yield return e.Current; }
								yield return null;
							}
						}
					}
				}
			}
		}
    }

    //origin room triggers
    public void Trigger(Collider col)
    {
        // Looks for IChassis_Mediator on the object one level below the root of the entering
        // collider's hierarchy; non-player colliders are ignored.
        IChassis_Mediator player = Ext_MB_GetInterface.GetInterface<IChassis_Mediator>(Ext_Transform_RootMinusOne.RootMinusOne(col.transform).gameObject);
        if (player != null)
        {
            x = transform.right;
            y = transform.up;
            z = transform.forward;
            player.EnterRoom(this);
            // AI and COOP players enter the room but never reveal the map mesh.
            if (mapMesh && player.playerID != PlayerID.AI && player.playerID != PlayerID.COOP)
            {
                mapMesh.SetActive(true);
            }
        }
    }            

    public void RoomEntered(IChassis_Mediator player)
    {
        // Reading renderer.materials creates fresh material copies on every entry; RoomExited
        // restores the shared set and destroys these copies.
        _mapMatInstances = mapMesh.GetComponent<Renderer>().materials;
        foreach (var mat in _mapMatInstances)
        {
            mat.SetColor("_Color", activeMapMeshColor);
        }
        if (player != null && !_containedPlayers.Contains(player))
        {
            _containedPlayers.Add(player);
        }
        // EnableOnRoomEnter children are enabled on every entry while at least one player is
        // inside.
        if (_containedPlayers.Count > 0)
        {
            foreach (EnableOnRoomEnter eor in childrenToTrigger)
            {
                eor.Enable(this);
            }
        }
        // Exit vertices get their key colour with alpha forced to 0, so exits keep their colour
        // but stay hidden until VisnodeSeen raises alpha. Indices beyond the colour array are
        // skipped.
        if (!roomHasBeenEntered && !isClusterCorridor)
        {
            //get the exit dict
            foreach (var item in mapKeyExitVerts)
            {
                Color kCol = Color.clear;
                switch (item.Key)
                {
                    case DoorKeyColour.NONE:
                        kCol = Color.black;
                        break;
                    case DoorKeyColour.GREEN:
                        kCol = new Color(0, 1, 0.25f);
                        break;
                    case DoorKeyColour.RED:
                        kCol = new Color(1, 0.05f, 0.05f);
                        break;
                    case DoorKeyColour.YELLOW:
                        kCol = new Color(0.7f, 0.7f, 0.07f);
                        break;
                    case DoorKeyColour.BLUE:
                        kCol = new Color(0.1f, 0.1f, 1);
                        break;
                }
                kCol.a = 0;
                for (int i = 0; i < item.Value.Count; i++)
                {
                    if (item.Value[i] < _mapMeshColors.Length)
                    {
                        _mapMeshColors[item.Value[i]] = kCol;
                    }
                }
            }
            mapMeshInstance.colors = _mapMeshColors;
        }

        if (!roomHasBeenEntered && !isClusterCorridor)
        {
            for (int i = 0; i < mapItems.Length; i++)
            {
                mapItems[i].MakeVisible();
            }

            key = gameObject.GetComponentInChildren<DoorKeySpawn>();
            if (key)
            {
                key.key.transform.parent.GetComponent<MapItem>().MakeVisible();
            }
            // Records the blocker on this room's side of each exit, or else the one on the
            // connecting exit's side.
            if (zAlignedExit.blockedExit != null)
            {
                blockedExits.Add(zAlignedExit.blockedExit);
            }
            else
            if (zAlignedExit.connectingExit != null && zAlignedExit.connectingExit.blockedExit != null)
            {
                blockedExits.Add(zAlignedExit.connectingExit.blockedExit);
            }
            foreach (var otherExit in otherExits)
            {
                if (otherExit.blockedExit != null)
                {
                    blockedExits.Add(otherExit.blockedExit);
                }
                else
                if (otherExit.connectingExit != null && otherExit.connectingExit.blockedExit != null)
                {
                    blockedExits.Add(otherExit.connectingExit.blockedExit);
                }
            }

            //reactor
            if (isReactorRoom)
            {
                MobSpawner[] mobSpawners = gameObject.GetComponentsInChildren<MobSpawner>();
                foreach (var item in mobSpawners)
                {
                    if (item.gameObject.name.ToLower().Contains("reactor"))
                    {
                        reactor = item.gameObject;
                        MapItem mi = item.mob.GetComponent<MapItem>();
                        if (mi != null)
                        {
                            mi.MakeVisible();
                        }
                        break;
                    }
                }
            }

            //loot
            LootBox[] lb = gameObject.GetComponentsInChildren<LootBox>();
            // Chests are appended only on the first entry, so each LootBox is listed once.
            chests.AddRange(lb);

            isChallengeRoom = isEventRoom;
        }
        if (_exitCullHandler != null)
            _exitCullHandler.enabled = true;

        // Called after the exit-cull handler is enabled, so the room-visibility update runs with
        // it active.
        SUBGEN2.GET.UpdateRoomVisibility(this);

        roomHasBeenEntered = true;
    }

    public void RoomExited(IChassis_Mediator player)
    {
        // Puts back the shared materials captured in Start before destroying the per-entry copies.
        mapMesh.GetComponent<Renderer>().sharedMaterials = _mapMeshSharedMats[0];
        if (_mapMatInstances != null)
        {
            foreach (var mat in _mapMatInstances)
            {
                Destroy(mat);
            }
        }
        _mapMatInstances = null;

        if (_containedPlayers.Contains(player))
        {
            _containedPlayers.Remove(player);
        }
        // Triggered children are disabled only when the last player has left.
        if (_containedPlayers.Count == 0)
        {
            foreach (EnableOnRoomEnter eor in childrenToTrigger)
            {
                eor.Disable(this);
            }
        }
        if (_exitCullHandler != null)
            _exitCullHandler.enabled = false;
    }

    /// <summary>
    /// Only event rooms track spawned mobs; elsewhere the call has no effect.
    /// </summary>
    public void OnMobSpawned(IAIInterface mob)
    {
        if(isEventRoom)
        {
            spawnedEventMobs.Add(mob);
        }
    }

    /// <summary>
    /// Example: three spawned event mobs; the third tracked death empties spawnedEventMobs and
    /// calls DeactivateEventRoom. Mobs that were never registered are ignored.
    /// </summary>
    public void OnMobDie(IAIInterface mob)
    {
        if (isEventRoom)
        {
            if (spawnedEventMobs.Contains(mob))
            {
                spawnedEventMobs.Remove(mob);
                killedEventMobs.Add(mob);
                if (spawnedEventMobs.Count == 0)
                {
                    DeactivateEventRoom();
                }
            }
        }
    }
    
    /// <summary>
    /// Reveals vertices by setting only their alpha to 1, keeping any exit tint from RoomEntered.
    /// vn.all reveals the whole map; the colours are reassigned because changes to the array do not
    /// reach the mesh otherwise.
    /// </summary>
    public void VisnodeSeen(Visnode vn, IChassis_Mediator player)
    {
        if (mapMesh && player.playerID != PlayerID.AI && player.playerID != PlayerID.COOP)
        {
            mapMesh.SetActive(true);
        }


        if (!vn.all)
        {
            for (int i = 0; i < vn.mapVerts.Count; i++)
            {
                _mapMeshColors[vn.mapVerts[i]].a = 1;
            }
        }
        else
        {
            for (int i = 0, c = _mapMeshColors.Length; i < c; i++)
            {
                _mapMeshColors[i].a = 1;
            }
        }
        mapMeshInstance.colors = _mapMeshColors;
    }

    /// <summary>
    /// Cluster corridors get an empty map, which RoomEntered never iterates anyway.
    /// </summary>
    public Dictionary<DoorKeyColour, List<int>> GetMapExitVertices()
    {
        //if this is a cluster corridor, return an empty map
        if (isClusterCorridor)
        {
            return new Dictionary<DoorKeyColour, List<int>>();
        }

        Dictionary<Vector3, DoorKeyColour> tempDict = new Dictionary<Vector3, DoorKeyColour>();
        Mesh mesh = mapMesh.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] verts = mesh.vertices;
        // The door comes from this exit first, otherwise from the connecting exit.
        Door door = zAlignedExit.door != null ? zAlignedExit.door.GetComponentInChildren<Door>() : (zAlignedExit.connectingExit != null ? (zAlignedExit.connectingExit.door != null ? zAlignedExit.connectingExit.door.GetComponentInChildren<Door>() : null) : null);
        // The colour is NONE if either side of the exit is blocked, the door's key colour if the
        // door has one, and GREEN in every other case, including when no door is found.
        DoorKeyColour colour = DoorKeyColour.GREEN;
        if (zAlignedExit.blockedExit != null || (zAlignedExit.connectingExit != null && zAlignedExit.connectingExit.blockedExit != null))
        {
            colour = DoorKeyColour.NONE;
        }
        else
        if (door != null)
        {
            if (door.keyColour != DoorKeyColour.NONE)
            {
                colour = door.keyColour;
            }
            else
            {
                colour = DoorKeyColour.GREEN;
            }
        }
        // Vertices are keyed by position, not index, so when exits share a position the first one
        // to claim it wins, with zAlignedExit first.
        foreach (int v in zAlignedExit.vertices)
        {
            if (!tempDict.ContainsKey(verts[v]))
            {
                tempDict.Add(verts[v], colour);
            }
        }
        foreach (var otherExit in otherExits)
        {
            Door door2 = otherExit.door != null ? otherExit.door.GetComponentInChildren<Door>() : (otherExit.connectingExit != null ? (otherExit.connectingExit.door != null ? otherExit.connectingExit.door.GetComponentInChildren<Door>() : null) : null);
            colour = DoorKeyColour.GREEN;
            if (otherExit.blockedExit != null || (otherExit.connectingExit != null && otherExit.connectingExit.blockedExit != null))
            {
                colour = DoorKeyColour.NONE;
            }
            else
            if (door2 != null)
            {
                if (door2.keyColour != DoorKeyColour.NONE)
                {
                    colour = door2.keyColour;
                }
                else
                {
                    colour = DoorKeyColour.GREEN;
                }
            }
            foreach (int v in otherExit.vertices)
            {
                if (!tempDict.ContainsKey(verts[v]))
                {
                    tempDict.Add(verts[v], colour);
                }
            }
        }
        // Every enum value gets a list, possibly empty. Each mesh vertex whose position matches a
        // claimed position is added, so a seam vertex duplicated at indices 5 and 12 lands in the
        // list under both indices.
        Dictionary<DoorKeyColour, List<int>> colVertIndices = new Dictionary<DoorKeyColour, List<int>>();
        DoorKeyColour[] vals = Tools.EnumValues<DoorKeyColour>();
        for (int j = 0; j < vals.Length; j++)
        {
            colVertIndices.Add(vals[j], new List<int>());
        }
        for (int i = 0; i < verts.Length; i++)
        {
            if (tempDict.ContainsKey(verts[i]))
            {
                colVertIndices[tempDict[verts[i]]].Add(i);
            }
        }
        return colVertIndices;
    }

    public override bool GetLocked()
    {
        try
        {
            // The comparison with null uses Unity's overloaded check, so a destroyed room counts
            // as locked, and any exception while reading also counts as locked.
            return (gameObject == null) || zoneLocked;
        }
        catch
        {
            return true;
        }
    }

    public List<RoomExit> allExits
    {
        get
        {
            if (_allExits == null)
            {
                _allExits = new List<RoomExit>();
                _allExits.Add(zAlignedExit);
                for (int i = 0; i < otherExits.Count; i++)
                {
                    _allExits.Add(otherExits[i]);
                }
            }
            return _allExits;
        }
    }

    public List<RoomExit> otherExits = new List<RoomExit>();

    /// <summary>
    /// Adds a temporary MeshCollider so the checks and raycasts below hit the room shell, then
    /// removes it at the end. Starting from the mean world position of all main-mesh vertices, it
    /// picks the nearest placeholder node whose 2-unit sphere touches nothing.
    /// </summary>
    public void SetTeleportTarget()
    {
        mainMesh.AddComponent<MeshCollider>();
        Vector3 middle = Vector3.zero;
        Mesh m = mainMesh.GetComponent<MeshFilter>().sharedMesh;

        Vector3[] ms = m.vertices;
        foreach (var v in ms)
        {
            middle += mainMesh.transform.TransformPoint(v);
        }
        middle /= ms.Length;
        Vector3 target = middle;
        var currentMinDist = float.MaxValue;
        foreach (PathnodePlaceholder pnp in placeholderPathnodes)
        {
            Vector3 lTarget = mainMesh.transform.TransformPoint(pnp.localPosition);
            bool b = Physics.CheckSphere(lTarget, 2, LayerMask.GetMask(new string[]{"Default", "TransparentFX", "Ignore Raycast", "Water", "UI", "Environment", "StaticProps", "Props", "PlayerShields", "EnemyShields", "IgnorePickups", "DoorTrigger", "Transparent", "Map"}));
            if (!b)
            {
                float currentDist = Vector3.Distance(lTarget, middle);
                if (currentDist < currentMinDist)
                {
                    target = lTarget;
                    currentMinDist = currentDist;
                }
            }
        }

        // If placeholders exist but none is clear, the target falls back to the zAlignedExit node.
        // With no placeholders at all, the vertex mean is kept and goes through the wall
        // averaging.
        if (currentMinDist == float.MaxValue && placeholderPathnodes.Count > 0)
        {
            target = mainMesh.transform.TransformPoint(placeholderPathnodes[zAlignedExit.pathnodePlaceholderId].localPosition); 
        }
        else
        {
            // Moves the target towards the middle of the surrounding space by averaging wall hits
            // in six axis directions. Example: at y=0, a hit 3 up, a hit 1 down and four hits at
            // y=0 give a mean y of 2/6, about 0.33.
            List<Vector3> vertexTargets = new List<Vector3>();
            vertexTargets.Add(WallHitTest(target, Vector3.up));
            vertexTargets.Add(WallHitTest(target, Vector3.down));
            vertexTargets.Add(WallHitTest(target, Vector3.left));
            vertexTargets.Add(WallHitTest(target, Vector3.right));
            vertexTargets.Add(WallHitTest(target, Vector3.forward));
            vertexTargets.Add(WallHitTest(target, Vector3.back));
            Vector3 finTarget = Vector3.zero;
            foreach (var vt in vertexTargets)
            {
                finTarget += vt;
            }
            finTarget /= vertexTargets.Count;
            target = finTarget;
        }
        localTeleportTarget = gameObject.transform.InverseTransformPoint(target);

        DestroyImmediate(mainMesh.GetComponent<MeshCollider>());
    }

    [HeaderAttribute("DEBUG")]
    public int testSpawnNode = -1;

    /// <summary>
    /// Converts the stored local target back to world space using the room's current transform.
    /// </summary>
    public Vector3 GetTeleportTarget()
    {
        return gameObject.transform.TransformPoint(localTeleportTarget);
    }

    /// <summary>
    /// Returns the first hit point along the ray, with no distance limit, or the start position if
    /// nothing on those layers is hit.
    /// </summary>
    public Vector3 WallHitTest(Vector3 position, Vector3 direction)
    {
        RaycastHit hitInfo;
        if (Physics.Raycast(position, direction, out hitInfo, float.MaxValue, LayerMask.GetMask(new string[]{"Default", "TransparentFX", "Ignore Raycast", "Water", "UI", "Environment", "StaticProps", "Props", "PlayerShields", "EnemyShields", "IgnorePickups", "DoorTrigger", "Transparent", "Map"})))
        {
            return hitInfo.point;
        }
        return position;
    }

    /// <summary>
    /// Filled with the room's LootBoxes on the first RoomEntered.
    /// </summary>
    [HideInInspector]
    public List<LootBox> chests = new List<LootBox>();
}
