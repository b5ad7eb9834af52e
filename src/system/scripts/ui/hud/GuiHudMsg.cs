/*
 * Drives one HUD message line: its text goes through a child LangText, and an optional icon is
 * picked by name from the child Images. Each message lives for five seconds, counted down in
 * Update. SetMiscMsg is the common path. SetAmmoMsg and SetHealthMsg call it and then record the
 * amount, so a later pickup of the same kind can be merged into the visible message through
 * TryUpdateAmmo or TryUpdateHealth. A value of -1 in _ammo or _health marks a message that is not
 * of that kind.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;

public class GuiHudMsg : View {
	private const float _lifetime = 5.0f;

	private float _time;
	private LangText _lt;

	/// <summary>
	/// Any negative value means "not an ammo message"; CopyMsg and TryUpdateAmmo test for &gt;= 0.
	/// </summary>
	private float _ammo = -1.0f;
	private float _health = -1.0f;
	private AmmoType _ammoType = AmmoType.NONE;
	private bool _empty = true;
	private Dictionary<string, Image> _icons = new Dictionary<string, Image>();

	[SerializeField] private GameObject _iconTemplate;

	private string kAmmoObj {
		get { return LangObjs.AMMOTYPE; }
	}
	private string kAmmoIconObj {
		get { return LangObjs.ICONS_AMMO; }
	}

	private LangText lt {
		get {
			if (_lt == null) {
				// Takes the first LangText among the children, inactive ones included, and caches
				// it on first use.
				_lt = GetComponentsInChildren<LangText>(true)[0];
			}
			return _lt;
		}
	}
	public string obj { get { return lt.obj; } }
	public string key { get { return lt.key; } }
	public ReadOnlyCollection<string> fields { get { return lt.fields; } }
	public string format { get { return lt.format; } }

	public AmmoType ammoType { get { return _ammoType; } }
	public float ammo { get { return _ammo; } }
	public float health { get { return _health; } }
	public bool empty { get { return _empty; } }

	protected override void Awake() {
		base.Awake();

		// Every child Image, inactive ones included, is keyed by its GameObject name and hidden.
		// Two Images with the same name would make Dictionary.Add throw.
		var images = GetComponentsInChildren<Image>(true);
		for (int i = 0; i < images.Length; ++i) {
			_icons.Add(images[i].name, images[i]);
			images[i].enabled = false;
		}
	}

	private void SetIcon(string icon) {
		// Enables only the image whose name equals icon, so null, "" or an unknown name hides them
		// all.
		foreach (var img in _icons) {
			img.Value.enabled = icon == img.Key;
		}
	}

	public void SetMiscMsg(string o, string k, string[] farray = null, ReadOnlyCollection<string> froc = null, string fmt = "", string icon = "") {
		// An empty or null obj or key returns early and leaves the current text and timer
		// untouched.
		if (o == null || string.Compare(o, string.Empty) == 0 ||
			k == null || string.Compare(k, string.Empty) == 0) {
			return;
		}

		if (farray != null && froc != null) {
			throw new UnityException("GuiHudMsg cannot accept array and collection of fields simultaneously");
		}

		// A ReadOnlyCollection is copied into a new array because lt.Set is called with a
		// string[].
		if (froc == null) {
			lt.Set(o, k, farray, fmt);
		}
		else {
			string[] arr = new string[froc.Count];

			for (int i = 0; i < froc.Count; ++i) {
				arr[i] = froc[i];
			}

			lt.Set(o, k, arr, fmt);
		}

		// Clears the ammo and health markers; SetAmmoMsg and SetHealthMsg write theirs back only
		// after this call returns.
		_ammo = _health = -1.0f;
		_ammoType = AmmoType.NONE;
		_empty = false;
		// Every new message restarts the full five-second lifetime and re-enables the component so
		// that Update runs again.
		_time = _lifetime;
		enabled = true;
		SetIcon(icon);
	}

	public void CopyMsg(GuiHudMsg a) {
		// Ammo is checked before health. A plain message is copied from its fields collection with
		// no icon argument, so all icons are hidden.
		if (a.ammo >= 0.0f) {
			SetAmmoMsg(a.obj, a.key, a.ammoType, a.ammo, a.format);
		}
		else if (a.health >= 0.0f) {
			SetHealthMsg(a.obj, a.key, a.health, a.format);
		}
		else {
			SetMiscMsg(a.obj, a.key, null, a.fields, a.format);
		}
	}

	public void SetAmmoMsg(string o, string k, AmmoType at, float a, string fmt = "") {
		// The same type string serves as the subkey for the type name and the icon text, and as
		// the Image name chosen by SetIcon.
		var str = Tools.ToString(at);
		SetMiscMsg(o, k, new string[] {
			LangText.ToCompKey(kAmmoObj, str),
			a.ToString(),
			LangText.ToCompKey(kAmmoIconObj, str)
		}, null, fmt, str);

		_ammo = a;
		_ammoType = at;
	}

	public void SetHealthMsg(string o, string k, float h, string fmt = "") {
		var str = "HP";
		// The shown value is rounded, but _health keeps the unrounded amount for later merging.
		SetMiscMsg(o, k, new string[] {
			LangText.ToCompKey(kAmmoObj, str),
			Mathf.Round(h).ToString(),
			LangText.ToCompKey(kAmmoIconObj, str)
		}, null, fmt, str);

		_health = h;
	}

	public bool TryUpdateAmmo(AmmoType at, float a) {
		// Merges only into a live ammo message of the same type. For example, "10 shells" followed
		// by a pickup of 5 shells is rewritten as 15, and its lifetime restarts.
		if (!_empty && _ammo >= 0.0f && _ammoType == at) {
			SetAmmoMsg(obj, key, at, a + _ammo, format);
			return true;
		}

		return false;
	}

	public bool TryUpdateHealth(float h) {
		if (!_empty && _health >= 0.0f) {
			SetHealthMsg(obj, key, h + _health, format);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Expiry takes two frames: the first one sets _empty, and the next clears the text and icons
	/// and disables the component, which stops further Update calls.
	/// </summary>
	private void Update() {
		if (!_empty) {
			_time -= Time.deltaTime;

			if (_time <= 0.0f) {
				_empty = true;
			}
		}
		else {
			_ammo = _health = -1.0f;
			_ammoType = AmmoType.NONE;
			lt.Clear();
			SetIcon(null);
			enabled = false;
		}
	}
}
