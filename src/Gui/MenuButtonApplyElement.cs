/*
 * Menu row whose value button picks a choice while a separate apply button confirms it. The apply
 * button starts disabled, is turned on by callers through ToggleApply, and is turned off again
 * whenever the bound setting reports a new string value through Callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using strange.extensions.mediation.impl;

public class MenuButtonApplyElement : MenuGuiElement {
	[SerializeField] private UIInteractable	_valBtn		 = null;
	[SerializeField] private UIInteractable	_applyBtn	 = null;
	[SerializeField] private LangText		_label		 = null;
	[SerializeField] private LangText		_value		 = null;

	public override UIInteractable	defaultUii		{ get { return _valBtn; } }
	public override GameObject defaultSelection { get { return defaultUii.gameObject; } }
	
	private string kApplyObj { get { return LangObjs.MENU_MISC; } }

	public Button.ButtonClickedEvent onClick { get { return _valBtn.onBtnClick; } }
	public Button.ButtonClickedEvent onApply { get { return _applyBtn.onBtnClick; } }

	/// <summary>
	/// Captions the apply button from the MENU_MISC text set after the base Start, and starts with
	/// apply disabled.
	/// </summary>
	protected override void Start() {
		base.Start();
		_applyBtn.GetComponentInChildren<LangText>().Set(kApplyObj, "apply", null);
		ToggleApply(false);
	}
	
	public override void SetLabel(string obj, string key, string[] fields = null) {
		if (_label != null) {
			_label.Set(obj, key, fields);
		}
	}

	public override void SetValue(string obj, string key, string[] fields = null) {
		_value.Set(obj, key, fields);
	}

	public override void SetLabel(string key, string[] fields) {
		if (_label != null) {
			_label.Set(_label.obj, key, fields);
		}
	}
	
	public override void SetValue(string key, string[] fields) {
		_value.Set(_value.obj, key, fields);
	}

	public void ToggleApply(bool on) {
		_applyBtn.interactable = on;
	}

	/// <summary>
	/// A value that reaches the setting leaves nothing pending, so it is shown and apply is
	/// disabled again.
	/// </summary>
	protected override void Callback(string val) {
		base.Callback(val);
		ToggleApply(false);
	}
}
