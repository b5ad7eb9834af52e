/*
 * Spawns random pickups at a position. Weapon and repair-kit modules come from the injected module
 * managers and are wrapped by ItemPickup.Drop, while ammo and nanites come from AmmoPickup.Drop.
 * Inject must run before any Spawn method, since the managers are held in static fields.
 */
using UnityEngine;

/*
 * This is now bad
 * responsibilities
 * - module drops
 * - item drops 
 * - ammo drops
 */
public static class SpawnUtil {

	public static IModuleManager _pMgr;
	public static IModuleManager _sMgr;
	public static IModuleManager _iMgr;

	/// <summary>
	/// Fetches the manager bound under each ModuleType key from the injection binder.
	/// </summary>
	public static void Inject (strange.extensions.injector.api.IInjectionBinder ib) {
		_pMgr = ib.GetInstance<IModuleManager>(ModuleType.PRIMARY);
		_sMgr = ib.GetInstance<IModuleManager>(ModuleType.SECONDARY);
		_iMgr = ib.GetInstance<IModuleManager>(ModuleType.ITEM);
	}

	public static GameObject SpawnWeaponPrimary (Vector3 position, bool chassisDrop = false) {
		string type = string.Empty;
		// Random.Range with int bounds excludes the upper bound, giving 0 to 7. Pulsar and
		// Autocannon each have a 1 in 8 chance, and Shredder, Firebolt and Flamethrower each have
		// 2 in 8.
		switch (Random.Range(0, 8)) {
		case 0:
			type = "Pulsar";
			break;
		case 1:
			type = "Autocannon";
			break;
		case 2:
		case 3:
			type = "Shredder";
			break;
		case 4:
		case 5:
			type = "Firebolt";
			break;
		case 6:
		case 7:
			type = "Flamethrower";
			break;
		}
		GameObject drop = _pMgr.Spawn(type);
		drop.transform.position = position;
		return ItemPickup.Drop(drop);
	}

	public static GameObject SpawnWeaponSecondary (Vector3 position, bool chassisDrop = false) {
		string type = string.Empty;
		// Values run from 0 to 3, so each secondary type has a 1 in 4 chance.
		switch (Random.Range(0, 4)) {
		case 0:
			type = "Grenade";
			break;
		case 1:
			type = "Homing";
			break;
		case 2:
			type = "Swarm";
			break;
		case 3:
			type = "Cluster";
			break;
		}
		GameObject drop = _sMgr.Spawn(type);
		drop.transform.position = position;
		return ItemPickup.Drop(drop);
	}

	public static GameObject SpawnHealth (Vector3 position, bool chassisDrop = false) {
		GameObject drop = _iMgr.Spawn("RepairKit");
		drop.transform.position = position;
		return ItemPickup.Drop(drop);
	}

	public static GameObject SpawnAmmo (Vector3 position, bool chassisDrop = false, bool fade = false) {
		// There are eight equal outcomes: bullet (150), energy (25) and plasma (20) each at 2 in
		// 8, and missile (4) and dart (15) each at 1 in 8. chassisDrop passes 0.3 instead of 0.1
		// as the fifth argument.
		switch (Random.Range(0, 8)) {
		case 0:
		case 1:
			return AmmoPickup.Drop(AmmoType.BULLET, 150f, position, Random.rotation, chassisDrop ? 0.3f : 0.1f, false, fade);
		case 2:
		case 3:
			return AmmoPickup.Drop(AmmoType.ENERGY, 25f, position, Random.rotation, chassisDrop ? 0.3f : 0.1f, false, fade);
		case 4:
		case 5:
			return AmmoPickup.Drop(AmmoType.PLASMA, 20f, position, Random.rotation, chassisDrop ? 0.3f : 0.1f, false, fade);
		case 6:
			return AmmoPickup.Drop(AmmoType.MISSILE, 4f, position, Random.rotation, chassisDrop ? 0.3f : 0.1f, false, fade);
		case 7:
			return AmmoPickup.Drop(AmmoType.DART, 15f, position, Random.rotation, chassisDrop ? 0.3f : 0.1f, false, fade);
		default:
			return null;
		}
	}

	public static GameObject[] SpawnNanites (Vector3 position, bool chassisDrop = false, bool fade = false) {
		// The count is 2 to 4 for chassis drops and 10 to 20 otherwise, because the upper bound is
		// exclusive. Every pickup is dropped with 10 and with either 0.75 or 0.2 as its fifth
		// argument.
		int qty = Random.Range(chassisDrop ? 2 : 10, chassisDrop ? 5 : 21);
		GameObject[] arr = new GameObject[qty];
		for (int i=0; i<qty; i++) {
			arr[i] = AmmoPickup.Drop(AmmoType.NANITES, 10f, position, Random.rotation, chassisDrop ? 0.75f : 0.2f, false, fade);
		}
		return arr;
	}
}
