/*
 * Secondary weapon model that copies itself through the base copy constructor and picks a name key
 * from the signs of its damage, fire rate and splash factors. Each factor is thresholded to +1, -1
 * or 0.
 */
using UnityEngine;

[System.Serializable]
public class WeaponSecondary_Model : ModuleWeapon_Model, IActor_Model, IModule_Model, IModuleWeapon_Model, IWeaponSecondary_Model {
    //
    private const float _dmgThreshold = 0.165f;
    private const float _ratThreshold = 0.165f;
    private const float _splThreshold = 0.165f;
    //
    public WeaponSecondary_Model() { }
    //
    protected WeaponSecondary_Model(WeaponSecondary_Model m) : base(m) { }
    //
    public override IActor_Model Copy() {
        return new WeaponSecondary_Model(this);
    }
    //
    public override string kModuleNameFull {
        get {
            // Comparisons are strict, so a factor of exactly 0.165 gives 0.
            var d = damageFactor > _dmgThreshold ? 1 : damageFactor < -_dmgThreshold ? -1 : 0;
            var r = fireRateFactor > _ratThreshold ? 1 : fireRateFactor < -_ratThreshold ? -1 : 0;
            var s = splashFactor > _splThreshold ? 1 : splashFactor < -_splThreshold ? -1 : 0;
            // Positive signs are tested first, so negatives only shape the key when nothing is
            // boosted. For example d=1, r=-1, s=-1 returns the damage-only key, and all three
            // within the threshold returns the plain key.
            if (d > 0 && r > 0 && s > 0) { return "name+drs"; }
            if (d > 0 && r > 0)          { return "name+dr"; }
            if (d > 0 && s > 0)          { return "name+ds"; }
            if (d > 0)                   { return "name+d"; }
            if (r > 0 && s > 0)          { return "name+rs"; }
            if (r > 0)                   { return "name+r"; }
            if (s > 0)                   { return "name+s"; }
            if (d < 0 && r < 0 && s < 0) { return "name-drs"; }
            if (d < 0 && r < 0)          { return "name-dr"; }
            if (d < 0 && s < 0)          { return "name-ds"; }
            if (d < 0)                   { return "name-d"; }
            if (r < 0 && s < 0)          { return "name-rs"; }
            if (r < 0)                   { return "name-r"; }
            if (s < 0)                   { return "name-s"; }
            return "name";
        }
    }
}
