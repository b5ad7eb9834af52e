using System;
using System.Collections;
using UnityEngine;
using strange.extensions.mediation.impl;

public class ShipEngine_View : ModuleEngine_View {

    [SerializeField]
    [FMODUnity.EventRef]
    private string _engineSound;

    private FMOD.Studio.EventInstance _engineSoundInstance;
    private FMOD.Studio.ParameterInstance _engineSound_pAcceleration;
    private float _accelParam = 0;
    private float _accelParamVel = 0;

    [SerializeField]
    [FMODUnity.EventRef]
    private string _overheatSound;

    [SerializeField]
    private float _soundSlewTime = 1;

    [SerializeField]
    public float boostThreshold = 0.5f;

    private LightPerlin _lightFlicker;

    [SerializeField]
    [FMODUnity.EventRef]
    private string _ramSound;

    [SerializeField]
    private float _ramVelDmgThreshold = 0.5f;

    public float ramVelDmgThreshold { get { return _ramVelDmgThreshold; } }

    [SerializeField]
    private float _ramForceFactor = 0.1f;
    public float ramForceFactor { get { return _ramForceFactor; } }

    [SerializeField]
    [Range(0, 1)]
    private float _triScale;

    private Rigidbody __rigidbody;
    protected Rigidbody _rigidbody {
        get {
            if (__rigidbody == null) {
                __rigidbody = GetComponentInParent<Rigidbody>();
            }
            return __rigidbody;
        }
    }

    [Inject]
    public IFlightModel _flightModel { get; set; }

    public bool snapping { get; private set; }
    private float _avStartScale = 2;
    private EaseType _snapAvEase = EaseType.EaseInQuad;

    //-------------------------

    public void OnThrust(InputThrust thrust, float maxThrust, float accelParam = 0) {
        _rigidbody.AddRelativeForce(_flightModel.Thrust(thrust, maxThrust, _triScale));
        if (_engineSoundInstance != null) {
            _accelParam = Mathf.SmoothDamp(_accelParam, accelParam, ref _accelParamVel, _soundSlewTime);
            _engineSound_pAcceleration.setValue(_accelParam);
        }
    }

    public void OnRotate(InputRotate rotate, Vector3 maxRotRate, Vector3 rotSlew) {
        _rigidbody.angularVelocity = _flightModel.Torque(_rigidbody.angularVelocity, transform, rotate, maxRotRate, rotSlew);
    }

    //-------------------------

    public void OnRotate(InputRotate rotate, float maxRotRate, float rotSlew) {
        Vector3 avv = new Vector3(maxRotRate, maxRotRate, maxRotRate);
        Vector3 srv = new Vector3(rotSlew, rotSlew, rotSlew);
        OnRotate(rotate, avv, srv);
    }

    //-------------------------

    public void OnBoost(bool boost) {
        if (_lightFlicker) {
            _lightFlicker.Switch(boost);
        }
    }

    //-------------------------

    public void Snap(Vector3 worldUpTarget, float time) {
        StartCoroutine(SnapLoop(worldUpTarget, time));
    }

    private IEnumerator SnapLoop(Vector3 worldUpTarget, float time) {
        snapping = true;
        Interpolate.EaseFunction ease = Interpolate.Ease(_snapAvEase);
        float avgAv = Mathf.PI / time;
        float t = 0;

        while (t < time) {

            //Find angle between X-Y plane and Z-Up (in XY plane, and in Y orientation)
            Vector3 localUpTarget = _rigidbody.transform.InverseTransformVector(worldUpTarget);
            localUpTarget.z = 0;
            Vector3 worldUpXy = _rigidbody.transform.TransformVector(localUpTarget);
            float theta = Vector3.Angle(_rigidbody.transform.right, worldUpXy);

            if (theta > 90) {
                theta -= 180;
            }

            //Lerp from intial avgAv to 0 as it gets near the xy-plane
            float p = ease(0, 1, Mathf.Abs(theta), 90);
            float avz = Mathf.Lerp(avgAv * _avStartScale, 0, p);
            Vector3 av = _rigidbody.transform.InverseTransformVector(_rigidbody.angularVelocity);

            //Stop if we've reached the target orientation within the XY-plane
            if (p >= 1) {
                av.z = 0;
                _rigidbody.angularVelocity = _rigidbody.transform.TransformVector(av);
                break;
            }

            av.z = avz * -Mathf.Sign(Vector3.Dot(_rigidbody.transform.right, worldUpXy));
            _rigidbody.angularVelocity = _rigidbody.transform.TransformVector(av);

            t += Time.fixedDeltaTime;
            yield return TELDANEX.Wait.fu;
        }

        snapping = false;
    }

    //-------------------------

    private void Update() {
        if (_engineSoundInstance != null) {
            _engineSoundInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
        }
    }

    //-------------------------

    protected override void Start() {
        base.Start();
        _lightFlicker = GetComponentInChildren<LightPerlin>();
    }

    //-------------------------

    protected override void PostMakeActive() {
        base.PostMakeActive();
        if (_engineSoundInstance == null) {
            _engineSoundInstance = CreateEventInstance(_engineSound);
            if (_engineSoundInstance != null) {
                _engineSoundInstance.getParameter("Acceleration", out _engineSound_pAcceleration);
#if UNITY_EDITOR
                if (_soundEnabled) {
#endif
                _engineSoundInstance.start();
#if UNITY_EDITOR
                }
#endif
            }
        }
    }

    //-------------------------

    public void OnOverheat(bool overheat) {
        if (overheat) {
            Sound.PlayLocal(_overheatSound, transform);
        }
    }

    public void OnRam(Vector3 pos) {
        Sound.PlayOneShot(_ramSound, pos);
    }

    public override bool soundEnabled {
        get { return _soundEnabled; }
        set {
            if (_engineSoundInstance != null) {
                if (value != _soundEnabled) {
                    _soundEnabled = value;
                    if (value) {
                        if (!_engineIsPlaying) {
                            _engineSoundInstance.start();
                        }
                    } else {
                        if (_engineIsPlaying) {
                            _engineSoundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                        }
                    }
                }
            }
        }
    }

    private bool _engineIsPlaying {
        get {
            if (_engineSoundInstance == null)
                return false;
            FMOD.Studio.PLAYBACK_STATE state;
            _engineSoundInstance.getPlaybackState(out state);
            return state == FMOD.Studio.PLAYBACK_STATE.PLAYING;
        }
    }
}
