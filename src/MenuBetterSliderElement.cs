/*
 * A menu element that wraps the first BetterSlider found among its children, inactive ones
 * included, and exposes its value, range, increment and change event. A text label shows the value
 * rounded by valSigFigs. Setting value updates that text directly, and Start subscribes the text
 * to slider changes when one is assigned.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Sigtrap.BetterUI;

public class MenuBetterSliderElement : MenuGuiElement {
    Sigtrap.BetterUI.BetterSlider _slider;
    Sigtrap.BetterUI.BetterSlider slider { get {
            if(_slider == null) {
                _slider = base.GetComponentsInChildren<Sigtrap.BetterUI.BetterSlider>(true)[0];
            }
            return _slider; } }
    public float increment {
        get { return slider.increment; }
        set { slider.increment = value; }
    }

    /// <summary>
    /// There is no UIInteractable default, and the default selection is the slider object.
    /// </summary>
    public override UIInteractable defaultUii { get { return null; } }
    public override GameObject defaultSelection { get { return slider.gameObject; } }

    LangText _label;
	LangText label { get {
            if (_label == null) {
                _label = base.GetComponentsInChildren<LangText>(true)[0];
            }
            return _label; } }

    [SerializeField] UnityEngine.UI.Text _valText;
    [Range(1, 10)] [Tooltip("Number of significant figures to round value label to.")] public int valSigFigs = 1;

    float valText {
        set {
            if(_valText) {
                // Rounds to valSigFigs-1 decimal places: valSigFigs 2 gives f = 10, so 3.14159
                // shows as 3.1, and the default of 1 shows whole numbers.
                float f = Mathf.Pow(10, valSigFigs-1);
                _valText.text = (Mathf.RoundToInt(value*f)/f).ToString();
            }
        }
    }
    public float value {
        get { return slider.value; }
        set {
            slider.value = value;
            valText = value;
        }
    }
    public BetterSlider.SliderEvent onValueChanged { get { return slider.onValueChanged; } }
    public float min {
        get { return slider.minValue; }
        set { slider.minValue = value; }
    }
    public float max {
        get { return slider.maxValue; }
        set { slider.maxValue = value; }
    }

    protected override void Start() {
        if (_valText) {
            onValueChanged.AddListener(delegate (float x) { valText = x; });
        }
    }
    public override void SetLabel(string obj, string key, string[] fields = null) {
        label.Set(obj, key, fields, string.Empty);
    }
    public override void SetLabel(string key, string[] fields) {
        // This overload keeps the label's current object and swaps only the key and fields.
        if(label != null) {
            label.Set(label.obj, key, fields, string.Empty);
        }
    }

    protected override void Callback(float val) {
        slider.value = val;
    }
}
