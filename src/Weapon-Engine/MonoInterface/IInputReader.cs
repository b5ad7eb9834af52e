/*
 * Declares the input reader. ReadInputGame and ReadInputUI each take dT, time and uTime. Results
 * are published as signals for menus, thrust and rotation, boost, two fire buttons, switching,
 * items, headlights, UI axes and navigation, plus an end-of-inputs signal.
 */
using UnityEngine;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.signal.impl;
using Rewired;

public interface IInputReader
{
    void ReadInputGame (float dT, float time, float uTime);
    void ReadInputUI (float dT, float time, float uTime);
    string ProcessActionName (string actionName);

    InputSignal onDevMenu {get;}

    InputSignal onInventory {get;}
    InputSignal onMap {get;}
	InputSignal onMenu {get;}
	InputSignalThrust onThrust {get;}
	InputSignalRotate onRotate {get;}
	
	InputSignal onBoost {get;}

	/// <summary>
	/// Each fire button has a plain signal, a Hold signal and a Click signal.
	/// </summary>
	InputSignal onFire1 {get;}
	InputSignal onFire2 {get;}
	InputSignal onFire1Hold {get;}
	InputSignal onFire2Hold {get;}
	InputSignal onFire1Click {get;}
	InputSignal onFire2Click {get;}
	InputSignal onSwitch1 {get;}
	InputSignal onSwitch2 {get;}
    InputSignal onFireMode1 {get;}

    InputSignal onNextItem {get;}
	InputSignal onPrevItem {get;}
	InputSignal onUse {get;}
	InputSignal onItem {get;}
	InputSignal onHealth {get;}
	InputSignal onQEquip {get;}
	InputSignal onDrop {get;}
	InputSignal onHeadlights {get;}

    /// <summary>
    /// The UI axes use float signals; the other UI signals are plain InputSignal.
    /// </summary>
    InputSignalFloat onUIX {get;}
    InputSignalFloat onUIY {get;}

    InputSignal onUIConfirm {get;}
    InputSignal onUICancel {get;}
    InputSignal onUINextPage {get;}
    InputSignal onUIPrevPage {get;}
    InputSignal onUINextField {get;}

    InputSignalEnd onEndInputs {get;}


}
