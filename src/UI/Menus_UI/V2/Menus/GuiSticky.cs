using UnityEngine;
using strange.extensions.mediation.impl;

/// <summary>
/// Allow this object to stay stuck to a given position, default is in front of the identified camera
/// </summary>
public class GuiSticky : View
{

    [Inject((object)GApp.bVR_PRESENT)] public ISetting<bool> _vrPresent { get; set; }
    private ISetting<ReticleMode> __rMode;
    [Inject] public ISetting<ReticleMode> _rMode
    {
        get
        {
            return __rMode;
        }
        set
        {
            __rMode = value;
            __rMode.onChange.AddListener(OnModeChange);
        }
    }

    [SerializeField] private bool _forceOn;
    private Vector3 _dampRotRate = Vector3.zero; // this is the objects's angular velocity, it is updated by the damp method each frame.

    [SerializeField][Header("Depth")] private LayerMask raycastLayers;

    private void OnModeChange(ReticleMode rm)
    {
        if(rm == ReticleMode.FIXED)
        {
            //If we go back to fixed mode, reset position for convenience
            _transform.localPosition = _initPos;
            _transform.localEulerAngles = _initRot;
        }
    }

    
    private Vector3 _initScale, _initRot, _initPos;
    [HideInInspector]
    public Transform cam;
    [SerializeField]
    private Transform _zMover;
    private Transform _transform;
    private float _initZ;
    [SerializeField]
    private float _maxDistance = 75f, _maxScale = 75f, _initScaleFactor = 1f;
    [SerializeField][Header("Tracking")]
    private bool _track = true;
    
    [SerializeField]
    private float _smoothTime = 0.15f, _slowTimeFactor = 2f;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        _transform = this.transform;
        _initZ = _zMover.localPosition.z;
        _initScale = _zMover.localScale;
        _initPos = _transform.localPosition;
        _initRot = _transform.localEulerAngles;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        if(!_vrPresent.val && !_forceOn)
        {
            return;
        }
        Transform rotationDeriver = _transform; //If we're not tracking, lock to the object itself
        //We use a different rotationDeriver when we are tracking
        if (_rMode.val != ReticleMode.FIXED && _track && cam)
        {
            rotationDeriver = cam;
            _transform.position = cam.position;
            //We use a custom rotation
            if(_rMode.val != ReticleMode.LOCKED)
            {
                float smoothTime = 1;
                if (_rMode.val == ReticleMode.SLOW)
                {
                    smoothTime = _slowTimeFactor;
                }
                Vector3 newEuler = Ext_V3.SmoothDampAngle(_transform.eulerAngles, cam.eulerAngles, ref _dampRotRate, smoothTime * _smoothTime, 10000000f, Time.unscaledDeltaTime);
                //Fix for NaN angles that seems to sometimes happen
                if (float.IsNaN(newEuler.x))
                {
                    newEuler.x = cam.eulerAngles.x;
                }
                if (float.IsNaN(newEuler.y))
                {
                    newEuler.y = cam.eulerAngles.y;
                }
                if (float.IsNaN(newEuler.z))
                {
                    newEuler.z = cam.eulerAngles.z;
                }

                _transform.eulerAngles = newEuler;
            }
            else
            {
                //Instant rotation
                _transform.eulerAngles = cam.eulerAngles;
            }
        }
        RaycastHit hit;
        if (Physics.Raycast(_transform.position, rotationDeriver.forward, out hit, 1000f, raycastLayers.value))
        {
            float newZ = Mathf.Min(Vector3.Distance(_transform.position, hit.point), _maxDistance);
            _zMover.position = _transform.position + _transform.forward * newZ;
            Vector3 correctedPos = _zMover.localPosition;
            correctedPos.z = Mathf.Max(_initZ, correctedPos.z);
            _zMover.localPosition = correctedPos;
            Debug.DrawLine(_transform.position, _zMover.position);
            _zMover.localScale = Vector3.Lerp(_initScale * _initScaleFactor, _initScale * _maxScale, newZ / _maxDistance);
        }
    }
}
