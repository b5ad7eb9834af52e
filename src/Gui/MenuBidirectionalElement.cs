/*
 * Menu row with previous and next buttons around a value and an optional label. Callers subscribe
 * to onPrev and onNext to step the value, then show it either as localized text through SetValue
 * or as raw text through valText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using strange.extensions.mediation.impl;

public class MenuBidirectionalElement : MenuGuiElement {
	[SerializeField] private UIInteractable	_prevBtn = null;
	[SerializeField] private UIInteractable	_nextBtn = null;
	[SerializeField] private LangText		_label	 = null;
	[SerializeField] protected LangText _value	 = null;

	/// <summary>
	/// Focus starts on the previous button when the menu picks this row as its default selection.
	/// </summary>
	public override UIInteractable	defaultUii	 { get { return _prevBtn; } }
	public override GameObject defaultSelection { get { return defaultUii.gameObject; } }

	private Text _valText = null;
	/// <summary>
	/// Looks up the Text on the value's object once and caches it, so _value must be assigned
	/// before valText is written.
	/// </summary>
	private Text __valText {
		get {
			if (_valText == null) {
				_valText = _value.GetComponent<Text>();
			}
			return _valText;
		}
	}

	public string valText {
		set {
			__valText.text = value;
		}
	}

	public Button.ButtonClickedEvent onPrev { get { return _prevBtn.onBtnClick; } }
	public Button.ButtonClickedEvent onNext { get { return _nextBtn.onBtnClick; } }

	public override void SetLabel(string obj, string key, string[] fields = null) {
		if (_label != null) {
			_label.Set(obj, key, fields);
		}
	}

	public override void SetValue(string obj, string key, string[] fields = null) {
		_value.Set(obj, key, fields);
	}

	/// <summary>
	/// Keeps the label's current obj and only swaps the key and fields; a row without a label
	/// ignores the call.
	/// </summary>
	public override void SetLabel(string key, string[] fields) {
		if (_label != null) {
			_label.Set(_label.obj, key, fields);
		}
	}
	
	public override void SetValue(string key, string[] fields) {
		_value.Set(_value.obj, key, fields);
	}
}
