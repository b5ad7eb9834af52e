/*
 * Controller manager contract built on Rewired: it selects the active Controller, exposes layouts,
 * binding text and a change signal, and holds mouse and gamepad preferences such as inversion,
 * smoothing and sensitivity.
 */
using strange.extensions.signal.impl;
using Rewired;
using System.Collections.Generic;

public interface IPlayerCtrlMgr {
	int[] GetTextControlFields (string[] fields);
	/// <summary>
	/// Takes both a fields array and an int bindings array, the same array type
	/// GetTextControlFields returns.
	/// </summary>
	string[] GetTextStrings (string[] fields, int[] bindings);
	Dictionary<string, string> GetLayoutActions (string layout = null);
	Signal<IPlayerCtrlMgr> onChangeBindings { get; }
	void ForceUpdateBindings ();
	void SetController (Controller ctrl);
	Controller[] GetControllers ();
	Controller currentCtrl { get; }
	void SetFirstController ();
	string keyboardLayout { get; set; }
	string mouseLayout { get; set; }
	string ctrlLayoutName { get; set; }
	bool customCtrlMap { get; set; }
	InputLayout ctrlLayout { get; }
	IList<InputLayout> ctrlLayouts { get; }
	List<string> ctrlLayoutNames { get; }
	CtrlData ctrlData { get; }
	bool mouseInverted { get ; set ; }
	bool mouseSmoothed { get ; set ; }
	bool ctrlInverted { get; set; }
	bool autolevel { get ; set ; }
	bool snapRoll { get; set; }
	float mouseSmoothTime { get ; set ; }
	float mouseSensitivity { get ; set ; }
	float mouseAccel { get ; set ; }
	float ctrlAimSensitivity { get ; set ; }
	float ctrlMoveSensitivity { get ; set ; }
	bool mapZoom { get; set; }
	bool autoSwitchPrompts { get; set; }
	HudWeaponsLayout hudWeaponsLayout { get; set; }
}
