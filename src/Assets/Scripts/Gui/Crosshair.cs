/*
 * Places the crosshair in the world when VR is present or force3D is set. Each physics step it
 * raycasts up to 1000 units against raycastLayers. It then moves to the hit point, clamped to
 * distance ahead of the parent, and grows with distance.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class Crosshair : View {
	/* INJECT */
	[Inject(GApp.bVR_PRESENT)] public ISetting<bool> _vrPreset { get; set; }

	[SerializeField] private LayerMask raycastLayers;
	[SerializeField] private bool force3D;
	[SerializeField] private float distance = 50;
	[SerializeField] private float maxScale = 10;
	[SerializeField] private float initScaleFactor = 1;

	private Vector3 initScale;

	protected override void Awake() {
		base.Awake();
		initScale = transform.localScale;
	}

	private void FixedUpdate() {
		if (_vrPreset.val || force3D) {
			// Raycast forward from player
			RaycastHit hit;
			if (Physics.Raycast(transform.parent.position, transform.forward, out hit, 1000, raycastLayers.value)) {
				Vector3 point = hit.point;
				// A far hit is pulled to exactly distance ahead of the parent, which keeps the
				// scale factor within 0..1. For example, with distance 50 a hit at 80 gives factor
				// 1 and scale initScale*maxScale.
				if (Vector3.Distance(transform.parent.position, point) > distance) {
					point = transform.parent.position + transform.parent.forward * distance;
				}
				transform.position = point;

				// Draw line
				Debug.DrawLine(transform.parent.position, point);

				// Scale based on distance
				transform.localScale = Vector3.Lerp(initScale * initScaleFactor, initScale * maxScale,
													Vector3.Distance(transform.parent.position, point) / distance);
			}
		}
	}
}
