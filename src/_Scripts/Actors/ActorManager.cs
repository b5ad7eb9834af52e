/*
 * Creates actors from the Resources prefabs listed in the manager's metadata, and gives each
 * registered mediator an ID and a model. Registration assigns a rising ID and loads the actor's
 * JSON model once per name into a static cache. The mediator's CloneModel then receives that
 * model. Spawn caches each prefab statically by name and instantiates it under the injected global
 * parent, and Drop turns spawned copies into pickups. PostPopulate rewrites each model file under
 * Assets/Resources in normalised JSON.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using strange.extensions.signal.impl;

public abstract class ActorManager : ManagerBase, IDropSpawner, IUnlockablesMgr, IActorManager {
	private int _nextID;

	[Inject(GApp.tCONTEXT_PARENT)]public ISetting<Transform> globalParent { get; set; }
	[Inject]public strange.extensions.injector.api.IInjectionBinder injectionBinder { get; set; }

	private Dictionary<int, IActor_Mediator> mediators = new Dictionary<int, IActor_Mediator>();
	private static Dictionary<string,IActor_Model> _cachedModels = new Dictionary<string, IActor_Model>();
	private static Dictionary<string,GameObject> _cachedViews = new Dictionary<string, GameObject>();

	/// <summary>
	/// The increment happens before the return, so the first ID handed out is 1. RegisterActor
	/// treats a negative id as not yet registered.
	/// </summary>
	private int nextID { get {
			_nextID++;
			return _nextID;
		} }

	/// <summary>
	/// "(Clone)" is stripped from the name first, so an instantiated object finds the same entry as
	/// its prefab. An unknown name throws KeyNotFoundException.
	/// </summary>
	protected string GetPrefabPath( string actorName ) {
		string nm = ProcessName( actorName );
		ActorMeta am;
		if (prefabs.TryGetValue( nm, out am )) return am.path;
		throw new KeyNotFoundException( "Actor name not found: " + nm );
	}

	/// <summary>
	/// The model asset sits beside the prefab, at the prefab's path with "JSON" appended.
	/// </summary>
	private string GetModelJSONPath( string actorName ) {
		return GetPrefabPath( ProcessName( actorName ) ) + "JSON";
	}

	/// <summary>
	/// Only a mediator whose id is negative can register. If loading the model fails, the error is
	/// logged, nothing is cached, and CloneModel receives null.
	/// </summary>
	public void RegisterActor(IActor_Mediator med) {
		if (med.id < 0) {
			if (mediators.ContainsValue( med )) throw new AccessViolationException( "Actor already registered" );
			med.id = nextID;
			mediators.Add( med.id, med );
			bool git = true;
			if (git) {
				IActor_Model mod = null;
				if (!_cachedModels.TryGetValue( med.actorName, out mod )) {
					string path = GetModelJSONPath( ProcessName( med.actorName ) );
					try {
						TextAsset ta = Resources.Load( path ) as TextAsset;
						mod = med.DeserializeModel( ta.text );
						_cachedModels.Add( med.actorName, mod );
					} catch (Exception x) {
						Debug.LogError( "Could not load " + path + "\n" + x.Message );
					}
				}
				med.CloneModel( mod );
			}
		}
		else throw new AccessViolationException( "ID already assigned" );
	}
	public void UnregisterActor(IActor_Mediator med) {
		if (med.id >= 0) {
			mediators.Remove( med.id );
		}
	}

	/// <summary>
	/// Returns num pickups, each made from a fresh Spawn; num 0 gives an empty array.
	/// </summary>
	public GameObject[] Drop(string dropName, int num) {
		GameObject[] a = new GameObject[num];
		for (int i=0; i<num; ++i) {
			a[i] = ItemPickup.Drop( Spawn( dropName ));
		}
		return a;
	}

	public GameObject Spawn(string actorName) {
		string nm = ProcessName( actorName );
		GameObject a = null;
		GameObject b = null;
		if (!_cachedViews.TryGetValue( nm, out a )) {
			a = Resources.Load( GetPrefabPath( nm ) ) as GameObject;
			if (a == null) throw new UnityException( "No resources prefab found at " + GetPrefabPath( nm ) );
			_cachedViews.Add( nm, a );
		}
		// The cached prefab itself is never placed in the scene. Each call returns a new copy
		// parented under globalParent.
		b = GameObject.Instantiate( a );
		b.transform.parent = globalParent.val;
		return b;
	}

	#region MemberSerialization
	public virtual void SerializeModel( string json, int id, SaveMode mode ) {
	}

	protected virtual string PrefabFileName(int id) {
		return BASE_PATH + GetModelJSONPath( ProcessName( mediators[id].actorName ) ) + ".json";
	}
	/// <summary>
	/// For example, "Drone(Clone)" becomes "Drone".
	/// </summary>
	protected virtual string ProcessName( string str ) {
		return str.Replace( "(Clone)", string.Empty );
	}
	#endregion
	/// <summary>
	/// Prefabs with no model asset are skipped. The others are written back as files in the
	/// project's Assets/Resources folder.
	/// </summary>
	protected override void PostPopulate() {
		foreach( var kvp in prefabs ) {
			string s = kvp.Value.path + "JSON";
			TextAsset ta = Resources.Load<TextAsset>( s );
			if (ta != null) File.WriteAllText( "Assets/Resources/" + s + ".json", CallCleanupModel( ta.text ) );
		}
	}

	protected abstract string CallCleanupModel( string json );

	/// <summary>
	/// Round-trips the JSON through TModel, with full type names and enums written as strings. The
	/// result is indented and holds only what the model type keeps.
	/// </summary>
	protected string CleanupModel<TModel>( string json ) where TModel : IActor_Model {
		JsonSerializerSettings s = new JsonSerializerSettings();
		s.Converters.Add( new StringEnumConverter() );
		s.Converters.Add( new StringEnumConverter() );
		s.TypeNameHandling = TypeNameHandling.All;
		TModel m = JsonConvert.DeserializeObject<TModel>( json, s );
		return JsonConvert.SerializeObject( m, Formatting.Indented, s );
	}

	protected override bool FileFilter( string path ) {
		return path.Contains( "JSON" );
	}

	System.Collections.ObjectModel.ReadOnlyCollection<ActorMeta> IActorManager.actors {
		get {
			return actors;
		}
	}
}
