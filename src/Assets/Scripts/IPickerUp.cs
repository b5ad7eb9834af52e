/*
 * Contract for something that collects pickups: overloaded CanPickUp checks and matching PickUp
 * calls for ammo, health, items and door keys.
 */
using UnityEngine;

public interface IPickerUp {
	IInventory inventory { get; }
	Vector3 pos { get; }
	bool CanPickUp (AmmoType ammoType, float ammo, bool delayed = false);
	bool CanPickUp (IModule_View module, ItemPickup pickup);
	bool CanPickUp (float health);
	/// <summary>
	/// Health has separate overloads with and without delayed.
	/// </summary>
	bool CanPickUp (float health, bool delayed);
	bool CanPickUp (DoorKey key);
	void PickupOutOfRange (ItemPickup pickup);
	void PickUp (AmmoType ammoType, float ammo, bool delayed = false);
	void PickUp (float health, bool delayed);
	void PickUp (ItemPickup ip);
	void PickUp (DoorKey key);
}
