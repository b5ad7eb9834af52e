/*
 * Smooths this transform between physics ticks. Callers write the wanted pose through the target
 * properties into a hidden _to transform. Each FixedUpdate records the current pose in _from and
 * restarts the timer, and LateUpdate blends from _from to _to by the share of a fixed step that
 * has passed. Both helpers are created in Awake under the same parent and destroyed together with
 * this component.
 */
using UnityEngine;

public class SmoothUpdate : MonoBehaviour {
    Transform _from, _to, _transform;
    float _timeSinceFu;

    public Vector3 targetPosition { get { return _to.position; } set { _to.position = value; } }
    public Vector3 targetLocalPosition { get { return _to.localPosition; } set { _to.localPosition = value; } }
    public Vector3 targetLocalScale { get { return _to.localScale; } set { _to.localScale = value; } }
    public Quaternion targetRotation { get { return _to.rotation; } set { _to.rotation = value; } }
    public Quaternion targetLocalRotation { get { return _to.localRotation; } set { _to.localRotation = value; } }
    public Vector3 targetEulerAngles { get { return _to.eulerAngles; } set { _to.eulerAngles = value; } }
    public Vector3 targetLocalEulerAngles { get { return _to.localEulerAngles; } set { _to.localEulerAngles = value; } }

    public Vector3 currentPosition { get { return _transform.position; } }
    public Vector3 currentLocalPosition { get { return _transform.localPosition; } }
    public Vector3 currentLocalScale { get { return _transform.localScale; } }
    public Quaternion currentRotation { get { return _transform.rotation; } }
    public Quaternion currentLocalRotation { get { return _transform.localRotation; } }
    public Vector3 currentEulerAngles { get { return _transform.eulerAngles; } }
    public Vector3 currentLocalEulerAngles { get { return _transform.localEulerAngles; } }

    void Awake() {
        _transform = transform;
        _from = new GameObject("SmoothUpdate_FROM").transform;
        // The helpers share this object's parent, so their localScale means the same as this
        // object's.
        _to = new GameObject("SmoothUpdate_TO").transform;

        _from.SetParent(_transform.parent, true);
        _to.SetParent(_transform.parent, true);

        _to.position = _from.position = _transform.position;
        _to.localScale = _from.localScale = _transform.localScale;
        _to.rotation = _from.rotation = _transform.rotation;
    }

    void LateUpdate() {
        // Counts in fixed steps: with fixedDeltaTime 0.02 and frames of 0.01 it is 0.5 after one
        // frame and 1 after two; Lerp and Slerp clamp past 1, so the pose then holds at the
        // target.
        _timeSinceFu += Time.deltaTime / Time.fixedDeltaTime;
        _transform.position = Vector3.Lerp(_from.position, _to.position, _timeSinceFu);
        _transform.localScale = Vector3.Lerp(_from.localScale, _to.localScale, _timeSinceFu);
        _transform.rotation = Quaternion.Slerp(_from.rotation, _to.rotation, _timeSinceFu);
    }

    void FixedUpdate() {
        _from.position = _transform.position;
        _from.localScale = _transform.localScale;
        _from.rotation = _transform.rotation;
        _timeSinceFu = 0f;
    }

    void OnDestroy() {
        Destroy(_from.gameObject);
        Destroy(_to.gameObject);
    }

    /// <summary>
    /// force the smoothed transform to the targeted transform
    /// </summary>
    public void ApplyNow() {
        // Also updates _from, so a LateUpdate before the next fixed tick does not blend back from
        // the old pose.
        _from.position = _transform.position = _to.position;
        _from.localScale = _transform.localScale = _to.localScale;
        _from.rotation = _transform.rotation = _to.rotation;
    }
}
