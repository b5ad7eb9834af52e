/*
 * Outside VR, sways this object's yaw around its start angle by Perlin noise times amp degrees,
 * driven by unscaled time so it keeps moving when the time scale is 0.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

public class SplashSpinner : View {
    [Inject] public IVRManager _vrMgr { get; set; }

    Vector3 initRot;

    public float amp = 2f, speed = .1f;

    protected override void Start() {
        initRot = transform.localEulerAngles;
    }

    void Update() {
        if(!_vrMgr.vrActive) {
            var euls = transform.localEulerAngles;
            euls.y = initRot.y + Mathf.PerlinNoise(0f, Time.unscaledTime * speed) * amp;
            transform.localEulerAngles = euls;
        }
    }
}
