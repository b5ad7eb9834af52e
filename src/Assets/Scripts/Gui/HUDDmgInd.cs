using UnityEngine;

public class HUDDmgInd : MonoBehaviour {
	private float _flashTime; // total flash time (reset)
	private float _timeSinceFlash = 999; // counts up (1 max) depending on _timeSince/_flashTime
	private float _currentAlpha; // SET outside, current alpha start value
	
	private Color _color;
	private Material _m;
	private MeshRenderer _mr;

	/* INTERFACE */
	public void Flash(float time, float amp = 1) {
		_flashTime = time;
		_timeSinceFlash = 0;
		_currentAlpha = amp;
	}

	/* MONOBEHAVIOUR */
	private void Awake() {
		_mr = GetComponent<MeshRenderer>();
		_m = _mr.material;
		_color = _m.color;
		_color.a = 0;
		_m.color = _color;
	}
	private void OnDestroy() { Destroy(_m); }
	private void Update() {
		if (_timeSinceFlash < _flashTime) {
			_timeSinceFlash += Time.deltaTime;
			_color.a = Mathf.Lerp(0, _currentAlpha, _flashTime - _timeSinceFlash);
			_m.color = _color;
			_mr.enabled = _color.a != 0;
		}
	}
}
