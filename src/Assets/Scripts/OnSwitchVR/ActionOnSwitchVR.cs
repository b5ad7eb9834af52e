using strange.extensions.mediation.impl;

// Base of views that change something when VR (stereo) rendering is switched on or off.
public abstract class ActionOnSwitchVR : View
{
    [Inject]
    public IVRManager _vrMgr { get; set; }

    [PostConstruct]
    public void ListenVR()
    {
        _vrMgr.onVrActivate.AddListener(OnSwitchVR);
        OnSwitchVR(_vrMgr.vrActive);
    }

    protected override void PreDestroy()
    {
        base.PreDestroy();
        if (_vrMgr != null) _vrMgr.onVrActivate.RemoveListener(OnSwitchVR);
    }

    protected abstract void OnSwitchVR(bool stereo);
}
