/*
 * A usable LOG that gets a text log from the manager at Start and, when used, gives it to the user
 * and reports the pickup.
 */
using strange.extensions.signal.api;
using UnityEngine;

public class TextLogSpawn : DeactivateOnUse {
    [Inject] public ITextLogMgr _logMgr { get; set; }

    public TextLog log { get; private set; }
    public override UseableType type { get { return UseableType.LOG; } }

    protected override void Start() {
        base.Start();
        log = _logMgr.GetLog();
    }

    protected override void OnUse(IPlayer_Mediator user) {
        base.OnUse(user);
        user.PickUp(log);
        _logMgr.OnPickup(log);
    }
}
