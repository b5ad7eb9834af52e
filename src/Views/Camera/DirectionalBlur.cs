/*
 * A camera post-process that streaks the image along the direction of rotation and blends in an
 * overlay texture when rotation is fast. Update measures how far the camera's forward and the
 * public shipFwd vector turned since the previous frame, in the camera's local space, and turns
 * those angles into smoothed rates in degrees per second. OnRenderImage limits the camera rate by
 * the ship rate, then chooses the blur pass, the overlay pass or a plain copy.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class DirectionalBlur : MonoBehaviour {
	[SerializeField]
	bool _blur;
	[SerializeField]
	bool _tunnel = true;
	[SerializeField]
	Texture2D _tunnelTex;
	[SerializeField]
	int _samples = 8;
	[SerializeField, Range(0f,0.1f)]
	float _length = 0.02f;
	[SerializeField, Range(0.01f,0.99f)]
	float _threshold = 0.75f;
	[Range(0f, 0.2f), SerializeField]
	float _smoothTime = 0.075f;

	[SerializeField]
	float _tunnelThreshold = 0.5f;

	public Vector3 maxAv = new Vector3(65f, 65f, 1f);
	public Vector3 shipFwd;
	public Vector3 resultAV;

	Material _mb, _mt;
	Vector3 _lastCamFwd;
	Vector3 _lastShipFwd;
	Vector3 _camAv;
	Vector3 _shipAv;
	Vector3 _shipSlew;
	Vector3 _camSlew;

	void Awake() {
		_mt = new Material(Shader.Find("Hidden/ScreenJam"));
		_mt.SetTexture("_Overlay", _tunnelTex);
		_mb = new Material(Shader.Find("Hidden/DirectionalBlur"));
	}


	void OnRenderImage(RenderTexture src, RenderTexture dest) {
		if (!_blur && !_tunnel) {
			Graphics.Blit(src, dest);
			return;
		}
		// Each axis of the camera rate is clamped between zero and the ship rate, so only turning
		// that matches the ship in sign counts, and only up to the ship's amount. For example,
		// ship x 40 with camera x 60 gives 40, and camera x -10 gives 0.
		Vector3 max = new Vector3(Mathf.Max(_shipAv.x, 0), Mathf.Max(_shipAv.y, 0), Mathf.Max(_shipAv.z, 0));
		Vector3 min = new Vector3(Mathf.Min(_shipAv.x, 0), Mathf.Min(_shipAv.y, 0), Mathf.Min(_shipAv.z, 0));

		Vector3 av = new Vector3(Mathf.Clamp(_camAv.x, min.x, max.x), Mathf.Clamp(_camAv.y, min.y, max.y), Mathf.Clamp(_camAv.z, min.z, max.z));
		av = av.Div(maxAv);
		resultAV = av;
		bool any = false;
		if(_blur && (Mathf.Abs(av.x) >= _threshold || Mathf.Abs(av.y) >= _threshold)) {
			var mag = av.magnitude;
			// This remaps the magnitude from the threshold range onto 0 to 1. With a threshold of
			// 0.75 and a magnitude of 0.875, the value is 0.5, and after squaring it is 0.25.
			mag = Mathf.Lerp(0f, 1f, (mag - _threshold) / (1f - _threshold));
			mag *= mag;
			// The axes are swapped because x holds the pitch rate, which moves the image
			// vertically.
			_mb.SetVector("_Direction", new Vector4(av.y, av.x, 0f, 0f));
			// Dividing the step by the sample count keeps the total streak at mag times _length
			// for any sample count.
			_mb.SetFloat("_UVIncrement", mag * _length / _samples);
			_mb.SetInt("_Samples", _samples);
			Graphics.Blit(src, dest, _mb);
			any = true;
		} 
		if(_tunnel && (Mathf.Abs(av.x) >= _tunnelThreshold || Mathf.Abs(av.y) >= _tunnelThreshold)) {
			var mag = av.magnitude;
			mag = Mathf.Lerp(0f, 1f, (mag - _tunnelThreshold) / (1f - _tunnelThreshold));
			_mt.SetFloat("_Blend", mag);
			_mt.SetTexture("_MainTex", src);
			Graphics.Blit(src, dest, _mt);
			any = true;
		}
		// When neither threshold is reached, dest would otherwise never be written.
		if(!any) {
			Graphics.Blit(src, dest);
		}
	}

	void Update() {
		var camAV = Vector3.zero;
		// _lastCamFwd still holds last frame's forward in world space, so in local space its
		// offset from forward gives the turn angle. The sign is taken from the offset component.
		_lastCamFwd = transform.InverseTransformVector(_lastCamFwd);
		camAV.x = Vector3.Angle(new Vector3(0f, _lastCamFwd.y, 1f), Vector3.forward) * Mathf.Sign(-_lastCamFwd.y);
		camAV.y = Vector3.Angle(new Vector3(_lastCamFwd.x, 0f, 1f), Vector3.forward) * Mathf.Sign(-_lastCamFwd.x);
		camAV /= Time.deltaTime;

		_camAv = Vector3.SmoothDamp(_camAv, camAV, ref _camSlew, _smoothTime);

		// The forward is stored only after it is used, because the next Update needs this frame's
		// value as the previous one.
		_lastCamFwd = transform.forward;
		var shipAV = Vector3.zero;

		_lastShipFwd = transform.InverseTransformVector(_lastShipFwd);
		var shipLastFwd = transform.InverseTransformVector(shipFwd);

		// Pitch change is measured by giving the current ship forward the previous x, so only the
		// y and z change counts. The sign comes from which way y moved.
		shipAV.x = Vector3.Angle(new Vector3(_lastShipFwd.x, _lastShipFwd.y, _lastShipFwd.z), new Vector3(_lastShipFwd.x, shipLastFwd.y, shipLastFwd.z)) * Mathf.Sign(shipLastFwd.y - _lastShipFwd.y);
		shipAV.y = Vector3.Angle(new Vector3(_lastShipFwd.x, _lastShipFwd.y, _lastShipFwd.z), new Vector3(shipLastFwd.x, _lastShipFwd.y, shipLastFwd.z)) * Mathf.Sign(shipLastFwd.x - _lastShipFwd.x);
		shipAV /= Time.deltaTime;
		_shipAv = Vector3.SmoothDamp(_shipAv, shipAV, ref _shipSlew, _smoothTime);

		_lastShipFwd = shipFwd;

	}
}
