/*
 * Menu row around a slider found among its children, with an optional Text that shows the value as
 * a whole number. A bound float setting moves the slider through Callback, and callers read or
 * listen to the slider through value and onValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using strange.extensions.mediation.impl;

public class MenuSliderElement : MenuGuiElement {
	private Slider	_slider	= null;
	private LangText	_label	= null;
	
	[SerializeField] private Text _valText = null;

	public override UIInteractable	defaultUii		 { get { return null; } }
	public override GameObject defaultSelection { get { return slider.gameObject; } }

	private Slider slider {
		get {
			if (_slider == null) {
				_slider = GetComponentsInChildren<Slider>(true)[0];
			}
			return _slider;
		}
	}
	
	private LangText label {
		get {
			if (_label == null) {
				_label = GetComponentsInChildren<LangText>(true)[0];
			}
			return _label;
		}
	}

	/// <summary>
	/// Rounds for display, e.g. 2.6 shows as 3; does nothing when no Text is assigned.
	/// </summary>
	private float valText {
		set {
			if (_valText) {
				_valText.text = Mathf.RoundToInt(value).ToString();
			}
		}
	}

	public float value {
		get {
			return slider.value;
		}
		set {
			slider.value = value;
			valText = value;
		}
	}

	public Slider.SliderEvent onValueChanged { get { return slider.onValueChanged; } }

	public float min {
		set {
			slider.minValue = value;
		}
		get {
			return slider.minValue;
		}
	}

	public float max {
		set {
			slider.maxValue = value;
		}
		get {
			return slider.maxValue;
		}
	}

	/// <summary>
	/// Keeps the number display in step with user drags and with Callback, both of which change the
	/// slider without going through value.
	/// </summary>
	protected override void Start() {
		if (_valText) {
			onValueChanged.AddListener(delegate(float x) {
				valText = x;
			});
		}
	}

	public override void SetLabel(string obj, string key, string[] fields = null) {
		label.Set(obj, key, fields);
	}

	public override void SetLabel(string key, string[] fields) {
		if (label != null) {
			label.Set(label.obj, key, fields);
		}
	}
	
	protected override void Callback(float val) {
		slider.value = val;
	}
}
