/*
 * Scales the target by screen aspect ratio, blending from _scaleAt54 at 5:4 to _scaleAt169 at
 * 16:9, and redoes it on each resolution change while VR is off.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

public class ScaleOnScreenAspect : View {
    [SerializeField] Transform _target;
    float _scale, _x, _y, _z;

    [SerializeField] float _scaleAt54 = 0.7f,
        _scaleAt169 =1f;


    [Inject] public IPerfMgr _perfMgr { get; set; }
    [Inject] public IVRManager _vrMgr { get; set; }

    [PostConstruct]
    public void Init() {
        _perfMgr.onChangeRes.AddListener(OnChangeRes);

        if(_target == null) _target = transform;

        // The original scale is kept so each change scales from it instead of compounding.
        _x = _target.localScale.x;
        _y = _target.localScale.y;
        _z = _target.localScale.z;

        OnChangeRes(_perfMgr.resolution, _perfMgr.fullscreen);
    }

    void OnChangeRes(Resolution res, bool fullscreen) {
        if(_vrMgr.vrActive || _target == null) return;

        var aspect = ((float)res.width) / ((float)res.height);

        // With aspect 1.6, t = (1.6 - 1.25) / (1.778 - 1.25) ≈ 0.66, so the default scale is 0.7 +
        // 0.3 × 0.66 ≈ 0.90; Mathf.Lerp clamps t, so narrower or wider screens keep the end
        // values.
        float x0 = 1.25f,
                x1 = 16f / 9f,
                t = (aspect - x0) / (x1 - x0);

        _scale = Mathf.Lerp(_scaleAt54, _scaleAt169, t);

        _target.localScale = new Vector3(_scale * _x, _scale * _y, _scale * _z);
        Canvas.ForceUpdateCanvases();
        
    }
}
