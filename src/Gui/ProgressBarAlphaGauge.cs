/*
 * Progress bar that feeds its fill ratio and tint into a private copy of its image material, which
 * is destroyed with the component.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarAlphaGauge : ProgressBar {
	[SerializeField] private Image	_image	= null;

	private Material	_m;
	private int			_pColor;
	private int			_pValue;

	protected override void Awake() {
		base.Awake();
		_m = Instantiate(_image.material);
		_image.material = _m;
		_pColor = Shader.PropertyToID("_Color");
		_pValue = Shader.PropertyToID("_Value");
	}

	public override Color col {
		get { return _m.GetColor(_pColor); }
		set { _m.SetColor(_pColor, value); }
	}

	protected override void Scale() {
		base.Scale();
		// Skips a zero maximum to avoid dividing by zero; e.g. val 3 and max 4 give 0.75, while
		// val 5 clamps to 1.
		if (max == 0.0f) {
			return;
		}
		_m.SetFloat(_pValue, Mathf.Clamp01(val / max));
	}

	private void OnDestroy() {
		if (_m != null) {
			Destroy(_m);
		}
	}
}
