using strange.extensions.mediation.impl;

// Marks a camera rig (cockpit cameras, GUI canvases) and registers it with the VR manager for as long as it lives.
public class VRCameraRig : View
{
    [Inject]
    public IVRManager vrMgr { get; set; }

    private bool _registered;

    protected override void Start()
    {
        base.Start();
        if (vrMgr != null)
        {
            vrMgr.SetupRig(gameObject, this);
            _registered = true;
        }
    }

    protected override void PreDestroy()
    {
        base.PreDestroy();
        if (_registered)
        {
            vrMgr.UnregisterRig(gameObject, this);
        }
    }
}
