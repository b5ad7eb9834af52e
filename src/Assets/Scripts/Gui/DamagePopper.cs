/*
 * Shows floating damage numbers from a static pool of prefab instances loaded from Resources.
 * FillPoolAsync creates inactive poppers one per frame through a coroutine. Pop takes a popper
 * from the pool, or instantiates one when the pool is empty, parents it to the given canvas and
 * starts it. Each popper moves along a random upward direction until lifetime minus hold time,
 * fades its text over the hold time, then deactivates and rejoins the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class DamagePopper : MonoBehaviour {
	private float _lifetime = 2f;
	private float _t;
	private float _distance;
	private Vector3 _initPos;
	[SerializeField] private EaseType _easeType;
	[SerializeField] private Color _initTxtCol;
	private Color _endTxtCol;
	private Color _startTxtCol;
	private Vector3 _dir;
	private Text _txt;
	private RectTransform _rt;
	private Interpolate.EaseFunction _ease;

	[SerializeField] private float _holdTime = 0.5f;

	private static List<DamagePopper> _pool = new List<DamagePopper>();
	/// <summary>
	/// Counts every popper ever instantiated, including those on screen, not just those waiting in
	/// _pool.
	/// </summary>
	private static int _poolSize = 0;
	private static int _maxSize = 0;
	private static Coroutine _fillLoop = null;

	private static Transform __poolParent;
	private static Transform _poolParent { get {
			if (__poolParent == null) {
				GameObject go = new GameObject("DmgPopper Pool");
				// Keeping the parent across scene loads keeps the pooled poppers alive with it.
				DontDestroyOnLoad(go);
				__poolParent = go.transform;
			}
			return __poolParent;
		} }

	private static DamagePopper _prefab;
	private static DamagePopper prefab { get {
			if (_prefab == null) _prefab = Resources.Load<DamagePopper>("GUI/DamagePopper");
			return _prefab;
		} }

	public static void FillPoolAsync(int max) {
		// A running fill loop picks up a raised _maxSize, so only one coroutine is started.
		if (max <= _poolSize) return;
		_maxSize = max;
		if (_fillLoop == null) _fillLoop = Coroutiner.StartCoroutineStatic(FillPoolLoop(), "FillDmgPoppers");
	}

	private static IEnumerator FillPoolLoop() {
		while (_poolSize < _maxSize) {
			Get(true);
			yield return null;
		}
		_fillLoop = null;
	}

	private static DamagePopper Get(bool cache) {
		DamagePopper popper = null;
		// Caching always creates a new inactive instance; an uncached request reuses the last
		// pooled popper and instantiates only when the list is empty.
		if (cache || _pool.Count == 0) {
			popper = Instantiate(prefab);
			_poolSize++;
			if (cache) {
				popper.gameObject.SetActive(false);
				_pool.Add(popper);
				popper.transform.SetParent(_poolParent, false);
			}
		} else {
			popper = _pool[_pool.Count - 1];
			_pool.RemoveAt(_pool.Count - 1);
		}
		return popper;
	}

	public static void Pop(Canvas c, float dmg, float dmgFraction, float lifetime) {
		DamagePopper popper = Get(false);
		popper.transform.SetParent(c.transform, false);
		popper.Pop(dmg, dmgFraction, lifetime);
	}

	private void Pop(float dmg, float dmgFraction, float lifetime) {
		txt.text = Mathf.Round(dmg).ToString();
		// Maps the fraction to 0.3..1, so a fraction of 0.25 gives 0.5, a colour halfway between
		// gray and the serialized text colour.
		float da = Mathf.Clamp(dmgFraction, 0.15f, 0.5f) * 2;
		txt.color = _endTxtCol = _startTxtCol = Color.Lerp(Color.gray, _initTxtCol, da);
		_endTxtCol.a = 0;
		_lifetime = lifetime;
		_distance = UnityEngine.Random.Range(1000f, 1500f);
		_dir = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 1, 0);
		_t = 0;
		gameObject.SetActive(true);
	}

	/* MONOBEHAVIOUR */
	private void Awake() {
		_initPos = rt.anchoredPosition3D;
	}
	private void Update() {
		_t += Time.deltaTime;
		if (_t > _lifetime) {
			gameObject.SetActive(false);
			_pool.Add(this);
			transform.SetParent(_poolParent, false);
		} else if (_t > _attackTime) {
			txt.color = Color.Lerp(_startTxtCol, _endTxtCol, (_t - _attackTime) / (_holdTime));
		} else {
			rt.anchoredPosition3D = _dir * ease(_initPos.y, _distance, _t, _attackTime);
		}
	}

	/* ACCESSORS */
	private float _attackTime { get { return (_lifetime - _holdTime); } }
	private Text txt { get { if (_txt == null) _txt = GetComponentInChildren<Text>(true); return _txt; } }
	private RectTransform rt { get { if (_rt == null) _rt = GetComponent<RectTransform>(); return _rt; } }
	private Interpolate.EaseFunction ease { get { if (_ease == null) _ease = Interpolate.Ease(_easeType); return _ease; } }
}
