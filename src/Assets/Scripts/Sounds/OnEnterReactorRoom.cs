/*
 * Starts inactive; when enabled for a room it raises the music alert count by five and closes that
 * room's z-aligned exit door under manual control, and lowers the count by five on disable.
 */
using UnityEngine;
using strange.extensions.injector;


public class OnEnterReactorRoom : EnableOnRoomEnter
{
	#region Strange Dependencies
	[Inject]
	public IMusicMgr _mgr { get; set; }
	#endregion Strange Dependencies

    protected override void Awake()
    {
        base.Awake();
        gameObject.SetActive(false);
    }

	public override void Enable(Room room)
	{
		base.Enable(room);
		
        _mgr.AddAlertEnemy(5);

        Door door = room.zAlignedExit.door.GetComponentInChildren<Door>();
        door.manual = true;
        door.Close();
	}

	public override void Disable(Room room)
	{
		base.Disable(room);
        _mgr.AddAlertEnemy(-5);
	}
}
