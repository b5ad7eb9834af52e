/*
 * A bidirectional menu element with an Apply button that starts disabled, gets its localized apply
 * label on Start, and is disabled again after each callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MenuBidirectionalApplyElement : MenuBidirectionalElement {
	[SerializeField] UIInteractable _applyBtn;
	
	protected override void Start() {
		base.Start();
		if(_applyBtn) {
			_applyBtn.GetComponentInChildren<LangText>().Set(kApplyObj, "apply", null, string.Empty);
		}
		ToggleApply(false);
	}

	string kApplyObj { get {return LangObjs.MENU_MISC; } }

	public void ToggleApply(bool on) {
		_applyBtn.interactable = on;
	}
	protected override void Callback(string val) {
		base.Callback(val);
		ToggleApply(false);
	}

	public Button.ButtonClickedEvent onApply { get { return _applyBtn.onBtnClick; } }
}
