/*
 * Drives local position, rotation or scale from three curves sampled at t in 0..1, adding to or
 * multiplying the value captured at Start. Fire runs t toward 1 or 0 over a given time, t can also
 * be set directly, and the transform is rewritten only when t has changed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SimpleAnimation : MonoBehaviour {
    [SerializeField] AnimMode _mode;
    [SerializeField] AnimationCurve _x, _y, _z;
    [SerializeField] Vector3 _animScale = Vector3.one;
    [Range(0f, 1f)]
    public float t;
    int _dir;
    float _time = -1f, _lastT;
    Vector3 _init = Vector3.zero;

    void Start() {
        switch(_mode) {
            case AnimMode.POSITION:
                _init = transform.localPosition;
                break;
            case AnimMode.ROTATION:
                _init = transform.localRotation.eulerAngles;
                break;
            case AnimMode.SCALE:
                _init = transform.localScale;
                break;
        }
    }

    public void Fire(float time, bool fwd = true) {
        _time = time;
        _dir = fwd ? 1 : -1;
    }

    void Update() {
        if(_dir != 0) {
            // Each frame moves t by deltaTime/_time; with _time 2 and frames of 0.02 s that is
            // 0.01, so a full run takes 100 frames.
            t += (Time.deltaTime / _time) * _dir;

            if(t > 1 || t < 0) {
                _dir = 0;
                _time = -1f;
            }
        }

        t = Mathf.Clamp(t, 0f, 1f);

        if(_lastT != t) {
            var fin = new Vector3(_x.Evaluate(t) * _animScale.x, _y.Evaluate(t) * _animScale.y, _z.Evaluate(t) * _animScale.z);
            switch(_mode) {
                case AnimMode.POSITION:
                    transform.localPosition = _init + fin;
                    break;
                case AnimMode.ROTATION:
                    transform.localRotation = Quaternion.Euler(_init + fin);
                    break;
                case AnimMode.SCALE:
                    // Scale multiplies the initial scale per axis, while position and rotation add
                    // to it.
                    transform.localScale = new Vector3(_init.x * fin.x, _init.y * fin.y, _init.z * fin.z);
                    break;
            }
            
            _lastT = t;
        }
    }
}
