/*
 * Builds the video options list: enum-cycling buttons, sliders, and resolution, fullscreen and
 * vsync controls that need an explicit apply, all writing to the injected performance manager.
 * Resolution, fullscreen and vsync are first changed in cached pending values, and only the apply
 * handlers commit them. The VR manager's activation event shows the VR render-scale slider and
 * hides the FOV and volumetric controls while stereo is on.
 */
using UnityEngine;
using UnityEngine.Events;

public class VideoMenu : SubmenuBase {

  #region Injection

  IVRManager __vrMgr;

  [Inject]
  public IPerfMgr _mgr { get; set; }

  /// <summary>
  /// On injection, the setter subscribes OnSwitchVR to VR activation changes and applies the
  /// current VR state at once. The controls may not exist yet at that point, which is why
  /// OnSwitchVR checks each one and Start calls it again after building them.
  /// </summary>
  [Inject]
  public IVRManager _vrMgr {
    get { return __vrMgr; }
    set {
      __vrMgr = value;
      __vrMgr.onVrActivate.AddListener(OnSwitchVR);
      OnSwitchVR(__vrMgr.vrActive);
    }
  }

  [Inject(SPerf.eANTIALIASING)]
  public ISetting<AntialiasingMode> _settingAA { get; set; }

  [Inject]
  public ISetting<MSAAMode> _settingMSAA { get; set; }

  [Inject(SPerf.eLIGHTMODE)]
  public ISetting<LightMode> _settingLightMode { get; set; }

  [Inject(SPerf.eVOLUMETRIC)]
  public ISetting<VolumetricMode> _settingVolumetrics { get; set; }

  [Inject(SPerf.fDRAW_DISTANCE)]
  public ISetting<float> _settingDrawDistance { get; set; }

  [Inject(SPerf.fFOV)]
  public ISetting<float> _settingFOV { get; set; }

  [Inject(SPerf.fVR_RENDER_SCALE)]
  public ISetting<float> _settingVrRenderScale { get; set; }

  [Inject(SPerf.eBLOOM_MODE)]
  public ISetting<BloomMode> _settingBloomMode { get; set; }



  #endregion // Injection

  //--------------------------------------------------------------

  #region Properties

  protected override string kObj {
    get {
      return LangObjs.MENU_VIDEO;
    }
  }

  protected override Transform[] layoutsToRebuild {
    get {
      return new Transform[] { _prefsParent };
    }
  }

  #endregion // Properties

  //--------------------------------------------------------------

  #region Editor

  [SerializeField]
  Transform _prefsParent;

  #endregion // Editor

  //--------------------------------------------------------------

  MenuButtonElement _volumetric;

  MenuButtonElement _lightMode;

  MenuButtonElement _bloomMode;

  MenuButtonElement _antialiasing;

  MenuButtonElement _guiAntialiasing;

  MenuButtonApplyElement _vsync;

  MenuButtonApplyElement _fullscreen;

  MenuBidirectionalApplyElement _resolution;

  MenuSliderElement _fov;

  MenuBetterSliderElement _vrRenderScale;

  Resolution _cacheRes;

  bool _cacheFullscreen;

  bool _cacheVsync;

  protected override void Start() {
    // A menu with useMe false builds nothing and skips base.Start.
    if (!useMe) return;
    base.Start();
    // The pending values start equal to the manager's current ones, so the apply buttons have
    // nothing to commit until the user changes something.
    _cacheRes = _mgr.resolution;
    _cacheFullscreen = _mgr.fullscreen;
    _cacheVsync = _mgr.vsync;
    //
    _antialiasing = SetupButton(
      style.btnL, UI_NextAntialiasing,
      _prefsParent, kObj, _mgr.antialiasing.ToString(), kObj, "antialiasing"
    );
    _antialiasing.AddCallback<AntialiasingMode>(_settingAA, _playerID);
    // The GUI antialiasing button is only created when the manager reports support, so
    // _guiAntialiasing can stay null.
    if (_mgr.aaSupported) {
      _guiAntialiasing = SetupButton(
        style.btnL, UI_NextGuiAntialiasing,
        _prefsParent, kObj, _mgr.guiAntialiasing.ToString(), kObj, "antialiasing_gui"
      );
      _guiAntialiasing.AddCallback<MSAAMode>(_settingMSAA, _playerID);
    }
    _volumetric = SetupButton(
      style.btnL, UI_NextVolumetrics,
      _prefsParent, kObj, _mgr.volumetricLights.ToString(), kObj, "volumetric"
    );
    _volumetric.AddCallback<VolumetricMode>(_settingVolumetrics, _playerID);
    _lightMode = SetupButton(
      style.btnL, UI_NextLightMode,
      _prefsParent, kObj, _mgr.lightMode.ToString(), kObj, "lightmode"
    );
    _lightMode.AddCallback<LightMode>(_settingLightMode, _playerID);
    // The bloom value label is looked up under the game menu's text object rather than this
    // menu's.
    _bloomMode = SetupButton(
      style.btnL, UI_NextBloomMode,
      _prefsParent, LangObjs.MENU_GAME, _mgr.bloomMode.ToString(), kObj, "bloom"
    );
    _bloomMode.AddCallback<BloomMode>(_settingBloomMode, _playerID);
    // The draw distance slider runs from 100 to 500 and FOV from 70 to 100. Each slider starts at
    // the manager's current value.
    var dd = SetupSlider(
      style.slider, (x) => UI_DrawDistance(x),
      _prefsParent, _mgr.drawDistance, 100f, 500f,
      kObj, "draw_distance"
    );
    dd.AddCallback(_settingDrawDistance, _playerID);
    _fov = SetupSlider(
      style.slider, (x) => UI_FOV(x),
      _prefsParent, _mgr.fov, 70f, 100f,
      kObj, "fov"
    );
    _fov.AddCallback(_settingFOV, _playerID);
    // The VR render scale slider runs from 0.5 to 2 in steps of 0.1.
    _vrRenderScale = SetupBetterSlider(
      style.betterSlider, (x) => UI_VrRenderScale(x),
      _prefsParent, _mgr.vrRenderScale, 0.5f, 2f, 0.1f,
      2, kObj, "render_scale"
    );
    _vrRenderScale.AddCallback(_settingVrRenderScale, _playerID);

    SetupLabel(style.label, _prefsParent, kObj, "screen");
    SetupMisc(style.divider, _prefsParent);
    // The resolution control is created with empty text. UpdateResBtn then writes the pending
    // resolution into it.
    _resolution = SetupBidirApplyButton(
      style.bidirAL, UI_PrevRes, UI_NextRes, UI_ApplyRes,
      _prefsParent, string.Empty, string.Empty, kObj, "resolution"
    );
    UpdateResBtn();
    _fullscreen = SetupApplyButton(
      style.btnAL, UI_ToggleFullscreen, UI_ApplyFullscreen,
      _prefsParent, kMiscObj, _mgr.fullscreen ? "on" : "off",
      kObj, "fullscreen"
    );
    _vsync = SetupApplyButton(
      style.btnAL, UI_ToggleVsync, UI_ApplyVsync,
      _prefsParent, kMiscObj, _mgr.vsync ? "on" : "off",
      kObj, "vsync"
    );
    OnSwitchVR(_vrMgr.vrActive);
    PostLayout();
  }

  void UI_NextVolumetrics() {
    // Every handler ignores input while the menu is not open.
    if (!isOpen) return;
    _mgr.volumetricLights = Tools.NextEnumValue(_mgr.volumetricLights);
    _volumetric.SetValue(kObj, _mgr.volumetricLights.ToString());
  }

  void UI_NextAntialiasing() {
    if (!isOpen) return;
    _mgr.antialiasing = Tools.NextEnumValue(_mgr.antialiasing);
  }

  void UI_NextGuiAntialiasing() {
    if (!isOpen) return;
    _mgr.guiAntialiasing = Tools.NextEnumValue(_mgr.guiAntialiasing);
  }

  void UI_NextLightMode() {
    if (!isOpen) return;
    _mgr.lightMode = Tools.NextEnumValue(_mgr.lightMode);
  }

  void UI_NextBloomMode() {
    if (!isOpen) return;
    _mgr.bloomMode = Tools.NextEnumValue(_mgr.bloomMode);
  }

  /// <summary>
  /// Finds the pending resolution in the manager's list by width and height only, then steps back
  /// one entry and wraps. With three entries and the pending one at index 0, prev is -1, which
  /// picks index 2. If there is no match, prev stays 0 and the first entry is chosen.
  /// </summary>
  void UI_PrevRes() {
    if (!isOpen) return;
    var prev = 0;
    for (int i = 0; i < _mgr.resolutions.Length; i++) {
      if (_mgr.resolutions[i].width == _cacheRes.width
        && _mgr.resolutions[i].height == _cacheRes.height) {
        prev = i - 1;
        break;
      }
    }
    _cacheRes = prev < 0 ? _mgr.resolutions[_mgr.resolutions.Length - 1] : _mgr.resolutions[prev];
    UpdateResBtn();
  }

  void UI_NextRes() {
    if (!isOpen) return;
    var next = 0;
    for (int i = 0; i < _mgr.resolutions.Length; i++) {
      if (_mgr.resolutions[i].width == _cacheRes.width
        && _mgr.resolutions[i].height == _cacheRes.height) {
        next = i + 1;
        break;
      }
    }
    // Steps forward with the same matching as UI_PrevRes. With three entries and a match at index
    // 2, next is 3, which wraps to index 0. If there is no match, the first entry is chosen.
    _cacheRes = next > _mgr.resolutions.Length - 1 ? _mgr.resolutions[0] : _mgr.resolutions[next];
    UpdateResBtn();
  }

  /// <summary>
  /// Commits the pending resolution and hides the apply control until the user browses again.
  /// </summary>
  void UI_ApplyRes() {
    if (!isOpen) return;
    _mgr.resolution = _cacheRes;
    _resolution.ToggleApply(false);
  }

  /// <summary>
  /// Each browse step shows the pending resolution as "width x height" and turns apply back on.
  /// </summary>
  void UpdateResBtn() {
    _resolution.valText = _cacheRes.width.ToString() + " x " + _cacheRes.height.ToString();
    _resolution.ToggleApply(true);
  }

  /// <summary>
  /// Flips only the pending vsync value and its label. The manager changes when UI_ApplyVsync runs.
  /// </summary>
  void UI_ToggleVsync() {
    if (!isOpen) return;
    _cacheVsync = !_cacheVsync;
    _vsync.SetValue(kMiscObj, _cacheVsync ? "on" : "off");
    UpdateVSyncBtn();
  }

  void UI_ApplyVsync() {
    if (!isOpen) return;
    _mgr.vsync = _cacheVsync;
    UpdateVSyncBtn();
  }

  /// <summary>
  /// Apply is offered only while the pending value differs from the manager's. After a successful
  /// apply the two match, so it turns off. Fullscreen follows the same pattern in UpdateFSBtn.
  /// </summary>
  void UpdateVSyncBtn() {
    _vsync.ToggleApply(_cacheVsync != _mgr.vsync);
  }

  void UI_ToggleFullscreen() {
    if (!isOpen) return;
    _cacheFullscreen = !_cacheFullscreen;
    _fullscreen.SetValue(kMiscObj, _cacheFullscreen ? "on" : "off");
    UpdateFSBtn();
  }

  void UI_ApplyFullscreen() {
    if (!isOpen) return;
    _mgr.fullscreen = _cacheFullscreen;
    UpdateFSBtn();
  }

  void UpdateFSBtn() {
    _fullscreen.ToggleApply(_cacheFullscreen != _mgr.fullscreen);
  }

  void UI_Lights(float lights) {
    if (!isOpen) return;
    _mgr.lights = (int)lights;
  }

  void UI_DrawDistance(float dd) {
    if (!isOpen) return;
    _mgr.drawDistance = dd;
  }

  void UI_FOV(float fov) {
    if (!isOpen) return;
    _mgr.fov = fov;
  }

  void UI_VrRenderScale(float scale) {
    if (!isOpen) return;
    _mgr.vrRenderScale = scale;
  }

  /// <summary>
  /// Unity object checks treat null and destroyed controls as false, so this is safe to call before
  /// Start creates them.
  /// </summary>
  void OnSwitchVR(bool stereo) {
    if (_vrRenderScale) _vrRenderScale.gameObject.SetActive(stereo);
    if (_fov) _fov.gameObject.SetActive(!stereo);
    if (_volumetric) _volumetric.gameObject.SetActive(!stereo);
  }
}
