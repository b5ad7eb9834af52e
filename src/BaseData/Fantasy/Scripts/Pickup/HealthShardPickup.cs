/*
 * Health variant of the ammo pickup: it sets type NONE with zero ammo and routes pickup checks,
 * pickup and view setup through a hit-point amount.
 */
using UnityEngine;

public class HealthShardPickup : AmmoPickup
{
	float _hp;
	
	public void SetHP(float hp, bool fade = true)
	{
		SetAmmo(AmmoType.NONE, 0.0f, fade);
		_hp = hp;
	}

	protected override bool PickerCanPickUp(IPickerUp ipu, bool delayed)
	{
		return ipu.CanPickUp(_hp, delayed);
	}

	protected override void PickerPickUp(IPickerUp ipu, bool delayed)
	{
		ipu.PickUp(_hp, delayed);
	}

	protected override void SetupView()
	{
		SetupView(DropPool.DropType.HP, true, _hp);
	}
}
