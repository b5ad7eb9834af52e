/*
 * Narrows the injected base view to WeaponBeam_View; the setter stores the value in the base view
 * property.
 */
using UnityEngine;
using strange.extensions.promise.api;
using strange.extensions.promise.impl;
using strange.extensions.signal.impl;

public class WeaponBeam_Mediator : WeaponPrimary_Mediator {

	[Inject]
	public new WeaponBeam_View view 
	{ 
		get { return base.view as WeaponBeam_View; }
		set { base.view = value; }
	}
}
