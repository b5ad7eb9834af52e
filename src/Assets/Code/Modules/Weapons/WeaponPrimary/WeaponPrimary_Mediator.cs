/*
 * Binds the primary weapon to the Fire1 input signals and builds the stat summary shown for it.
 * SubscribeTo attaches the fire, hold and click handlers and then hands off to the base mediator,
 * and UnsubscribeTo detaches them again. factorInfos refills a shared list from the model's
 * factors and the view's muzzle count each time it is read.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.signal.impl;

public class WeaponPrimary_Mediator : ModuleWeapon_Mediator<IWeaponPrimary_Model, WeaponPrimary_View> {
    public override ModuleType moduleType {
        get {
            return ModuleType.PRIMARY;
        }
    }
    protected IInputReader input;

    protected override void SubscribeTo(IInputReader ir) {
        ir.onFire1.AddListener(OnFire);
        ir.onFire1Hold.AddListener(OnFireHold);
        ir.onFire1Click.AddListener(OnFireClick);
        base.SubscribeTo(ir);
    }

    protected override void UnsubscribeTo(IInputReader ir) {
        base.UnsubscribeTo(ir);
        ir.onFire1.RemoveListener(OnFire);
        ir.onFire1Hold.RemoveListener(OnFireHold);
        ir.onFire1Click.RemoveListener(OnFireClick);
        base.UnsubscribeTo(ir);
    }

    // INIT
    public override List<FactorInfo> factorInfos {
        // Clears and refills the same _factorInfos list, so a reference kept from an earlier read
        // holds the values of the latest read.
        get {
            _factorInfos.Clear();
            _factorInfos.Add(new FactorInfo {
                factorType = ModuleFactor.FIRE_RATE,
                factor = model.fireRateFactor,
                val = model.fireRate
            });
            // With variable projectiles the damage factor is the mean of the damage and projectile
            // factors, and the value counts every projectile from every muzzle; e.g. damage 10, 3
            // per muzzle and 2 muzzles gives 60.
            if (model.hasVariablePrj) {
                _factorInfos.Add(new FactorInfo {
                    factorType = ModuleFactor.DAMAGE,
                    factor = (model.damageFactor + model.prjFactor) / 2f,
                    val = model.damage * model.prjPerMuzzle * view.muzzlesPerMesh
                });
            }
            else {
                _factorInfos.Add(new FactorInfo {
                    factorType = ModuleFactor.DAMAGE,
                    factor = model.damageFactor,
                    val = model.damage * view.muzzlesPerMesh
                });
            }
            _factorInfos.Add(new FactorInfo {
                factorType = ModuleFactor.ACCURACY,
                factor = model.accuracyFactor,
                val = model.accuracy
            });
            return _factorInfos;
        }
    }
}
