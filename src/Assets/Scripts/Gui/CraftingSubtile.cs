/*
 * A confirmation panel for one craft. Activate shows the panel and binds confirm to dispatch the
 * craft signal. Confirm and cancel both end in Deactivate, which hides the panel and reports
 * through onDeactivate whether a craft happened.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using strange.extensions.signal.impl;

public class CraftingSubtile : MonoBehaviour {
	/* INTERFACE */
	public Signal<bool> onDeactivate { get { return _onDeactivate; } }
	private Signal<bool> _onDeactivate = new Signal<bool>();

	[SerializeField] private Button _confirm;
	[SerializeField] private Button _cancel;

	/* MONOBEHAVIOUR */
	private void Awake() {
		_cancel.onClick.AddListener(() => Deactivate());
	}

	/* INIT */
	public void Activate(IBlueprint bp, List<IModule_Mediator> parts, IInventory inv, CraftSignal signal) {
		_confirm.onClick.AddListener(() => {
			Deactivate(true);
			signal.Dispatch(inv, parts, bp);
		});

		gameObject.SetActive(true);
		// quick fix to manual scroll problem - api scroll fixes scroll jump
		EventSystem.current.SetSelectedGameObject(_confirm.gameObject);
	}

	/* INTERFACE */
	public void Deactivate(bool crafted = false) {
		// Each Activate adds a confirm listener, so they are cleared here; otherwise confirming
		// later would also dispatch every earlier craft.
		_confirm.onClick.RemoveAllListeners();
		gameObject.SetActive(false);
		onDeactivate.Dispatch(crafted);
	}
}
