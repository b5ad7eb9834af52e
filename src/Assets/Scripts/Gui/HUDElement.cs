/*
 * Drives one HUD readout: value and max texts, an optional ProgressBar, localized label and note,
 * colour states and a fade. Setting val or max writes the rounded text and forwards the value to
 * the bar; val also fires increase or decrease events. Colour goes through pCol, which tints the
 * bar, and Toggle uses a CanvasGroup when one exists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class HUDElement : MonoBehaviour {
	[SerializeField] private LangText _labelText;
	[SerializeField] private LangText _noteText;
	[SerializeField] private Text _label;
	[SerializeField] private Color _col = Color.white;

	private CanvasGroup _cg;
	private bool _hasCanvasGroup = true;
	/// <summary>
	/// Looks on this object first, then takes the first CanvasGroup among its children, inactive
	/// ones included. A failed search sets _hasCanvasGroup false so the search isn't repeated.
	/// </summary>
	private CanvasGroup cg {
		get {
			if (_hasCanvasGroup && _cg == null) {
				_cg = GetComponent<CanvasGroup>();
				if (_cg == null) {
					CanvasGroup[] cgs = GetComponentsInChildren<CanvasGroup>(true);
					if (cgs != null && cgs.Length > 0 && cgs[0] != null) _cg = cgs[0];
				}
				if (_cg == null) _hasCanvasGroup = false;
			}
			return _cg;
		}
	}

	public string label { set { if (_label) _label.text = value; } }

	[SerializeField] private Text _val;
	bool _valSet = false;
	private float _valVal;
	public float val { get { return _valVal; } set { 
			// The first assignment always applies, even when it equals the default 0. Events
			// compare against the previous value: 0 to 4 on the first set fires onValIncrease, and
			// 5 then 5 does nothing.
			if ((value != _valVal) || !_valSet) {
				float pval = _valVal;
				_valVal = value;
				_valSet = true;
				tVal = Mathf.Round(value).ToString();
				if (progBar) progBar.val = value;
				if (_valVal > pval) _onValIncrease.Invoke();
				else if (_valVal < pval) _onValDecrease.Invoke();
			}
		} }
	[SerializeField] private UnityEvent _onValDecrease;
	[SerializeField] private UnityEvent _onValIncrease;
	public string tVal { set { if (_val) _val.text = value; } }

	[SerializeField] private Text _max;
	bool _maxSet = false;
	private float _maxVal;
	public float max { get { return _maxVal; } set {
			if (value != _maxVal || !_maxSet) {
				_maxVal = value;
				_maxSet = true;
				tMax = Mathf.Round(value).ToString();
				if (progBar) progBar.max = value;
			}
		} }
	public string tMax { set { if (_max) _max.text = value; } }

	[SerializeField] private Text _note;
	public string note { set { if (_note) _note.text = value; } }

	[SerializeField] private Color _tint = Color.white;
	[SerializeField] private Color _good = Color.green;
	[SerializeField] private Color _bad = Color.red;
	private Color _pCol;
	private Color _valNeutral, _maxNeutral;

	public GameObject[] flashingObjects;

	/// <summary>
	/// Setting col also stores its alpha as the fade-in target. The private getter returns the
	/// current, possibly faded, colour.
	/// </summary>
	public Color col { private get { return pCol; } set { pCol = value; _initAlpha = value.a; } }

	private Color pCol {
		get { return _pCol; }
		set {
			_pCol = value;
			if (progBar != null) progBar.col = value * _tint;
		}
	}

	// FADE STUFF
	[SerializeField] private float _fadeInTime = 0.5f;
	[SerializeField] private float _fadeOutTime = 2f;
	[SerializeField] private float _fadeAlpha = 0.1f;

	private bool _fadeIn = true;
	private float _t;
	private float _initAlpha;

	private Coroutine _fadeLoop;
	private ProgressBar _progBar;
	private bool _hasProgBar = true;

	/// <summary>
	/// A ProgressBar missing from both this object and its children is remembered as absent, so
	/// later reads return null without searching again.
	/// </summary>
	private ProgressBar progBar { 
		get {
			if (!_hasProgBar) return null;
			if (_progBar == null) {
				_progBar = GetComponent<ProgressBar>();
				if (_progBar == null) {
					ProgressBar[] pbs = GetComponentsInChildren<ProgressBar>(true);
					if (pbs != null && pbs.Length > 0) {
						_progBar = pbs[0];
					} else {
						_hasProgBar = false;
					}
				}
			}
			return _progBar;
		}
	}

	/* MONOBEHAVIOUR */
	private void Start() {
		// Going through col sets both the bar tint and the fade-in alpha; the text colours
		// captured next are what the Neutral setters restore.
		col = _col;
		if (_val != null) _valNeutral = _val.color;
		if (_max != null) _maxNeutral = _max.color;
	}

	/* OVERRIDE */
	public void Fade(bool on) {
		if (isActiveAndEnabled) {
			_fadeIn = on;
			if (_fadeLoop != null) StopCoroutine(_fadeLoop);
			_fadeLoop = StartCoroutine(FadeLoop());
		}
	}

	/* AUX */
	private IEnumerator FadeLoop() {
		// Starts from the current pCol and changes only alpha, so an interrupted fade continues
		// from where it stopped. With _fadeOutTime 2, the alpha moves toward _fadeAlpha over about
		// two seconds.
		yield return TELDANEX.Wait.eof;
		_t = 0f;
		Color start = pCol;
		Color end = start;
		end.a = _fadeIn ? _initAlpha : _fadeAlpha;
		float duration = _fadeIn ? _fadeInTime : _fadeOutTime;
		while (_t <= duration) {
			pCol = Color.Lerp(start, end, _t / duration);
			_t += Time.deltaTime;
			yield return TELDANEX.Wait.eof;
		}
		_fadeLoop = null;
	}

	public void SetLabel(string obj, string key, string[] fields = null, string fmt = null) {
		_labelText.Set(obj, key, fields, fmt);
	}

	public void SetNote(string obj, string key, string[] fields = null, string fmt = null) {
		_noteText.Set(obj, key, fields, fmt);
	}

	public void SetValBad() { if (_val != null) _val.color = _bad; }
	public void SetValNeutral() { if (_val != null) _val.color = _valNeutral; }
	public void SetValGood() { if (_val != null) _val.color = _good; }
	public void SetMaxBad() { if (_max != null) _max.color = _bad; }
	public void SetMaxNeutral() { if (_max != null) _max.color = _maxNeutral; }
	public void SetMaxGood() { if (_max != null) _max.color = _good; }
	public void Toggle(bool on) {
		if (cg != null) cg.alpha = on ? 1 : 0;
		else gameObject.SetActive(on); // This might be over friendly?
	}
}
