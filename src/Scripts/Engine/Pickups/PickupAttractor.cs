/*
 * Trigger component that pulls active ammo pickups toward the parent IPickerUp when no collider on
 * the blocker layers lies between them.
 */
using UnityEngine;

public class PickupAttractor : MonoBehaviour 
{
	[SerializeField]
	private LayerMask pickupAttractBlockers;

	private IPickerUp _ipu;

	private IPickerUp ipu {
		get {
			if(_ipu == null) {
				// Looked up in the parents once, then cached.
				_ipu = Ext_MB_GetInterface.GetInterfaceInParent<IPickerUp>(this.gameObject);
			}
			return _ipu;
		}
	}

	void OnTriggerEnter( Collider col ) {
		// Searches from the collider's parent, so a collider with no parent throws here.
		AmmoPickup ap = col.transform.parent.GetComponentInChildren<AmmoPickup>();
		if(ap != null && ap.active && !Physics.Linecast( transform.position, col.transform.position, 
		                                                 pickupAttractBlockers.value ) ) {

			ap.Attract( ipu );
		}
	}

	/// <summary>
	/// Repeats each physics step, so a pickup that becomes unblocked is attracted later.
	/// </summary>
	void OnTriggerStay( Collider col ) {
		AmmoPickup ap = col.transform.parent.GetComponentInChildren<AmmoPickup>();
		if(ap != null && ap.active && !Physics.Linecast( transform.position, col.transform.position, 
		                                              pickupAttractBlockers.value ) ) {
			
			ap.Attract( ipu );
		}
	}
}
