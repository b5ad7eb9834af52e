/*
 * Drives a continuous beam weapon whose beam projectiles persist while the trigger is held, rather
 * than spawning a projectile per shot. The first FireMesh call for each muzzle group after a
 * trigger pull builds that group's beams. Every later call re-fires them and counts rounds. Update
 * eases each beam's angle toward a target that the Accuracy coroutine re-randomises around the
 * beam's stored centre while firing. On release each beam ends and one round total goes out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponBeam_View : WeaponPrimary_View {
    //
    private float _fireCone;
    //
    private bool _currentlyFiring;
    //
    private int _rounds;
    //
    private Dictionary<int, List<Projectile_View>> _beams = new Dictionary<int, List<Projectile_View>>();
    //
    private Dictionary<int, List<BeamAngleHelper>> _beamAngles = new Dictionary<int, List<BeamAngleHelper>>(); //For smoothing

    // Config
    [SerializeField] private float _multiBeamAngle = 5f;
    [SerializeField] private float _beamAngleSmoothing = 0.3f;

    /// <summary>
    /// Stats are dispatched once on trigger release in PostEndFire rather than after each shot.
    /// </summary>
    protected override bool _pushStatsEveryShot {
        get {
            return false;
        }
    }

    //
    private bool _resetBeams = true;

    /// <summary>
    /// Unity stops coroutines on disable, so restarting here keeps the jitter loop alive after
    /// reactivation.
    /// </summary>
    private void OnEnable() {
        //init Accuracy since it doesn't get called every frame like other modules
        StartCoroutine(Accuracy());
    }

    //On Trigger Pull
    protected override void PostStartFire(float fireRate, bool discrete) {
        base.PostStartFire(fireRate, discrete);
        // Forces the next FireMesh call for each muzzle group to discard old beams and build new
        // ones.
        _resetBeams = true;
        _currentlyFiring = true;
    }

    //On Trigger Release
    protected override void PostEndFire() {
        base.PostEndFire();
        _currentlyFiring = false;
        foreach (var kvp in _beams) {
            foreach (var prj in kvp.Value) {
                if (prj != null) {
                    (prj as PrjBeam_View).OnEndFire();
                }
            }
        }
        //push stats out to everyone
        onShotsFired.Dispatch(new RoundData(meshCount, _rounds));
        // The counter restarts for the next trigger pull, after the total has been dispatched.
        _rounds = 0;
    }

    //
    protected override int FireMesh(int index, FireData fd) {
        // Rebuilds only on the first call after a trigger pull; otherwise the existing beams are
        // simply fired again below.
        if (_resetBeams) {
            if (!_beams.ContainsKey(index)) {
                _beams.Add(index, new List<Projectile_View>());
                _beamAngles.Add(index, new List<BeamAngleHelper>());
            }
            else {
                foreach (var prj in _beams[index]) {
                    if (prj != null) {
                        // Old beams keep their effects, then their objects are destroyed before
                        // the list is cleared.
                        prj.PersistFX();
                        Destroy(prj.gameObject);
                    }
                }
                _beams[index].Clear();
            }
            foreach (var muz in _muzzles[index]) {
                List<Projectile_View> proto_beam = new List<Projectile_View>();
                // Each muzzle gets pData.projectiles beams, each paired with a new angle helper.
                for (int i = 0; i < fd.pData.projectiles; i++) {

                    var prj = Instantiate(fd.prj).GetComponent<Projectile_View>();
                    prj.transform.SetParent(muz, false);
                    prj.muzzle = muz;
                    proto_beam.Add(prj);
                    // ADD THIS HELPER TO THE LIST
                    _beamAngles[index].Add(new BeamAngleHelper());
                }

                if (fd.modify != null) {
                    // The modifier may replace the beam list, and whatever it returns is what gets
                    // kept.
                    proto_beam = fd.modify(proto_beam, fd.pData, fd.dT);
                }

                _beams[index].AddRange(proto_beam);
                
            }

            //for multibeams only
            int ba_index = 0;
            foreach (var prj in _beams[index]) {
                var newPrj = (prj as Projectile_View);
                AutoAim(newPrj, fd.targets);
                newPrj.transform.localEulerAngles = Vector3.zero;
                if (fd.pData.fireCone != 0) {
                    // The first beam gets a wider spread than the rest; with fireCone 20 and
                    // _multiBeamAngle 5 it is (20+5)/4 = 6.25, and later beams get 20/4 = 5.
                    float cone = ba_index != 0 ? fd.pData.fireCone / 4f : (fd.pData.fireCone + _multiBeamAngle) / 4f;
                    prj.transform.Rotate(new Vector3(Rand.GUs(0, cone), Rand.GUs(0, cone), Rand.GUs(0, cone)));
                }

                // STORE THE NEW CENTRE FOR THIS BEAM
                _beamAngles[index][ba_index].centre = newPrj.transform.localEulerAngles;

                (newPrj as PrjBeam_View).OnStartFire();
                ba_index++;
            }

            StartLoopedSound(index);

            // Building is switched off only once the last muzzle index has been handled, so every
            // group is rebuilt after a pull.
            if (index == _muzzleCount - 1) {
                _resetBeams = false;
            }
        }

        foreach (PrjBeam_View prj in _beams[index]) {
            if (prj != null) {
                prj.dT = fd.dT;
                if (fd.onShuntCollisionLayer == null) {
                    prj.Fire(fd.pData, fd.initVel, fd.weapon, fd.chassis, fd.ownerCols, dmgCallback, fd.playerID, null);
                }
                else {
                    prj.Fire(fd.pData, fd.initVel, fd.weapon, fd.chassis, fd.ownerCols, dmgCallback, fd.playerID, fd.onShuntCollisionLayer.Dispatch);
                }
            }
            // Counts every entry in the list, including destroyed (null) beams.
            _rounds++;
        }

        _fireCone = fd.pData.fireCone;
        // This is the number of muzzle groups holding beam lists, not the number of beams.
        return _beams.Count;
    }
    
    /// <summary>
    /// Smoothing runs every frame. Because rate lives on the helper object, the damping velocity
    /// carries over between frames.
    /// </summary>
    protected override void Update() {
        base.Update();
        // FROM OG WeaponBeam
        foreach (var kvp in _beams) {
            for (int i = 0; i < kvp.Value.Count; i++) {
                var prj = kvp.Value[i];
                if (prj != null) {
                    // GET THE UPDATE BEAM ANGLE INFO
                    BeamAngleHelper ba = _beamAngles[kvp.Key][i];
                    // USE ba VARS TO SMOOTH
                    prj.transform.localEulerAngles = Ext_V3.SmoothDampAngle(prj.transform.localEulerAngles, ba.target, ref ba.rate, _beamAngleSmoothing);
                }
            }
        }
    }

    private class BeamAngleHelper {
        public Vector3 centre;
        public Vector3 target;
        public Vector3 rate;
    }

    private IEnumerator Accuracy() {
        // With the default smoothing of 0.3 a new target is picked every 0.15 seconds.
        WaitForSeconds wait = new WaitForSeconds(_beamAngleSmoothing / 2f);
        while (gameObject.activeSelf) {
            if (_currentlyFiring) {
                foreach (var kvp in _beamAngles) {
                    foreach (var ba in kvp.Value) {
                        // The target sits at a random direction of length fireCone/2 from the
                        // centre; a 20 cone gives a 10 degree offset.
                        ba.target = ba.centre + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * (_fireCone / 2f);
                    }
                }
            }
            yield return wait;
        }
    }
}
