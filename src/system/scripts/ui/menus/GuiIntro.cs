/*
 * Intro screen that forces its start button to stay selected every frame and dispatches
 * NextLevelSignal only on the first UI_Start; _activated makes later presses do nothing.
 */
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.EventSystems;

public class GuiIntro : GuiBase {
	[SerializeField] private GuiMainMenu _menu;
	[SerializeField] private GameObject _btn;

	private bool _activated;

	protected override bool _switchable { get { return false; } }

	[Inject]
	public NextLevelSignal _next { get; set; }

	private void Update() {
		if (EventSystem.current.currentSelectedGameObject != _btn) {
			Select(_btn);
		}
	}

	public void UI_Start() {
		if (!_activated) {
			_activated = true;
			_next.Dispatch();
		}
	}
}
