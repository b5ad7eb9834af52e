/*
 * View that activates its object on Enable and deactivates it on Disable; the room argument is not
 * used here.
 */
using UnityEngine;

public class EnableOnRoomEnter : strange.extensions.mediation.impl.View
{
	public virtual void Enable(Room room)
	{
		gameObject.SetActive(true);
	}
	
	public virtual void Disable(Room room)
	{
		gameObject.SetActive(false);
	}
}
