/*
 * Shows the VR tips panel only when VR is active and the tips setting is on, and offers actions
 * that switch off the tips, lower graphics settings or set VR control defaults.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

public class VRTipsScreen : View {
    IVRManager __vrMgr;
    ISetting<bool> __show;

    [Inject]
    public IVRManager _vrMgr {
        set {
            __vrMgr = value;
            EvalActive();
        }
    }

    [Inject(SGame.bVR_TIPS)]
    public ISetting<bool> _show {
        set {
            __show = value;
            EvalActive();
        }
    }

    /// <summary>
    /// Both injected setters call this, and it acts only once both values are set, so injection
    /// order does not matter; nothing here runs it again when either value changes later.
    /// </summary>
    void EvalActive() {
        if(__vrMgr != null && __show != null)
            gameObject.SetActive(__vrMgr.vrActive && __show.val);
    }

    [Inject] public IGamePrefsMgr _gMgr { get; set; }
    [Inject(PlayerID.ONE)] public IPlayerCtrlMgr _cMgr { get; set; }
    [Inject] public IPerfMgr _pMgr { get; set; }

    public void UI_DisableTips() {
        _gMgr.vrTipsOnStartup = false;
        gameObject.SetActive(false);
    }

    public void UI_SetGraphics() {
        _pMgr.antialiasing = AntialiasingMode.OFF;
        _pMgr.drawDistance = 200f;
        _pMgr.guiAntialiasing = MSAAMode.X1;
        _pMgr.lightMode = LightMode.LOW;
        _pMgr.volumetricLights = VolumetricMode.OFF;
    }

    public void UI_SetDefaults() {
        _cMgr.autolevel = false;
        _cMgr.snapRoll = true;
        _cMgr.SetFirstController();
        _gMgr.camRoll = ScreenShakeSetting.OFF;
        _gMgr.vrReticleMode = ReticleMode.LOCKED;
        _gMgr.vrTunnelStrength = VrTunnelStrength.HIGH;
        _cMgr.hudWeaponsLayout = HudWeaponsLayout.CONTROLLER;
    }
}
