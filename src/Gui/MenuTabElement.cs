/*
 * Tab header in a menu: one button whose first child text is the tab's label. Select marks the tab
 * as current by making its button unclickable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using strange.extensions.mediation.impl;

public class MenuTabElement : MenuGuiElement {
	private UIInteractable	_btn	= null;
	private LangText		_label	= null;
	
	public override UIInteractable	defaultUii		 { get { return btn; } }
	public override GameObject defaultSelection { get { return btn.gameObject; } }

	private UIInteractable btn {
		get {
			if (_btn == null) {
				// Tries this object first, then active children, then inactive ones; the last step
				// throws if none exists.
				_btn = GetComponent<UIInteractable>();
				if (_btn == null) {
					_btn = GetComponentInChildren<UIInteractable>();
					if (_btn == null) {
						_btn = GetComponentsInChildren<UIInteractable>(true)[0];
					}
				}
			}
			return _btn;
		}
	}

	private LangText label {
		get {
			if (_label == null) {
				_label = GetComponentsInChildren<LangText>(true)[0];
			}
			return _label;
		}
	}

	public Button.ButtonClickedEvent onClick { get { return btn.onBtnClick; } }

	public override void SetLabel(string obj, string key, string[] fields = null) {
		label.Set(obj, key, fields);
	}

	public override void SetLabel(string key, string[] fields) {
		if (label != null) {
			label.Set(label.obj, key, fields);
		}
	}

	/// <summary>
	/// Selecting disables the button so the current tab cannot be clicked again; deselecting
	/// enables it.
	/// </summary>
	public void Select(bool select) {
		btn.interactable = !select;
	}
}
