/*
 * Usable pickup that draws a random mini perk from the perk manager on a player's first touch,
 * shows that perk's name and info, and grants the perk to the user on use.
 */
using UnityEngine;
using strange.extensions.injector;

public class NanocartPickup : DeactivateOnUse
{
	private IPerk _nanocart;

	#region Strange Dependencies
	[Inject]
    public AddPerkSignal _addPerk {get; set;}

    [Inject]
    public IPerkMgr _mgr { get; set; }
	#endregion

	public override LangKeyData label
	{
		get
		{
			return _nanocart.perkName;
		}
	}

	public override LangKeyData info
	{
		get
		{
			return _nanocart.perkInfo;
		}
	}

	protected override void OnUse(IPlayer_Mediator user)
	{
		base.OnUse(user);
		_addPerk.Dispatch(_nanocart.perkID, user);
	}

	protected override void OnTouch(IPlayer_Mediator player, bool touch)
	{
		base.OnTouch(player, touch);
		if (touch && _nanocart == null)
			_nanocart = _mgr.GetRndMiniPerk(player);
	}
}
