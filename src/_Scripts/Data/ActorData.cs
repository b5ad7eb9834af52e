/*
 * Describes one actor or unlockable: its name, its Resources prefab path, and private fields read
 * from JSON and exposed through read-only properties.
 */
using UnityEngine;
using Newtonsoft.Json;

[System.Serializable]
public class ActorMeta : IUnlockable {
	[JsonProperty]private string _guid;
	[JsonProperty]private int _tier;
	[JsonProperty]private bool _noLock;
	[JsonProperty]private UnlockCat _unlockCat;
	[JsonProperty]private bool _rex;

	public ActorMeta ( string n, string p, UnlockCat cat ) {
		name = n;
		path = p;
		_unlockCat = cat;
		SetGuid();
	}

	public string path;
	public string name { get; set; }

	[JsonIgnore]public string guid {
		get { return _guid;	}
	}
	[JsonIgnore]public int tier {
		get { return _tier; }
	}

	[JsonIgnore]public bool noLock {
		get { return _noLock; }
	}

	[JsonIgnore]public UnlockCat unlockCat {
		get { return _unlockCat; }
	}

	[JsonIgnore]public bool rex {
		get { return _rex; }
	}

	/// <summary>
	/// Creates a GUID only when none is stored, or the stored one is empty, and returns true when
	/// it does. An existing GUID is kept.
	/// </summary>
	public bool SetGuid() {
		if (_guid == null || string.Compare( _guid, string.Empty ) == 0) { _guid = System.Guid.NewGuid().ToString(); return true; }
		return false;
	}
}
