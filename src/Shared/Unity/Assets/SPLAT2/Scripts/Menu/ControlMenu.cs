/*
 * Builds and runs one player's control settings submenu. Toggle buttons and sliders write straight
 * to that player's control manager. A layout selector cycles through named controller layouts and
 * commits one only on Apply. A row of buttons, one for each connected non-keyboard controller,
 * switches the active controller. A button opens a child rebinding menu. SetupPlayerID must run
 * before Start, because Start reads the manager's current values to label each element. Listeners
 * added in the injected setters are removed again in PreDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine.Events;

public class ControlMenu : SubmenuBase {
	/// <summary>
	/// Used both as the value key passed to the layout selector's SetValue and as its label object
	/// name.
	/// </summary>
	private const string LAYOUTS_OBJ = "layouts";

	IPlayerCtrlMgr                    _pCtrlMgr;
	ICtrlMgr                          _ctrlMgr;
	ISetting<Dictionary<PlayerID,string>> _ctrlLayoutSetting;
	/// <summary>
	/// Subscribes to controller changes and builds the controller buttons right away from the
	/// manager's current list, so the row is filled before any update event fires.
	/// </summary>
	[Inject]	public ICtrlMgr          ctrlMgr   {
		set {
			_ctrlMgr = value;
			_ctrlMgr.onControllersUpdated.AddListener(OnControllersUpdated);
			OnControllersUpdated( _ctrlMgr.controllers );
		}
	}
	[Inject(SInput.bAUTOLEVEL)]           public ISetting<Dictionary<PlayerID,bool>> _settingAutolevel       { get; set; }
	[Inject(SInput.bCTRL_INVERT_Y)]       public ISetting<Dictionary<PlayerID,bool>> _settingCInvY           { get; set; }
	[Inject(SInput.bMAP_ZOOM)]            public ISetting<Dictionary<PlayerID,bool>> _settingMapZoom         { get; set; }
	[Inject(SInput.bMOUSE_INVERT_Y)]      public ISetting<Dictionary<PlayerID,bool>> _settingMInvY           { get; set; }
	[Inject(SInput.bSMOOTH_MOUSE)]        public ISetting<Dictionary<PlayerID,bool>> _settingSmoothMouse     { get; set; }
	[Inject(SInput.bSNAP_ROLL)]           public ISetting<Dictionary<PlayerID,bool>> _settingSnapRoll        { get; set; }
	[Inject(SInput.bAUTO_SWITCH_PROMPTS)] public ISetting<Dictionary<PlayerID,bool>> _settingAutoSwitchPrompts  { get; set; }
	[Inject(SInput.fCTRL_AIM_ACCEL)]      public ISetting<Dictionary<PlayerID,float>> _settingCAimAccel       { get; set; }
	[Inject(SInput.fCTRL_MOVE_ACCEL)]     public ISetting<Dictionary<PlayerID,float>> _settingCMoveAccel      { get; set; }
	[Inject(SInput.fMOUSE_ACCEL)]         public ISetting<Dictionary<PlayerID,float>> _settingMAccel          { get; set; }
	[Inject(SInput.fMOUSE_SENSITIVITY)]   public ISetting<Dictionary<PlayerID,float>> _settingMSens           { get; set; }
	[Inject(SInput.fSMOOTH_TIME)]         public ISetting<Dictionary<PlayerID,float>> _settingSmoothTime      { get; set; }
	/// <summary>
	/// Kept so PreDestroy can unsubscribe. The onChange listener binds to the dictionary overload
	/// of UpdateCtrlLayoutName.
	/// </summary>
	[Inject(SInput.sCTRL_LAYOUT)] public ISetting<Dictionary<PlayerID,string>>     _settingCLayoutName     {
		set {
			_ctrlLayoutSetting = value;
			value.onChange.AddListener( UpdateCtrlLayoutName );
		}
	}

	[SerializeField]	Transform       _prefsParent        = null;
	[SerializeField]	Transform       _layoutsParent      = null;
	[SerializeField]	GameObject      _layoutsLabel       = null;
	[SerializeField]	Transform       _controllersParent  = null;
	[SerializeField]	GameObject      _rebindingBtn       = null;
	[SerializeField]	LangText        _layoutDescs        = null;
	[SerializeField]	GameObject      _applyWarning       = null;

	override protected string           kObj        { get { return LangObjs.MENU_CTRLS; } }

	CtrlLayoutGUI[]                     _ctrlLayoutGuis;
	TELDANEX.RebindingMenu                   _rebinding;
	/// <summary>
	/// On first access, finds the first RebindingMenu among the children, including inactive ones,
	/// and subscribes once to its toggle event. If no such child exists, indexing [0] throws.
	/// </summary>
	TELDANEX.RebindingMenu                   rebinding {
		get {
			if ( _rebinding == null ) {
				_rebinding = GetComponentsInChildren<TELDANEX.RebindingMenu>(true)[0];
				_rebinding.onToggle.AddListener( OnRebindingMenuFocus );
			}
			return _rebinding;
		}
	}

	MenuButtonElement                   _autolevel;
	MenuButtonElement                   _snapRoll;
	MenuButtonElement                   _mouseInvertedY;
	MenuButtonElement                   _ctrlInvertedY;
	MenuButtonElement                   _mapZoom;

	MenuBidirectionalApplyElement       _ctrlLayout;
	/// <summary>
	/// The layout name shown in the selector. It can differ from the manager's applied layout until
	/// UI_ApplyLayout commits it, and it can also hold "CUSTOM".
	/// </summary>
	string                              _selectedLayout;

	/// <summary>
	/// Lets PostOpen skip its refresh until Start has created the elements it touches.
	/// </summary>
	bool                                _started;

	override protected Transform[] layoutsToRebuild { get { return new Transform[] { _prefsParent, _layoutsParent, _controllersParent }; } }

	/// <summary>
	/// Resolves the control manager bound to this player ID. Start depends on it being set.
	/// </summary>
	public override void SetupPlayerID( PlayerID pid ) {
		base.SetupPlayerID( pid );
		_pCtrlMgr = injectionBinder.GetInstance<IPlayerCtrlMgr>( pid );
	}

	protected override void Start () {
		base.Start();

		// Each toggle's starting label comes from the manager's current value. AddCallback
		// receives the matching per-player setting and the two label keys in the same
		// true-then-false order.
		_autolevel      = SetupButton(  style.btnL, UI_ToggleAutolevel,      _prefsParent, kMiscObj, _pCtrlMgr.autolevel      ? "on":"off", kObj, "autolevel" );
		_autolevel.     AddCallback( _settingAutolevel,      _playerID, "on", "off" );
		_snapRoll       = SetupButton(  style.btnL, UI_ToggleSnapRoll,       _prefsParent, kMiscObj, _pCtrlMgr.snapRoll       ? "on":"off", kObj, "snap_roll" );
		_snapRoll.      AddCallback( _settingSnapRoll,       _playerID, "on", "off" );
		_mouseInvertedY   = SetupButton(  style.btnL, UI_ToggleMouseY,       _prefsParent, kObj,     _pCtrlMgr.mouseInverted    ? "inverted_true" : "inverted_false",   kObj,   "invert_mouse"  );
		_mouseInvertedY.  AddCallback( _settingMInvY,         _playerID, "inverted_true", "inverted_false" );
		_ctrlInvertedY    = SetupButton(  style.btnL, UI_ToggleCtrlY,        _prefsParent, kObj,     _pCtrlMgr.ctrlInverted     ? "inverted_true" : "inverted_false",   kObj,   "invert_ctrl" );
		_ctrlInvertedY.   AddCallback( _settingCInvY,         _playerID, "inverted_true", "inverted_false" );
		_mapZoom          = SetupButton(  style.btnL, UI_ToggleMapZoom,      _prefsParent, kObj,     _pCtrlMgr.mapZoom          ? "map_zoom" : "map_move",              kObj,   "map_mode" );
		_mapZoom.         AddCallback( _settingMapZoom,        _playerID,     "map_zoom", "map_move" );
		SetupButton(  style.btnL, UI_ToggleAutoPromptSwitch   , _prefsParent, kMiscObj, _pCtrlMgr.autoSwitchPrompts ? "on":"off", kObj, "auto_switch_prompts" ).AddCallback( _settingAutoSwitchPrompts,  _playerID, "on", "off" );

		SetupLabel(    style.label,   _prefsParent, kObj, "mouse"                                 );
		SetupMisc(     style.divider, _prefsParent                                                );
		// The two numbers after the current value are the slider bounds: sensitivity 0.1 to 2,
		// acceleration 0 to 2, smoothing 0.1 to 0.5.
		SetupSlider(   style.slider,  UI_MouseSensitivity,    _prefsParent,  _pCtrlMgr.mouseSensitivity, 0.1f, 2,    kObj, "sensitivity" ).AddCallback( _settingMSens,           _playerID );
		SetupSlider(   style.slider,  UI_MouseAccel,          _prefsParent,  _pCtrlMgr.mouseAccel,       0,    2,    kObj, "accel_mouse" ).AddCallback( _settingMAccel,          _playerID );
		SetupSlider(   style.slider,  UI_MouseSmoothTime,     _prefsParent,  _pCtrlMgr.mouseSmoothTime,  0.1f, 0.5f, kObj, "smoothing_mouse" ).AddCallback( _settingSmoothTime,      _playerID );

		SetupLabel(    style.label,   _prefsParent, kObj, "ctrl" );
		SetupMisc(     style.divider, _prefsParent );
		// This slider writes ctrlAimSensitivity within -3 to 0, but it is linked to the aim
		// acceleration setting.
		MenuSliderElement setting = SetupSlider(   style.slider, UI_CtrlAimSensitivity,  _prefsParent,  _pCtrlMgr.ctrlAimSensitivity,  -3,    0,    kObj, "sensitivity" );
		setting.AddCallback( _settingCAimAccel,          _playerID );

		// Includes inactive objects, because UpdateCtrlLayout turns these on and off and most
		// start hidden.
		_ctrlLayoutGuis = GetComponentsInChildren<CtrlLayoutGUI>( true );
		_selectedLayout = _pCtrlMgr.ctrlLayoutName;

		_ctrlLayout = SetupBidirApplyButton( style.bidirA, UI_PrevLayout, UI_NextLayout, UI_ApplyLayout, _layoutsParent,
			LAYOUTS_OBJ, _pCtrlMgr.ctrlLayoutName,
			kObj, LAYOUTS_OBJ
		);

		// The warning stays hidden until a layout is highlighted while the manager reports a
		// custom map.
		_applyWarning.SetActive( false );

		UpdateCtrlLayout();

		PostLayout();
		// _started is set before PostOpen so that the custom-layout check also runs on the first
		// opening.
		_started = true;
		PostOpen();
	}

	public override void PostOpen() {
		base.PostOpen();
		if ( !_started ) return;
		UpdateCustomLayoutName();
	}

	/// <summary>
	/// Steps forward with wraparound. With names [A,B,C] and C selected, 2+1=3 wraps to 0, giving
	/// A. If the selection is not in the list (for example "CUSTOM"), IndexOf gives -1, so -1+1=0
	/// picks the first name.
	/// </summary>
	void UI_NextLayout() {
		List<string> names = _pCtrlMgr.ctrlLayoutNames;
		int current	= names.IndexOf( _selectedLayout ) + 1;
		if ( current >= names.Count ) current = 0;

		HighlightLayout( names[current] );
	}

	/// <summary>
	/// Steps back with wraparound. With A selected, 0-1=-1 becomes Count-1, giving C. A name not in
	/// the list gives -2, which also lands on the last entry.
	/// </summary>
	void UI_PrevLayout() {
		List<string> names = _pCtrlMgr.ctrlLayoutNames;
		int current	= names.IndexOf( _selectedLayout ) - 1;
		if ( current < 0 ) current = names.Count-1;

		HighlightLayout( names[current] );
	}

	/// <summary>
	/// Only changes the pending selection. Passing a null dictionary takes the branch that re-shows
	/// _selectedLayout and redraws the labels. The warning appears only over a custom map. The
	/// Apply button is enabled for each highlight.
	/// </summary>
	void HighlightLayout( string cLName ) {
		_selectedLayout = cLName;
		UpdateCtrlLayoutName( (Dictionary<PlayerID,string>)null );
		if ( _pCtrlMgr.customCtrlMap ) {
			_applyWarning.SetActive( true );
		}
		_ctrlLayout.ToggleApply( true );
	}

	/// <summary>
	/// Commits the pending layout to the manager, clears the warning and the Apply state, and
	/// returns focus to the default element.
	/// </summary>
	void UI_ApplyLayout() {
		_pCtrlMgr.ctrlLayoutName = _selectedLayout;
		_applyWarning.SetActive( false );
		_ctrlLayout.ToggleApply( false );
		Select( defaultElement, false );
	}

	/// <summary>
	/// Without an argument, uses the manager's current controller. The name is lowercased before
	/// matching.
	/// </summary>
	void UpdateCtrlLayout( Controller ctrl=null ) {
		if ( ctrl == null ) ctrl = _pCtrlMgr.currentCtrl;
		string ctrlName = ctrl.name.ToLower();

		bool reachedOne = false;
		CtrlLayoutGUI g;
		// Only the first GUI whose Match accepts the name is shown; later matches are hidden too.
		// Its labels come from the pending _selectedLayout, not the applied one.
		for ( int i=0; i<_ctrlLayoutGuis.Length; i++ ) {
			g = _ctrlLayoutGuis[i];
			if ( !reachedOne && g.Match( ctrlName ) ) {
				g.gameObject.SetActive( true );
				g.DrawLabels( _pCtrlMgr.GetLayoutActions( _selectedLayout ), "input_actions" );
				reachedOne = true;
			}
			else {
				g.gameObject.SetActive( false );
			}
		}

		// The layout selector and its label are shown only for joysticks, since named layouts
		// apply only there.
		bool isJoystick = ctrl.type == ControllerType.Joystick;
		_ctrlLayout.gameObject.SetActive( isJoystick );
		_layoutsLabel.SetActive( isJoystick );
	}

	/// <summary>
	/// A setting change carries every player's layout; only this player's entry is used. A null
	/// dictionary re-shows the current pending name.
	/// </summary>
	void UpdateCtrlLayoutName( Dictionary<PlayerID,string> val=null ) {
		if ( val != null ) UpdateCtrlLayoutName( val[_playerID] );
		else               UpdateCtrlLayoutName( _selectedLayout );
	}
	/// <summary>
	/// A null or empty name keeps the existing selection, so only the display and the drawn labels
	/// refresh.
	/// </summary>
	void UpdateCtrlLayoutName( string lName ) {
		if ( !string.IsNullOrEmpty( lName ) ) _selectedLayout = lName;
		_ctrlLayout.SetValue( LAYOUTS_OBJ, _selectedLayout );
		UpdateCtrlLayout();
	}

	/// <summary>
	/// For a joystick with a custom map, shows "CUSTOM" in place of a named layout and clears the
	/// Apply state and the warning. Next and Prev then start from the ends of the list, as traced
	/// above.
	/// </summary>
	void UpdateCustomLayoutName() {
		if ( _pCtrlMgr.currentCtrl.type == ControllerType.Joystick ) {
			if ( _pCtrlMgr.customCtrlMap ) {
				UpdateCtrlLayoutName( "CUSTOM" );
				_ctrlLayout.ToggleApply( false );
				_applyWarning.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Called at injection and whenever the controller list changes. Destroy is deferred to the end
	/// of the frame in Unity, so iterating the children while destroying them is fine.
	/// </summary>
	void OnControllersUpdated( Controller[] ctrls ) {
		// destroy old controller buttons
		foreach ( Transform t in _controllersParent ) {
			Destroy( t.gameObject );
		}

		// make new controllers buttons
		_ctrlBtns = new MenuButtonElement[ctrls.Length];
		for ( int i=0; i<ctrls.Length; i++ ) {
			if ( !IsControllerTypeSupported( ctrls[i].type ) ) continue;
			// Per-iteration copies, so each click handler captures its own controller and index
			// rather than the loop variable.
			int index = i;
			Controller ctrl = ctrls[i];
			// A click makes this controller current, redraws its layout labels, then selects the
			// button's own default selection.
			_ctrlBtns[i] = SetupButton(  style.btnS, () => {
				_pCtrlMgr.SetController( ctrl );
				UpdateCtrlLayout( ctrl );
				Select( _ctrlBtns[index].defaultSelection, true );
			}, _controllersParent, ctrl.name, " " );
		}
		PostLayout();
	}

	MenuButtonElement[] _ctrlBtns;

	/// <summary>
	/// Keyboards get no button; every other controller type does.
	/// </summary>
	bool IsControllerTypeSupported( ControllerType ctrlType ) {
		switch ( ctrlType )	{
		case ControllerType.Keyboard:	return false;
		default:					return true;
		}
	}

	/// <summary>
	/// Each handler below returns early while the menu is closed, so input arriving then changes
	/// nothing on the manager.
	/// </summary>
	void UI_ToggleAutolevel() {
		if ( !isOpen ) return;
		_pCtrlMgr.autolevel = !_pCtrlMgr.autolevel;
	}
	void UI_ToggleSnapRoll() {
		if ( !isOpen ) return;
		_pCtrlMgr.snapRoll = !_pCtrlMgr.snapRoll;
	}
	public void UI_ToggleMouseY() {
		if ( !isOpen ) return;
		_pCtrlMgr.mouseInverted = !_pCtrlMgr.mouseInverted;
	}
	public void UI_ToggleCtrlY() {
		if ( !isOpen ) return;
		_pCtrlMgr.ctrlInverted = !_pCtrlMgr.ctrlInverted;
	}
	public void UI_ToggleMapZoom() {
		if ( !isOpen ) return;
		_pCtrlMgr.mapZoom = !_pCtrlMgr.mapZoom;
	}
	public void UI_ToggleAutoPromptSwitch() {
		if ( !isOpen ) return;
		_pCtrlMgr.autoSwitchPrompts = !_pCtrlMgr.autoSwitchPrompts;
	}
	void UI_MouseSensitivity( float f ) {
		if ( !isOpen ) return;
		_pCtrlMgr.mouseSensitivity = f;
	}
	void UI_MouseAccel( float f ) {
		if ( !isOpen ) return;
		_pCtrlMgr.mouseAccel = f;
	}
	void UI_MouseSmoothTime( float f ) {
		if ( !isOpen ) return;
		_pCtrlMgr.mouseSmoothTime = f;
	}
	void UI_CtrlAimSensitivity( float f ) {
		if ( !isOpen ) return;
		_pCtrlMgr.ctrlAimSensitivity = f;
	}
	void UI_CtrlMoveSensitivity( float f ) {
		if ( !isOpen ) return;
		_pCtrlMgr.ctrlMoveSensitivity = f;
	}
	/// <summary>
	/// The first call here triggers the lazy lookup and subscription in the rebinding property.
	/// </summary>
	public void UI_LaunchRebindingMenu() {
		if ( !isOpen ) return;
		rebinding.Open();
	}

	/// <summary>
	/// Raises the modal state with the focus flag. When the rebinding menu closes, the manager may
	/// now report a custom map, so the layout name is refreshed and selection returns to the
	/// rebinding button.
	/// </summary>
	void OnRebindingMenuFocus( bool focus ) {
		if ( !isOpen ) return;
		onModal.Dispatch( this, focus, focus );
		if ( !focus ) {
			UpdateCustomLayoutName();
			Select( _rebindingBtn, false );
		}
	}

	/// <summary>
	/// Undoes the subscriptions made in the injected setters. The null checks cover setters that
	/// never ran.
	/// </summary>
	override protected void PreDestroy() {
		base.PreDestroy();
		if ( _ctrlMgr != null ) {
			_ctrlMgr.onControllersUpdated.RemoveListener( OnControllersUpdated );
		}
		if ( _ctrlLayoutSetting != null ) {
			_ctrlLayoutSetting.onChange.RemoveListener( UpdateCtrlLayoutName );
		}
	}
}
