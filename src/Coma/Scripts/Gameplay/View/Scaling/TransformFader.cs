/*
 * Fades local position, rotation or scale along a curve: ScaleIn runs _t toward 1 and ScaleOut
 * toward _minFade, each over _time seconds, and both activate the object first.
 */
using UnityEngine;

public class TransformFader : MonoBehaviour {
    [SerializeField] Vector3 _unit;
    [SerializeField] AnimationCurve _curve;
    [SerializeField] AnimMode _mode;
    [SerializeField] float _time;
    [SerializeField] bool _doOnStart;

    Vector3 _initCoord;
    float _t;
    int _dir;
    float _minFade;

    void Start() {
        switch(_mode) {
            case AnimMode.POSITION:
                _initCoord = transform.localPosition;
                _minFade = 0f;
                break;
            case AnimMode.ROTATION:
                _initCoord = transform.localRotation.eulerAngles;
                _minFade = 0f;
                break;
            case AnimMode.SCALE:
                _initCoord = transform.localScale;
                // In scale mode _t stays at 0.01 or more, so the curve is never sampled at 0
                // there.
                _minFade = 0.01f;
                break;
        }
    }

    void Update() {
        // _dir starts at 0, so the transform is left untouched until ScaleIn or ScaleOut is
        // called.
        if(_dir != 0) {
            _t += _dir * (Time.deltaTime / _time);

            // Leaving the range stops the fade, but this frame still applies the clamped end
            // value.
            if(_t < 0f || _t > 1f)
                _dir = 0;

            _t = Mathf.Clamp(_t, _minFade, 1f);

            switch(_mode) {
                case AnimMode.POSITION:
                    transform.localPosition = _initCoord + (_curve.Evaluate(_t) * _unit);
                    break;
                case AnimMode.ROTATION:
                    transform.localRotation = Quaternion.Euler(_initCoord + (_curve.Evaluate(_t) * _unit));
                    break;
                case AnimMode.SCALE:
                    transform.localScale = _initCoord.Mul(_curve.Evaluate(_t) * _unit);
                    break;
            }
        }
    }

    public void ScaleIn() {
        _dir = 1;
        gameObject.SetActive(true);
    }

    public void ScaleOut() {
        _dir = -1;
        gameObject.SetActive(true);
    }
}
