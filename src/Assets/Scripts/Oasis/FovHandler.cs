using UnityEngine;

// Eases the field of view of its camera to a factor of the camera's own FOV (the boost widening).
public class FovHandler : MonoBehaviour
{
    public ICameraController camCtrl { get; set; }

    Camera _cam;
    float _baseFov, _from, _to, _elapsed, _duration;
    Interpolate.EaseFunction _ease;

    void Awake()
    {
        _cam = GetComponent<Camera>();
        if (_cam != null) _baseFov = _cam.fieldOfView;
    }

    public void ChangeFOV(float factor, float time, EaseType ease)
    {
        if (_cam == null) return;
        _from = _cam.fieldOfView;
        _to = _baseFov * factor;
        _elapsed = 0f;
        _duration = time;
        _ease = Interpolate.Ease(ease);
        if (time <= 0f) Step(0f);
    }

    void Update()
    {
        if (_ease != null) Step(Time.deltaTime);
    }

    void Step(float dT)
    {
        _elapsed += dT;
        _cam.fieldOfView = _ease(_from, _to - _from, _elapsed, _duration);
        if (_elapsed >= _duration) _ease = null;
    }
}
