/*
 * Secondary weapon view that reports its module type and a size of 2.
 */
using UnityEngine;

public class WeaponSecondary_View : ModuleWeapon_View {
    //
    public override ModuleType moduleType {
        get {
            return ModuleType.SECONDARY;
        }
    }
    public override int size {
        get {
            return 2;
        }
    }
}
