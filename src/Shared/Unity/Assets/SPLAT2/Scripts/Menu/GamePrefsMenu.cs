/*
 * Builds and drives a per-player game preferences submenu: language, HUD layout, screen shake,
 * tutorial, TrackIR and a block of VR comfort options, each shown as a menu element under
 * _prefsParent. SetupPlayerID fetches the player-scoped settings, and Start then creates the
 * elements, binds most of them to settings so their labels follow changes, and applies the initial
 * visibility. The injected VR and TrackIR managers hook their change events as they are assigned.
 * Button handlers write new values into _mgr or ctrlMgr. After any tunnelling change the handlers
 * refresh the tunnel preset label by re-reading the preset from _mgr.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GamePrefsMenu : SubmenuBase {
	protected override string kObj {
		get {
			return LangObjs.MENU_GAME;
		}
	}

	private	string	_kLangObj	{ get { return LangObjs.LANGUAGE; } }

	[SerializeField]	Transform	        _prefsParent	        = null;
	[Tooltip("Don't allow the tutorial to be toggled in game!"),SerializeField]
	bool			                        _showTutorial		        = true;
	/// <summary>
	/// Supplies the starting label text in Start and receives every value the button handlers
	/// change.
	/// </summary>
	[Inject]		public	IGamePrefsMgr   _mgr                        { get; set; }
	/// <summary>
	/// Not injected; SetupPlayerID resolves it by this menu's player ID.
	/// </summary>
	public ISetting<HudWeaponsLayout>       _settingHudLayout           { get; set; }
	[Inject]		public	ISetting<Language>          _settingLanguage            { get; set; }
	/// <summary>
	/// Holds one flag per player; SetupPlayerID fills it and subscribes OnSwitchAutoPromptSwitch to
	/// its changes.
	/// </summary>
	public ISetting<Dictionary<PlayerID,bool>>   _settingAutoSwitchPrompts  { get; set; }
	[Inject(SGame.bTUTORIAL)]       public	ISetting<bool>              _settingTut		            { get; set; }
	[Inject(SGame.eSCREEN_SHAKE)]   public	ISetting<ScreenShakeSetting> _settingScreenShake        { get; set; }
	[Inject(SInput.bTRACKIR_ENABLED)]public	ISetting<bool>              _settingTrackIr             { get; set; }
	[Inject(SGame.bVR_TIPS)]        public	ISetting<bool>              _settingVrTips              { get; set; }
	[Inject(SGame.eVR_CAM_ROLL)]    public	ISetting<ScreenShakeSetting> _settingVrCamRoll          { get; set; }
	[Inject]		public	ISetting<VrTunnelStrength>  _settingVrTunnelStrength    { get; set; }
	[Inject]		public	ISetting<VrTunnelMotion>    _settingVrTunnelMotion      { get; set; }
	[Inject(SGame.bVR_TUNNELLING_GRID)]     public ISetting<bool>   _settingVrTunnelGrid    { get; set; }
	[Inject(SGame.bVR_TUNNELLING_MASKCP)]   public ISetting<bool>   _settingVrTunnelMask    { get; set; }
	[Inject]		public	ISetting<ReticleMode>   _settingVrReticle           { get; set; }

	/// <summary>
	/// The setter subscribes OnSwitchVR and applies the current VR state at once. Each assignment
	/// adds one more listener to the same event.
	/// </summary>
	[Inject]		public	IVRManager      _vrMgr {
		get {
			return __vrMgr;
		}
		set {
			__vrMgr = value;
			__vrMgr.onVrActivate.AddListener( OnSwitchVR );
			OnSwitchVR( __vrMgr.vrActive );
		}
	}

	/// <summary>
	/// The setter also applies the current status at once, passing the same status as both the new
	/// and the old value.
	/// </summary>
	[Inject]		public	ITrackIrMgr     _trackIrMgr {
		get {
			return __trackIrMgr;
		}
		set {
			__trackIrMgr = value;
			__trackIrMgr.onChangeStatus.AddListener( OnTrackIrChangeStatus );
			OnTrackIrChangeStatus( __trackIrMgr.status, _trackIrMgr.status );
		}
	}

	private IVRManager	__vrMgr;
	private ITrackIrMgr	__trackIrMgr;

	MenuButtonElement	_hudLayout;
	MenuButtonElement	_screenShake;
	MenuButtonElement	_tutorial;
	MenuButtonElement	_vrCamRoll;
	MenuButtonElement	_vrReticleMode;
	MenuBidirectionalElement	_vrPreset;
	MenuButtonElement	_vrTunnelStrength;
	MenuButtonElement	_vrTunnelMotion;
	MenuButtonElement	_vrTunnelGrid;
	MenuButtonElement	_vrTunnelMask;
	MenuButtonElement	_vrTips;
	MenuLabelElement	_vrHeader;
	MenuButtonElement	_trackIr;

	MenuBidirectionalElement _language;

	IPlayerCtrlMgr		_ctrlMgr;

	/// <summary>
	/// Resolved on first read and then cached, keyed by _playerID, so reading it before the player
	/// ID is set would bind the wrong player.
	/// </summary>
	IPlayerCtrlMgr ctrlMgr {
		get {
			if ( _ctrlMgr == null ) {
				_ctrlMgr = injectionBinder.GetInstance<IPlayerCtrlMgr>( _playerID );
			}
			return _ctrlMgr;
		}
	}

	/// <summary>
	/// Every element is parented to _prefsParent, so that one transform is the only layout rebuilt.
	/// </summary>
	protected override Transform[] layoutsToRebuild {
		get { return new Transform[] { _prefsParent }; }
	}

	/// <summary>
	/// Must run before Start, which reads _settingHudLayout and _settingAutoSwitchPrompts without
	/// null checks.
	/// </summary>
	public override void SetupPlayerID( PlayerID pid ) {
		base.SetupPlayerID( pid );
		_settingHudLayout = injectionBinder.GetInstance<ISetting<HudWeaponsLayout>>( _playerID );
		_settingAutoSwitchPrompts = injectionBinder.GetInstance<ISetting<Dictionary<PlayerID,bool>>>( SInput.bAUTO_SWITCH_PROMPTS );
		_settingAutoSwitchPrompts.onChange.AddListener( OnSwitchAutoPromptSwitch );
	}

	protected override void Start () {
		base.Start();

		// Each element is created with its current value as the label; AddCallback then keeps the
		// label in step when the bound setting changes.
		_language = SetupBidirButton( style.bidirL, UI_PrevLang, UI_NextLang, _prefsParent, _kLangObj, _mgr.language.ToString(),
			kObj, "language"
		);
		_language.AddCallback( _settingLanguage, _playerID );

		_hudLayout = SetupButton(  style.btnL, UI_NextLayout,   _prefsParent, kObj, ctrlMgr.hudWeaponsLayout.ToString(),  kObj,  "hudLayout" );
		_hudLayout.AddCallback( _settingHudLayout, _playerID );
		_screenShake = SetupButton(  style.btnL, UI_NextShake,   _prefsParent, kObj, _mgr.shake.ToString(),  kObj,  "screenshake" );
		_screenShake.AddCallback( _settingScreenShake, _playerID );
		_vrCamRoll = SetupButton(  style.btnL, UI_NextVRCamRoll,   _prefsParent, kObj, _mgr.camRoll.ToString(),  kObj,  "vr_cam_roll" );
		_vrCamRoll.AddCallback( _settingVrCamRoll, _playerID );
		// When _showTutorial is false, _tutorial stays null and no tutorial toggle exists.
		if ( _showTutorial ) {
			// Boolean settings are given the "on" and "off" strings to use as the label for true
			// and false.
			_tutorial = SetupButton(  style.btnL, UI_ToggleTut, _prefsParent, kMiscObj, _mgr.tutorial ? "on":"off", kObj, "tutorial" );
			_tutorial.AddCallback( _settingTut, _playerID, "on", "off" );
		}
		_trackIr = SetupButton(  style.btnL, UI_ToggleTrackIr, _prefsParent, kMiscObj, _mgr.useTrackIr ? "on":"off", kObj, "use_track_ir" );
		_trackIr.AddCallback( _settingTrackIr, _playerID, "on", "off" );
		_vrReticleMode = SetupButton( style.btnL, UI_NextVRReticle, _prefsParent, kObj, _mgr.vrReticleMode.ToString(), kObj, "vr_reticle" );
		_vrReticleMode.AddCallback( _settingVrReticle, _playerID );
		_vrHeader = SetupLabel(    style.label,   _prefsParent, kObj, "vr" );
		// The preset element has no setting bound, so only UpdateTunnelPreset changes its label.
		_vrPreset = SetupBidirButton(    style.bidirL,    UI_PrevTunnelPreset, UI_NextTunnelPreset, _prefsParent, kObj, GetCurrentTunnelPreset().ToString(), kObj, "vr_tunnel_preset" );
		_vrTunnelStrength = SetupButton(  style.btnL, UI_NextVRTunnelStrength,   _prefsParent, kObj, _mgr.vrTunnelStrength.ToString(),  kObj,  "vr_tunnelling" );
		_vrTunnelStrength.AddCallback( _settingVrTunnelStrength, _playerID );
		_vrTunnelMotion   = SetupButton(  style.btnL, UI_NextVRTunnelMotion,   _prefsParent, kObj, _mgr.vrTunnelMotion.ToString(),  kObj,  "vr_tunnel_motion" );
		_vrTunnelMotion.AddCallback( _settingVrTunnelMotion, _playerID );
		_vrTunnelMask = SetupButton( style.btnL, UI_ToggleVrTunnelMask, _prefsParent, kMiscObj, _mgr.vrTunnelMask ? "on":"off", kObj, "vr_tunnel_mask" );
		_vrTunnelMask.AddCallback( _settingVrTunnelMask, _playerID, "on", "off" );
		_vrTunnelGrid = SetupButton( style.btnL, UI_ToggleVrTunnelGrid, _prefsParent, kMiscObj, _mgr.vrTunnelGrid ? "on":"off", kObj, "vr_tunnel_grid" );
		_vrTunnelGrid.AddCallback( _settingVrTunnelGrid, _playerID, "on", "off" );

		// The injected setters may already have run these handlers while the elements were still
		// null. Calling them again now applies the visibility to the elements that exist.
		OnTrackIrChangeStatus( _trackIrMgr.status, _trackIrMgr.status );
		OnSwitchVR( _vrMgr.vrActive );
		OnSwitchAutoPromptSwitch( _settingAutoSwitchPrompts.val );
		UpdateTunnelPreset();

		PostLayout();
	}

	public override void PostOpen() {
		base.PostOpen();
		UpdateTunnelPreset();
	}

	/// <summary>
	/// Hides the HUD layout button while auto-switch prompts are on for this player. The dictionary
	/// indexer throws if this player's key is missing.
	/// </summary>
	void OnSwitchAutoPromptSwitch( Dictionary<PlayerID,bool> setting ) {
		if ( _hudLayout ) _hudLayout.gameObject.SetActive( !setting[_playerID] );
	}

	/// <summary>
	/// Each element is null-checked because the VR setter can call this before Start has created
	/// them.
	/// </summary>
	void OnSwitchVR( bool stereo ) {
		if ( _vrHeader )			_vrHeader.gameObject		.SetActive( stereo );
		if ( _vrPreset )			_vrPreset.gameObject		.SetActive( stereo );
		if ( _vrTunnelStrength )	_vrTunnelStrength.gameObject.SetActive( stereo );
		if ( _vrTunnelMotion )		_vrTunnelMotion.gameObject	.SetActive( stereo );
		if ( _vrTunnelGrid )		_vrTunnelGrid.gameObject	.SetActive( stereo );
		if ( _vrTunnelMask )		_vrTunnelMask.gameObject	.SetActive( stereo );
		if ( _vrReticleMode )		_vrReticleMode.gameObject	.SetActive( stereo );
		if ( _vrTips )				_vrTips.gameObject	.SetActive( stereo );
	}

	/// <summary>
	/// The TrackIR toggle is shown for any status other than NONE.
	/// </summary>
	void OnTrackIrChangeStatus( TrackIrStatus current, TrackIrStatus old ) {
		if ( _trackIr )          _trackIr.gameObject         .SetActive( current != TrackIrStatus.NONE );
	}

	void UI_ToggleVRTips() {
		if ( !isOpen ) return;
		_mgr.vrTipsOnStartup = !_mgr.vrTipsOnStartup;
	}

	/// <summary>
	/// Cycles to the next HUD layout on the player's own control manager rather than on _mgr.
	/// </summary>
	void UI_NextLayout() {
		if ( !isOpen ) return;
		ctrlMgr.hudWeaponsLayout = Tools.NextEnumValue( ctrlMgr.hudWeaponsLayout, false );
	}
	void UI_NextShake() {
		if ( !isOpen ) return;
		_mgr.shake	= Tools.NextEnumValue( _mgr.shake, false );
	}
	void UI_NextVRCamRoll() {
		if ( !isOpen ) return;
		_mgr.camRoll	= Tools.NextEnumValue( _mgr.camRoll, false );
	}
	void UI_NextVRReticle() {
		if ( !isOpen ) return;
		_mgr.vrReticleMode	= Tools.NextEnumValue( _mgr.vrReticleMode, false );
	}

	/// <summary>
	/// If the step lands on CUSTOM, it advances once more, so this button never selects CUSTOM.
	/// CUSTOM can still appear as the value read back from _mgr.
	/// </summary>
	void UI_NextTunnelPreset() {
		VrTunnelPresetName p = Tools.NextEnumValue( GetCurrentTunnelPreset(), false );
		if ( p == VrTunnelPresetName.CUSTOM )
			p = Tools.NextEnumValue( p, false );
		SetTunnelPreset( p );
	}
	/// <summary>
	/// Mirrors UI_NextTunnelPreset backwards and likewise steps past CUSTOM.
	/// </summary>
	void UI_PrevTunnelPreset() {
		VrTunnelPresetName p = Tools.PrevEnumValue( GetCurrentTunnelPreset(), false );
		if ( p == VrTunnelPresetName.CUSTOM )
			p = Tools.PrevEnumValue( p, false );
		SetTunnelPreset( p );
	}

	/// <summary>
	/// Refreshes the preset label afterwards, because the preset is read back from _mgr and may
	/// differ once a single tunnel value has changed.
	/// </summary>
	void UI_NextVRTunnelStrength() {
		if ( !isOpen ) return;
		_mgr.vrTunnelStrength	= Tools.NextEnumValue( _mgr.vrTunnelStrength, false );
		UpdateTunnelPreset();
	}
	void UI_NextVRTunnelMotion() {
		if ( !isOpen ) return;
		_mgr.vrTunnelMotion	= Tools.NextEnumValue( _mgr.vrTunnelMotion, false );
		UpdateTunnelPreset();
	}
	void UI_ToggleVrTunnelGrid() {
		if ( !isOpen ) return;
		_mgr.vrTunnelGrid = !_mgr.vrTunnelGrid;
		UpdateTunnelPreset();
	}
	void UI_ToggleVrTunnelMask() {
		if ( !isOpen ) return;
		_mgr.vrTunnelMask = !_mgr.vrTunnelMask;
		UpdateTunnelPreset();
	}
	/// <summary>
	/// Language cycles with the flag true, unlike the other enum cycles in this menu, which pass
	/// false.
	/// </summary>
	void UI_NextLang() {
		if ( !isOpen ) return;
		_mgr.language	= Tools.NextEnumValue( _mgr.language, true );
	}
	void UI_PrevLang() {
		if ( !isOpen ) return;
		_mgr.language	= Tools.PrevEnumValue( _mgr.language, true );
	}
	void UI_ToggleTut() {
		if ( !isOpen ) return;
		_mgr.tutorial = !_mgr.tutorial;
	}
	void UI_ToggleTrackIr() {
		if ( !isOpen ) return;
		_mgr.useTrackIr = !_mgr.useTrackIr;
	}

	/// <summary>
	/// The preset comes only from _mgr; this menu keeps no copy of its own.
	/// </summary>
	VrTunnelPresetName GetCurrentTunnelPreset() {
		return _mgr.vrTunnelPreset;
	}
	/// <summary>
	/// Writes the preset and then shows the requested value directly, without reading it back from
	/// _mgr.
	/// </summary>
	void SetTunnelPreset( VrTunnelPresetName p ) {
		_mgr.vrTunnelPreset	= p;
		UpdateTunnelPreset( p );
	}
	void UpdateTunnelPreset() {
		UpdateTunnelPreset( GetCurrentTunnelPreset() );
	}
	/// <summary>
	/// Does nothing while the preset element has not been created yet.
	/// </summary>
	void UpdateTunnelPreset( VrTunnelPresetName p ) {
		if ( _vrPreset != null ) {
			_vrPreset.SetValue( kObj, p.ToString() );
		}
	}
}
