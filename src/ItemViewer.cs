/*
 * Displays one module: ItemViewSpinner turns an object around its local up axis, while ItemViewer
 * shows the module's name, flavour text, icon, mesh and factor stats. Setting module parks the
 * previous mesh under the shared cache parent and hides all pooled stat rows. It then mounts the
 * module's mesh under the parent matching its type and fills one stat row per factor, with markup
 * tags chosen from the rounded factor. Meshes are built once per actor name into a static cache.
 * chassisModel must be assigned before a non-null module is set, and the ENDING game state clears
 * the module.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.mediation.impl;

public class ItemViewSpinner : View {
	public float _rotRate = 0.1f;
	
	[Inject] public ITime time {
		get;
		set;
	}

	protected override void Awake() {
		base.Awake();
		// The rate is read as turns per second, so 0.1 becomes 36 degrees per second.
		_rotRate *= 360;
	}

	void Update() {
		transform.Rotate(_rotRate * time.deltaTime * Vector3.up, Space.Self);
	}
}

[RequireComponent(typeof(MeshShaderReplacer))]
public class ItemViewer : View {
	[SerializeField] LangText _name, _flavour;
	[SerializeField] Transform _hullParent, _engParent, _primParent, _secParent;
	[SerializeField] GameObject _mesh;
	[SerializeField] HUDElement _statPrefab;
	[SerializeField] LangText _icon;
	[SerializeField] GameObject _statsList;
	MeshShaderReplacer _replacer;
	ISetting<GameState> __gameState;

	[Inject] public ISetting<GameState> _gameState {
		get {
			return __gameState;
		}
		set {
			__gameState = value;
			// Subscribing in the setter attaches the listener as soon as injection assigns the
			// setting.
			__gameState.onChange.AddListener(OnChangeGameState);
		}
	}

	class CachedModule : MeshShaderReplacer.CachedMesh {

	}
	static Dictionary<string, CachedModule> _meshCache = new Dictionary<string, CachedModule>();
	MeshShaderReplacer replacer {
		get {
			if(_replacer == null) {
				_replacer = GetComponent<MeshShaderReplacer>();
			}
			return _replacer;
		}
	}

	/// <summary>
	/// This is recursive: each child's layer is set here and again at the start of its own call.
	/// </summary>
	void SetChildLayers(Transform t, int l) {
		t.gameObject.layer = l;
		foreach(Transform ct in t) {
			ct.gameObject.layer = l;
			SetChildLayers(ct, l);
		}
	}

	public IChassis_Model chassisModel;

	IModule_Mediator _module;
	public IModule_Mediator module {
		get {
			return _module;
		}
		set {
			// Work is skipped only when the same module is already showing an active mesh, so
			// reassigning after the mesh was hidden rebuilds the view.
			if(value == _module && _mesh != null && _mesh.activeSelf) return;
			//only regenerate a new mesh if it has changed
			//clean up old gear
			_module = value;
			if(_mesh) {
				_mesh.SetActive(false);
				// The mesh stays alive under the cache parent so the static cache can reuse it.
				_mesh.transform.SetParent(MeshShaderReplacer.cacheParent, true);
			}
			for(int i = 0; i < _statCache.Count; i++) {
				_statCache[i].Toggle(false);
				_statCacheState[i] = false;
			}
			if(value != null) {
				if(chassisModel == null) throw new UnassignedReferenceException("Chassis Model must be assigned for ItemViewer " + name + " before module is set");
				
				_module.chassisModel = chassisModel;
				if(_flavour) {
					_flavour.Set(_module.moduleInfo, null);
				}
				if(_icon) {
					_icon.Set(module.moduleIcon, null);
				}
                Transform mount = null;
				// Types without a case, or whose parent is not assigned, leave mount null, so no
				// mesh is shown.
				switch(value.moduleType) {
					case ModuleType.HULL:
					if(_hullParent) {
						mount = _hullParent;
					}
					break;
					case ModuleType.ENGINE:
					if(_engParent) {
						mount = _engParent;
					}
					break;
					case ModuleType.PRIMARY:
					if(_primParent) {
						mount = _primParent;
					}
					break;
					case ModuleType.SECONDARY:
					if(_secParent) {
						mount = _secParent;
					}
					break;
				}
				if(mount) {
					CachedModule cache = null;
					if(!_meshCache.TryGetValue(_module.actorName, out cache)) {
						cache = new CachedModule();
						cache.mesh = (GameObject)Instantiate(_module.mesh);
						cache.mesh.name = _module.actorName;
						// Passing true also finds inactive shrouds, and all of them are switched
						// on in the cached mesh.
						foreach (HullShroud hs in cache.mesh.GetComponentsInChildren<HullShroud>(true)) {
							hs.gameObject.SetActive(true);
						}
						replacer.ReplaceShaders(cache.mesh.GetComponentsInChildren<MeshRenderer>(), cache.mats);
						_meshCache.Add(_module.actorName, cache);
					}
                    _mesh = cache.mesh;
					// The pose is reset before SetParent with worldPositionStays false, so these
					// local values are kept under the mount.
					_mesh.transform.localPosition = _mesh.transform.localEulerAngles = Vector3.zero;
					_mesh.transform.localScale = Vector3.one;
					_mesh.transform.SetParent(mount, false);
					_mesh.SetActive(true);
				}

				List<FactorInfo> fis = value.factorInfos;
				if(fis.Count > 0) {
					float totalRare = 0;
                    for (int i = 0, count = fis.Count; i < count; i++) {
						FactorInfo fi = fis[i];
						// Passing the loop index tries row i first and then wraps to earlier rows.
						HUDElement stat = GetPooledStat(i);
                        // The factor is scaled to tenths: 0.26 rounds to 3 and picks the
                        // stat_plus_3 tags, while -0.14 rounds to -1 and picks stat_minus_1.
                        float roundVal = Mathf.Round(fi.factor * 10);
						totalRare += fi.factor;
                        if (roundVal == 0)
                        {
                            stat.note = "<stat_0><quad class=\"stat_0\"></stat_0>";
                            stat.tVal = string.Format("<stat_0>{0}</stat_0>", Mathf.Round(fi.val).ToString());
                            stat.SetLabel(LangObjs.FACTORS, Tools.ToString(fi.factorType), null, "<stat_0>{0}</stat_0>");
                        }
                        else if (roundVal > 0)
                        {
                            stat.note = string.Format("<stat_plus_{0}><quad class=\"stat_plus_{0}\"></stat_plus_{0}>", 
                                roundVal.ToString());
                            stat.tVal = string.Format("<stat_plus_{0}>{1}</stat_plus_{0}>",
                                roundVal.ToString(), Mathf.Round(fi.val).ToString());
                            string st = string.Format("<stat_plus_{0}>", roundVal.ToString());
                            string et = string.Format("</stat_plus_{0}>", roundVal.ToString());
                            string stfmt = st + "{0}" + et;
                            stat.SetLabel(LangObjs.FACTORS, Tools.ToString(fi.factorType), null, stfmt);
                        }
                        else
                        {
                            stat.note = string.Format("<stat_minus_{0}><quad class=\"stat_minus_{0}\"></stat_minus_{0}>",
                                Mathf.Abs(roundVal).ToString());
                            stat.tVal = string.Format("<stat_minus_{0}>{1}</stat_minus_{0}>",
                                Mathf.Abs(roundVal).ToString(), Mathf.Round(fi.val).ToString());
                            string st = string.Format("<stat_minus_{0}>", Mathf.Abs(roundVal).ToString());
                            string et = string.Format("</stat_minus_{0}>", Mathf.Abs(roundVal).ToString());
                            string stfmt = st + "{0}" + et;
                            stat.SetLabel(LangObjs.FACTORS, Tools.ToString(fi.factorType), null, stfmt);
                        }
					}
					// This is the average factor over all rows, rounded the same way: factors 0.2
					// and 0.35 average 0.275, which gives 3 and rarity_plus_3.
					totalRare /= fis.Count;
                    totalRare = Mathf.Round(totalRare * 10);
                    string modifier = string.Empty;
                    if (totalRare == 0)
                    {
                        modifier = "<rarity_0>{0}</rarity_0>";
                    }
                    else if (totalRare > 0)
                    {
                        // The {0} is passed as an argument, so the result still holds a {0}
                        // placeholder for the name text.
                        modifier = string.Format("<rarity_plus_{1}>{0}</rarity_plus_{1}>", "{0}", totalRare);
                    }
                    else
                    {
                        modifier = string.Format("<rarity_minus_{1}>{0}</rarity_minus_{1}>", "{0}", Mathf.Abs(totalRare));
                    }
                    _name.Set(LangObjs.COMP_MODULENAMEFULL.obj, LangObjs.COMP_MODULENAMEFULL.key,
						new string[] { _module.moduleName.ToString(), _module.moduleNameModifier.ToString() }, modifier);
				} else {
                    // With no factors, the name uses the MENU_MISC object and a plain {0} format
                    // with no rarity tags.
                    _name.Set(LangObjs.MENU_MISC, LangObjs.COMP_MODULENAMEFULL.key,
                        new string[] { _module.moduleName.ToString(), _module.moduleNameModifier.ToString() }, "{0}");
				}
			}
		}
	}

	List<HUDElement> _statCache = new List<HUDElement>();
	/// <summary>
	/// Runs parallel to _statCache and is true while the row at that index is in use.
	/// </summary>
	List<bool> _statCacheState = new List<bool>();
	protected override void Awake() {
		base.Awake();
		// Four stat rows are pre-built and hidden, and GetPooledStat hands out only these.
		for(int i = 0; i < 4; i++) {
			HUDElement hde = (HUDElement)Instantiate(_statPrefab);
			hde.transform.SetParent(_statsList.transform, false);
			hde.Toggle(false);
			_statCache.Add(hde);
			_statCacheState.Add(false);
		}
	}

	void OnChangeGameState(GameState gs) {
		if(gs == GameState.ENDING) {
			// Clearing runs the setter's cleanup, which hides the mesh and all stat rows.
			module = null;
			_gameState.onChange.RemoveListener(OnChangeGameState);
		}
	}

	/// <summary>
	/// Returns the first free row at or after index, otherwise the first free row before it,
	/// otherwise null. Taking a row shows it and marks it as used.
	/// </summary>
	HUDElement GetPooledStat(int index) {
		for(int i = index; i < _statCache.Count; i++) {
			if(!_statCacheState[i]) {
				_statCache[i].Toggle(true);
				_statCacheState[i] = true;
				return _statCache[i];
			}
		}
		for(int i = 0; i < index; i++) {
			if(!_statCacheState[i]) {
				_statCache[i].Toggle(true);
				_statCacheState[i] = true;
				return _statCache[i];
			}
		}
		return null;
	}
}
