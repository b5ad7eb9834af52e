/*
 * Plays a short pulse that jumps to the pulse colour and scale, then eases back to the initial
 * values over _time seconds, restoring them exactly at the end.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GuiPulser : MonoBehaviour {
	[SerializeField] private Image _img;
	[SerializeField] private Transform _transform;
	[SerializeField] private Color _colourPulse;
	[SerializeField] private float _scalePulse = 2;
	[SerializeField] private float _time = 0.2f;

	private Color _initCol;
	private Vector3 _initScale;
	private Coroutine _pulsing;

	private void Start() {
		if (_img) _initCol = _img.color;
		if (_transform == null) _transform = transform;
		_initScale = _transform.localScale;
	}

	public void Pulse() {
		// Stopping the running pulse first makes a repeated call restart from full pulse, instead
		// of two loops writing colour and scale.
		if (_pulsing != null) StopCoroutine(_pulsing);
		_pulsing = StartCoroutine(PulseLoop());
	}

	private IEnumerator PulseLoop() {
		float t = _time;
		while (t > 0) {
			t -= Time.deltaTime;
			if (_img) _img.color = Color.Lerp(_initCol, _colourPulse, t / _time);
			_transform.localScale = Vector3.Lerp(_initScale, _scalePulse * _initScale, t / _time);
			yield return TELDANEX.Wait.eof;
		}
		_transform.localScale = _initScale;
		if (_img) _img.color = _initCol;
	}
}
