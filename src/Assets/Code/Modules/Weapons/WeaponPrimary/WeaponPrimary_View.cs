/*
 * Primary weapon view that, when recoil is enabled, drives a spring-based recoil on each weapon
 * mesh. PostMakeActive builds one MeshRecoil per mesh, the fire hooks push kicks into those
 * recoils, and FixedUpdate copies the inspector spring settings into each one and steps it.
 * Discrete fire kicks the firing mesh once per shot. Continuous fire, or the forced option, kicks
 * every mesh once at fire start and holds its spring off until fire ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponPrimary_View : ModuleWeapon_View {
    //
    [Header("Recoil")]
    [SerializeField] private bool  _recoil = false;
    [SerializeField] private bool  _forceContinuousRecoil = false;
    [SerializeField] private float _recoilDistance = 0.05f;
    [SerializeField] private float _recoilForce = 25f;
    [SerializeField] private float _springConst = 100f;
    [SerializeField] private float _dampingRatio = 1f;
    [SerializeField] private float _drag = 0.1f;
    private bool _discrete = true;
    /// <summary>
    /// Filled in the same order as meshes, so PostFireMesh can index it directly with the mesh
    /// index.
    /// </summary>
    private List<MeshRecoil> _meshRecoils = new List<MeshRecoil>();

    //
    public override ModuleType moduleType {
        get {
            return ModuleType.PRIMARY;
        }
    }
    public override int size {
        get {
            return 2;
        }
    }
    //

    // Unity Method is named something poorly - it actually sets the fire rate so it IS called Start Fire
    protected override void PostStartFire(float fireRate, bool discrete) {
        base.PostStartFire(fireRate, discrete);
        _discrete = discrete;
        // The continuous path kicks each mesh and suppresses its spring, so the barrel stays
        // pushed back until PostEndFire lets the spring pull it home.
        if (_recoil) {
            //continuous recoil
            if (!_discrete || _forceContinuousRecoil) {
                foreach (MeshRecoil mesh in _meshRecoils) {
                    mesh.StartContinuousFire();
                    mesh.KickLocal(new Vector3(0, 0, -_recoilForce));
                }
            }
        }
    }
    //
    protected override void PostEndFire() {
        base.PostEndFire();
        if (_recoil) {
            foreach (MeshRecoil mesh in _meshRecoils) {
                mesh.EndContinuousFire();
            }
        }
    }
    //
    protected override void PostFireMesh(int meshIndex) {
        base.PostFireMesh(meshIndex);
        if (_recoil) {
            // Only discrete fire without the forced option kicks here, because the continuous path
            // already kicked at fire start.
            if (_discrete && !_forceContinuousRecoil) {
                _meshRecoils[meshIndex].KickLocal(new Vector3(0, 0, -_recoilForce));
            }
        }
    }
    //
    protected override void PostMakeActive() {
        base.PostMakeActive();
        if (_recoil) {
            _meshRecoils.Clear();
            foreach (var mesh in meshes) {
                // The recoil target must sit on a descendant object: one found on the mesh itself
                // makes MeshRecoil throw, because target and reference would be the same
                // transform.
                var rt = mesh.GetComponent<WeaponRecoilTarget>();
                if (rt == null) {
                    rt = mesh.GetComponentInChildren<WeaponRecoilTarget>();
                }
                MeshRecoil recoil = new MeshRecoil(rt.transform, _springConst, mesh.transform);
                recoil.min = new Vector3(0, 0, -_recoilDistance);
                recoil.max = -recoil.min;
                recoil.lockX = true;
                recoil.lockY = true;
                recoil.dampingRatio = _dampingRatio;
                _meshRecoils.Add(recoil);
            }
        }
    }
    //
    private void FixedUpdate() {
        // Settings are pushed in every physics step, so inspector edits take effect live; each
        // setter also recomputes the damping coefficient from the current values.
        for (int i = 0; i < _meshRecoils.Count; i++) {
            MeshRecoil recoil = _meshRecoils[i];
            recoil.dampingRatio = _dampingRatio;
            recoil.springConst = _springConst;
            recoil.drag = _drag;
            recoil.Update(Time.fixedDeltaTime);
        }
    }

    //
    private class MeshRecoil {
        //
        private Transform _t;
        private Transform _tRef;
        private float _mass = 1f;
        public float drag = 0f;

        /// <summary>
        /// _c = ratio * 2 * sqrt(mass * k). With the defaults mass 1, k 100 and ratio 1 it is 20,
        /// and the setters for mass, ratio and k each recompute it.
        /// </summary>
        private float _c; // damping
        private float _k; //stiffness/springiness

        public float posThreshold = 0.001f;
        public float velThreshold = 0.0005f;
        public float accThreshold = 0.00001f;
        public float numThreshold = 100000f;

        private float _dampingRatio = 1f;

        private Vector3 _initOffset = Vector3.zero;

        /// <summary>
        /// Positions are offsets added to _initOffset in the reference mesh's local axes; _Xold
        /// keeps the previous step for the position-difference update.
        /// </summary>
        private Vector3 _Xold = Vector3.zero;   // old position
        private Vector3 _X = Vector3.zero;      // position
        private Vector3 _Xdot = Vector3.zero;   // speed
        private Vector3 _XdotDot = Vector3.zero;// acceleration
        private Vector3 _kick = Vector3.zero;
        private bool _suppress = false;
        public bool lockX = false;
        public bool lockY = false;
        public bool lockZ = false;
        private bool _inMotion = true;

        private Vector3 _Xmax = Vector3.zero;
        private Vector3 _Xmin = Vector3.zero;

        public MeshRecoil(Transform tf, float springC, Transform tRef) {
            _t = tf;
            _tRef = tRef;
            if (_t == _tRef) {
                throw new UnityException("MeshRecoil cannot be on root weapon mesh object - root object is required as reference point");
            }
            // Captures the target's starting offset in reference-local axes, so the recoil offset
            // is added on top of it and follows the mesh's rotation.
            _initOffset = _tRef.InverseTransformDirection(_t.position - _tRef.position);
            this.springConst = springC;
        }

        //
        public float mass {
            get {
                return _mass;
            }
            set {
                _mass = value;
                _c = _dampingRatio * (2f * Mathf.Sqrt(value * _k));
            }
        }
        public float dampingRatio {
            get {
                return _c / (2f * Mathf.Sqrt(_mass * _k));
            }
            set {
                _dampingRatio = value;
                _c = value * (2f * Mathf.Sqrt(_mass * _k));
            }
        }
        public float springConst {
            get {
                return _k;
            }
            set {
                _k = value;
                _c = _dampingRatio * (2f * Mathf.Sqrt(_mass * value));
            }
        }
        public Vector3 max {
            get {
                return _Xmax;
            }
            set {
                _Xmax = value;
            }
        }
        public Vector3 min {
            get {
                return _Xmin;
            }
            set {
                _Xmin = value;
            }
        }
        //
        public void StartContinuousFire() {
            _suppress = true;
        }
        //
        public void EndContinuousFire() {
            _suppress = false;
        }
        //
        public void Update(float dT) {
            if (_inMotion && _t != null) {
                Vector3 F = Vector3.zero;
                // While suppressed, the spring term is dropped and only damping and kicks act,
                // which holds the mesh back during continuous fire.
                if (!_suppress) {
                    F = -_X * _k;
                }
                F += -_c * _Xdot;
                F += _kick;
                F.x = F.x * (lockX ? 0 : 1);
                F.y = F.y * (lockY ? 0 : 1);
                F.z = F.z * (lockZ ? 0 : 1);
                Vector3 newOld = _X;
                // delta = (X - Xold)/(1+drag) + F/m*dT², so drag shrinks the carried-over motion.
                // E.g. drag 0.1, X = Xold = 0, a kick of -25 on z and dT 0.02 give a z delta of
                // -0.01.
                float mult = 1f / (drag + 1f);
                Vector3 delta = (mult * _X) - (mult * _Xold) + ((F / mass) * dT * dT);
                _X += delta;
                // Clamping after integration keeps the offset inside min and max. Velocity is then
                // taken from the clamped position, so reaching a bound also cuts the motion along
                // it.
                _X.x = Mathf.Clamp(_X.x, _Xmin.x, _Xmax.x);
                _X.y = Mathf.Clamp(_X.y, _Xmin.y, _Xmax.y);
                _X.z = Mathf.Clamp(_X.z, _Xmin.z, _Xmax.z);
                Vector3 oldDot = _Xdot;
                _Xdot = (_X - newOld)/ dT;
                // This is the change in velocity over one step, not divided by dT, and it is the
                // value the acceleration rest test compares.
                _XdotDot = _Xdot - oldDot;
                _Xold = newOld;
                _t.position = _tRef.position + _tRef.TransformDirection(_initOffset + _X);

                // Kicks act for a single step and are then cleared.
                _kick = Vector3.zero;
                if (!_suppress) {
                    bool thresholdReached = false;
                    if (F.magnitude >= numThreshold) {
                        //stop if forces become crazy
                        thresholdReached = true;
                    }
                    else if (_XdotDot.magnitude <= accThreshold) {
                        //stop if accel gets infinitesimal
                        thresholdReached = true;
                    }
                    else if (_X.magnitude <= posThreshold && _Xdot.magnitude <= velThreshold) {
                        //stop when position and velocity is negligible
                        thresholdReached = true;
                    }
                    if (thresholdReached) {
                        // Snaps the simulated state to rest and halts further updates; the
                        // transform keeps the position set above until KickLocal wakes the recoil.
                        _Xdot = _XdotDot = _X =  _Xold = Vector3.zero;
                        _inMotion = false;
                        return;
                    }
                }
            }
        }
        //Force per unit MASS (f/m = a)
        public void KickLocal(Vector3 force) {
            // Kicks add up until the next Update consumes them, and any kick restarts a resting
            // recoil.
            _kick += force;
            _inMotion = true;
        }
    }
}
