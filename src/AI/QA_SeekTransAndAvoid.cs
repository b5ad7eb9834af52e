/*
 * Steers toward a target position by thrust while pushing away from nearby colliders, and writes
 * one combined command vector to the input delegate each Update. Nearby colliders outside this
 * object's own hierarchy are moved to a shunt layer for the span of the casts, so the casts can be
 * masked to just them, and are then restored. Hit directions are weighted by closeness, averaged
 * over recent Updates and subtracted from the command. A thrust scaled by distance and angle is
 * then added on z.
 */
using UnityEngine;
using System.Collections.Generic;

using Fusion;

public class QA_SeekTransAndAvoid : QA_Seek {
	protected float _angleThreshold;
	protected float _angleMin;
	protected float _avoidRadius;
	protected float _avoidLength;
	protected float _avoidStrength;
	protected int _sampleNum;
	protected ISetting<LayerMask> _avoidLayers;
	protected ISetting<string> _shuntLayerName;

	/// <summary>
	/// History of recent avoidance sums, oldest first and newest last. Its length sets how many
	/// Updates are averaged and must be at least one, because AddSnapshot writes to the last slot
	/// and SmoothedAvoid divides by the length.
	/// </summary>
	protected Vector3[] _avoidSnapshots;

	private Transform _root;
	private List<RaycastHit> _avoidanceHits = new List<RaycastHit>();
	/// <summary>
	/// Reused each Update. It maps each shunted collider to the layer it must be given back.
	/// </summary>
	private Dictionary<Collider, int> _avoidanceColliders = new Dictionary<Collider, int>();

	public QA_SeekTransAndAvoid(input i, dAITarget target, ref Transform transform, float approachThreshold, float stopThreshold,
								float angleThreshold, float angleMin, float avoidRadius, float avoidLength, float avoidStrength,
								int avoidSmoothSamples, ref ISetting<LayerMask> avoidLayers, ref ISetting<string> shuntLayerName,
								float duration = -1, IQAction next = null, bool blocking = false, int myLanes = 1) 
						: base(i, target, ref transform, approachThreshold, stopThreshold, duration, next, blocking, myLanes) {
		_angleThreshold = angleThreshold;
		_angleMin = angleMin;
		_avoidRadius = avoidRadius;
		_avoidLength = avoidLength;
		_avoidStrength = avoidStrength;
		_avoidLayers = avoidLayers;
		_shuntLayerName = shuntLayerName;

		_avoidSnapshots = new Vector3[avoidSmoothSamples];
		for(int s=0; s<_avoidSnapshots.Length; s++) { _avoidSnapshots[s] = Vector3.zero; }

		// Colliders whose RootMinusOne equals this value count as part of this object and are
		// never shunted.
		_root = Ext_Transform_RootMinusOne.RootMinusOne(transform);
	}

	protected override void Seek(Vector3 target, float dT) {
		Vector3 cmd = new Vector3(); // V3(pitch, roll, thrust)

		_avoidanceHits.Clear();
		_avoidanceColliders.Clear();

		/* Swap avoidance mesh colliders */
		// targeting goes on layer, parenting results in collider groups with their hierarchy

		int shuntLayer = LayerMask.NameToLayer(_shuntLayerName.val);
		int shuntLayerMask = LayerMask.GetMask(_shuntLayerName.val);
		int oldLayer = _transform.gameObject.layer;

		// Move self to shunt layer to avoid debris collider
		_transform.gameObject.layer = shuntLayer;
		// The radius covers both the side rays and the forward sweep. With the AIDriver defaults
		// that is 1.65 + 2 = 3.65.
		Collider[] proximityColliders = Physics.OverlapSphere(_transform.position, _avoidRadius + _avoidLength, _avoidLayers.val.value);
		_transform.gameObject.layer = oldLayer;

		foreach(Collider c in proximityColliders) {
			GameObject o = c.gameObject;
			// Don't Shunt your own bounding boxes
			if(Ext_Transform_RootMinusOne.RootMinusOne(c.transform) != _root) {
				// The original layer is recorded before it is overwritten, so the restore loop
				// below can put every shunted collider back.
				_avoidanceColliders.Add(c, o.layer);
				o.layer = shuntLayer;
			}
		}

		Debug.DrawLine(_transform.position, _transform.position + (_transform.up * (_avoidRadius/3f)),
						Color.cyan, dT);
		// Don't bother to check for proximal avoidance if there are no elements to avoid
		if(_avoidanceColliders.Count > 0) {
			// Sphere
			RaycastHit h;
			// The sweep uses a third of the avoidance radius and reaches avoidLength ahead. The
			// hit point is then pulled halfway back, which makes the hit weigh more below: with
			// avoidLength 2, a hit 1.6 away is stored at 0.8 and weighs 0.6 instead of 0.2.
			if(Physics.SphereCast(_transform.position, _avoidRadius/3f, _transform.forward, out h, _avoidLength, shuntLayerMask)) {
				h.point = (_transform.position + h.point) / 2f;
				_avoidanceHits.Add(h);
			}

			// Shunts
			RaycastShunted(_transform.right, _avoidRadius, ref _avoidanceHits, shuntLayerMask);
			RaycastShunted(_transform.up, _avoidRadius, ref _avoidanceHits, shuntLayerMask);
			RaycastShunted(-_transform.forward, _avoidRadius, ref _avoidanceHits, shuntLayerMask);
			RaycastShunted(-_transform.right, _avoidRadius, ref _avoidanceHits, shuntLayerMask);
			RaycastShunted(-_transform.up, _avoidRadius, ref _avoidanceHits, shuntLayerMask);
		}

		// Must run after every cast and before the method returns, or the nearby objects stay on
		// the shunt layer.
		foreach(KeyValuePair<Collider, int> v in _avoidanceColliders) {
			v.Key.gameObject.layer = v.Value;
		}

		if(_avoidanceHits.Count > 0) {
			// Calculate Vector Sum

			Vector3 sum = new Vector3(0f, 0f, 0f);
			float closest = 0f;
			foreach(RaycastHit h in _avoidanceHits) {
				Debug.DrawLine(_transform.position, h.point, Color.blue, dT);
				
				Vector3 temp = h.point - _transform.position;
				
				// Each hit adds its unit direction scaled by how far inside avoidLength it lies.
				// With avoidLength 2, a hit 0.5 away adds 0.75, and one 2 or more away adds
				// nothing.
				sum += temp.normalized * Mathf.Clamp((_avoidLength - temp.magnitude) / _avoidLength, 0f, 1f);

				closest += (1/temp.magnitude);
			}

			AddSnapshot(sum);
		} else {
			// With no hits a tiny vector is recorded, so the history still advances and older sums
			// drop out of the average.
			AddSnapshot(new Vector3(0.001f, 0.001f, 0.001f));
		}

		Vector3 avoid = SmoothedAvoid();
		// The push strength falls as the averaged vector grows. With 5 samples, one sum of length
		// 0.6 and four near zero average to about 0.12, giving (1 - 0.12) * 5 = 4.4. An average of
		// length 1 or more gives no push.
		float str = Mathf.Clamp(1f - avoid.magnitude, 0f, 1f) * _avoidStrength;

		// The push is turned into local space and subtracted, so the command points away from the
		// obstacles.
		cmd -= (_transform.InverseTransformDirection(avoid * str));

		//----------------------------------------------------------------------------------------
		// Check for threshold
		// Line list. If point on "window"/range spherical section that has height... if distance, if facing.
		float distance = Vector3.Distance(_transform.position, target);
		float angle = Vector3.Angle(_transform.forward, target - _transform.position);
		float direction = 1f;

		// Thrust is added only beyond the stop distance and within the angle threshold. Inside the
		// approach distance it fades linearly with distance and by a cosine of the angle. With
		// approach 10, stop 3, threshold 45 and min 5, a target 6.5 away at 25 degrees gives 0.5 *
		// cos(0.5 * pi/2) ≈ 0.35. Beyond 10 it is a full 1 at any angle under 45.
		if(distance > _stopThreshold && angle < _angleThreshold) {
			if(distance < _approachThreshold) {
				direction = (distance - _stopThreshold) / (_approachThreshold - _stopThreshold);
				direction *= Mathf.Cos(Mathf.Clamp((angle - _angleMin)/(_angleThreshold-_angleMin), 0f, 1f) * (Mathf.PI/2));
			}
			
			// Reorient to cmd-space
			cmd.z += direction;
		}

		_input(cmd, dT);
	}

	/// <summary>
	/// Adds a hit when a ray of length _avoidRadius along dir, masked to the given layer mask,
	/// strikes something.
	/// </summary>
	protected void RaycastShunted(Vector3 dir, float distance, ref List<RaycastHit> hits, int shuntLayer) {
		RaycastHit h;
		if(Physics.Raycast(_transform.position, dir, out h, _avoidRadius, shuntLayer)) {
			hits.Add(h);
		}
	}

	/// <summary>
	/// The copy keeps the same settings, but its snapshot history starts again at zero.
	/// </summary>
	public override IQAction Clone() {
		return (new QA_SeekTransAndAvoid(_input, _target, ref _transform, _approachThreshold, _stopThreshold, _angleThreshold,
										_angleMin, _avoidRadius, _avoidLength, _avoidStrength, _avoidSnapshots.Length, ref _avoidLayers, 
										ref _shuntLayerName, _initLifetime, _next, _isBlocking, _lanes));
	}

	/// <summary>
	/// Shifts every entry one slot toward the start, dropping the oldest, then writes the newest at
	/// the end.
	/// </summary>
	protected void AddSnapshot(Vector3 a) {
		for(int i=1; i<_avoidSnapshots.Length; i++) {
			_avoidSnapshots[i-1] = _avoidSnapshots[i];
		}
		
		_avoidSnapshots[_avoidSnapshots.Length-1] = a;
	}
	
	/// <summary>
	/// A plain mean over all slots, including the zero slots left until the history fills.
	/// </summary>
	protected Vector3 SmoothedAvoid() {
		Vector3 avg = Vector3.zero;
		for(int i=0; i<_avoidSnapshots.Length; i++) {
			avg += _avoidSnapshots[i];
		}
		return (avg / _avoidSnapshots.Length);
	}
}
