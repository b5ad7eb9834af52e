/*
 * Projectile view that fires secondary arc projectiles at targets found by auto-aim. While the
 * projectile lives, a coroutine polls auto-aim in CLOSEST mode at a fixed rate and fires one arc
 * at a randomly chosen returned target. On death it scales down the shared damage, fires a random
 * burst of arcs spread around the impact normal, records how many arcs fired and stops the loop.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.signal.impl;

public class PrjArcpulse_View : Projectile_View {
    //
    [SerializeField] private Projectile_View _arcPrjPrefab;

    [SerializeField] private AutoAimFX _arcFXPrefab;

    [FMODUnity.EventRef] [SerializeField] private string _arcSound;

    private Coroutine _arcLoop;

    //
    private int _arcRounds = 0;

    [SerializeField] private float _damageFactor = 0.2f;
    [SerializeField] private int _arcsOnDeathMin = 3;
    [SerializeField] private int _arcsOnDeathMax = 8;
    [SerializeField] private float _arcsOnDeathAngle = 45f;

    [SerializeField] private float _updateRate = 5f;

    // queried from Prefab
    private float _range = -1f;

    /// <summary>
    /// Read lazily from the arc prefab's distance and cached; a negative value marks it as not yet
    /// read.
    /// </summary>
    private float range {
        get {
            if (_range < 0) {
                _range = _arcPrjPrefab.distance;
            }
            return _range;
        }
    }

    //
    protected override void OnStart() {
        base.OnStart();
        _arcLoop = StartCoroutine(ArcUpdate());
    }

    private System.Collections.IEnumerator ArcUpdate() {
        // The interval is 1/_updateRate seconds, which is 0.2 s at the default rate of 5.
        WaitForSeconds wait = new WaitForSeconds(1 / _updateRate);

        //delay the first arc for instant mechanical proj rounds
        yield return wait;

        while (true) {
            Transform[] targets = aa.AutoAim(transform.position, transform.forward, range, -1f, _chassis.gameObject.transform, _colMask.value, autoaimLayers.val.value, AutoAimMode.CLOSEST);
            if (SpawnProjectile(targets, true, false)) {
                _arcRounds++;
            }

            yield return wait;

        }
    }

    //
    protected override void OnDie(Vector3 pos, Vector3 normal, Vector3 reflected) {
        base.OnDie(pos, normal, reflected);
        // Scaled before the death arcs are fired from _pData, so those arcs carry the reduced
        // damage; e.g. 50 * 0.2 = 10.
        _pData.damage *= _damageFactor;
        for (int i = 0; i < Random.Range(_arcsOnDeathMin, _arcsOnDeathMax + 1); i++) {
            // Each direction is the impact normal rotated by random Euler angles within the
            // spread, and auto-aim then searches along its negation.
            Vector3 dir = Quaternion.Euler(Random.Range(-_arcsOnDeathAngle, _arcsOnDeathAngle), Random.Range(-_arcsOnDeathAngle, _arcsOnDeathAngle), Random.Range(-_arcsOnDeathAngle, _arcsOnDeathAngle)) * normal;
            Transform[] targets = aa.AutoAim(transform.position, -dir, range, -1f, _chassis.gameObject.transform, _colMask.value, autoaimLayers.val.value, AutoAimMode.ALL);
            if (SpawnProjectile(targets, false, true)) {
                _arcRounds++;
            }
        }

        // The arc count is reported only at death, and it covers both the loop arcs and the death
        // arcs.
        statsMgr.AddStat(global::StatName.ROUNDS_FIRED, _arcRounds, playerID, new Dictionary<StatCat, string> {
                { StatCat.WEAPON, weaponName }
            }, true);

        //if it hadn't stopped by now
        if (_arcLoop != null) {
            StopCoroutine(_arcLoop);
        }
    }

    private bool SpawnProjectile(Transform[] targets, bool sound, bool allowDummy) {
        // With int arguments Random.Range excludes its upper bound, so the index stays inside a
        // non-empty array.
        int index = targets != null ? Random.Range(0, targets.Length) : 0;
        if (targets != null && targets.Length > 0 && targets[index] != null) {
            var prj = Get(_arcPrjPrefab, transform.position, Quaternion.LookRotation(targets[index].position - transform.position), false);
            prj.ForceDamagerData(entityName, weaponName);
            prj.Fire(_pData, Vector3.zero, _weapon, _chassis, null, onDamageOther, playerID, null);
            var fx = Instantiate(_arcFXPrefab, transform.position, prj.transform.rotation) as AutoAimFX;
            fx.Fire(targets[index].position, transform);
            if (sound) {
                Sound.PlayOneShot(_arcSound, transform.position);
            }
            return true;
        }

        else if (allowDummy) {
            //SPAWN THE FX
            var fx = Instantiate(_arcFXPrefab);
            fx.transform.position = transform.position;
            fx.transform.forward = -transform.forward;
            fx.Fire(range, transform);
            if (sound) {
                Sound.PlayOneShot(_arcSound, transform.position);
            }
        }

        return false;
    }
}
