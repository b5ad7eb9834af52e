/*
 * Loads one category's actor metadata from a JSON resource after injection and exposes it as
 * read-only lists of actors and unlockables. Init fills prefabs and drops any key listed in
 * excludedActors. It then lets subclasses append extra unlockables and calls PostInit. Unlockables
 * are indexed by GUID only on the first lookup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public abstract class ManagerBase : IUnlockablesMgr {
	protected abstract UnlockCat _unlockCategory { get; }
	private Dictionary<string, IUnlockable> _unlockablesByGuid;
	protected Dictionary<string, ActorMeta> prefabs { get; set; }
	public ReadOnlyCollection<ActorMeta> actors { get; private set; }
	public ReadOnlyCollection<IUnlockable> unlockables { get; private set; }
	virtual protected List<string> excludedActors { get { return null; } }
	/// <summary>
	/// Built once from unlockables. Two entries with the same GUID make Add throw on that first
	/// lookup.
	/// </summary>
	protected Dictionary<string, IUnlockable> unlockablesByGuid {
		get {
			if (_unlockablesByGuid == null) {
				_unlockablesByGuid = new Dictionary<string, IUnlockable>();
				foreach (IUnlockable u in unlockables) {
					_unlockablesByGuid.Add( u.guid, u );
				}
			}
			return _unlockablesByGuid; }
	}

	protected abstract string ACTORS_PATH {
		get;
	}
	protected string BASE_PATH {
		get { return "Assets/Resources/"; }
	}
	protected abstract string SUB_PATH {
		get;
	}
	protected string RESOURCES_PATH {
		get { return ACTORS_PATH + SUB_PATH; }
	}
	private string FULL_PATH {
		get { return BASE_PATH + RESOURCES_PATH; }
	}

	/// <summary>
	/// For a SUB_PATH of S this gives "Data/SMeta". The extension is left off because
	/// Resources.Load takes paths without one.
	/// </summary>
	private string PREFABS_RESOURCES_PATH {
		get { return "Data/" + SUB_PATH + "Meta"; }
	}
	private string PREFABS_FULL_PATH {
		get { return BASE_PATH + PREFABS_RESOURCES_PATH + ".json"; }
	}

	[PostConstruct]
	public void Init() {
		TextAsset prefabTxt = Resources.Load( PREFABS_RESOURCES_PATH ) as TextAsset;
		// A missing metadata resource leaves the manager empty instead of failing.
		if (prefabTxt != null) prefabs = JsonConvert.DeserializeFile<Dictionary<string, ActorMeta>>( prefabTxt );
		else prefabs = new Dictionary<string, ActorMeta>();
		List<ActorMeta> am = new List<ActorMeta>();
		List<IUnlockable> ius = new List<IUnlockable>();
		foreach( var kvp in prefabs ) {
			// Excluded actors stay in prefabs, so they can still be found by name, but they are
			// left out of actors and unlockables.
			if (excludedActors == null || !excludedActors.Contains( kvp.Key )) {
				am.Add( kvp.Value );
				ius.Add( kvp.Value );
			}
		}
		AddMiscUnlocks( ius );
		unlockables = ius.AsReadOnly();
		actors = am.AsReadOnly();
		PostInit();
	}

	protected virtual void AddMiscUnlocks( List<IUnlockable> iuls ) {}
	protected virtual void PostInit() {}
	protected virtual bool FileFilter( string path ) { return true; }

	/// <summary>
	/// An unknown GUID throws ArgumentException naming this manager's category.
	/// </summary>
	public IUnlockable GetUnlockable( string guid ) {
		IUnlockable iul;
		if (unlockablesByGuid.TryGetValue( guid, out iul )) return iul;
		throw new System.ArgumentException( "Guid " + guid + " does not correspond to an unlockable in category " + _unlockCategory.ToString() );
	}

	virtual public System.Collections.ObjectModel.ReadOnlyCollection<IUnlockable> EvalMiscUnlocks( Dictionary<StatName, StatNameData> stats ) {
		return null;
	}

	protected virtual void PostPopulate() {}

	private string RemoveExt( string str ) {
		string[] parts = str.Split(new char[]{'.'});
		string s = string.Empty;
		if (parts.Length > 1) {
			for (int i = 0; i < parts.Length - 1; ++i ) {
				s += parts[i];
			}
		}
		return s;
	}
}
