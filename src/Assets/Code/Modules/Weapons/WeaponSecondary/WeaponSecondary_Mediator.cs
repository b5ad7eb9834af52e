/*
 * Secondary weapon mediator that wires the Fire2 fire, hold and click signals to the base fire
 * handlers and removes them on unsubscribe. Its stat summary lists fire rate, damage and splash,
 * refilled into the same list on each read.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponSecondary_Mediator : ModuleWeapon_Mediator<IWeaponSecondary_Model, WeaponSecondary_View> {
    public override ModuleType moduleType {
        get {
            return ModuleType.SECONDARY;
        }
    }

    protected override void SubscribeTo(IInputReader ir) {
        ir.onFire2.AddListener(OnFire);
        ir.onFire2Hold.AddListener(OnFireHold);
        ir.onFire2Click.AddListener(OnFireClick);
        base.SubscribeTo(ir);
    }

    protected override void UnsubscribeTo(IInputReader ir) {
        ir.onFire2.RemoveListener(OnFire);
        ir.onFire2Hold.RemoveListener(OnFireHold);
        ir.onFire2Click.RemoveListener(OnFireClick);
        base.UnsubscribeTo(ir);
    }

    public override List<FactorInfo> factorInfos {
        get {
            _factorInfos.Clear();
            _factorInfos.Add(new FactorInfo {
                factorType = ModuleFactor.FIRE_RATE,
                factor = model.fireRateFactor,
                val = model.fireRate
            });
            // With variable projectiles the damage value counts every projectile from every
            // muzzle; e.g. damage 5, 4 per muzzle and 2 muzzles gives 40. The factor is the mean
            // of the damage and projectile factors.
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
            // Splash takes the third slot, where the primary weapon lists accuracy.
            _factorInfos.Add(new FactorInfo {
                factorType = ModuleFactor.SPLASH,
                factor = model.splashFactor,
                val = model.splash
            });
            return _factorInfos;
        }
    }
}
