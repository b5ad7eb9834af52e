/*
 * Primary weapon model that copies itself through the base copy constructor and derives a name key
 * from its damage, fire rate and accuracy factors. Each factor is reduced to +1, -1 or 0 against a
 * fixed threshold, and the resulting sign pattern picks one key string.
 */
using UnityEngine;

[System.Serializable]
public class WeaponPrimary_Model : ModuleWeapon_Model, IActor_Model, IModule_Model, IModuleWeapon_Model, IWeaponPrimary_Model {
    //
    private const float _dmgThreshold = 0.165f;
    private const float _ratThreshold = 0.165f;
    private const float _accThreshold = 0.165f;

    //
    public WeaponPrimary_Model() {}
    //
    protected WeaponPrimary_Model(WeaponPrimary_Model m) : base(m) {}
    //
    public override IActor_Model Copy() {
        return new WeaponPrimary_Model(this);
    }
    //
    public override string kModuleNameFull {
        get {
            // A factor counts only when its magnitude strictly exceeds the threshold: 0.2 gives 1,
            // -0.2 gives -1, and 0.1 or exactly 0.165 give 0.
            var d = damageFactor > _dmgThreshold ? 1 : damageFactor < -_dmgThreshold ? -1 : 0;
            var r = fireRateFactor > _ratThreshold ? 1 : fireRateFactor < -_ratThreshold ? -1 : 0;
            var a = accuracyFactor > _accThreshold ? 1 : accuracyFactor < -_accThreshold ? -1 : 0;
            // Order decides mixed cases: reduced accuracy paired with a boost is checked first,
            // then the positive combinations, then the negative ones. For example d=1, r=-1, a=0
            // passes the first six tests and returns the damage-only key.
            if (a < 0 && d > 0 && r > 0) { return "name+dr-a"; }
            if (a < 0 && d > 0)          { return "name+d-a"; }
            if (a < 0 && r > 0)          { return "name+r-a"; }
            if (d > 0 && r > 0 && a > 0) { return "name+dra"; }
            if (d > 0 && r > 0)          { return "name+dr"; }
            if (d > 0 && a > 0)          { return "name+da"; }
            if (d > 0)                   { return "name+d"; }
            if (r > 0 && a > 0)          { return "name+ra"; }
            if (r > 0)                   { return "name+r"; }
            if (a > 0)                   { return "name+a"; }
            if (d < 0 && r < 0 && a < 0) { return "name-dra"; }
            if (d < 0 && r < 0)          { return "name-dr"; }
            if (d < 0 && a < 0)          { return "name-da"; }
            if (d < 0)                   { return "name-d"; }
            if (r < 0 && a < 0)          { return "name-ra"; }
            if (r < 0)                   { return "name-r"; }
            if (a < 0)                   { return "name-a"; }
            return "name";
        }
    }
}
