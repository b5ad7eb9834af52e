/*
 * A use point that sends a player to targetRoom through an injected teleport signal, refusing
 * further use until the signal's callback reports the teleport done.
 */
using UnityEngine;

public class Teleporter : UseableBase
{
    [System.NonSerialized]
    public Room targetRoom;

    [Inject]
    public TeleportSignal _teleport { get; set; }

    private bool _used = false;

    public override bool canUse
    {
        get { return !_used; }
    }

    public override UseableType type
    {
        get { return UseableType.TELEPORTER; }
    }

    protected override void OnUse(IPlayer_Mediator user)
    {
        base.OnUse(user);

        if (_touching.Contains(user))
        {
            // Removed so the departing player no longer counts as touching this teleporter.
            _touching.Remove(user);
        }

        _used = true;
        _teleport.Dispatch(user, targetRoom, new System.Action(PostTeleported));
    }

    private void PostTeleported()
    {
        _used = false;
    }
    
    public void OnDrawGizmos()
    {
        // Draws a red editor line to the target room's teleport point when one is set.
        if (targetRoom == null) return;
        Gizmos.color = Color.red; 
        Gizmos.DrawLine(gameObject.transform.position, targetRoom.GetTeleportTarget()); 
    }
}
