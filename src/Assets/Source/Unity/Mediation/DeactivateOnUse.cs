/*
 * A useable that works once: the first use marks it used and drops the user from the touching set,
 * and PostUse then deactivates the parent object.
 */
using UnityEngine;
using UnityEngine.Events;

public class DeactivateOnUse : UseableBase
{
	protected bool _used;

	protected override void OnUse(IPlayer_Mediator user)
	{
		_used = true;

		if(_touching.Contains(user))
			_touching.Remove(user);
	}

    public override void PostUse()
    {
        if (canUse == false)
        {
            transform.parent.gameObject.SetActive(false);
        }
    }

    public override bool canUse
	{
		// True only until the first OnUse.
		get { return _used == false; }
	}

	public override UseableType type
	{
		get { return UseableType.NONE; }
	}
}
