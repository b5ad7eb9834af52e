/*
 * Builds a procedural sublevel as one long Unity coroutine, then switches room-to-room visibility
 * on and off while the sublevel is played. Start runs Generate step by step inside a retry loop.
 * It hands control back to Unity only when a per-frame time budget is spent, and it reseeds after
 * any exception. Generate chains stages that share this component's fields: it grows biomes, fits
 * start and end rooms to the farthest pair of unused exits, and scores the critical path and dead
 * ends. It then places event rooms, teleporters, pathnodes, keyed zones, loot and mob spawners,
 * and last builds a per-room occlusion table. Nested stages hand back results through Boxed
 * objects, and UpdateRoomVisibility and UpdateExitVisibility only act once the occlusion table
 * exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
///   The top-level SUBGEN 2 component.
/// </summary>
public class SUBGEN2 : MonoBehaviour
{
  #region Private

  // Pass through for static properties
  public static UnityEngine.LayerMask collisionLayers { get { return GET._collisionLayers; } }
  /// <summary>
  /// Both static masks read through GET, so they only give values once an instance has run Awake
  /// and before it is destroyed; reading them with GET null throws.
  /// </summary>
  public static UnityEngine.LayerMask pathnodeCollisionLayers { get { return GET._pathnodeCollisionLayers; } }

  // Prefabs path
  private const string _subgenPrefabsPath = "SUBGEN2Prefabs/";
  /// <summary>
  /// Awake passes this folder as the Prefabs root, so the names given to Prefabs.Fetch below are
  /// looked up relative to it.
  /// </summary>
  public static string subgenPrefabsPath { get { return _subgenPrefabsPath; } }

  #region Coroutine
  /// <summary>
  /// Seconds of generation work allowed before Start yields to Unity; it is recomputed from
  /// subgenTime and the load frame rate at the start of the Start coroutine.
  /// </summary>
  private float maxFrameTime; // set in the Start coroutine
  /// <summary>
  /// Stopwatch reading at the start of the current budget window; Update and CheckTime both reset
  /// it.
  /// </summary>
  private double lastFrameTime;
  /// <summary>
  /// Share of each frame's time handed to generation; divided by SL0Wrapper.loadFps to get
  /// maxFrameTime.
  /// </summary>
  private float subgenTime = 0.75f;
  #endregion

  #region Private generation variables
  /// <summary>
  /// One entry per BiomeSettings component on this GameObject, in GetComponents order; Generate
  /// builds one biome per entry in that order.
  /// </summary>
  private BiomeSettings[] biomes;
  private BiomeGen currentBiome;
  /// <summary>
  /// Biomes that Generate accepted, in build order; later biomes are rooted on the last entry, and
  /// almost every later stage iterates this list.
  /// </summary>
  private List<BiomeGen> completedBiomes = new List<BiomeGen>();
  /// <summary>
  /// Set only when AddStartAndEndRoom places both rooms; its two exits anchor the critical path,
  /// the exit zone and the key search. Clear resets it to null.
  /// </summary>
  private UnusedExitPair startEndPair;

  /// <summary>
  /// Counts event-room minibosses across one generation so no more than config.maxMinibosses are
  /// rolled; Clear resets it.
  /// </summary>
  private int minibossesSpawned;
  #endregion

  // Convenience variable for storing occlusion related metrics
  class RoomOcclusionData
  {
    /// <summary>
    /// Occlusion result for a single room: the rooms seen through its exits, the rooms hidden from
    /// it, and the seen rooms grouped by the exit they are reached through.
    /// </summary>
    public Room room;
    public List<Room> visibleRooms { get; private set; }
    public List<Room> occludedRooms { get; private set; }
    /// <summary>
    /// Keyed by an exit of the owning room; each list starts with the directly connected room and
    /// grows with the rooms that RecurseTestOcclusion finds visible through that exit.
    /// </summary>
    public Dictionary<RoomExit, List<Room>> visibleRoomsByExit { get; private set; }

    public RoomOcclusionData( Room r )
    {
      room = r;
      visibleRooms = new List<Room>();
      occludedRooms = new List<Room>();
      visibleRoomsByExit = new Dictionary<RoomExit, List<Room>>();
    }
  }

  // Convenience class for storing occlusion related metrics
  class RoomNode
  {
    public Room room { get; private set; }
    /// <summary>
    /// The three lists are index-aligned: entry i holds a neighbour node, the exit on this room
    /// leading to it, and that neighbour's matching exit.
    /// </summary>
    public List<RoomNode> connectedNodes { get; private set; }
    public List<RoomExit> theirConnectedExits { get; private set; }
    public List<RoomExit> myConnectedExits { get; private set; }

    public RoomNode( Room r )
    {
      room = r;
      connectedNodes = new List<RoomNode>();
      theirConnectedExits = new List<RoomExit>();
      myConnectedExits = new List<RoomExit>();
    }

    public void AddConnectedNode( RoomNode node, RoomExit myExit, RoomExit theirExit )
    {
      // Duplicate neighbours are skipped, so if two exits lead to the same room, only the first
      // exit is recorded and the parallel lists stay the same length.
      if( !connectedNodes.Contains( node ) )
      {
        connectedNodes.Add( node );
        theirConnectedExits.Add( theirExit );
        myConnectedExits.Add( myExit );
      }
    }
  }
  #endregion

  #region Public
  /// <summary>
  /// Singleton handle assigned in Awake and cleared in OnDestroy; the static layer-mask properties
  /// depend on it.
  /// </summary>
  public static SUBGEN2 GET = null;

  /// <summary>
  /// When set, AddStartAndEndRoom picks a start room from config.tutorialRooms, and rooms with
  /// spawning disabled get no pathnodes.
  /// </summary>
  public static bool tutorial;

  #region Debug
  public Stopwatch subgenSw = new Stopwatch(); // the SUBGEN 2 local stopwatch - public so it can be debugged
  #endregion

  public GameObject world;

  #region Debug
  public SUBGEN2Config config = new SUBGEN2Config();
  #endregion

  public LayerMask _collisionLayers;

  public LayerMask _pathnodeCollisionLayers;

  [SerializeField]
  private AppView.ProjectilePoolSpec[] _prePoolProjectiles;

  /// <summary>
  /// Filled in the occlusion stage with every Room under the world object; rooms[0] is the root of
  /// the room-graph walk.
  /// </summary>
  [HideInInspector]
  public Room[] rooms;

  /// <summary>
  /// Cleared at the start of each attempt by Clear.
  /// </summary>
  [HideInInspector]
  public List<string> usedRoomNames = new List<string>();

  // Dictionaries
  Dictionary<Room, RoomOcclusionData> _roomOcclusionMap = new Dictionary<Room, RoomOcclusionData>();
  /// <summary>
  /// One RoomNode per room, filled during the occlusion stage; RecurseLinkRoomNodes looks up
  /// neighbours here, so every room must be added before linking starts.
  /// </summary>
  Dictionary<Room, RoomNode> _roomNodeMap = new Dictionary<Room, RoomNode>();
  #endregion

  #region Event Functions
  public void Awake()
  {
    // GET must be set before anything reads the static collision masks or the singleton components
    // added next.
    GET = this;
    gameObject.AddComponent<GO>();
    // GO, Prefabs and Rand are added here and removed again by DestroySingletons; Generate seeds
    // Rand and fetches prefabs through Prefabs.
    gameObject.AddComponent<Prefabs>().rootPath = subgenPrefabsPath;
    gameObject.AddComponent<Rand>();

    // Read once; adding or removing BiomeSettings components after Awake has no effect on
    // generation.
    biomes = GetComponents<BiomeSettings>();

    // Warms the projectile pools up front, one request per configured prefab with its max count.
    if( _prePoolProjectiles != null )
    {
      for( int i = 0; i < _prePoolProjectiles.Length; ++i )
        Projectile_View.FillPoolAsync( _prePoolProjectiles[i].prefab, _prePoolProjectiles[i].max );
    }
  }

  private void OnDestroy()
  {
    GET = null;
  }

  /// <summary>
  /// Resets lastFrameTime each frame, so the first CheckTime after a resumed step measures the
  /// budget from this frame's Update.
  /// </summary>
  public void Update()
  {
    // SUBGEN 2 time management - need a main thread marker for timing
    lastFrameTime = subgenSw.Elapsed.TotalSeconds;
  }

  // Main Coroutine
  public IEnumerator Start()
  {
    // Setup the frame-by-frame time management
    maxFrameTime = subgenTime / SL0Wrapper.loadFps;
    // The budget just computed is the per-frame share in seconds; for example 0.75 at a load rate
    // of 30 fps gives 0.025 s of generation per frame.
    subgenSw.Start();
    // Starting the window here means the first budget check is measured from the start of the
    // coroutine, not from zero.
    lastFrameTime = subgenSw.Elapsed.TotalSeconds;

    // send pre-generate event
    SL0Wrapper.OnPreGenerate();

    // Failed attempts so far; used only in the error log.
    int iterations = 0;

    // Outer retry loop: every pass builds a fresh Generate enumerator, and the loop exits only
    // after a pass with no exception.
    while( true )
    {
      Exception exception = null;
      IEnumerator e = Generate();

      // Steps the generator by hand so exceptions can be caught; C# cannot yield from inside a try
      // block that has a catch clause.
      while( true )
      {
        exception = null;
        try
        {
          // False means Generate ran to its end, which counts as success.
          if( !e.MoveNext() )
            break;
        }
        catch( Exception ex )
        {
          exception = ex;
          break;
        }

        // Steps run back to back in the same frame until the time budget is used up; only then is
        // control handed to Unity, and e.Current is otherwise ignored.
        if( CheckTime() )
          yield return e.Current;
      }

      // Success ends the loop; any exception leads to another full attempt.
      if( exception == null )
        break;
      else
      {
        // A retry with the same seed would likely fail the same way, so later attempts draw a new
        // random seed inside Generate.
        config.randomizeSeed = true;
        Debug.LogError( "SUBGEN attempt " + iterations + " failed - retrying.\nException: " + exception.Message + "\n" + exception.StackTrace );
        iterations++;
      }
    }

    // Post-generation hooks run only after a successful attempt, with one frame in between.
    SL0Wrapper.SetDropFlatness( config.dropFlatness );
    yield return null;
    SL0Wrapper.OnPostGenerate();
  }

  // as the player moves through the sub, room-to-room culling is updated via these two methods
  private Room _currentRoom;
  /// <summary>
  /// Called as the player enters a room: the room and its exit culling are switched on, rooms in
  /// its visible list are re-shown with exit culling reset, and rooms in its occluded list are
  /// hidden. Rooms in neither list are left as they were.
  /// </summary>
  public void UpdateRoomVisibility( Room currentRoom )
  {
    _currentRoom = currentRoom;
    _currentRoom.SetCullingVisibility( true );
    _currentRoom.SetOcclusionVisibility( true );
    _currentRoom.SetExitCullingVisibility( true );

    if( _roomOcclusionMap != null )
    {
      RoomOcclusionData rod = null;
      // Rooms missing from the map, for example before generation has built it, get only the three
      // calls above.
      if( _roomOcclusionMap.TryGetValue( currentRoom, out rod ) )
      {
        // Exit culling is reset here so that UpdateExitVisibility can narrow it down again per
        // exit.
        for( int i = 0; i < rod.visibleRooms.Count; ++i )
        {
          rod.visibleRooms[i].ResetExitCullingVisibility();
          rod.visibleRooms[i].SetOcclusionVisibility( true );
        }
        // The occluded list holds every non-flange room that is not in the visible list, so
        // together the two loops cover the whole level except flanges.
        for( int i = 0; i < rod.occludedRooms.Count; ++i )
          rod.occludedRooms[i].SetOcclusionVisibility( false );
      }
    }
  }

  /// <summary>
  /// Shows or hides the rooms seen through one exit of the current room, using the per-exit lists
  /// built by RecurseTestOcclusion.
  /// </summary>
  public void UpdateExitVisibility( RoomExit re, bool visible )
  {
    // Only exits of the room last passed to UpdateRoomVisibility matter; calls for other rooms'
    // exits are ignored.
    if( re.room != _currentRoom )
      return;

    if( _roomOcclusionMap != null )
    {
      RoomOcclusionData rod = null;
      if( _roomOcclusionMap.TryGetValue( _currentRoom, out rod ) )
      {
        List<Room> rooms = null;
        if( rod.visibleRoomsByExit.TryGetValue( re, out rooms ) )
        {
          for( int i = 0; i < rooms.Count; ++i )
            rooms[i].SetExitCullingVisibility( visible );
        }
      }
    }
  }

  /// <summary>
  /// Resets all per-attempt state and destroys everything under the world object; Generate calls it
  /// at the start of every start/end attempt. The world scale is reset because Generate multiplies
  /// it by config.worldScale.
  /// </summary>
  public IEnumerator Clear()
  {
    // Clear all chunk-specific variables
    minibossesSpawned = 0;
    // Cleared before any biome is built, so earlier attempts cannot affect which room names count
    // as used.
    usedRoomNames.Clear();
    currentBiome = null;
    completedBiomes.Clear();
    startEndPair = null;

    // Clear all occlusion-specific variables
    _currentRoom = null;
    _roomOcclusionMap.Clear();
    _roomNodeMap.Clear();

    // Brief pause
    yield return null;

    // Destroy all children in the world container
    for( int i = world.transform.childCount - 1; i >= 0; --i )
    {
      // Children are destroyed from the last index down, so removing one never shifts the index of
      // those still to be destroyed; each destroy is its own step, which keeps it within the frame
      // budget.
      DestroyImmediate( world.transform.GetChild( i ).gameObject );
      yield return null;
    }

    // Reset scale
    world.transform.localScale = Vector3.one;
    yield return null;
  }

  /// <summary>
  /// Removes the helper components Awake added; each is checked first so repeated calls do nothing.
  /// </summary>
  public void DestroySingletons()
  {
    if( gameObject.GetComponent<GO>() != null )
      DestroyImmediate( gameObject.GetComponent<GO>() );
    if( gameObject.GetComponent<Prefabs>() != null )
      DestroyImmediate( gameObject.GetComponent<Prefabs>() );
    if( gameObject.GetComponent<Rand>() != null )
      DestroyImmediate( gameObject.GetComponent<Rand>() );
  }

  /// <summary>
  /// Returns true once the time since lastFrameTime exceeds maxFrameTime, and opens a new window at
  /// the same moment.
  /// </summary>
  public bool CheckTime()
  {
    // For example, with a 0.025 s budget, 0.03 s elapsed returns true and resets the window, while
    // 0.01 s returns false so Start keeps stepping in the same frame.
    if( ( subgenSw.Elapsed.TotalSeconds - lastFrameTime ) > maxFrameTime )
    {
      lastFrameTime = subgenSw.Elapsed.TotalSeconds;
      return true;
    }
    else
    {
      return false;
    }
  }

  /// <summary>
  /// The full generation pipeline as one iterator. Each stage's nested coroutine is stepped inline,
  /// and its yields are passed on so that Start's time budget applies to every small step. The
  /// stage order matters: critical path data feeds dead ends, event rooms and zones; blocking exits
  /// requires a recalculation; pathnodes must exist before A* searches, zones, keys and spawns.
  /// </summary>
  public IEnumerator Generate()
  {
    // Local stopwatch used only for the duration log at the end.
    Stopwatch generateSw = new Stopwatch();
    generateSw.Start();

    IEnumerator coroutine;

    #region Initialization
    // Set up collision check
    CollisionCheck.method = config.collisionCheckMethod;

    // Set up seed
    if( config.randomizeSeed )
      config.seed = Guid.NewGuid().GetHashCode().ToString();
    // Folds the seed string into an int with a running hash*31+char; for example "ab" gives 97,
    // then 97*31+98 = 3105. Overflow wraps silently, since the project does not enable checked
    // arithmetic.
    SL0Wrapper.subgenSeed = config.seed.Aggregate( 0, ( hash, ch ) => hash * 31 + ch );

    // Set up randomization
    Rand.SetSeed( SL0Wrapper.subgenSeed );
    // Rand is seeded from the hashed string, so the same seed string replays the same choices as
    // long as the stage order is unchanged.
    yield return null;
    #endregion

    #region Generating StartRoom and EndRoom
    bool startEndSuccess = false;
    int startEndIterations = 0;
    // Each pass wipes the world and rebuilds every biome before trying to place start and end
    // rooms again.
    while( !startEndSuccess )
    {
      // clear
      coroutine = Clear();
      // Stepping a nested coroutine and yielding its Current forwards every inner step up to
      // Start; all nested stages in this class are run this way.
      while( coroutine.MoveNext() ) { yield return coroutine.Current; }
      yield return null;

      // Once config.maxIterations is passed, the loop exits without a start/end pair, leaving
      // startEndPair null; the later stages that read it then throw, and Start retries with a
      // random seed.
      ++startEndIterations;

      // escape for too many iterations - there may be a way to create a level, it just may not be possible to find it
      if( startEndIterations > config.maxIterations )
        break;

      #region Biome Generation
      // go through all biomes
      for( int i = 0; i < biomes.Length; ++i )
      {
        // biome setup
        currentBiome = new BiomeGen( biomes[i], config, this );
        yield return null;

        // try to generate a biome with all constraints
        int biomeIterations = 0;
        // A biome is accepted once it reaches targetNumRoomsMin rooms; each BiomeGen.Generate call
        // counts as one attempt against targetIterationsMax.
        bool validBiome = false;
        while( !validBiome )
        {
          // made too many attempts!
          ++biomeIterations;
          if( biomeIterations > biomes[i].targetIterationsMax )
            break;

          // first biome
          if( i == 0 )
          {
            // The first biome is generated without a root exit.
            coroutine = currentBiome.Generate();
            while( coroutine.MoveNext() ) { yield return coroutine.Current; }
            yield return null;

            // biome has enough rooms - success!
            if( currentBiome.GetNumRooms() >= biomes[i].targetNumRoomsMin )
            {
              validBiome = true;
              yield return null;
            }
          }
          // biomes 2+
          else
          {
            RoomExit biomeRoot = null;
            // Each later biome grows from the most recently completed biome, never from older
            // ones.
            BiomeGen lastBiome = completedBiomes[completedBiomes.Count - 1];
            // A random cluster of that biome is picked; if it has no unused exits, the attempt is
            // spent without generating anything.
            List<RoomExit> lastBiomeUnusedExits = lastBiome.clusters[Rand.R( 0, lastBiome.clusters.Count )].unusedExits;

            if( lastBiomeUnusedExits.Count > 0 )
            {
              biomeRoot = lastBiomeUnusedExits[Rand.R( 0, lastBiomeUnusedExits.Count )];

              coroutine = currentBiome.Generate( biomeRoot );
              while( coroutine.MoveNext() ) { yield return coroutine.Current; }
              yield return null;

              if( currentBiome.GetNumRooms() >= biomes[i].targetNumRoomsMin )
              {
                validBiome = true;
                // The root exit is removed from the pool only on success, so a failed attempt can
                // pick the same exit again.
                lastBiomeUnusedExits.Remove( biomeRoot );
                yield return null;
              }
            }
          }
          yield return null;
        }

        // condition: biome of valid size has been generated
        if( validBiome )
        {
          completedBiomes.Add( currentBiome );
          yield return null;
        }
        // condition: biome has occurred, but isn't valid size (should be last case met)
        else
        {
          // A biome that never reached its minimum is still kept when it has any rooms, so later
          // biomes and stages can use it; an empty one is dropped.
          if( currentBiome.GetNumRooms() > 0 )
          {
            completedBiomes.Add( currentBiome );
          }
        }
      }
      yield return null;
      #endregion

      #region StartEnd
      // generate start and end room
      // (these calls include multiple levels of nested coroutines)
      Boxed boxedStartEndSuccess = new Boxed();
      // The result comes back through the Boxed object because an iterator cannot return a value.
      coroutine = AddStartAndEndRoom( boxedStartEndSuccess );
      while( coroutine.MoveNext() ) { yield return coroutine.Current; }
      // False repeats the whole clear-and-rebuild pass.
      startEndSuccess = boxedStartEndSuccess.boolValue;
      yield return null;

      #endregion
    }
    #endregion

    #region Critical Path
    // calculate critical path
    coroutine = CalculateCriticalPath();
    // The first pass marks critical path rooms and room scores, which dead-end checks and
    // event-room placement read.
    while( coroutine.MoveNext() ) { yield return coroutine.Current; }
    yield return null;
    #endregion

    #region Dead Ends
    // calculate dead ends
    coroutine = CalculateDeadEnds();
    while( coroutine.MoveNext() ) { yield return coroutine.Current; }
    yield return null;
    #endregion

    #region Event Rooms
    // generate event rooms
    coroutine = AddEventRooms();
    // Event rooms are attached only to dead ends that are far enough from the critical path, so
    // this stage must follow both calculations above.
    while( coroutine.MoveNext() ) { yield return coroutine.Current; }
    yield return null;
    #endregion

    #region Blocking unused exits
    // block unused exits
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      // Each biome closes the exits still left in its clusters' unused lists.
      coroutine = biomeGen.BlockUnusedExits();
      while( coroutine.MoveNext() ) { yield return coroutine.Current; }
      yield return null;
    }
    #endregion

    #region Recalculate Critical Path and Dead Ends
    // Critical Path needs to be recalculated after blocking unused exits (as certain tree-branches may have been merged)
    // calculate critical path
    coroutine = CalculateCriticalPath( true );
    // Passing true also draws debug lines between consecutive critical path rooms.
    while( coroutine.MoveNext() ) { yield return coroutine.Current; }
    yield return null;

    // Recalculate dead ends
    coroutine = CalculateDeadEnds();
    while( coroutine.MoveNext() ) { yield return coroutine.Current; }
    yield return null;
    #endregion

    #region Teleporters
    // generate teleporters
    coroutine = AddTeleporters();
    // Teleporters need the recalculated dead ends, critical path levels and teleportRoom links.
    while( coroutine.MoveNext() ) { yield return coroutine.Current; }
    yield return null;
    #endregion

    #region Pathnodes
    // prepare rooms for pathnode generation
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      // First pass: prepares every room's colliders before any pathnode is placed.
      foreach( Cluster c in biomeGen.clusters )
      {
        // get rooms in cluster
        Room[] roomsInCluster = c.gameObject.GetComponentsInChildren<Room>();
        yield return null;

        // path
        foreach( Room r in roomsInCluster )
        {
          // Only rooms flagged isRoom revert placeholder hulls; prop colliders and pathnode
          // collider ignore are switched for every room.
          if( r.isRoom )
          {
            // revert any placeholder hulls
            r.RevertPlaceholders();
          }
          yield return null;

          r.EnablePropColliders();
          yield return null;

          r.TogglePathnodeColliderIgnore( false );
          yield return null;
        }
      }
    }
    #endregion

    #region Pathnodes
    // assign pathnodes ("grid")
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        // get rooms in cluster
        Room[] roomsInCluster = c.gameObject.GetComponentsInChildren<Room>();
        yield return null;

        // path
        foreach( Room r in roomsInCluster )
        {
          // Second pass: places and links pathnodes, then joins them across connected exits.
          if( r.isRoom )
          {
            // in the tutorial, skip rooms with spawning disabled
            if( !tutorial || ( tutorial && !r.disableSpawning ) )
            {
              // Node grids are added and linked only in rooms flagged isClusterCorridor; other
              // rooms get only the exit-to-exit links below.
              if( r.isClusterCorridor )
              {
                coroutine = r.AddPathnodes( config.pathnodeGridSize, config.pathnodeSize );
                while( coroutine.MoveNext() ) { yield return coroutine.Current; }
                yield return null;
              }
              yield return null;

              // link pathnodes
              if( r.isClusterCorridor )
              {
                coroutine = r.LinkPathnodes( config.pathnodeLinkSize );
                while( coroutine.MoveNext() ) { yield return coroutine.Current; }
                yield return null;
              }
              yield return null;

              // link main
              if( r.zAlignedExit.pathnode != null && r.zAlignedExit.connectingExit != null && r.zAlignedExit.connectingExit.pathnode != null )
              {
                // Joins this room's main exit node to the node of the exit it connects to, so the
                // node graph spans room boundaries.
                r.zAlignedExit.pathnode.GetComponent<Pathnode>().ConnectWith( r.zAlignedExit.connectingExit.pathnode.GetComponent<Pathnode>() );
                yield return null;
              }

              // link others
              foreach( RoomExit otherExit in r.otherExits )
              {
                // Every other exit is joined the same way whenever both sides have a pathnode.
                if( otherExit.pathnode != null && otherExit.connectingExit != null && otherExit.connectingExit.pathnode != null )
                {
                  otherExit.pathnode.GetComponent<Pathnode>().ConnectWith( otherExit.connectingExit.pathnode.GetComponent<Pathnode>() );
                  yield return null;
                }
              }

              // if a corridor, link main to other
              if( r.isClusterCorridor )
              {
                // Uses otherExits[0], so this step expects such rooms to have at least one other
                // exit with a pathnode.
                r.zAlignedExit.pathnode.GetComponent<Pathnode>().ConnectWith( r.otherExits[0].pathnode.GetComponent<Pathnode>() );
                yield return null;
              }

              // cleanup old nodes
              if( r.isClusterCorridor )
              {
                foreach( GameObject node in r.tempPathnodes )
                {
                  // Nodes created during placement but not kept in the final pathnodes list are
                  // destroyed here; kept nodes stay.
                  if( !r.pathnodes.Contains( node ) )
                  {
                    DestroyImmediate( node );
                    yield return null;
                  }
                }

                // The temporary lists are emptied only after their objects have been destroyed.
                r.tempPathnodes.Clear();
                r.traversedNodes.Clear();
                yield return null;
              }
            }
          }
        }
      }
    }

    // toggle collisions back on
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        // get rooms in cluster
        Room[] roomsInCluster = c.gameObject.GetComponentsInChildren<Room>( false );
        yield return null;

        // path
        foreach( Room r in roomsInCluster )
        {
          // Third pass: switches the pathnode collider ignore back on now that placement no longer
          // needs it.
          r.TogglePathnodeColliderIgnore( true );
          yield return null;
        }
      }
    }
    #endregion

    #region World scale
    // rescale world
    world.transform.localScale *= config.worldScale;
    yield return null;
    #endregion

    #region Pathnode test
    List<Pathnode> path = new List<Pathnode>();
    try
    {
      // A* from the start exit's node to the end exit's node; any exception leaves the path empty,
      // so no debug lines are drawn.
      path = new AStarSearch( startEndPair.a.pathnode.GetComponent<Pathnode>(), startEndPair.b.pathnode.GetComponent<Pathnode>() ).GetPath();
    }
    catch { }

    yield return null;

    // draw debug lines along the path
    for( int i = 0; i < path.Count; ++i )
    {
      Pathnode pathnode = path[i];

      // instantiate line to next (if exists)
      if( i < path.Count - 1 )
      {
        // Draws one "Line" segment from each node to the next along the found path, parented to
        // the earlier node.
        GameObject line = Prefabs.Fetch( "Line" );
        line.transform.parent = pathnode.gameObject.transform;
        line.GetComponent<LineRenderer>().SetPosition( 0, pathnode.gameObject.transform.position );
        line.GetComponent<LineRenderer>().SetPosition( 1, path[i + 1].gameObject.transform.position );
        yield return null;
      }
    }

    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        // Rooms and corridors of each cluster are both walked to draw "Line3" links between each
        // room and its graph neighbours.
        List<GameObject> roomsAndCorridors = new List<GameObject>();
        roomsAndCorridors.AddRange( c.rooms );
        roomsAndCorridors.AddRange( c.corridors );

        foreach( var rO in roomsAndCorridors )
        {
          // Includes inactive children; a list entry with no Room only gets a warning.
          var r = rO.GetComponentInChildren<Room>( true );
          if( r != null )
          {
            yield return null;
            if( ( r ).gameObject != null )
            {
              foreach( Pathnode n in r.neighbours )
              {
                if( n != null && (Room)n != null && ( (Room)n ).gameObject != null )
                {
                  GameObject line = Prefabs.Fetch( "Line3" );
                  line.transform.parent = r.gameObject.transform;
                  line.GetComponent<LineRenderer>().SetPosition( 0, r.GetPosition() );
                  line.GetComponent<LineRenderer>().SetPosition( 1, n.GetPosition() );
                  yield return null;
                }
              }
            }
          }
          else
          {
            Debug.LogWarning( "WARNING: Path test failed for " + rO.name + ": no room component found!" );
          }
        }
      }
    }
    #endregion

    #region Zone gen
    // config.numZones counts the exit zone, so one less is built in the loop; for example 3 gives
    // two regular zones plus the exit zone.
    int numZones = config.numZones - 1;
    List<Zone> zones = new List<Zone>();
    int lockedCriticalPathZones = 0;

    for( int i = 0; i < numZones; ++i )
    {
      // Zone i takes the enum value at index i + 1, so index 0 is never used for a zone; the exit
      // zone takes index numZones + 1.
      DoorKeyColour zoneColour = (DoorKeyColour)Enum.GetValues( typeof( DoorKeyColour ) ).GetValue( i + 1 );
      yield return null;

      // check if we're allowed to make another critical path zone
      bool allowCriticalPathZone = false;
      // Critical path zones are allowed until maxLockedCriticalPathZones have been made.
      if( lockedCriticalPathZones < config.maxLockedCriticalPathZones )
        allowCriticalPathZone = true;

      // check if we *need* to make another critical path zone
      bool forceCriticalPathZone = false;
      // Until minLockedCriticalPathZones exist, only critical path rooms qualify as zone starts.
      if( lockedCriticalPathZones < config.minLockedCriticalPathZones )
        forceCriticalPathZone = true;

      // select a room to start the new zone
      Room startRoom = null;
      // Every room of every cluster is scored as a possible zone start; the lowest-sorted
      // candidate wins.
      List<ZoneStartRoom> potentialStartRooms = new List<ZoneStartRoom>();
      foreach( BiomeGen biomeGen in completedBiomes )
      {
        foreach( Cluster c in biomeGen.clusters )
        {
          foreach( GameObject _r in c.rooms )
          {
            Room potentialStartRoom = _r.GetComponentInChildren<Room>( true );
            yield return null;

            // eliminate anything that's taken, or that's on the critical path (too early/late)
            if( potentialStartRoom == null || potentialStartRoom.zone != null || ( forceCriticalPathZone && !potentialStartRoom.criticalPathRoom ) || ( potentialStartRoom.criticalPathRoom && ( !allowCriticalPathZone || potentialStartRoom.criticalPathRoomProgress <= config.minimumZoneCriticalPathProgress || potentialStartRoom.criticalPathRoomIndex <= 1 || potentialStartRoom.criticalPathRoomProgress == 1f ) ) )
            {
              // A candidate is rejected if it is already zoned, if a critical zone is forced and
              // it is off the path, or if it is a critical path room with its progress at or below
              // the minimum, its index at most 1, or its progress exactly 1.
              potentialStartRoom = null;
            }
            else
            {
              // A candidate touching another zone, or touching the end room, is also rejected, so
              // zones never start right next to a locked area or the exit.
              foreach( Pathnode an in potentialStartRoom.neighbours )
              {
                Room n = (Room)an;
                if( n.zone != null || n == startEndPair.b.connectingExit.room )
                  potentialStartRoom = null;
                yield return null;
              }
            }

            if( potentialStartRoom != null )
            {
              ZoneStartRoom z = new ZoneStartRoom();
              yield return null;
              z.room = potentialStartRoom;
              potentialStartRooms.Add( z );
              yield return null;

              // allow searching through existing zones
              foreach( Zone zoneToUnlock in zones )
              {
                // Existing zones are unlocked so the A* searches below can pass through them, and
                // they are relocked afterwards.
                zoneToUnlock.Unlock();
                yield return null;
              }

              // find the *closest* existing room in a zone
              int dist = Int32.MaxValue;
              // dist ends as the shortest non-empty path length to any room of any existing zone;
              // an empty path counts as unreachable.
              foreach( Zone existingZone in zones )
              {
                foreach( Room existingZoneRoom in existingZone.rooms )
                {
                  // try to find the distance between the two
                  List<Pathnode> pathToExistingZoneRoom = new AStarSearch( existingZoneRoom, z.room ).GetPath();
                  // found a closer room
                  if( pathToExistingZoneRoom.Count < dist && pathToExistingZoneRoom.Count > 0 )
                    dist = pathToExistingZoneRoom.Count;
                  yield return null;
                }
              }

              // score the potential the distance to the closest existing zone
              float score = Mathf.RoundToInt( Mathf.Abs( config.idealZoneDistance - dist ) );
              // Score is how far that distance is from config.idealZoneDistance; for example ideal
              // 5 and distance 3 give 2. With no zones yet, dist stays Int32.MaxValue, so every
              // candidate gets the same very large score.
              z.score = score;

              // reset traversal locks on zones
              foreach( Zone zoneToUnlock in zones )
              {
                zoneToUnlock.Lock();
                yield return null;
              }
            }
          }
        }
      }
      // pick the best potential start room
      if( potentialStartRooms.Count > 0 )
      {
        // Relies on ZoneStartRoom's own ordering and takes the first element as the best
        // candidate.
        potentialStartRooms.Sort();
        startRoom = potentialStartRooms[0].room;
        yield return null;
      }

      // generate the zone
      if( startRoom != null )
      {
        // CreateZone spreads the zone out from the chosen start room and hands the Zone back
        // through the Boxed object.
        Boxed boxedZone = new Boxed();
        coroutine = CreateZone( startRoom, zoneColour, allowCriticalPathZone, false, boxedZone );
        while( coroutine.MoveNext() ) { yield return coroutine.Current; }
        Zone zone = (Zone)boxedZone.otherValue;
        zones.Add( zone );
        yield return null;

        // lock the zone
        zone.Lock();
        // Locking the new zone keeps later A* searches from treating it as passable while further
        // zones and keys are placed.
        yield return null;
        // Only zones that took in a critical path room count toward the critical-zone limits.
        if( zone.criticalPathZone )
          lockedCriticalPathZones++;
      }
    }

    // final "zone" (statistically potential zone 0 - this is the exit)
    if( numZones >= 0 )
    {
      // The exit zone holds only the end room, with critical path rooms allowed, and always counts
      // as a critical path zone.
      Boxed boxedZone = new Boxed();
      // For example, with config.numZones 3 the loop made zones with enum indexes 1 and 2, and
      // this one takes index 3.
      coroutine = CreateZone( startEndPair.b.connectingExit.room, (DoorKeyColour)Enum.GetValues( typeof( DoorKeyColour ) ).GetValue( numZones + 1 ), true, true, boxedZone );
      while( coroutine.MoveNext() ) { yield return coroutine.Current; }
      Zone lastZone = (Zone)boxedZone.otherValue;
      zones.Add( lastZone );
      yield return null;
      lastZone.Lock();
      yield return null;
      lockedCriticalPathZones++;
    }
    #endregion

    #region Key gen
    // Only the first key placed uses the distance rating in SelectKeyRoom.
    bool firstKey = true;
    if( zones.Count > 0 )
    {
      List<Zone> leftToKey = new List<Zone>();
      leftToKey.AddRange( zones );
      // The exit zone is the last in the list; it is keyed separately after all other zones are
      // done.
      leftToKey.RemoveAt( leftToKey.Count - 1 );
      yield return null;

      // Seed lists of rooms reachable from the start room while every zone is locked, split by
      // whether they lie on the critical path; the start and end rooms are excluded.
      List<Room> accessibleCritical = new List<Room>();
      List<Room> accessibleNonCritical = new List<Room>();
      foreach( BiomeGen biomeGen in completedBiomes )
      {
        foreach( Cluster c in biomeGen.clusters )
        {
          foreach( GameObject gr in c.rooms )
          {
            Room r = gr.GetComponentInChildren<Room>( true );
            yield return null;
            if( r != startEndPair.a.connectingExit.room && r != startEndPair.b.connectingExit.room )
            {
              List<Pathnode> path2 = new AStarSearch( startEndPair.a.connectingExit.room, r ).GetPath();
              yield return null;

              if( path2.Count > 0 )
              {
                if( r.criticalPathRoom )
                  accessibleCritical.Add( r );
                else
                  accessibleNonCritical.Add( r );
                yield return null;
              }
            }
          }
        }
      }

      // Each pass keys one zone that is reachable at that moment, which orders keys so that each
      // key lies in an area the player can already reach.
      while( leftToKey.Count > 0 )
      {
        // get the next zone we can access
        Zone zoneToKey = null;
        // Zones are unlocked one by one and tested for a path from the start room; the first
        // reachable one stays unlocked and is keyed.
        for( int i = 0; i < leftToKey.Count; ++i )
        {
          zoneToKey = leftToKey[i];
          zoneToKey.Unlock();
          yield return null;
          // Only the zone's first room is tested for reachability.
          List<Pathnode> path3 = new AStarSearch( startEndPair.a.connectingExit.room, zoneToKey.rooms[0] ).GetPath();
          yield return null;

          // found a zone
          if( path3.Count > 0 )
          {
            break;
          }
          // not yet
          else
          {
            zoneToKey.Lock();
            yield return null;
          }
        }

        // find the key room in the new zone
        Boxed boxedKeyRoom = new Boxed();
        // The key goes into the current accessible rooms, which exclude rooms of the zone being
        // keyed.
        coroutine = SelectKeyRoom( accessibleCritical, accessibleNonCritical, zoneToKey, firstKey, boxedKeyRoom );
        while( coroutine.MoveNext() ) { yield return coroutine.Current; }
        Room keyRoom = (Room)boxedKeyRoom.otherValue;
        yield return null;

        // add the key at that room
        coroutine = AddKey( keyRoom, zoneToKey );
        while( coroutine.MoveNext() ) { yield return coroutine.Current; }
        yield return null;

        if( firstKey )
          firstKey = false;

        // After keying, the candidate rooms become only the rooms of the zone just opened, so the
        // next key lies inside that zone.
        accessibleCritical.Clear();
        accessibleNonCritical.Clear();
        yield return null;

        foreach( Room r in zoneToKey.rooms )
        {
          if( r.criticalPathRoom )
            accessibleCritical.Add( r );
          else
            accessibleNonCritical.Add( r );
        }
        yield return null;

        // Removing the keyed zone ends the loop once all non-exit zones are keyed.
        leftToKey.Remove( zoneToKey );
        yield return null;
      }

      // do a final lock on all zones
      foreach( Zone zone in zones )
      {
        // All zones get a final lock once every key is placed.
        zone.FinalLock();
        yield return null;
      }

      // king - contains exit door
      if( zones.Count > 0 )
      {
        // The exit zone's key goes among the rooms of the last zone keyed, or among the initially
        // reachable rooms if no other zone exists.
        Boxed boxedKeyRoom = new Boxed();
        coroutine = SelectKeyRoom( accessibleCritical, accessibleNonCritical, zones[zones.Count - 1], firstKey, boxedKeyRoom );
        while( coroutine.MoveNext() ) { yield return coroutine.Current; }
        Room keyRoom = (Room)boxedKeyRoom.otherValue;
        yield return null;

        coroutine = AddKey( keyRoom, zones[zones.Count - 1] );
        while( coroutine.MoveNext() ) { yield return coroutine.Current; }
        yield return null;
      }
    }
    #endregion

    #region TextLogs
    // spawn a text log
    if( Rand.R( 0f, 1f ) < config.textLogChance )
    {
      GameObject r = null;
      int iterations = 0;
      // Random rooms are drawn until one has a Room component, spawning enabled and at least one
      // marker, or the iteration cap is reached.
      while( ( r == null || r.GetComponent<Room>() == null || r.GetComponent<Room>().disableSpawning || r.GetComponent<Room>().markers.Count == 0 ) && iterations < config.maxTextLogIterations )
      {
        ++iterations;
        BiomeGen biomeGen = completedBiomes[Rand.R( 0, completedBiomes.Count )];
        Cluster c = biomeGen.clusters[Rand.R( 0, biomeGen.clusters.Count )];
        r = c.rooms[Rand.R( 0, c.rooms.Count )];
        yield return null;
      }

      // Reaching the cap means no suitable room was found, so no log is spawned.
      if( iterations < config.maxTextLogIterations )
      {
        GameObject textLog = Prefabs.Fetch( "TextLogSpawn" );
        yield return null;
        GameObject marker = r.GetComponent<Room>().markers[Rand.R( 0, r.GetComponent<Room>().markers.Count )];
        textLog.transform.parent = r.transform;
        textLog.transform.position = marker.transform.position;
        textLog.transform.rotation = marker.transform.rotation;
        // The used marker is removed, so loot and keys placed later cannot take the same spot.
        r.GetComponent<Room>().markers.Remove( marker );
        yield return null;
      }
    }
    #endregion

    #region Item drops
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        foreach( GameObject room in c.rooms )
        {
          var r = room.GetComponentInChildren<Room>( true );
          yield return null;
          if( r != null )
          {
            // Rooms with spawning disabled still get loot when they are event rooms.
            if( !r.disableSpawning || ( r.disableSpawning && r.isEventRoom ) )
            {
              // check item chance
              if( Rand.R( 0f, 1f ) <= config.pickupRoomChance || r.deadEnd )
              {
                // A room drops loot if the random roll passes config.pickupRoomChance or it is a
                // dead end, but only when it still has a free marker.
                if( r.markers.Count > 0 )
                {
                  // spawn an item drop pointer
                  GameObject lootCrate = null;

                  // event rooms are handled differently
                  if( r.isEventRoom )
                  {
                    // Event rooms draw from their biome's event crates, and other rooms from its
                    // regular loot crates.
                    lootCrate = biomeGen.biomeSettings.eventRoomCrates[Rand.R( 0, biomeGen.biomeSettings.eventRoomCrates.Length )];
                  }
                  // regular mobs
                  else
                  {
                    lootCrate = biomeGen.biomeSettings.lootCrates[Rand.R( 0, biomeGen.biomeSettings.lootCrates.Length )];
                  }


                  // actual instantiation
                  lootCrate = Instantiate( lootCrate ) as GameObject;
                  lootCrate.transform.parent = r.transform;
                  yield return null;

                  // event room - locked
                  if( r.isEventRoom )
                  {
                    r.eventCrate = lootCrate;

                    // Event crates are locked to their room and use the global event loot pool.
                    LootBoxLocked loot = lootCrate.GetComponent<LootBoxLocked>();
                    loot.room = r;
                    loot.pool = config.eventLootPool;
                    yield return null;
                  }
                  // regular room
                  else
                  {
                    // select the correct pool
                    foreach( PickupSpawnTier pickupTier in config.pickupTiers )
                    {
                      // Every tier whose score range contains the room score sets the pool, so
                      // when ranges overlap the last matching tier wins.
                      if( r.roomScore >= pickupTier.minScore && r.roomScore <= pickupTier.maxScore )
                      {
                        lootCrate.GetComponent<LootBox>().pool = pickupTier.dropPool;
                        yield return null;
                      }
                    }
                  }

                  // The crate takes a random free marker's position and rotation, and the marker
                  // is then used up.
                  GameObject marker = r.markers[Rand.R( 0, r.markers.Count )];
                  lootCrate.transform.position = marker.transform.position;
                  lootCrate.transform.rotation = marker.transform.rotation;
                  r.markers.Remove( marker );
                  yield return null;
                }
              }
            }
          }
        }
      }
    }
    #endregion

    #region Mob spawns
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      // Biomes without mob tiers get no spawners at all.
      if( biomeGen.biomeSettings.mobTiers.Length > 0 )
      {
        foreach( Cluster c in biomeGen.clusters )
        {
          foreach( GameObject room in c.rooms )
          {
            var r = room.GetComponentInChildren<Room>( true );
            yield return null;
            if( r != null )
            {
              if( !r.disableSpawning || ( r.disableSpawning && r.isEventRoom ) )
              {
                // get and modify spawns for this room by density factor
                float spawnDensity = Rand.R( config.spawnDensityMin, config.spawnDensityMax );
                // note: we'll never spawn one if the spawn density is too low, given x nodes
                //   ie: 0.1 density across 10 nodes = 1 "spawn"
                //   ...but 0.1 density across 5 nodes = 0 "spawns" - this even with a minimum setting!
                if( r.pathnodes.Count > config.pathnodesBeforeReduce )
                {
                  // For example, with pathnodeReduceFactor 0.5 and 20 nodes, t = 0.05, so the
                  // density is scaled by 0.5 + 0.5 * 0.05 = 0.525; larger rooms approach the full
                  // reduction.
                  spawnDensity *= Mathf.Lerp( config.pathnodeReduceFactor, 1, 1f / r.pathnodes.Count );
                }
                yield return null;

                // roll number of mobs to spawn
                int spawns = Mathf.CeilToInt( spawnDensity * r.pathnodes.Count * r.forceDensityFactor );
                // A positive forceMaxSpawns caps both bounds; zero or less leaves the config
                // bounds.
                int min = r.forceMaxSpawns <= 0 ? config.minNumSpawnsPerRoom : Mathf.Min( config.minNumSpawnsPerRoom, r.forceMaxSpawns );
                int max = r.forceMaxSpawns <= 0 ? config.maxNumSpawnsPerRoom : Mathf.Min( config.maxNumSpawnsPerRoom, r.forceMaxSpawns );
                // For example, density 0.2 on 20 nodes with factor 1 gives 4, then a
                // GetSpawnDensity result of 1.5 gives ceil(6) = 6, clamped into [min, max].
                spawns = Mathf.Clamp( Mathf.CeilToInt( spawns * config.GetSpawnDensity( r.roomScore ) ), min, max );
                yield return null;

                // event rooms have a set number of mobs - force it
                if( r.isEventRoom )
                  spawns = Rand.R( config.minEventMobs, config.maxEventMobs + 1 );

                // select the correct tier based on room score
                MobSpawnTier mobTier = null; // <-- selected MST
                // The first tier whose score range contains the room score is taken; a room
                // matching no tier gets no spawners.
                foreach( MobSpawnTier tier in biomeGen.biomeSettings.mobTiers )
                {
                  if( r.roomScore >= tier.minScore && r.roomScore <= tier.maxScore )
                  {
                    mobTier = tier;
                    break;
                  }
                  yield return null;
                }
                yield return null;

                // potential early exit if the tier's still null for some reason
                if( mobTier != null )
                {
                  // check if we're an event room, and get the global pool if true
                  MobPoolName mobPool = mobTier.mobPool;
                  // An event room uses the global event mob pool and, while the miniboss limit has
                  // not been reached, one miniboss as well.
                  bool eventAndBoss = false;
                  if( r.isEventRoom )
                  {
                    mobPool = config.eventMobPool;
                    if( minibossesSpawned < config.maxMinibosses )
                    {
                      eventAndBoss = true;
                      ++minibossesSpawned;
                    }
                  }
                  // The room score is next rescaled within the tier's range; for example 0.6 in a
                  // 0.5 to 1.0 tier gives 0.2.
                  yield return null;


                  // for normalizing room scores (dependant on MobSpawnTier) for flatness calcs
                  float normalizedRoomScore = ( r.roomScore - mobTier.minScore ) / ( mobTier.maxScore - mobTier.minScore );
                  // names of the mobs to pass to the spawners
                  List<string> mobNames = new List<string>();

                  // mobs are only rolled in play mode
                  if( Application.isPlaying )
                  {
                    // Outside play mode no names are rolled, so mobNames stays empty and the spawn
                    // loop below places nothing.
                    List<string> minibossNames = new List<string>();
                    if( eventAndBoss )
                      minibossNames = SL0Wrapper.RollMob( config.eventMinibossMobPool, 1, 1, 2, 0 );
                    yield return null;

                    // The miniboss takes one slot out of the spawn count; flatness is the
                    // normalized score scaled by a lerp toward the world flatness factor.
                    mobNames = SL0Wrapper.RollMob( mobPool, config.minNumMobTypesPerRoom, config.maxNumMobTypesPerRoom, spawns - minibossNames.Count, normalizedRoomScore * Mathf.Lerp( 1f, SL0Wrapper.spawnFlatnessScale, config.worldFactorFlatnessInfluence ) );
                    yield return null;

                    mobNames.AddRange( minibossNames );
                  }

                  // selecting spawn points from path nodes
                  List<GameObject> pathnodes = new List<GameObject>( r.pathnodes );

                  // to spawn mob, we don't want any collisions with this collider - our room (event rooms) has colliders disabled, so we'll have to restore them
                  r.ToggleEventDoorColliders( true );
                  // The room's event door colliders are switched on before the sphere checks
                  // below.
                  yield return null;

                  // spawn the chosen number of mobs
                  for( int i = mobNames.Count - 1; i >= 0; --i )
                  {
                    // One spawner per rolled name, walking the names from the last index so
                    // mobNames[i] pairs each spawner with its name.
                    bool addedMobSpawn = false;

                    int checkSphereIterations = 0;
                    while( !addedMobSpawn )
                    {
                      ++checkSphereIterations;
                      // Each name gets at most spawnCheckSphereIterations tries; after that, that
                      // mob is skipped.
                      if( checkSphereIterations > config.spawnCheckSphereIterations )
                        break;

                      // select spawn point
                      GameObject pathnode = null;
                      try
                      {
                        // A non-negative testSpawnNode within range pins spawns to that node;
                        // otherwise a random node is drawn.
                        if( r.testSpawnNode >= 0 && pathnodes.Count > r.testSpawnNode )
                          pathnode = pathnodes[r.testSpawnNode];
                        else if( pathnodes.Count > 0 )
                        {
                          int index = Rand.R( 0, pathnodes.Count );
                          pathnode = pathnodes[index];
                          if( pathnode == null )
                            Debug.LogError( "Null pathnode in " + r.name + " (" + index + ")" );
                        }
                        else if( pathnodes.Count <= 0 )
                          Debug.Log( "NO PATHNODES FOR: " + r.name );
                      }
                      catch( Exception exception )
                      {
                        Debug.Log( "BAD PATHNODES in " + r.name + "\n" + exception.StackTrace );

                      }
                      // Each node drawn is removed from the local copy whether or not the sphere
                      // check passes, so a node is never tried twice in this room.
                      pathnodes.Remove( pathnode );
                      yield return null;

                      // No node means this try is spent; the loop continues until the iteration
                      // cap.
                      if( pathnode == null )
                        continue;

                      // check for valid spawns using simple sphere checks, both at spawn (to prevent mob clipping), and between nodes (to check for flange clipping)


                      if( !Physics.CheckSphere( pathnode.transform.position, config.spawnCheckSphereRadius, collisionLayers.value ) )
                      {
                        yield return null;
                        // A spawner is placed only where the sphere around the node touches
                        // nothing on the collision layers.
                        GameObject spawner = Prefabs.Fetch( "MobSpawn" );
                        spawner.name = spawner.name + " " + ( pathnode.GetComponent<Pathnode>() ).name;
                        MobSpawner ms = spawner.GetComponent<MobSpawner>();
                        ms.chassisType = ChassisType.SHIP;
                        spawner.transform.position = pathnode.transform.position;
                        spawner.transform.parent = r.gameObject.transform;
                        yield return null;

                        string mobName = string.Empty;
                        if( Application.isPlaying )
                          mobName = mobNames[i];

                        // A non-blank mobTestOverride replaces every rolled name.
                        ms.prefabName = config.mobTestOverride.Trim().Length > 0 ? config.mobTestOverride : mobName;
                        ms.room = r;
                        addedMobSpawn = true;

                        if( r.isEventRoom )
                        {
                          // Event mobs do not spawn automatically; they are collected on the room,
                          // and the room score is flattened to 0.5.
                          ms.auto = false;
                          r.eventMobs.Add( ms );
                          // event rooms get a flat room score
                          r.roomScore = 0.5f;
                          yield return null;
                        }
                      }
                    }
                  }

                }
              }
            }
          }
        }
      }
    }

    #endregion

    #region Cleanup hulls
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        foreach( GameObject room in c.rooms )
        {
          var r = room.GetComponentInChildren<Room>( true );
          yield return null;
          // Hull objects are destroyed once no later stage needs them.
          if( r.hulls != null )
          {
            DestroyImmediate( r.hulls );
            r.hulls = null;
            yield return null;
          }
        }
      }
    }
    #endregion

    #region Occlusion
    // Every room under the world is collected for the occlusion graph, including corridors and
    // flanges.
    rooms = world.GetComponentsInChildren<Room>();
    yield return null;

    for( int i = 0; i < rooms.Length; ++i )
    {
      rooms[i].Init();
      // All nodes must exist before linking, because RecurseLinkRoomNodes looks up each neighbour
      // in this map.
      _roomNodeMap.Add( rooms[i], new RoomNode( rooms[i] ) );
    }
    yield return null;

    // create linked list (for traversal) of rooms per exit
    coroutine = RecurseLinkRoomNodes( rooms[0], _roomNodeMap[rooms[0]], null );
    // Links are made by a depth-first walk from rooms[0], so only rooms reachable from it get
    // links.
    while( coroutine.MoveNext() ) { yield return null; }

    // build the actual occlusion data structure
    int lcLayers = LayerMask.GetMask( ROOM_OCCLUSION_LAYERS );
    // For each room, every direct neighbour is visible, and RecurseTestOcclusion extends
    // visibility through further exits from each one.
    foreach( KeyValuePair<Room, RoomNode> kv in _roomNodeMap )
    {
      RoomOcclusionData rod = new RoomOcclusionData( kv.Key );
      _roomOcclusionMap.Add( kv.Key, rod );

      for( int i = 0; i < kv.Value.connectedNodes.Count; ++i )
      {
        rod.visibleRooms.Add( kv.Value.connectedNodes[i].room );
        // Keyed by this room's own exit, so the later recursion appends to the list for the exit
        // the chain started from.
        rod.visibleRoomsByExit.Add( kv.Value.myConnectedExits[i], new List<Room>() { kv.Value.connectedNodes[i].room } );

        coroutine = RecurseTestOcclusion( kv.Value.connectedNodes[i], kv.Value.myConnectedExits[i], rod, lcLayers, kv.Value.myConnectedExits[i] );
        while( coroutine.MoveNext() ) { yield return null; }
      }
      yield return null;
    }

    // determine occluded rooms
    foreach( var kv in _roomOcclusionMap )
    {
      for( int i = 0; i < rooms.Length; ++i )
      {
        Room r = rooms[i];
        // The room itself and flanges are never marked occluded.
        if( r == kv.Key || r.isFlange )
          continue;
        if( !kv.Value.visibleRooms.Contains( r ) )
        {
          kv.Value.occludedRooms.Add( r );
        }
        yield return null;
      }
    }
    #endregion

    // Logs the total generation time in milliseconds.
    generateSw.Stop();
    Debug.Log( "Sublevel generated in " + generateSw.ElapsedMilliseconds );
  }
  #endregion

  #region Object Functions
  /// <summary>
  /// Scores possible key rooms outside the given zone and returns the lowest-sorted one through the
  /// Boxed object. Non-critical rooms start at 0 and critical ones at 1, and each adds its distance
  /// from a room score of 0.5, so mid-score side rooms are preferred. It throws if there are no
  /// candidates, which makes Start retry.
  /// </summary>
  private IEnumerator SelectKeyRoom( List<Room> critical, List<Room> nonCritical, Zone zone, bool firstKey, Boxed roomReturn )
  {
    List<KeyRoom> keyRooms = new List<KeyRoom>();

    // look at the non-critical rooms
    foreach( Room n in nonCritical )
    {
      // Corridors, event rooms, non-rooms and rooms already in the zone are skipped.
      if( n.zone != zone && n.isRoom && !n.isClusterCorridor && !n.isEventRoom )
      {
        KeyRoom k = new KeyRoom();
        k.room = n;
        k.score = 0;
        keyRooms.Add( k );
      }
      yield return null;
    }

    // look at the critical path rooms
    foreach( Room c in critical )
    {
      if( c.zone != zone && c.isRoom && !c.isClusterCorridor && !c.isEventRoom )
      {
        KeyRoom k = new KeyRoom();
        k.room = c;
        k.score = 1;
        keyRooms.Add( k );
      }
      yield return null;
    }

    foreach( KeyRoom k in keyRooms )
    {
      // For example, a side room with score 0.8 gets 0.3, while a critical room with score 0.5
      // gets 1.0.
      float scoreDiff = Mathf.Abs( k.room.roomScore - 0.5f );
      k.score += scoreDiff;
      yield return null;

      // for the first key only, try to get a distance rating
      if( firstKey )
      {
        // dist is the shortest non-empty path length from any room of the zone; an unreachable
        // zone leaves it at Int32.MaxValue.
        int dist = Int32.MaxValue;
        foreach( Room existingZoneRoom in zone.rooms )
        {
          // try to find the distance between the two
          List<Pathnode> pathToExistingZoneRoom = new AStarSearch( existingZoneRoom, k.room ).GetPath();
          yield return null;

          // found a closer room
          if( pathToExistingZoneRoom.Count < dist && pathToExistingZoneRoom.Count > 0 )
            dist = pathToExistingZoneRoom.Count;
          yield return null;
        }

        // score the ideal distances
        int diff = Mathf.RoundToInt( Mathf.Abs( config.idealFirstKeyDistance - dist ) );
        // Half the gap from config.idealFirstKeyDistance is added; for example ideal 6 and
        // distance 4 adds 1.
        k.score += 0.5f * diff;
        yield return null;
      }
    }

    // Relies on KeyRoom's own ordering and takes the first element.
    keyRooms.Sort();
    yield return null;

    if( keyRooms.Count == 0 )
      throw new Exception( "No Key Rooms found for zone " + zone.colour );
    else
      roomReturn.otherValue = keyRooms[0].room;
  }

  /// <summary>
  /// Places a door key of the zone's colour in the key room, preferring a free marker; otherwise it
  /// searches the room's pathnodes for a spot clear of collision, then adds a coloured sphere and
  /// records the colour on the room.
  /// </summary>
  private IEnumerator AddKey( Room keyRoom, Zone zoneToKey )
  {
    bool addedKey = false;
    Vector3 keyPosition = keyRoom.gameObject.transform.position;

    bool addedAtMarker = false;
    // A marker position is used as it is, with no collision check, and the search loop is skipped.
    if( keyRoom.markers.Count > 0 )
    {
      addedAtMarker = true;
      GameObject marker = keyRoom.markers[Rand.R( 0, keyRoom.markers.Count )];
      keyPosition = marker.transform.position;
      keyRoom.markers.Remove( marker );
      yield return null;
    }

    int checkSphereIterations = 0;
    float checkSphereRadius = config.pickupCheckSphereRadius;
    // The loop repeats until a node passes the sphere check; once pickupCheckSphereIterations
    // tries have failed, each further try halves the radius. For example, radius 1 with 3 tries
    // gives 1, 1, 1, 0.5, 0.25 and so on.
    while( !addedKey && !addedAtMarker )
    {
      ++checkSphereIterations;

      // after enough failures, keep halving the check sphere radius
      if( checkSphereIterations > config.pickupCheckSphereIterations )
        checkSphereRadius *= 0.5f;

      yield return null;
      // Nodes are drawn at random with replacement, so the same node may be checked again.
      int pathnodeIndex = Rand.R( 0, keyRoom.pathnodes.Count );
      GameObject randomPathnode = keyRoom.pathnodes[pathnodeIndex];
      yield return null;

      // check for potential collisions on spawn
      if( !Physics.CheckSphere( randomPathnode.transform.position, checkSphereRadius, collisionLayers.value ) )
      {
        keyPosition = randomPathnode.transform.position;
        addedKey = true;
        yield return null;
      }
    }

    GameObject key = Prefabs.Fetch( "DoorKeySpawn" );
    key.GetComponent<DoorKeySpawn>().colour = zoneToKey.colour;
    key.transform.parent = keyRoom.transform;
    key.transform.position = keyPosition;
    yield return null;

    // The sphere prefab is looked up by "Sphere" plus the colour name.
    GameObject sphere = Prefabs.Fetch( "Sphere" + zoneToKey.colour );
    sphere.transform.parent = key.transform;
    sphere.transform.position = key.transform.position;
    keyRoom.spawnedPickups.Add( key );
    yield return null;

    keyRoom.keyColour = zoneToKey.colour;
  }

  /// <summary>
  /// Grows a zone outward from startRoom in breadth-first order, up to a random room limit. A room
  /// is taken only if it is unzoned, off the critical path or in its allowed middle section, and
  /// has no neighbour in another zone or equal to the end room. The exit zone skips those checks
  /// and stops at one room.
  /// </summary>
  private IEnumerator CreateZone( Room startRoom, DoorKeyColour zoneColour, bool allowCriticalPath, bool lastZone, Boxed zoneReturn )
  {
    Zone zone = new Zone();
    yield return null;
    zone.colour = zoneColour;

    // traverse starting from startRoom spreading zone color
    int roomLimit = Rand.R( 2, config.maxRoomsPerZone + 1 );
    // The room limit is drawn from 2 upward, using maxRoomsPerZone + 1 as the upper bound passed
    // to Rand.R.
    yield return null;

    if( lastZone )
      roomLimit = 1;

    List<Room> toVisit = new List<Room>();
    List<Room> visited = new List<Room>();
    toVisit.Add( startRoom );
    yield return null;
    // toVisit works as a FIFO queue: the front item is handled, then removed at the bottom of the
    // loop.
    while( toVisit.Count > 0 )
    {
      // Corridor entries are processed even after the limit is reached.
      if( zone.rooms.Count < roomLimit || toVisit[0].isClusterCorridor )
      {
        Room next = toVisit[0];

        // visited keeps a room that appears several times in the queue from being handled twice.
        if( !visited.Contains( next ) )
        {
          visited.Add( next );
          yield return null;
          if( lastZone || ( next != null && next.isRoom && next.zone == null && ( !next.criticalPathRoom || ( allowCriticalPath && next.criticalPathRoom && next.criticalPathRoomProgress > config.minimumZoneCriticalPathProgress && next.criticalPathRoomIndex > 1 && next.criticalPathRoomProgress < 1f ) ) ) )
          {
            bool discrete = true;
            // need to check if next neighbour is in a different zone, meaning any key needs to go here
            if( !lastZone )
            {
              // A room bordering another zone or the end room is left out, keeping a neighbouring
              // zone out of this zone's rooms.
              foreach( Pathnode a in next.neighbours )
              {
                Room r = (Room)a;
                if( ( r.zone != null && r.zone != zone ) || r == startEndPair.b.connectingExit.room )
                {
                  discrete = false;
                  yield return null;
                  break;
                }
                yield return null;
              }
            }

            if( discrete )
            {
              // Each room added to the zone queues all its neighbours, which spreads the zone
              // across the graph.
              if( !zone.rooms.Contains( next ) )
              {
                next.zone = zone;
                next.debugZoneColour = zone.colour;
                zone.rooms.Add( next );
                yield return null;
                if( next.criticalPathRoom )
                {
                  // One critical path room is enough to mark the whole zone as critical, which
                  // counts toward the critical-zone limits.
                  zone.criticalPathZone = true;
                  yield return null;
                }

                foreach( Pathnode a in next.neighbours )
                {
                  toVisit.Add( (Room)a );
                  yield return null;
                }
              }
            }
          }
        }
      }
      toVisit.RemoveAt( 0 );
      yield return null;
    }

    // The zone is returned even if only some rooms, or none, could be added.
    zoneReturn.otherValue = zone;
  }

  /// <summary>
  /// Depth-first walk from a critical path room into rooms off the path. It gives each room its
  /// depth level and links it back to that critical room for teleporting, and returns the deepest
  /// level found. The level rises by 1 only when entering a room that isRoom and is not a corridor.
  /// </summary>
  private IEnumerator SetCriticalPathLevel( int currentLevel, Room room, List<Room> traversed, Boxed levelReturn, Room criticalPathRoom )
  {
    int maxLevel = 0;
    // traversed is shared across all walks started by CalculateCriticalPath, so each room keeps
    // the level from the first walk that reaches it.
    if( !traversed.Contains( room ) && room != null )
    {
      traversed.Add( room );
      yield return null;
      room.criticalPathLevel = currentLevel;
      maxLevel = currentLevel;

      room.teleportRoom = criticalPathRoom;
      foreach( Pathnode node in room.neighbours )
      {
        Room neighbour = (Room)node;
        // Critical path rooms are not entered, so each walk stays in the branch hanging off its
        // own critical room.
        if( !neighbour.criticalPathRoom )
        {
          Boxed boxedLevel = new Boxed();
          // For example, path room at level 1, then a corridor (still 1), then a room (2), then
          // another room (3).
          IEnumerator coroutine = SetCriticalPathLevel( currentLevel + ( neighbour.isClusterCorridor ? 0 : ( neighbour.isRoom ? 1 : 0 ) ), neighbour, traversed, boxedLevel, criticalPathRoom );
          while( coroutine.MoveNext() ) { yield return coroutine.Current; }
          int level = boxedLevel.intValue;
          yield return null;
          maxLevel = Mathf.Max( level, maxLevel );
        }
      }
    }

    // A room already traversed, or null, reports 0, which does not affect the Max in the caller.
    levelReturn.intValue = maxLevel;
  }

  /// <summary>
  /// Places a teleporter back to the room's linked critical path room in every event room and in
  /// dead ends deeper than level 1 that got no event room; event room teleporters start inactive.
  /// </summary>
  private IEnumerator AddTeleporters()
  {
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        Room[] rooms = c.gameObject.GetComponentsInChildren<Room>();
        foreach( Room r in rooms )
        {
          if( r != null )
          {
            if( r.isEventRoom || ( r.deadEnd && !r.eventRoomAdded && r.criticalPathLevel > 1 ) )
            {
              GameObject teleporter = Instantiate( config.teleporterPrefab.gameObject ) as GameObject;
              teleporter.transform.parent = r.transform;
              teleporter.transform.position = r.GetTeleportTarget();
              teleporter.GetComponent<Teleporter>().targetRoom = r.teleportRoom;
              r.teleporter = teleporter.GetComponent<Teleporter>();
              if( r.isEventRoom )
                teleporter.SetActive( false );
            }
          }
          yield return null;
        }
      }
    }
  }

  /// <summary>
  /// Attaches one large event room to each qualifying dead end that still has an unused exit, then
  /// moves the dead-end flag onto the new room and takes the exit out of the unused pool.
  /// </summary>
  private IEnumerator AddEventRooms()
  {
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        // iterate backwards, since exits are removed along the way
        for( int i = c.unusedExits.Count - 1; i >= 0; --i )
        {
          RoomExit unusedExit = c.unusedExits[i];
          // A room gets an event room only once, only at critical path level
          // config.minLevelForEventRooms or deeper, and only while it is a dead end.
          if( !unusedExit.room.eventRoomAdded && unusedExit.room.criticalPathLevel >= config.minLevelForEventRooms && unusedExit.room.deadEnd )
          {
            ClusterGen clusterGen = new ClusterGen( biomeGen.biomeSettings, config, biomeGen, this );
            yield return null;
            List<GameObject> potentialEventRooms = new List<GameObject>();
            // Only one random large event room is tried per exit; if it does not fit, the exit
            // stays unused.
            potentialEventRooms.Add( biomeGen.biomeSettings.eventRoomsLarge[Rand.R( 0, biomeGen.biomeSettings.eventRoomsLarge.Length )] );
            yield return null;

            GameObject eventRoom = null;
            while( eventRoom == null && potentialEventRooms.Count > 0 )
            {
              GameObject eventRoomPrefab = potentialEventRooms[0];
              potentialEventRooms.RemoveAt( 0 );
              yield return null;

              Boxed boxedEventRoom = new Boxed();
              IEnumerator coroutine = clusterGen.AddRoomToCluster( unusedExit, 0, 0, Vector3.zero, null, c, true, false, eventRoomPrefab, boxedEventRoom );
              while( coroutine.MoveNext() ) { yield return coroutine.Current; }
              eventRoom = (GameObject)boxedEventRoom.otherValue;
              yield return null;

              if( eventRoom != null )
              {
                eventRoom.GetComponentInChildren<Room>(true).deadEnd = true;
                eventRoom.GetComponentInChildren<Room>(true).isEventRoom = true;
                // The parent room is no longer a dead end, and its exit is no longer blocked,
                // since it now connects to the event room.
                unusedExit.room.deadEnd = false;
                c.unusedExits.Remove( unusedExit );
                unusedExit.blockedExit = null;
                unusedExit.room.eventRoomAdded = true;
                yield return null;
              }
            }
          }
        }
      } // clusters
    } // biomes
  }

  /// <summary>
  ///   This method finds the two most distant unused exits in the world, attempts to put the start and end rooms at their positions, and sets up a door.
  /// </summary>
  private IEnumerator AddStartAndEndRoom( Boxed successReturn )
  {
    // Gathering data
    List<UnusedExitPair> pairs = new List<UnusedExitPair>();
    // Every unused exit is paired with the farthest other unused exit in the whole level, by
    // straight-line distance between the exit transforms.
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        //Using this nested loop will give us exactly two copies of the combination.
        //i.e. A-> B & B-> A combinations are both available in the end.
        foreach( RoomExit unusedExit in c.unusedExits )
        {
          // If no other unused exit exists, b stays null and the pair has distance 0.
          float mostDist = 0;
          RoomExit b = null;
          Cluster clusterB = null;
          foreach( BiomeGen biomeGen2 in completedBiomes )
          {
            foreach( Cluster c2 in biomeGen2.clusters )
            {
              foreach( RoomExit unusedExit2 in c2.unusedExits )
              {
                if( unusedExit != unusedExit2 )
                {
                  float dist = Vector3.Distance( unusedExit.exit.transform.position, unusedExit2.exit.transform.position );
                  yield return null;
                  if( dist > mostDist )
                  {
                    mostDist = dist;
                    b = unusedExit2;
                    clusterB = c2;
                  }
                }
              }
            }
          }

          UnusedExitPair pair = new UnusedExitPair();
          pair.a = unusedExit;
          pair.b = b;
          pair.clusterA = c;
          pair.clusterB = clusterB;
          pair.distance = mostDist;
          pairs.Add( pair );
          yield return null;
        }
      }
    }

    // The most distant pairs are tried first, which puts start and end as far apart as possible.
    pairs = pairs.OrderByDescending( x => x.distance ).ToList();
    yield return null;

    // try the pairs, most distant first, until both start and end rooms fit
    bool success = false;
    while( !success && pairs.Count > 0 )
    {
      // This local shadows the field; the field is set only once both rooms fit.
      UnusedExitPair startEndPair = pairs[0];
      pairs.RemoveAt( 0 );
      yield return null;

      // cluster generator used only to place the start and end rooms
      ClusterGen clusterGen = new ClusterGen( startEndPair.a.room.biomeGen.biomeSettings, config, startEndPair.a.room.biomeGen, this );
      yield return null;


      // start room
      Boxed boxedStartRoom = new Boxed();
      // The start room is attached at exit a, from the tutorial set when tutorial is on, otherwise
      // from config.startRooms.
      IEnumerator coroutine = clusterGen.AddRoomToCluster( startEndPair.a, 0, 0, Vector3.zero, null, startEndPair.clusterA, true, false, tutorial ? config.tutorialRooms[Rand.R( 0, config.tutorialRooms.Length )] : config.startRooms[Rand.R( 0, config.startRooms.Length )], boxedStartRoom );
      while( coroutine.MoveNext() ) { yield return coroutine.Current; }
      GameObject startRoom = (GameObject)boxedStartRoom.otherValue;
      yield return null;

      // end room
      clusterGen = new ClusterGen( startEndPair.b.room.biomeGen.biomeSettings, config, startEndPair.a.room.biomeGen, this );
      yield return null;
      Boxed boxedEndRoom = new Boxed();
      // The end room is attached at exit b from config.endRooms.
      coroutine = clusterGen.AddRoomToCluster( startEndPair.b, 0, 0, Vector3.zero, null, startEndPair.clusterB, true, false, config.endRooms[Rand.R( 0, config.endRooms.Length )], boxedEndRoom );
      while( coroutine.MoveNext() ) { yield return coroutine.Current; }
      GameObject endRoom = (GameObject)boxedEndRoom.otherValue;
      yield return null;

      // attempt to continue
      if( startRoom == null || endRoom == null )
      {
        // If only one room fit, it is destroyed and its exit reset, so the next pair starts from a
        // clean state.
        if( startRoom != null )
        {
          startEndPair.a.connectingExit = null;
          DestroyImmediate( startRoom );
          startEndPair.clusterA.rooms.Remove( startRoom );
          yield return null;
        }
        if( endRoom != null )
        {
          startEndPair.b.connectingExit = null;
          DestroyImmediate( endRoom );
          startEndPair.clusterB.rooms.Remove( endRoom );
          yield return null;
        }
        success = false;
      }
      else
      {
        success = true;
        // remove the used exits from their pools

        startEndPair.clusterA.unusedExits.Remove( startEndPair.a );
        // Both exits leave the unused pools, so dead-end checks and blocking treat them as used.
        startEndPair.clusterB.unusedExits.Remove( startEndPair.b );
        startEndPair.a.blockedExit = null;
        startEndPair.b.blockedExit = null;
        this.startEndPair = startEndPair;
        yield return null;

        // instantiate the door at the start room's exit
        GameObject door = Instantiate( startEndPair.a.room.biomeGen.biomeSettings.doors[Rand.R( 0, startEndPair.a.room.biomeGen.biomeSettings.doors.Length )] ) as GameObject;
        yield return null;

        door.transform.position = startEndPair.a.exit.transform.position;
        // The door sits halfway between the start exit and the start room's connecting exit,
        // overwriting the position set just above.
        door.transform.position = ( startEndPair.a.exit.transform.position + startEndPair.a.connectingExit.exit.transform.position ) * 0.5f;

        door.transform.rotation = startEndPair.a.exit.transform.rotation;


        door.transform.parent = startEndPair.a.exit.transform;
        // Mobs cannot open the start door.
        door.GetComponentInChildren<Door>( true ).openableByMobs = false;
        startEndPair.a.door = door;
        yield return null;

        // The door is resized to fit the start room's connecting exit, using the biome's door
        // margin.
        ClusterGen.FitDoorToExit( door, startEndPair.a.connectingExit, startEndPair.a.room.biomeGen.biomeSettings.doorMargin );
        yield return null;

        ( endRoom.transform.GetChild( 0 ) ).gameObject.GetComponent<Room>().isReactorRoom = true;
      }
    }
    // False makes Generate clear the world and rebuild all biomes.
    successReturn.boolValue = success;
  }

  /// <summary>
  /// Marks a room as a dead end when every exit in its otherExits list is still in its cluster's
  /// unused list; a room with no other exits counts as a dead end.
  /// </summary>
  private IEnumerator CalculateDeadEnds()
  {
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        foreach( GameObject room in c.rooms )
        {
          var r = room.GetComponentInChildren<Room>( true );
          yield return null;
          if( r != null )
          {
            bool deadEnd = true;
            foreach( RoomExit exit in r.otherExits )
            {
              if( !c.unusedExits.Contains( exit ) )
              {
                deadEnd = false;
                break;
              }
              yield return null;
            }
            r.deadEnd = deadEnd;
            yield return null;
          }
        }
      }
    }
  }

  /// <summary>
  /// Finds the room path from start room to end room and marks each real room on it with its index
  /// and progress from 0 to 1. It then walks out from every path node to give side rooms levels and
  /// teleport targets, and finally sets each room's score.
  /// </summary>
  private IEnumerator CalculateCriticalPath( bool debug = false )
  {
    // The A* search runs over rooms as graph nodes, not over pathnodes.
    List<Pathnode> criticalPath = new AStarSearch( startEndPair.a.connectingExit.room, startEndPair.b.connectingExit.room ).GetPath();
    yield return null;

    List<Room> criticalPathRoomsOnly = new List<Room>();
    // Corridors and non-rooms stay in the path for level walking but are left out of progress
    // numbering.
    for( int i = 0; i < criticalPath.Count; ++i )
    {
      Room node = criticalPath[i] as Room;
      if( node.isRoom && !node.isClusterCorridor )
      {
        criticalPathRoomsOnly.Add( node );
      }
      yield return null;
    }

    for( int i = 0; i < criticalPathRoomsOnly.Count; ++i )
    {
      Room node = criticalPathRoomsOnly[i];
      if( node.isRoom && !node.isClusterCorridor )
      {
        // path info
        node.criticalPathRoom = true;
        // For example, 5 path rooms get progress 0, 0.25, 0.5, 0.75 and 1.
        node.criticalPathRoomProgress = i / ( (float)criticalPathRoomsOnly.Count - 1 );
        node.criticalPathRoomIndex = i;
        yield return null;

        // visual debug info
        if( i < criticalPathRoomsOnly.Count - 1 && debug )
        {
          GameObject line = Prefabs.Fetch( "Line2" );
          line.transform.parent = node.gameObject.transform;
          line.GetComponent<LineRenderer>().SetPosition( 0, node.gameObject.transform.position );
          line.GetComponent<LineRenderer>().SetPosition( 1, criticalPathRoomsOnly[i + 1].gameObject.transform.position );
          yield return null;
        }
      }
    }

    // diameter of graph based on path
    List<Room> traversed = new List<Room>();
    int maxCriticalPathLevel = 0;
    for( int i = 0; i < criticalPath.Count; ++i )
    {
      Room node = criticalPath[i] as Room;
      Boxed boxedLevel = new Boxed();
      // Each path node starts a walk at level 1 with itself as the teleport target; the largest
      // level over all walks becomes the scoring range.
      IEnumerator coroutine = SetCriticalPathLevel( 1, node, traversed, boxedLevel, node );
      while( coroutine.MoveNext() ) { yield return coroutine.Current; }
      int level = boxedLevel.intValue;
      maxCriticalPathLevel = Mathf.Max( level, maxCriticalPathLevel );
      yield return null;
    }

    // level-based distance from critical path to dead-ends
    foreach( BiomeGen biomeGen in completedBiomes )
    {
      foreach( Cluster c in biomeGen.clusters )
      {
        foreach( GameObject room in c.rooms )
        {
          var r = room.GetComponentInChildren<Room>( true );
          yield return null;
          if( r != null )
          {
            // normalized scoring for "flatness" on the world
            if( r.criticalPathRoom )
            {
              // Critical path rooms score their progress along the path.
              r.roomScore = r.criticalPathRoomProgress;
            }
            // otherwise, measure distance from critical path
            else
            {
              // Side rooms score by depth; for example level 3 with a maximum of 5 gives
              // (3-1)/(5-1) = 0.5.
              r.roomScore = (float)( r.criticalPathLevel - 1 ) / ( maxCriticalPathLevel - 1 );
            }
            yield return null;
          }
        }
      }
    }
  }

  /// <summary>
  /// Depth-first walk over exits that links each room's node to the nodes of connected rooms. Only
  /// a step straight back to the room just left is skipped; AddConnectedNode's duplicate check
  /// keeps each link to be recorded only once.
  /// </summary>
  private IEnumerator RecurseLinkRoomNodes( Room thisRoom, RoomNode thisNode, Room prevRoom )
  {
    for( int i = 0; i < thisRoom.allExits.Count; ++i )
    {
      RoomExit exit = thisRoom.allExits[i];
      if( exit != null && exit.connectingExit != null && exit.connectingExit.room != null )
      {
        // Every connected room must already have a node in _roomNodeMap, or this lookup throws.
        RoomNode nextNode = _roomNodeMap[exit.connectingExit.room];
        thisNode.AddConnectedNode( nextNode, exit, exit.connectingExit );
        if( exit.connectingExit.room != prevRoom )
        {
          IEnumerator loop = RecurseLinkRoomNodes( exit.connectingExit.room, nextNode, thisRoom );
          while( loop.MoveNext() ) { yield return null; }
        }
      }
      yield return null;
    }
  }

  /// <summary>
  /// Only colliders on these layers can block the line of sight between exits.
  /// </summary>
  private readonly String[] ROOM_OCCLUSION_LAYERS = { "Environment", "StaticProps" };
  /// <summary>
  /// Hits on colliders with any of these tags do not count as blocking.
  /// </summary>
  private readonly String[] ROOM_OCCL_IGNORE_TAGS = { "NoSpawn", "NoRoomOcclusion" };
  /// <summary>
  /// Extends visibility from an origin room one room at a time. A ray runs from the exit where the
  /// chain entered this room to each of its other exits. If nothing blocks it, the room beyond is
  /// added to the origin's lists under initExit and the walk continues from there; blocked
  /// directions stop that branch.
  /// </summary>
  private IEnumerator RecurseTestOcclusion( RoomNode thisNode, RoomExit theirPrevExit, RoomOcclusionData rod, int lcLayers, RoomExit initExit )
  {
    // The start point is the exit of this room that faces the previous room.
    RoomExit entry = theirPrevExit.connectingExit;
    Vector3 start = entry.exit.transform.position;
    for( int i = 0; i < thisNode.connectedNodes.Count; ++i )
    {
      RoomExit end = thisNode.myConnectedExits[i];
      // The exit the chain came in through is skipped.
      if( end == entry )
        continue;
      Room target = end.connectingExit.room;
      bool occluded = false;
      // occlude only when the current room is not a flange or a hall
      if( !thisNode.room.isFlange && !thisNode.room.isClusterCorridor )
      {
        // Flanges and corridors never block sight, so chains always pass through them.
        Vector3 dir = end.exit.transform.position - start;
        RaycastHit[] hits = Physics.RaycastAll( start, dir, dir.magnitude, lcLayers );
        occluded = hits.Length > 0;
        if( occluded )
        {
          occluded = false;
          // A hit blocks only if its collider has none of the ignore tags; one blocking hit
          // settles the matter.
          for( int j = 0; j < hits.Length; ++j )
          {
            for( int k = 0; k < ROOM_OCCL_IGNORE_TAGS.Length; ++k )
            {
              occluded = true;
              if( hits[j].collider.CompareTag( ROOM_OCCL_IGNORE_TAGS[k] ) )
              {
                occluded = false;
                break;
              }
            }
            if( occluded )
              break;
          }
        }
      }
      if( !occluded )
      {
        rod.visibleRooms.Add( target );
        // Rooms reached later in the chain are grouped under the origin exit the chain started
        // from, which is what UpdateExitVisibility toggles.
        rod.visibleRoomsByExit[initExit].Add( target );
        IEnumerator loop = RecurseTestOcclusion( thisNode.connectedNodes[i], thisNode.myConnectedExits[i], rod, lcLayers, initExit );
        while( loop.MoveNext() ) { yield return null; }
      }
      yield return null;
    }
  }
  #endregion
}
