/*
 * Stereo state lives in _stereo and changes only through ForceVR, which dispatches onVrActivate
 * just when the value changes; rigs is a list without duplicates that VRCameraRig views join on
 * Start and leave on destroy. ResetTracking here only dispatches preReset then postReset, each
 * with the current vrActive.
 */
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.signal.impl;

// Base of the per-headset VR managers: stereo on/off, the registered camera rigs and tracking resets.
public abstract class VRManagerBase : IVRManager
{
    private readonly Signal<bool> _onVrActivate = new Signal<bool>();
    private readonly Signal<bool> _preReset = new Signal<bool>();
    private readonly Signal<bool> _postReset = new Signal<bool>();
    private bool _stereo;

    protected readonly List<GameObject> rigs = new List<GameObject>();

    public Signal<bool> onVrActivate { get { return _onVrActivate; } }
    public Signal<bool> preReset { get { return _preReset; } }
    public Signal<bool> postReset { get { return _postReset; } }

    public virtual bool vrActive { get { return _stereo; } }
    public virtual VrHmd device { get { return VrHmd.NONE; } }
    public virtual bool aaSupported { get { return true; } }
    public virtual float loadFps { get { return 60f; } }

    // SMAA does not work with stereo rendering; FXAA is done by post-processing there instead.
    public virtual AntialiasingMode EnforceAllowedPostAA(AntialiasingMode am)
    {
        // For example SMAA asked for while stereo is on comes back as FXAA; any other mode, or any
        // mode in mono, is returned unchanged.
        return vrActive && am == AntialiasingMode.SMAA ? AntialiasingMode.FXAA : am;
    }

    public virtual void ForceVR(bool on)
    {
        if (_stereo == on) return;
        _stereo = on;
        Debug.Log("VR " + (on ? "on" : "off") + " (" + device + ")");
        onVrActivate.Dispatch(on);
    }

    public void ToggleVR()
    {
        // Reads vrActive rather than _stereo, so a subclass that overrides vrActive decides what
        // the toggle flips from.
        ForceVR(!vrActive);
    }

    public virtual void ResetTracking()
    {
        preReset.Dispatch(vrActive);
        postReset.Dispatch(vrActive);
    }

    public virtual void SetupRig(GameObject rig, VRCameraRig vcr)
    {
        if (!rigs.Contains(rig)) rigs.Add(rig);
    }

    public virtual void UnregisterRig(GameObject rig, VRCameraRig vcr)
    {
        rigs.Remove(rig);
    }
}
