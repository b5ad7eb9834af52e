/*
 * Generic base mediator for engine modules. It owns the signals that concrete engines dispatch for
 * overheat, heat, boost, rotation, torque, thrust and ram, and it gives zero defaults for speed,
 * rotation rate, boost and ram so the chassis can query any engine alike. It also acts as a
 * damager whose weapon name is the module name. While the module is active it listens to the
 * chassis collision signal, and it stops listening when the module goes inactive; OnCollide is a
 * no-op hook for subclasses.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine.Events;
using UnityEngine.Assertions;

public class ModuleEngine_Mediator<TModel, TView> : Module_Mediator<TModel, TView>, IModuleEngine_Mediator, IDamager where TModel : IModuleEngine_Model where TView : ModuleEngine_View {
    #region Protected
    protected Signal<bool> _onOverheat = new Signal<bool>();
    protected Signal<FloatEvent> _onUpdateHeat = new Signal<FloatEvent>();
    protected Signal<bool> _onBoost = new Signal<bool>();
    protected Signal<InputRotate, PostRotateCallback> _onRotate = new Signal<InputRotate, PostRotateCallback>();
    /// <summary>
    /// These three have default (private) access, so subclasses reach them only through the public
    /// properties below.
    /// </summary>
    Signal<Vector3> _onTorque = new Signal<Vector3>();
    Signal<Vector3> _onThrust = new Signal<Vector3>();
    Signal<ShakeEvent> _onRam = new Signal<ShakeEvent>();
    #endregion

    #region IModule_Mediator
    public override ModuleType moduleType { get { return ModuleType.ENGINE; } }
    public override List<FactorInfo> factorInfos { get { return this._factorInfos; } }
    #endregion

    #region IDamagerBase
    public bool chainDamage { get { return false; } }
    public bool envDamage { get { return false; } }
    #endregion

    #region IModuleEngine_Mediator
    // Instance Signals
    public Signal<bool> onOverheat { get { return _onOverheat; } }
    public Signal<FloatEvent> onUpdateHeat { get { return _onUpdateHeat; } }
    public Signal<bool> onBoost { get { return _onBoost; } }
    public Signal<InputRotate, PostRotateCallback> onRotate { get { return _onRotate; } }
    public Signal<Vector3> onTorque { get { return _onTorque; } }
    public Signal<Vector3> onThrust { get { return _onThrust; } }
    public Signal<ShakeEvent> onRam { get { return _onRam; } }

    // Semi-concrete Properties
    // Some engines might not decide to set all of these
    // Mainly used so that they can be used on the chassis mediator for individual systems to query easily
    public virtual float speed { get { return 0; } }
    public virtual float aVel { get { return 0; } }
    public virtual float boost { get { return 0; } }
    public virtual float boostCost { get { return 0; } }
    public virtual float ram { get { return 0; } }

    /// <summary>
    /// Forwards to the view, so the flag lives on the view and not on the mediator.
    /// </summary>
    public virtual bool soundEnabled { get { return view.soundEnabled; } set { view.soundEnabled = value; } }
    #endregion

    #region IHealth
    public void Kill() {}
    #endregion

    #region IAmmoWeapon
    public virtual float damage { get { return 0; } }
    /// <summary>
    /// Returns null rather than an empty dictionary, so callers reading modifiers from this damager
    /// get null.
    /// </summary>
    public Dictionary<DamageType, float> damageMods { get { return null; } }
    public string weaponName { get { return moduleName.ToString(); } }
    public AmmoType ammoType { get { return AmmoType.NONE; } }
    #endregion

    #region IDamager
    // NOTE: this is the chassis mediator's signal, don't use this one for anything!
    public DamageCallback onDamageOther { get { return chassis.OnDamageOther; } }
    #endregion

    #region IDamagerBase
    /// <summary>
    /// Reports layer -1 for this damager, while tag and entityName come from the module's own base
    /// members.
    /// </summary>
    public int layer { get { return -1; } }
    string IDamagerBase.entityName { get { return entityName; } }
    string IDamagerBase.tag { get { return base.tag; } }
    #endregion

    #region Protected
    /// <summary>
    /// The listener is added only after base activation, and only when a chassis is attached; a
    /// module with no chassis gets no collision callbacks.
    /// </summary>
    protected override void PostMakeActive()
    {
        base.PostMakeActive();

        if(chassis != null) {
            chassis.onCollide.AddListener(OnCollide);
        }
    }
    /// <summary>
    /// Mirrors PostMakeActive so OnCollide is not called while the module is inactive.
    /// </summary>
    protected override void PostMakeInactive()
    {
        base.PostMakeInactive();

        if(chassis != null)
        {
            chassis.onCollide.RemoveListener(OnCollide);
        }
    }

    /// <summary>
    /// Virtual hook reached through the chassis onCollide signal; the base does nothing.
    /// </summary>
    protected virtual void OnCollide(Collision c) { }
    #endregion
}
