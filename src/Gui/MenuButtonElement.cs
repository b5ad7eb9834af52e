/*
 * Menu row built around one button, finding its button, value text and label text among its
 * children on first use instead of through inspector fields. Click and select events come from
 * that button, and labels and values are written through the found texts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using strange.extensions.mediation.impl;

public class MenuButtonElement : MenuGuiElement {
	private UIInteractable	_btn	= null;
	private LangText		_label	= null;
	private LangText		_value	= null;
	
	public override UIInteractable	defaultUii		{ get { return btn; } }
	public override GameObject defaultSelection { get { return defaultUii.gameObject; } }

	private UIInteractable btn {
		get {
			if (_btn == null) {
				// Takes the first UIInteractable under this object, inactive ones included; throws
				// if there is none.
				_btn = GetComponentsInChildren<UIInteractable>(true)[0];
			}
			return _btn;
		}
	}

	private LangText label {
		get {
			if (_label == null) {
				LangText[] lt = GetComponentsInChildren<LangText>(true);
				foreach (LangText t in lt) {
					// The label is the first text that is not the button's own value text; if none
					// qualifies, _label stays null, the search repeats on every access and
					// SetLabel does nothing.
					if (t != value) {
						_label = t;
						break;
					}
				}
			}
			return _label;
		}
	}
	
	private LangText value {
		get {
			if (_value == null) {
				_value = btn.GetComponentsInChildren<LangText>(true)[0];
			}
			return _value;
		}
	}

	public Button.ButtonClickedEvent onClick { get { return btn.onBtnClick; } }
	public UnityEvent onSelect { get { return btn.onBtnSelect; } }

	public override void SetLabel(string obj, string key, string[] fields = null) {
		if (label != null) {
			label.Set(obj, key, fields);
		}
	}

	public override void SetValue(string obj, string key, string[] fields = null) {
		value.Set(obj, key, fields);
	}

	public override void SetLabel(string key, string[] fields) {
		if (label != null) {
			label.Set(label.obj, key, fields);
		}
	}
	
	public override void SetValue(string key, string[] fields) {
		value.Set(value.obj, key, fields);
	}
}
