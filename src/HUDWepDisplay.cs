/*
 * Shows the current weapon's name, ammo details and 3D mesh on the HUD. Setting weapon parks the
 * previous mesh under the shared cache parent and shows the new one under the mount. The mesh, its
 * replaced shaders and its ammo text are built only the first time each actor name is seen, and
 * the static cache is reused after that. When the game state becomes ENDING the weapon is cleared
 * and the listener removed, and fire-mode changes rebuild the ammo text from the current weapon.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.mediation.impl;

[RequireComponent(typeof(MeshShaderReplacer))]
public class HUDWepDisplay : View {
	[SerializeField] LangText _name, _ammo;
	[SerializeField] Transform _meshMount;
	GameObject _mesh;
	MeshShaderReplacer _replacer;
	ISetting<GameState> __gameState;
	static Dictionary<string, CachedWep> _meshCache = new Dictionary<string, CachedWep>();
	/// <summary>
	/// A reused buffer for the three ammo text fields: the ammo type key, the scaled cost and the
	/// icon key.
	/// </summary>
	static string[] _ammoData = new string[3];
	class CachedWep : MeshShaderReplacer.CachedMesh {
		public LangKeyData ammoLoc;
		public override void Cleanup() {
			base.Cleanup();
			ammoLoc = null;
		}
	}

	string kHudObj { get { return LangObjs.HUD; } }
	string kAmmoObj { get { return LangObjs.AMMOTYPE; } }
	string kIconObj { get { return LangObjs.ICONS_AMMO; } }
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

	MeshShaderReplacer replacer {
		get {
			if(_replacer == null) {
				_replacer = GetComponent<MeshShaderReplacer>();
			}
			return _replacer;
		}
	}
	IModuleWeapon_Mediator _lastWep;
	IModuleWeapon_Mediator _weapon;
	public IModuleWeapon_Mediator weapon {
		get { return _weapon; }
		set {
			if(value != _weapon) {
				_weapon = value;
				if(_mesh) {
					_mesh.SetActive(false);
					_mesh.transform.SetParent(MeshShaderReplacer.cacheParent);
				}
				if(value == null) {
					_mesh = null;
					_name.Clear();
					_ammo.Clear();
				} else {
					CachedWep cache;
					// The cache is keyed by actorName, so weapons sharing a name share one mesh
					// instance and one ammo text.
					if(_meshCache.TryGetValue(_weapon.actorName, out cache)) {
						_mesh = cache.mesh;
					} else {
						cache = new CachedWep();
						cache.ammoLoc = new LangKeyData(kHudObj, "ammo_details", new string[] {
						                                LangText.ToCompKey(kAmmoObj, Tools.ToString(_weapon.ammoType)), 
						                                (_weapon.GetAmmoData(-1f).ammoSpec[_weapon.ammoType]*_weapon.ammoCostFactor).ToString(),
						                                LangText.ToCompKey(kIconObj, Tools.ToString(_weapon.ammoType)) });
						_mesh = (GameObject)Instantiate(value.mesh);
						cache.mesh = _mesh;
						replacer.ReplaceShaders(_mesh.GetComponentsInChildren<MeshRenderer>(), cache.mats);
						_meshCache.Add(_weapon.actorName, cache);
					}
					_mesh.transform.SetParent(_meshMount, false);
					// Resets to the mount's origin with no rotation and unit scale, because a
					// cached mesh keeps whatever pose it had under its previous parent.
					_mesh.transform.localEulerAngles = _mesh.transform.localPosition = Vector3.zero;
					_mesh.transform.localScale = Vector3.one;
					_mesh.SetActive(true);
					_name.Set(_weapon.moduleName, null);
					_ammo.Set(cache.ammoLoc, null);
				}
			}
		}
	}

	void OnChangeGameState(GameState gs) {
		if(gs == GameState.ENDING) {
			weapon = null;
			_gameState.onChange.RemoveListener(OnChangeGameState);
		}
	}

	public void OnSwitchFireMode(FireMode mode) {
		if(weapon != null) {
			_ammoData[0] = LangText.ToCompKey(kAmmoObj, Tools.ToString(weapon.ammoType));
			_ammoData[1] = (weapon.GetAmmoData(-1f).ammoSpec[weapon.ammoType]*weapon.ammoCostFactor).ToString();
			_ammoData[2] = LangText.ToCompKey(kIconObj, Tools.ToString(weapon.ammoType));
			_ammo.Set(kHudObj, "ammo_details", _ammoData, string.Empty);
		}
	}
}
