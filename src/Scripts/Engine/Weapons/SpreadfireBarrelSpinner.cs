/*
 * Spins its object about local Z at _rate turns per second of injected time.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using Behave.Runtime;

public class SpreadfireBarrelSpinner : View {
	[SerializeField]
	protected float _rate = 2f;

	[Inject] public ITime 			time { get;set; }
	

	// Update is called once per frame
	void Update () {
		// _rate 2 gives 2 × 360 = 720° per second.
		transform.Rotate( 0f, 0f, _rate * time.deltaTime * 360, Space.Self);
	}
}
