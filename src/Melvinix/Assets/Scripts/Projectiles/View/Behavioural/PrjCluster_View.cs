/*
 * On death, splits into _clusters child projectiles spawned a little ahead of the death point.
 * Each child heads along the reflected direction with a random angular spread and carries this
 * projectile's damage scaled by _clusterDamageFactor. With auto-aim on, each child gets a target
 * picked at random from the auto-aimer's results, and shots fired by human players add the
 * children to the rounds-fired stat.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrjCluster_View : Projectile_View
{
    [Header("Cluster")]
    [SerializeField] private Projectile_View _clusterPrj;
    [SerializeField] private bool _clusterAutoAim;
    [SerializeField] private bool _aaUsePrjRange; // use projectile's range to define the AA range
    [SerializeField] private int _clusters = 1;
    [SerializeField] private float _clusterAngle = 10;
    [SerializeField] private float _clusterDamageFactor = 0.2f;
    [SerializeField] private float _clusterAaRange =  50;
    private float _prjRange = -1f;

    protected float clusterAaRange
    {
        get
        {
            if (_aaUsePrjRange) {
                // Reads the child prefab's distance once and caches it; -1 marks it as not yet
                // read.
                if (_prjRange < 0) { _prjRange = _clusterPrj.distance; }
                return _prjRange;
            }
            return _clusterAaRange;
        }
    }

    protected override void OnDie(Vector3 pos, Vector3 normal, Vector3 reflected)
    {
        base.OnDie(pos, normal, reflected);

        // workaround for Cluster being despawned before the cluster prjs are spawned
        // spawn the cluster prjs further along the velocity vector, using fixedDeltaTime as a reference
        pos += speed * normal * time.fixedDeltaTime;

        // This scales the data that every child then receives through Fire; for example, damage 50
        // with factor 0.2 gives each child 10.
        _pData.damage *= _clusterDamageFactor;

        Transform[] aTargets = null;
        if (_clusterAutoAim)
        {
            aTargets = aa.AutoAim(pos, reflected, clusterAaRange, _aaAngle, _chassis.transform, (int)_colMask,
                (int)autoaimLayers.val, AutoAimMode.ALL);
        }

        for (int i = 0; i < _clusters; i++)
        {
            // Rotates the reflected direction by random Euler angles within plus or minus
            // _clusterAngle on each axis, then faces along the result.
            Quaternion rot = Quaternion.LookRotation(Quaternion.Euler(
                Random.Range(-_clusterAngle, _clusterAngle), Random.Range(-_clusterAngle, _clusterAngle), Random.Range(-_clusterAngle, _clusterAngle)) * reflected);

            // Each child draws its target independently, so several children can chase the same
            // one.
            if (_clusterAutoAim && aTargets != null) { SpawnProjectile(pos, rot, aTargets[Random.Range(0, aTargets.Length)]); }
            else { SpawnProjectile(pos, rot); }
        }

        if (playerID != PlayerID.AI && playerID != PlayerID.NONE) {
            statsMgr.AddStat(StatName.ROUNDS_FIRED, _clusters, playerID, new Dictionary<StatCat, string> { { StatCat.WEAPON, weaponName } });
        }
    }

    private void SpawnProjectile(Vector3 pos, Quaternion fwd, Transform target = null)
    {
        Projectile_View prj = Get(_clusterPrj, pos, fwd);
        if (target) { prj.AutoAim(target, clusterAaRange); }
        prj.isCluster = true;
        // Children leave the entity this projectile struck, taken through RootMinusOne, out of
        // their detonation checks.
        if (_target != null) { prj.ignoreForDetonation.Add(_target.transform.RootMinusOne()); }
        prj.ForceDamagerData(entityName, weaponName);
        // Children start with zero velocity and no owner colliders, and report damage through this
        // projectile's onDamageOther.
        prj.Fire(_pData, Vector3.zero, _weapon, _chassis, null, onDamageOther, playerID);
    }
}
