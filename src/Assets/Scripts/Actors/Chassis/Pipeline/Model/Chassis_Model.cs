/*
 * Serializable chassis state. Only the actor name, the saved modules per key, the perk IDs and
 * health go to JSON. Everything else is runtime state set up after loading. Health is clamped
 * against an effective maximum, which is the raw maximum scaled by healthFactor. Each change goes
 * out through onUpdateHealth, tagged with the playerID that can only be assigned once. Ammo, perk,
 * module and stat-modifier members are inert defaults in this class: checks return true, factors
 * return 1, and actions do nothing. Subclasses override them to give each chassis its real
 * behaviour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Newtonsoft.Json;
using UnityEngine;
using strange.extensions.signal.impl;

[Serializable]
public class Chassis_Model : Actor_Model, IChassis_Model
{
    // cfg file
    private bool _isInteracting = true;

    [JsonProperty]
    protected Dictionary<string, Dictionary<int, SavedModule>> _modules;
    [JsonProperty]
    protected List<string> _perkIDs;

    private bool _isAlive = true, _isInvulnerable, _infAmmo;

    [JsonProperty]
    private string _actorName = string.Empty;

    [JsonProperty]
    [SerializeField]
    private float _health = -1;
    private float _maxHealth;
    protected float _minHealth;

    private Vector3 _defaultAxisX = Vector3.zero,
                    _defaultAxisY = Vector3.zero,
                    _defaultAxisZ = Vector3.zero;

    private UpdateHealthSignal _onUpdateHealth = new UpdateHealthSignal();
    private DropAmmoSignal _onDropAmmo = new DropAmmoSignal();
    private Signal<IPerk> _onPerkAdded = new Signal<IPerk>();
    private Signal<int> _onAddHealth = new Signal<int>();

    // runtime (cfg helper)
    private float _healthFactor = 1;
    /// <summary>
    /// Health granted over time is queued here as HealthTimer entries. Subclasses can reach it
    /// because it is protected.
    /// </summary>
    protected List<HealthTimer> _healthToAdd = new List<HealthTimer>();
    private bool pidIsSet = false;

    private PlayerID _playerID;

    protected IModule_Mediator lastAmmoExpender;

    public Chassis_Model() { }

    /// <summary>
    /// Copies only the name, modules, perk IDs and health. Flags, the health factor, the raw
    /// maximum and playerID take their defaults, so the copy can receive a new playerID.
    /// </summary>
    protected Chassis_Model(Chassis_Model m) : base(m)
    {
        _actorName = m._actorName;
        if (m._modules != null)
        {
            _modules = new Dictionary<string, Dictionary<int, SavedModule>>();
            foreach (KeyValuePair<string, Dictionary<int, SavedModule>> kvp in m._modules)
            {
                // Each key gets its own inner dictionary, so adding or removing slots in the copy
                // leaves the source untouched. A null inner dictionary becomes an empty one.
                if (kvp.Value != null) _modules.Add(kvp.Key, new Dictionary<int, SavedModule>(kvp.Value));
                else _modules.Add(kvp.Key, new Dictionary<int, SavedModule>());
            }
        }

        if (m._perkIDs != null) _perkIDs = new List<string>(m._perkIDs);

        _health = m._health;
    }

    public override IActor_Model Copy()
    {
        return new Chassis_Model(this);
    }

    #region Config Cache
    [JsonIgnore]
    public bool isInvulnerable { get { return _isInvulnerable || !_isInteracting; } set { _isInvulnerable = value; } }

    [JsonIgnore]
    public bool infAmmo { get { return _infAmmo; } set { _infAmmo = value; } }

    [JsonIgnore]
    public bool isInteracting
    {
        get { return _isInteracting; }
        set { _isInteracting = value; }
    }

    [JsonIgnore]
    public bool isAlive
    {
        // A chassis that is not interacting reports dead even while _isAlive is true.
        get { return _isAlive && _isInteracting; }
        set { _isAlive = value; }
    }

    [JsonIgnore]
    public string actorName { get { return _actorName; } }

    [JsonIgnore]
    public Room room { get; set; }

    [JsonIgnore]
    public Vector3 axisX { get { return (room != null) ? room.x : _defaultAxisX; } }

    [JsonIgnore]
    public Vector3 axisY { get { return (room != null) ? room.y : _defaultAxisY; } }

    [JsonIgnore]
    public Vector3 axisZ { get { return (room != null) ? room.z : _defaultAxisZ; } }

    [JsonIgnore]
    public virtual int itemSlots { get { return 0; } set { } }

    // IFACES
    [JsonIgnore]
    public UpdateHealthSignal onUpdateHealth { get { return _onUpdateHealth; } }

    [JsonIgnore]
    public DropAmmoSignal onDropAmmo { get { return _onDropAmmo; } }

    [JsonIgnore]
    public Signal<IPerk> onPerkAdded { get { return _onPerkAdded; } }

    [JsonIgnore]
    public virtual UpdateAmmoSignal onUpdateAmmo { get { throw new NotImplementedException(); } }
    [JsonIgnore]
    public virtual UpdateAmmoSignal onUpdateMaxAmmo { get { throw new NotImplementedException(); } }

    [JsonIgnore]
    public Signal<int> onAddHealth { get { return _onAddHealth; } }

    [JsonIgnore]
    public Dictionary<string, Dictionary<int, SavedModule>> modules { get { return _modules; } }

    [JsonIgnore]
    public List<string> perkIDs { get { if (_perkIDs == null) _perkIDs = new List<string>(); return _perkIDs; } }
    #endregion

    #region Manages Modules
    public virtual void RegisterModule(IModule_Mediator mod)
    {
    }

    public virtual void RemoveModule(IModule_Mediator mod)
    {
    }
    #endregion

    #region Manages Perks
    [JsonIgnore]
    public virtual ReadOnlyCollection<IPerk> perks { get { return null; } }

    public virtual void PostPopulateModules() { }
    public virtual void PrePopulatePerks() { }
    #endregion

    #region Vacillator functionality
    /// <summary>
    /// The base chassis places no limits: every ammo, health and boost check passes.
    /// </summary>
    public virtual bool CanExpendAmmo(AmmoData ammoData, float forceFactor = 1)
    {
        return true;
    }

    public virtual bool CanExpendAmmo(Dictionary<AmmoType, float> ammoSpec, float forceFactor = 1, bool usePartial = false)
    {
        return true;
    }

    public virtual bool CanExpendAmmo(AmmoType ammoType, float ammo, float forceFactor = 1, bool usePartial = false)
    {
        return true;
    }

    public virtual bool CanAddAmmo(AmmoType ammoType, float ammoCost, bool usePartial = true, bool delayed = false)
    {
        return true;
    }

    public virtual bool CanAddHealth(float health, bool delayed = false)
    {
        return true;
    }

    public virtual bool CanBoost(float boostCost, float dT)
    {
        return true;
    }

    [JsonIgnore]
    public float health
    {
        get { return _health; }
        private set
        {
            _health = value;
        }
    }

    [JsonIgnore]
    public float maxHealth
    {
        // Effective maximum = raw maximum × healthFactor. For example, a raw 100 with factor 1.5
        // gives 150.
        get { return _maxHealth * healthFactor; }
        set
        {
            _maxHealth = value;
            // With health -1 (unset) and maxHealth set to 100, health becomes 100 and the update
            // reports 100→100. An in-range health is re-broadcast unchanged so listeners see the
            // new maximum.
            if (health > maxHealth || health < 0)
            {
                health = maxHealth;
                UpdateHealth(maxHealth, maxHealth);
            }
            else
            {
                UpdateHealth(health, health);
            }
        }
    }
    [JsonIgnore]
    public float healthFactor
    {
        get { return _healthFactor; }
        set
        {
            if (value != _healthFactor)
            {
                // Keeps the same health fraction across a factor change. With health 50 of 100 and
                // the factor going from 1 to 2, the fraction is 0.5 and health becomes 200 × 0.5 =
                // 100. The maxHealth assignment then re-runs the clamp and broadcasts.
                float old = health / maxHealth;

                _healthFactor = value;
                _health = maxHealth * old;
                maxHealth = _maxHealth;
            }
        }
    }

    [JsonIgnore]
    public virtual float baseAmmoPrim { get { return 0; } }

    [JsonIgnore]
    public virtual float baseAmmoSec { get { return 0; } }

    [JsonIgnore]
    public Collider[] hullColliders { get; set; }

    public virtual void AddHealth(float h, bool once = false, bool setTime = true)
    {
        // Health is capped at the effective maximum but has no lower bound here, so a negative h
        // can take it below zero. When once is true, onAddHealth dispatches 0.
        health += h;

        if (health > maxHealth) health = maxHealth;
        if (once) onAddHealth.Dispatch(0);
    }

    public virtual void AddDelayedHealth(float h)
    {
    }

    /// <summary>
    /// Signals 0 and then 1 on onAddHealth, then queues a timer that spreads h over t.
    /// </summary>
    public void AddHealth(float h, float t)
    {
        onAddHealth.Dispatch(0);
        onAddHealth.Dispatch(1);
        _healthToAdd.Add(new HealthTimer(h, t));
    }

    public virtual void RefreshAmmo()
    {
    }

    public virtual void RefreshHealth()
    {
    }

    public virtual void AddAmmo(AmmoType ammoType, float ammoAdded, bool delayed = false, bool autoRegen = false)
    {
    }

    public virtual void SetMaxAmmo(AmmoType ammoType, float newMaxAmmo)
    {
    }

    public virtual void SetMaxAmmosPrim(float primAmmoFactor) { }
    public virtual void SetMaxAmmosSec(float secAmmoFactor) { }

    public virtual void ExpendAmmo(AmmoData ammoData, IModule_Mediator expender, float forceFactor = 1)
    {
    }

    public virtual void ExpendAmmo(Dictionary<AmmoType, float> ammoSpec, IModule_Mediator expender, float forceFactor = 1, bool usePartial = true)
    {
    }

    public virtual void ExpendAmmo(AmmoType ammoType, float ammo, IModule_Mediator expender, float forceFactor = 1, bool usePartial = true)
    {
    }
    #endregion

    [JsonIgnore]
    public DamageEvent lastDamage { get; private set; }

    [JsonIgnore]
    public DamageCallback onDie { get; private set; }

    public virtual float Damage(DamageEvent de)
    {
        // The damager's callback and the event are recorded even when no damage lands, for example
        // while invulnerable.
        onDie = de.damager.onDamageOther;

        lastDamage = de;
        float old = health;

        // Health is floored at _minHealth. With health 30, damage 50 and a minimum of 0, health
        // becomes 0.
        if (!isInvulnerable) health = Mathf.Max(health - de.damage, _minHealth);

        // Listeners are notified only when health actually changed.
        if (old != health)
        {
            UpdateHealth(old, health);
        }

        return health;
    }

    protected virtual void UpdateHealth(float oldHealth, float newHealth)
    {
        // Each update carries the old value, the new value and the current effective maximum, and
        // is tagged with this chassis's playerID.
        FloatEvent healthEvent = new FloatEvent();
        healthEvent.oldValue = oldHealth;
        healthEvent.newValue = newHealth;
        healthEvent.maxValue = maxHealth;
        onUpdateHealth.Dispatch(healthEvent, playerID);
    }

    protected class HealthTimer
    {
        public float health, healthPerTime;

        public HealthTimer(float h, float t)
        {
            health = h;
            // Rate of health per unit time. For example, 20 over 4 gives 5.
            healthPerTime = h / t;
        }
    }
    #region IModifiable functionality
    public virtual void RegisterPerk(IPerk perk)
    {
    }

    public virtual float GetFactor(ModuleFactor stat)
    { return 1; }

    public virtual float GetBuff(DamageType damageType)
    { return 1; }

    public virtual float GetResist(DamageType damageType)
    { return 1; }

    public virtual void SetFactor(ModuleFactor stat, float val, float dur = -1) { }

    public virtual void SetBuff(DamageType damageType, float val, float dur = -1) { }

    public virtual void SetResistance(DamageType damageType, float val, float dur = -1) { }

    public virtual bool IsStatDirty(ModuleFactor stat) { return false; }
    public virtual bool IsBuffDirty(DamageType damageType) { return false; }
    public virtual bool IsResistDirty(DamageType damageType) { return false; }

    public virtual void ModAmmoRegen(AmmoType at, float delayAdd, float rateFactor, float limitFracAdd)
    {
    }

    public virtual void ModAllAmmoRegen(float delayAdd, float rateFactor, float limitFracAdd)
    {
    }

    public virtual void ModHealthRegen(float delayAdd, float rateFactor, float limitFracAdd)
    {
    }

    public virtual List<Projectile_View> ModifyPrjFire(List<Projectile_View> prj, ProjectileData data, float dT)
    {
        return prj;
    }

    public virtual List<Projectile_View> ModifyPrjHit(List<Projectile_View> prj, ProjectileData data, float dT)
    {
        return prj;
    }
    #endregion

    [JsonIgnore]
    public override PlayerID playerID
    {
        get { return _playerID; }
        set
        {
            // A second assignment throws, so each model belongs to exactly one player ID.
            if (pidIsSet) throw new AccessViolationException("Chassis model playerID can only be set once");

            pidIsSet = true;
            _playerID = value;
        }
    }
}
