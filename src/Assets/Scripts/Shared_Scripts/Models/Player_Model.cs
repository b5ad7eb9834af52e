/*
 * Player-side model that tracks ammo stocks and caps, timed health and ammo regeneration, stacked
 * stat factors that can expire, and perks that rewrite fired or hitting projectiles. A per-frame
 * Update(dT) drives all time-based work: it drains queued health-over-time entries once per health
 * tick, applies regen once per regen tick, resets the health floor once per min-health tick, and
 * counts down stat, buff and resist timers, undoing each one when it runs out. Every ammo change
 * goes through GetAmmo/SetAmmo, is capped by MaxAmmo (base × per-type factor × module stat), and
 * is broadcast on onUpdateAmmo along with the player ID and the last spending module. Stat setters
 * mark an entry dirty and raise a counter, and the getters clear it again. Both constructors call
 * Init, which fills the tables that later indexers depend on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

[Serializable]
public class Player_Model : Chassis_Model, IChassis_Model, IPlayer_Model, IActor_Model
{
    #region Signals
    /// <summary>
    /// Each signal property returns one private instance, so every subscriber listens on the same
    /// object this model dispatches on.
    /// </summary>
    [JsonIgnore]
    public override UpdateAmmoSignal onUpdateAmmo
    {
        get { return _onUpdateAmmo; }
    }
    [JsonIgnore]
    public override UpdateAmmoSignal onUpdateMaxAmmo
    {
        get { return _onUpdateMaxAmmo; }
    }
    #endregion

    #region Ammo
    /// <summary>
    /// Starting stock per ammo type. [JsonProperty] makes Newtonsoft.Json serialize this protected
    /// field. Types missing here read as 0 until SetAmmo adds them.
    /// </summary>
    [JsonProperty]
    protected Dictionary<AmmoType, float> __ammo =
        new Dictionary<AmmoType, float>(new AmmoTypeComparer())
        {
            { AmmoType.ENERGY, 100 },
            { AmmoType.BULLET, 1000 },
            { AmmoType.PLASMA, 100 },
            { AmmoType.MISSILE, 20 }
        };

    /// <summary>
    /// Ammo already reserved by CanAddAmmo(delayed: true) but not yet added. AddAmmo(tested: true)
    /// gives it back, so two pickups in flight can't both claim the same free space.
    /// </summary>
    protected Dictionary<AmmoType, float> delayedAmmo =
        new Dictionary<AmmoType, float>(new AmmoTypeComparer());

    /// <summary>
    /// Unscaled cap per type. MaxAmmo multiplies it by maxAmmoFactors and the module stat from
    /// ammoToFactor.
    /// </summary>
    [JsonProperty]
    protected Dictionary<AmmoType, float> baseMaxAmmo =
        new Dictionary<AmmoType, float>(new AmmoTypeComparer())
        {
            { AmmoType.ENERGY, 200 },
            { AmmoType.BULLET, 10000 },
            { AmmoType.PLASMA, 100 },
            { AmmoType.DART, 100 },
            { AmmoType.MISSILE, 40 },
            { AmmoType.ADVANCED, 10 }
        };
    /// <summary>
    /// Links each capped ammo type to the module stat whose factor scales its cap.
    /// </summary>
    private Dictionary<AmmoType, ModuleFactor> ammoToFactor =
        new Dictionary<AmmoType, ModuleFactor>(new AmmoTypeComparer())
        {
            { AmmoType.ENERGY, ModuleFactor.AMMO_ENERGY },
            { AmmoType.BULLET, ModuleFactor.AMMO_BULLETS },
            { AmmoType.PLASMA, ModuleFactor.AMMO_PLASMA },
            { AmmoType.DART, ModuleFactor.AMMO_DART },
            { AmmoType.MISSILE, ModuleFactor.AMMO_MISSILES },
            { AmmoType.ADVANCED, ModuleFactor.AMMO_ADVANCED }
        };
    /// <summary>
    /// Per-type cap multipliers set by SetMaxAmmo, SetMaxAmmosPrim and SetMaxAmmosSec. MaxAmmo
    /// treats a missing entry as 1.
    /// </summary>
    protected Dictionary<AmmoType, float> maxAmmoFactors =
        new Dictionary<AmmoType, float>(new AmmoTypeComparer());

    [JsonIgnore]
    private UpdateAmmoSignal _onUpdateAmmo = new UpdateAmmoSignal();
    [JsonIgnore]
    private UpdateAmmoSignal _onUpdateMaxAmmo = new UpdateAmmoSignal();
    #endregion

    #region Perks
    /// <summary>
    /// _perks holds every registered perk. The two lists below hold only the perks that want to
    /// modify projectiles, so the per-shot loops skip all the others.
    /// </summary>
    private List<IPerk> _perks = new List<IPerk>();
    private List<IPerk> _prjFirePerks = new List<IPerk>();
    private List<IPerk> _prjHitPerks = new List<IPerk>();
    #endregion

    #region Stat Factors
    /// <summary>
    /// Multiplicative stat factors, where a missing entry means 1. Each value is the product of
    /// every SetFactor call still in effect.
    /// </summary>
    private Dictionary<ModuleFactor, float> playerFactors =
        new Dictionary<ModuleFactor, float>(new ModuleFactorComparer());
    /// <summary>
    /// Per-stat dirty flags. Init fills them for every ModuleFactor value, so the indexers in
    /// GetFactor and IsStatDirty don't throw.
    /// </summary>
    private Dictionary<ModuleFactor, bool> playerFactorsDirty =
        new Dictionary<ModuleFactor, bool>(new ModuleFactorComparer());

    /// <summary>
    /// Buffs and resistances below are additive, where a missing entry means 0, unlike the
    /// multiplicative playerFactors.
    /// </summary>
    private Dictionary<DamageType, float> playerBuffs =
        new Dictionary<DamageType, float>();
    private Dictionary<DamageType, bool> playerBuffsDirty =
        new Dictionary<DamageType, bool>();

    private Dictionary<DamageType, float> playerResists =
        new Dictionary<DamageType, float>();
    private Dictionary<DamageType, bool> playerResistsDirty =
        new Dictionary<DamageType, bool>();

    /// <summary>
    /// Pending expiries per stat. Update counts each StatTime down and reverses its value when it
    /// reaches zero.
    /// </summary>
    [JsonIgnore]
    protected Dictionary<ModuleFactor, List<StatTime>> playerStatTimers =
        new Dictionary<ModuleFactor, List<StatTime>>(new ModuleFactorComparer());
    [JsonIgnore]
    protected Dictionary<DamageType, List<StatTime>> playerBuffTimers =
        new Dictionary<DamageType, List<StatTime>>();
    [JsonIgnore]
    protected Dictionary<DamageType, List<StatTime>> playerResistTimers =
        new Dictionary<DamageType, List<StatTime>>();

    /// <summary>
    /// Running counts of dirty flags. Setters increment them and getters decrement them when they
    /// clear a flag. IsDirty throws if a count goes below zero.
    /// </summary>
    private int numPlayerFactorsDirty;
    private int numPlayerBuffsDirty;
    private int numPlayerResistsDirty;
    #endregion

    #region Updating
    /// <summary>
    /// Tick intervals in seconds: the health floor is rechecked every 0.1, regen runs every 0.5,
    /// and queued health is paid out every 1.
    /// </summary>
    private float _minHealthTick = 0.1f;
    protected float _minHealthFactor = 0.01f;
    private float _regenTick = 0.5f;
    private float _healthTick = 1f;
    #endregion

    #region Ammo Regen
    /// <summary>
    /// Ammo regen per tick is 1% of max ammo per second × rateFactor, and only starts 5 s ×
    /// delayFactor after that type was last fired.
    /// </summary>
    private float _ammoRegenBaseRate = 0.01f;
    private float _ammoRegenBaseDelay = 5;
    private Dictionary<AmmoType, AmmoRegenData> _ammoRegen =
        new Dictionary<AmmoType, AmmoRegenData>(new AmmoTypeComparer());
    #endregion

    #region Health Regen
    /// <summary>
    /// Health regen uses the same rate and delay scheme as ammo, but with the factors held directly
    /// in these fields.
    /// </summary>
    private float _healthRegenBaseRate = 0.01f;
    private float _healthRegenRateFactor = 1f;
    private float _healthRegenBaseDelay = 5;
    private float _healthRegenDelayFactor = 1f;
    #endregion

    #region Private variables
    [JsonProperty]
    private int _itemSlots;

    /// <summary>
    /// Lazily summed totals of base max ammo for primary and secondary types. See the getters.
    /// </summary>
    private float _baseAmmoPrim;
    private float _baseAmmoSec;
    /// <summary>
    /// Base fraction of max that regen refills up to. The per-type or health limitFracAdd is added
    /// to it.
    /// </summary>
    private float _ammoRegenBaseLimitFrac;
    private float _healthRegenBaseLimitFrac;
    private float _healthRegenLimitFracAdd;

    private bool _healthRegen;

    /// <summary>
    /// Countdowns in seconds until the next regen and min-health ticks. Update subtracts dT and
    /// resets each one after it fires.
    /// </summary>
    private float _timeToRegenTick;
    private float _timeToMinHealthTick;
    private float _delayedHealth;

    private float _time;
    private float _timeLastHealthUpdate;

    private float _timeToHealthTick;
    private bool _wasAddingHealth;

    #endregion

    #region Temporary variables
    private List<HealthTimer> _tempHtToRemove = new List<HealthTimer>();
    #endregion

    #region Enum Structs
    /// <summary>
    /// A class rather than a struct, so changes made through pair.Value in ModAllAmmoRegen and
    /// Update stick in the dictionary. regen stays false until ModAmmoRegen turns it on.
    /// </summary>
    private class AmmoRegenData
    {
        public bool regen;
        public float delayFactor = 1f;
        public float rateFactor = 1f;
        public float limitFracAdd = 0f;
        public float timeLastFired = 0f;
    }

    /// <summary>
    /// Remaining duration and applied value of one timed stat change. It is a struct, so Update
    /// copies it, changes it, and writes it back.
    /// </summary>
    protected struct StatTime
    {
        public float dur;
        public float val;
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Fresh player with the default ammo tables. Init then builds the flag, regen and reservation
    /// tables.
    /// </summary>
    public Player_Model() : base()
    {
        Init();
    }

    /// <summary>
    /// Copies the ammo stock, base caps and item slots with new comparers, so the copy's
    /// dictionaries are separate from m's. Regen modifiers, stat factors and perks start from
    /// defaults, and Init rebuilds the tables keyed by enum.
    /// </summary>
    protected Player_Model(Player_Model m) : base(m)
    {
        if (m.__ammo != null)
        __ammo = new Dictionary<AmmoType, float>
        (
            m.__ammo,
            new AmmoTypeComparer()
        );

        if (m.baseMaxAmmo != null)
        baseMaxAmmo = new Dictionary<AmmoType, float>
        (
            m.baseMaxAmmo,
            new AmmoTypeComparer()
        );

        _itemSlots = m._itemSlots;

        Init();
    }

    /// <summary>
    /// Clone through the copy constructor, which means only the state that constructor copies
    /// carries over.
    /// </summary>
    public override IActor_Model Copy()
    {
        return new Player_Model(this);
    }
    #endregion

    #region Properties
    [JsonIgnore]
    public override ReadOnlyCollection<IPerk> perks
    {
        get { return _perks.AsReadOnly(); }
    }
    [JsonIgnore]
    public override int itemSlots
    {
        get { return _itemSlots; }
        set { _itemSlots = value; }
    }
    [JsonIgnore]
    public override float baseAmmoPrim
    {
        get
        {
            // Sums the primary caps only while the cached value is ≤ 0. Once the value is positive
            // it is returned unchanged, even if baseMaxAmmo changes later. With the defaults, the
            // sum is whatever subset of the six types AmmoTypeHelper.IsPrimary accepts.
            if (_baseAmmoPrim <= 0)
                foreach (KeyValuePair<AmmoType, float> pair in baseMaxAmmo)
                    if (AmmoTypeHelper.IsPrimary(pair.Key))
                        _baseAmmoPrim += pair.Value;
            return _baseAmmoPrim;
        }
    }
    [JsonIgnore]
    public override float baseAmmoSec
    {
        get
        {
            if (_baseAmmoSec <= 0)
                foreach (KeyValuePair<AmmoType, float> pair in baseMaxAmmo)
                    if (AmmoTypeHelper.IsSecondary(pair.Key))
                        _baseAmmoSec += pair.Value;
            return _baseAmmoSec;
        }
    }

    public int mission { get; set; }
    public int difficulty { get; set; }
    [JsonProperty]
    public int totalNanites { get; private set; }

    /// <summary>
    /// delayAdd is added to delayFactor, which is floored at 0. rateFactor multiplies the current
    /// rate. limitFracAdd accumulates and is clamped to 0–1. The call also turns regen on. For
    /// example, two calls with rateFactor 2 give ×4. Indexing throws KeyNotFoundException for NONE
    /// and NANITES, because Init creates no regen entry for them.
    /// </summary>
    public override void ModAmmoRegen(AmmoType at, float delayAdd, float rateFactor, float limitFracAdd)
    {
        AmmoRegenData regenData = _ammoRegen[at];
        regenData.delayFactor = Mathf.Max(regenData.delayFactor + delayAdd, 0);
        regenData.rateFactor *= rateFactor;
        regenData.limitFracAdd = Mathf.Clamp(regenData.limitFracAdd + limitFracAdd, 0, 1);
        regenData.regen = true;
    }

    /// <summary>
    /// Changes the same three modifiers on every regen entry but leaves each regen flag alone, so a
    /// type only regenerates once ModAmmoRegen has been called for it.
    /// </summary>
    public override void ModAllAmmoRegen(float delayAdd, float rateFactor, float limitFracAdd)
    {
        foreach (KeyValuePair<AmmoType, AmmoRegenData> pair in _ammoRegen)
        {
            pair.Value.delayFactor = Mathf.Max(pair.Value.delayFactor + delayAdd, 0);
            pair.Value.rateFactor *= rateFactor;
            pair.Value.limitFracAdd = Mathf.Clamp(pair.Value.limitFracAdd + limitFracAdd, 0, 1);
        }
    }

    /// <summary>
    /// Health counterpart of ModAmmoRegen: an additive delay floored at 0, a multiplicative rate,
    /// an additive limit clamped to 0–1, and regen switched on.
    /// </summary>
    public override void ModHealthRegen(float delayAdd, float rateFactor, float limitFracAdd)
    {
        _healthRegenLimitFracAdd = Mathf.Clamp(limitFracAdd + _healthRegenLimitFracAdd,0,1);
        _healthRegenRateFactor *= rateFactor;
        _healthRegenDelayFactor = Mathf.Max(delayAdd + _healthRegenDelayFactor, 0);
        _healthRegen = true;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Must run exactly once per instance. Dictionary.Add throws on a duplicate key, and the
    /// getters and setters later index these tables without checking for the key.
    /// </summary>
    private void Init()
    {
        foreach (ModuleFactor mdf in Enum.GetValues(typeof(ModuleFactor)))
            playerFactorsDirty.Add(mdf, false);
        foreach (DamageType mdf in Enum.GetValues(typeof(DamageType)))
            playerBuffsDirty.Add(mdf, false);
        foreach (DamageType mdf in Enum.GetValues(typeof(DamageType)))
            playerResistsDirty.Add(mdf, false);

        // Every ammo type except NONE and NANITES can regenerate, so it gets a regen entry here.
        // Other code uses TryGetValue or a null check for the two excluded types.
        foreach (AmmoType at in Enum.GetValues(typeof(AmmoType)))
        {
            if (at != AmmoType.NONE && at != AmmoType.NANITES)
                _ammoRegen.Add(at, new AmmoRegenData());
        }
        // Reservations start at 0 for every type, including NONE and NANITES, so CanAddAmmo and
        // AddAmmo can index them directly.
        foreach (AmmoType at in Enum.GetValues(typeof(AmmoType)))
            delayedAmmo.Add(at, 0);
    }

    /// <summary>
    /// Discrete types read as whole units unless forceFloat is set. A missing type reads as 0. The
    /// stored value keeps its fraction, so regen adding 0.4 to 10 stores 10.4 but reports 10.
    /// </summary>
    private float GetAmmo(AmmoType at, bool forceFloat = false)
    {
        float amm = 0;
        __ammo.TryGetValue(at, out amm);
        if (!forceFloat && AmmoTypeHelper.IsDiscrete(at))
            return Mathf.Floor(amm);
        else
            return amm;
    }

    /// <summary>
    /// Clamps to ≥ 0, so spending more than the current stock leaves 0 and never a negative value.
    /// </summary>
    private void SetAmmo(AmmoType at, float a)
    {
        if (!__ammo.ContainsKey(at))
            __ammo.Add(at, Mathf.Max(0, a));
        else
            __ammo[at] = Mathf.Max(0, a);
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Call once per frame with the elapsed time. The three tick blocks each fire at most once per
    /// call, however large dT is.
    /// </summary>
    public void Update(float dT)
    {
        _time += dT;

        // Each health tick pays every queued HealthTimer healthPerTime × 1 s, then resets the
        // countdown. Entries whose health is already ≤ 0 are collected and removed after the loop,
        // because the list can't change while it is being walked.
        _timeToHealthTick -= dT;
        if (_timeToHealthTick <= 0)
        {
            _tempHtToRemove.Clear();
            float addedHealth = 0;
            for (int i = 0; i < _healthToAdd.Count; ++i)
            {
                HealthTimer ht = _healthToAdd[i];
                if (ht.health > 0)
                {
                    float healthToAdd = ht.healthPerTime * _healthTick;
                    ht.health -= healthToAdd;
                    addedHealth += healthToAdd;
                }
                else
                    _tempHtToRemove.Add(ht);
            }
            if (addedHealth > 0)
            {
                // This call uses the default setTime, so healing over time restarts the regen
                // delay, while regen's own AddHealth passes false and doesn't delay itself.
                AddHealth(addedHealth);
                _wasAddingHealth = true;
            }
            else if (_wasAddingHealth)
            {
                // We aren't adding any health, but we were last update,
                // signal to update all UI
                _wasAddingHealth = false;
                // Sent once, on the first tick after healing stops, so listeners can leave their
                // healing state.
                onAddHealth.Dispatch(-1);
            }

            for (int i = 0; i < _tempHtToRemove.Count; ++i)
                _healthToAdd.Remove(_tempHtToRemove[i]);

            _timeToHealthTick = _healthTick;
        }

        // Ammo regen example: ENERGY max 200, rateFactor 1 → rate 0.01 × 200 × 0.5 = 1 per tick.
        // With a limit of 0.5 and 99.5 in stock, the delta is 0.5, so the clamp adds only 0.5.
        _timeToRegenTick -= dT;
        if (_timeToRegenTick <= 0)
        {
            foreach (KeyValuePair<AmmoType, AmmoRegenData> pair in _ammoRegen)
            {
                if (pair.Value.regen)
                {
                    float delay = pair.Value.delayFactor * _ammoRegenBaseDelay;
                    float limit = pair.Value.limitFracAdd + _ammoRegenBaseLimitFrac;
                    float rate = pair.Value.rateFactor * _ammoRegenBaseRate * MaxAmmo(pair.Key) * _regenTick;
                    float ammoToLimitDelta = MaxAmmo(pair.Key) * limit - GetAmmo(pair.Key);
                    // Regen waits until delay seconds have passed since that type was last spent
                    // (timeLastFired is set in the private ExpendAmmo). It adds through AddAmmo
                    // with autoRegen true, so listeners can tell it apart from a pickup.
                    if (ammoToLimitDelta > 0 &&
                        _time > pair.Value.timeLastFired + delay)
                        AddAmmo(pair.Key, Mathf.Clamp(rate, 0, ammoToLimitDelta), false, true);
                }
            }
            
            if (_healthRegen)
            {
                // Health regen example: maxHealth 100 → 0.01 × 100 × 0.5 = 0.5 per tick. It stops
                // once health is within 0.1 of the limit, and waits for delay seconds after the
                // last health change.
                float delay = _healthRegenBaseDelay * _healthRegenDelayFactor;
                float limit = _healthRegenBaseLimitFrac + _healthRegenLimitFracAdd;
                float rate = _healthRegenBaseRate * _healthRegenRateFactor * maxHealth * _regenTick;
                float healthToLimitDelta = maxHealth * limit - health;

                if (healthToLimitDelta > 0.1f &&
                    _time > _timeLastHealthUpdate + delay)
                    AddHealth(Mathf.Clamp(rate, 0, healthToLimitDelta), false, false);
            }

            _timeToRegenTick = _regenTick;
        }

        _timeToMinHealthTick -= dT;
        if (_timeToMinHealthTick <= 0)
        {
            // With maxHealth 200, health at or below 2 sets _minHealth to 0. Otherwise _minHealth
            // is 200 × 0.01 = 2.
            if (health <= (maxHealth / 100f) ||
                Mathf.Approximately(health, (maxHealth / 100f)))
                _minHealth = 0;
            else
                _minHealth = maxHealth * _minHealthFactor;

            _timeToMinHealthTick = _minHealthTick;
        }

        // An expired timed factor is undone by multiplying by 1/val. For example, ×2 becomes ×2 ×
        // 0.5. The reversal uses the default duration, so it adds no timer and leaves the
        // dictionary being enumerated unchanged. The i-- makes up for the RemoveAt shift.
        if (playerStatTimers.Count > 0)
        {
            foreach (KeyValuePair<ModuleFactor, List<StatTime>> pair in playerStatTimers)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    StatTime sTimer = pair.Value[i];
                    sTimer.dur -= dT;
                    if (sTimer.dur <= 0)
                    {
                        SetFactor(pair.Key, 1f / sTimer.val);
                        pair.Value.RemoveAt(i);
                        i--;
                    }
                    else
                        pair.Value[i] = sTimer;
                }
            }
        }
        if (playerBuffTimers.Count > 0)
        {
            foreach (KeyValuePair<DamageType, List<StatTime>> pair in playerBuffTimers)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    StatTime sTimer = pair.Value[i];
                    sTimer.dur -= dT;
                    if (sTimer.dur <= 0)
                    {
                        // Additive buffs are undone by adding the opposite value, again without
                        // creating a new timer.
                        SetBuff(pair.Key, -sTimer.val);
                        pair.Value.RemoveAt(i);
                        i--;
                    }
                    else
                        pair.Value[i] = sTimer;
                }
            }
        }
        if (playerResistTimers.Count > 0)
        {
            foreach (KeyValuePair<DamageType, List<StatTime>> pair in playerResistTimers)
            {
                for (int i = 0; i < pair.Value.Count; i++)
                {
                    StatTime sTimer = pair.Value[i];
                    sTimer.dur -= dT;
                    if (sTimer.dur <= 0)
                    {
                        // Resistances expire the same way as buffs, by adding -val.
                        SetResistance(pair.Key, -sTimer.val);
                        pair.Value.RemoveAt(i);
                        i--;
                    }
                    else
                        pair.Value[i] = sTimer;
                }
            }
        }
    }
    #endregion

    #region Module Methods
    /// <summary>
    /// Saves the module's factors, type and slot under its actor name and then its id.
    /// Dictionary.Add throws if the same id is registered twice for one actor name.
    /// </summary>
    public override void RegisterModule(IModule_Mediator mod)
    {
        if (_modules == null)
            _modules = new Dictionary<string, Dictionary<int, SavedModule>>();
        if (!_modules.ContainsKey(mod.actorName))
            _modules.Add(mod.actorName, new Dictionary<int, SavedModule>());

        _modules[mod.actorName].Add(mod.id, new SavedModule()
        {
            factors = mod.factors,
            type = mod.moduleType,
            name = mod.actorName,
            slot = mod.currentSlot
        });
    }

    /// <summary>
    /// Creates the saved-module table or empties it, discarding every module saved by earlier
    /// RegisterModule calls.
    /// </summary>
    public override void PostPopulateModules()
    {
        if (_modules == null)
            _modules = new Dictionary<string, Dictionary<int, SavedModule>>();
        else
            _modules.Clear();
    }

    /// <summary>
    /// Creates or empties the perk ID list that RegisterPerk appends to.
    /// </summary>
    public override void PrePopulatePerks()
    {
        if (_perkIDs == null)
            _perkIDs = new List<string>();
        else
            _perkIDs.Clear();
    }
    #endregion

    /// <summary>
    /// Re-broadcasts every stocked type with oldAmmo 0 so listeners can redraw from scratch. Types
    /// with a cap but no stock entry are not sent.
    /// </summary>
    public override void RefreshAmmo()
    {
        foreach (KeyValuePair<AmmoType, float> pair in __ammo)
            OnUpdateAmmo(pair.Key, 0, GetAmmo(pair.Key), MaxAmmo(pair.Key));
    }

    /// <summary>
    /// Same full refresh for health, again with oldValue 0.
    /// </summary>
    public override void RefreshHealth()
    {
        onUpdateHealth.Dispatch(new FloatEvent()
        {
            newValue = health,
            oldValue = 0,
            maxValue = maxHealth
        },
        playerID);
    }

    /// <summary>
    /// Every ammo event carries the player ID and lastAmmoExpender, the module behind the most
    /// recent successful spend.
    /// </summary>
    protected void OnUpdateAmmo(AmmoType ammoType, float oldAmmo, float newAmmo, float maxAmmo, bool autoRegen = false)
    {
        onUpdateAmmo.Dispatch(new AmmoEvent()
        {
            ammoType = ammoType,
            oldAmmo = oldAmmo,
            newAmmo = newAmmo,
            maxAmmo = maxAmmo,
            autoRegen = autoRegen
        },
        playerID,
        lastAmmoExpender);
    }

    // ------------------- Player Health ------------------- //

    public override void AddHealth(float h, bool once = false, bool setTime = true)
    {
        // Records health before and after the base call. The caller's setTime only decides whether
        // the regen delay clock here restarts. The health floor is then reset to 1% of max.
        FloatEvent data = new FloatEvent();
        data.oldValue = health;

        base.AddHealth(h, once, true);

        data.newValue = health;
        data.maxValue = maxHealth;
        if (setTime)
            _timeLastHealthUpdate = _time;

        _minHealth = maxHealth * _minHealthFactor;
        onUpdateHealth.Dispatch(data, playerID);
    }

    /// <summary>
    /// Applies health that CanAddHealth(delayed: true) reserved earlier, and releases that
    /// reservation.
    /// </summary>
    public override void AddDelayedHealth(float h)
    {
        AddHealth(h, false, true);
        _delayedHealth -= h;
    }

    #region UpdateHealth
    /// <summary>
    /// Any real change in health restarts the health regen delay.
    /// </summary>
    protected override void UpdateHealth(float oldHealth, float newHealth)
    {
        base.UpdateHealth(oldHealth, newHealth);
        if (oldHealth != newHealth)
        {
            _timeLastHealthUpdate = _time;
        }
    }
    #endregion

    // ------------------- Player Ammo ------------------- //

    public override void AddAmmo(AmmoType ammoType, float ammoAdded, bool tested = false, bool autoRegen = false)
    {
        // The raw amount is kept so that the reservation release below matches what CanAddAmmo
        // reserved before scaling.
        float rawAmmoAdded = ammoAdded;
        // Nanites are scaled by NANITE_VALUE and the rounded result is added to totalNanites.
        // Every other type is scaled by AMMO_VALUE.
        if (ammoType == AmmoType.NANITES)
        {
            ammoAdded *= GetFactor(ModuleFactor.NANITE_VALUE);
            totalNanites += Mathf.RoundToInt(ammoAdded);
        }
        else
            ammoAdded *= GetFactor(ModuleFactor.AMMO_VALUE);
        float old = GetAmmo(ammoType);
        // The read uses forceFloat so that fractional regen on discrete types builds up instead of
        // being floored away.
        SetAmmo(ammoType, (GetAmmo(ammoType, true) + ammoAdded));
        // Only types with a base cap are clamped. With max 200 and 210 after adding, dif is 10, so
        // 200 is stored. Nanites are never capped.
        if (ammoType != AmmoType.NANITES && baseMaxAmmo.ContainsKey(ammoType))
        {
            float newAm = GetAmmo(ammoType, true);
            float dif = newAm - MaxAmmo(ammoType);
            if (dif > 0)
                SetAmmo(ammoType, newAm - dif);
        }

        // For example, CanAddAmmo(BULLET, 50, delayed: true) reserves 50. AddAmmo(BULLET, 50,
        // tested: true) with AMMO_VALUE 1.2 then adds 60 and releases the 50.
        if (tested)
            delayedAmmo[ammoType] -= rawAmmoAdded;

        OnUpdateAmmo(ammoType, old, GetAmmo(ammoType), MaxAmmo(ammoType), autoRegen);
    }

    /// <summary>
    /// Checks for overflow before the new base is stored, comparing old and new base at the current
    /// factor. For example, a cap going from 40 to 20 with 30 in stock drops 10.
    /// </summary>
    public override void SetMaxAmmo(AmmoType ammoType, float newMaxAmmo)
    {
        if (!baseMaxAmmo.ContainsKey(ammoType))
            baseMaxAmmo.Add(ammoType, 0);
        if (!maxAmmoFactors.ContainsKey(ammoType))
            maxAmmoFactors.Add(ammoType, 1);
        CheckAmmoOverflow(ammoType, baseMaxAmmo[ammoType], newMaxAmmo,
            maxAmmoFactors[ammoType], maxAmmoFactors[ammoType]);
        baseMaxAmmo[ammoType] = newMaxAmmo;
    }

    /// <summary>
    /// Applies one cap multiplier to every primary type that has a base cap. Ammo above the reduced
    /// cap is dropped first, and then the new max is broadcast with no expender.
    /// </summary>
    public override void SetMaxAmmosPrim(float primAmmoFactor)
    {
        foreach (AmmoType ammoType in baseMaxAmmo.Keys)
        {
            if (AmmoTypeHelper.IsPrimary(ammoType))
            {
                if (!maxAmmoFactors.ContainsKey(ammoType))
                    maxAmmoFactors.Add(ammoType, 0);
                CheckAmmoOverflow(ammoType, baseMaxAmmo[ammoType],
                    baseMaxAmmo[ammoType], maxAmmoFactors[ammoType],
                    primAmmoFactor);
                maxAmmoFactors[ammoType] = primAmmoFactor;

                onUpdateMaxAmmo.Dispatch(new AmmoEvent()
                {
                    ammoType = ammoType,
                    maxAmmo = MaxAmmo(ammoType)
                },
                playerID,
                null);
            }
        }
    }

    /// <summary>
    /// Same as SetMaxAmmosPrim, for secondary types.
    /// </summary>
    public override void SetMaxAmmosSec(float secAmmoFactor)
    {
        foreach (AmmoType ammoType in baseMaxAmmo.Keys)
        {
            if (AmmoTypeHelper.IsSecondary(ammoType))
            {
                if (!maxAmmoFactors.ContainsKey(ammoType))
                    maxAmmoFactors.Add(ammoType, 0);
                CheckAmmoOverflow(ammoType, baseMaxAmmo[ammoType],
                    baseMaxAmmo[ammoType], maxAmmoFactors[ammoType],
                    secAmmoFactor);
                maxAmmoFactors[ammoType] = secAmmoFactor;

                onUpdateMaxAmmo.Dispatch(new AmmoEvent()
                {
                    ammoType = ammoType,
                    maxAmmo = MaxAmmo(ammoType)
                },
                playerID,
                null);
            }
        }
    }

    /// <summary>
    /// Cap = base × per-type factor × module stat. TryGetValue sets max to 0 for a missing type, so
    /// types without a base cap, NANITES among them, have a max of 0. For example, 200 × 1.5 × 1 =
    /// 300, floored for discrete types.
    /// </summary>
    protected float MaxAmmo(AmmoType at)
    {
        float max = 1f;
        float f = 1f;
        float f2 = 1f;

        baseMaxAmmo.TryGetValue(at, out max);
        if (!maxAmmoFactors.TryGetValue(at, out f))
            f = 1f;

        ModuleFactor am;
        if (ammoToFactor.TryGetValue(at, out am))
            f2 = GetFactor(am);

        if (AmmoTypeHelper.IsDiscrete(at))
            return Mathf.Floor(max * f * f2);
        else
            return max * f * f2;
    }

    /// <summary>
    /// Acts only when the cap shrinks. Both sides are base × factor, without the module stat. For
    /// example, going from 40 × 1 to 40 × 0.5 with 30 in stock gives a diff of 10, rounded up for
    /// discrete types. That amount is announced on onDropAmmo and then spent.
    /// </summary>
    protected void CheckAmmoOverflow(AmmoType ammoType, float oldMax, float newMax, float oldFac, float newFac)
    {
        if (newMax * newFac < oldMax * oldFac)
        {
            float ammoDiff = GetAmmo(ammoType) - (newMax * newFac);
            if (ammoDiff > 0)
            {
                if (AmmoTypeHelper.IsDiscrete(ammoType))
                    ammoDiff = Mathf.Ceil(ammoDiff);
                onDropAmmo.Dispatch(ammoType, ammoDiff);
                ExpendAmmo(ammoType, ammoDiff, true);
            }
        }
    }

    /// <summary>
    /// Spends every entry of the spec, scaled by ammoData.factor and forceFactor, and only when the
    /// whole spec passes CanExpendAmmo. Nothing is spent with infinite ammo or a null spec.
    /// </summary>
    public override void ExpendAmmo(AmmoData ammoData, IModule_Mediator expender, float forceFactor = 1)
    {
        if (!infAmmo &&
            ammoData.ammoSpec != null &&
            CanExpendAmmo(ammoData, forceFactor))
        {
            if (expender != null)
                lastAmmoExpender = expender;

            foreach (KeyValuePair<AmmoType, float> pair in ammoData.ammoSpec)
                ExpendAmmo(pair.Key, pair.Value * ammoData.factor * forceFactor, ammoData.usePartial);
        }
    }

    /// <summary>
    /// Same all-or-nothing check, for a plain type-to-amount map.
    /// </summary>
    public override void ExpendAmmo(Dictionary<AmmoType, float> ammoSpec,
        IModule_Mediator expender, float forceFactor = 1, bool usePartial = true)
    {
        if (!infAmmo &&
            ammoSpec != null &&
            CanExpendAmmo(ammoSpec, forceFactor, usePartial))
        {
            if (expender != null)
                lastAmmoExpender = expender;

            foreach (KeyValuePair<AmmoType, float> pair in ammoSpec)
                ExpendAmmo(pair.Key, pair.Value * forceFactor, usePartial);
        }
    }

    /// <summary>
    /// Single-type spend. NONE is rejected here and also in CanExpendAmmo.
    /// </summary>
    public override void ExpendAmmo(AmmoType ammoType, float ammo,
        IModule_Mediator expender, float forceFactor = 1, bool usePartial = true)
    {
        if (!infAmmo &&
            ammoType != AmmoType.NONE &&
            CanExpendAmmo(ammoType, ammo, forceFactor, usePartial))
        {
            if (expender != null)
                lastAmmoExpender = expender;
            ExpendAmmo(ammoType, ammo * forceFactor, usePartial);
        }
    }

    /// <summary>
    /// Every actual spend timestamps the type, which restarts its regen delay, and broadcasts the
    /// change.
    /// </summary>
    private void ExpendAmmo(AmmoType at, float a, bool usePartial = true)
    {
        float old = GetAmmo(at);
        SetAmmo(at, old - a);

        AmmoRegenData ard;
        _ammoRegen.TryGetValue(at, out ard);
        if (ard != null)
            ard.timeLastFired = _time;

        OnUpdateAmmo(at, old, GetAmmo(at), MaxAmmo(at));
    }

    /// <summary>
    /// Infinite ammo or a null spec always passes. Otherwise the spec's own factor is combined with
    /// forceFactor.
    /// </summary>
    public override bool CanExpendAmmo(AmmoData ammoData, float forceFactor = 1)
    {
        if (infAmmo ||
            ammoData.ammoSpec == null)
            return true;
        else
            return CanExpendAmmo(ammoData.ammoSpec, forceFactor * ammoData.factor, ammoData.usePartial);
    }

    /// <summary>
    /// Every entry must pass. A null spec passes.
    /// </summary>
    public override bool CanExpendAmmo(Dictionary<AmmoType, float> ammoSpec, float forceFactor = 1, bool usePartial = false)
    {
        if (ammoSpec != null)
        {
            foreach (KeyValuePair<AmmoType, float> pair in ammoSpec)
                if (!CanExpendAmmo(pair.Key, pair.Value, forceFactor, usePartial))
                    return false;
        }
        return true;
    }

    /// <summary>
    /// With usePartial, any positive stock is enough, and SetAmmo later clamps the stock at 0.
    /// Without it, the full ammo × forceFactor must be in stock.
    /// </summary>
    public override bool CanExpendAmmo(AmmoType ammoType, float ammo, float forceFactor = 1, bool usePartial = false)
    {
        if (infAmmo)
            return true;
        else if (ammoType == AmmoType.NONE)
            return false;
        else
        {
            float am = GetAmmo(ammoType);
            if (am <= 0)
                return false;
            else if (usePartial)
                return true;
            else
                return am >= ammo * forceFactor;
        }
    }

    /// <summary>
    /// Nanites and types with no stock or no base cap always accept. Otherwise the check counts
    /// reservations. With delayed set, a successful check also reserves ammoToAdd.
    /// </summary>
    public override bool CanAddAmmo(AmmoType ammoType, float ammoToAdd,
        bool usePartial = true, bool delayed = false)
    {
        if (ammoType == AmmoType.NANITES)
            return true;
        else if (__ammo.ContainsKey(ammoType) && baseMaxAmmo.ContainsKey(ammoType))
        {
            if (usePartial)
            {
                // Partial pickups only need room for one more unit. For example, 99.2 in stock
                // with max 100 gives ceil 100 < floor 100, which is false.
                bool can = Mathf.Ceil(GetAmmo(ammoType) + delayedAmmo[ammoType])
                    < Mathf.Floor(MaxAmmo(ammoType));
                if (can && delayed)
                    delayedAmmo[ammoType] += ammoToAdd;
                return can;
            }
            else
            {
                // Whole pickups need the full amount to fit. For example, max 200, stock 150 and
                // 30 reserved leave 20, so 25 is refused.
                bool can = Mathf.Floor(MaxAmmo(ammoType) -
                    (GetAmmo(ammoType) + delayedAmmo[ammoType])) >= ammoToAdd;
                if (can && delayed)
                    delayedAmmo[ammoType] += ammoToAdd;
                return can;
            }
        }
        else
            return true;
    }

    /// <summary>
    /// Refuses only at full health. The amount itself isn't checked, but with delayed set, hp is
    /// still reserved in _delayedHealth.
    /// </summary>
    public override bool CanAddHealth(float hp, bool delayed = false)
    {
        bool can = maxHealth > health;
        if (can && delayed)
            _delayedHealth += hp;
        return can;
    }

    /// <summary>
    /// Boost cost is per second. For example, cost 10 at dT 0.02 needs 0.2 energy. A cost of 0 or
    /// infinite ammo always passes.
    /// </summary>
    public override bool CanBoost(float boostCost, float dT)
    {
        if (infAmmo || boostCost == 0)
            return true;
        return GetAmmo(AmmoType.ENERGY) >= boostCost * dT;
    }

    #region Perks
    /// <summary>
    /// Also sorts the perk into the fire and hit lists according to its flags, records its ID, and
    /// announces it on onPerkAdded.
    /// </summary>
    public override void RegisterPerk(IPerk perk)
    {
        base.RegisterPerk(perk);
        _perks.Add(perk);
        if (perk.modifyPrjFire)
            _prjFirePerks.Add(perk);
        if (perk.modifyPrjHit)
            _prjHitPerks.Add(perk);
        _perkIDs.Add(perk.perkID);
        onPerkAdded.Dispatch(perk);
    }
    #endregion

    #region Stat Factors
    /// <summary>
    /// An unknown stat is stored as 1 on first read. Reading a stat clears its dirty flag and
    /// lowers the count, so each change is reported dirty until the next read.
    /// </summary>
    public override float GetFactor(ModuleFactor stat)
    {
        float f;
        if (playerFactors.TryGetValue(stat, out f))
        {
            if (playerFactorsDirty[stat])
            {
                numPlayerFactorsDirty--;
                playerFactorsDirty[stat] = false;
            }
            return f;
        }
        f = 1f;
        playerFactors.Add(stat, f);
        if (playerFactorsDirty[stat])
        {
            numPlayerFactorsDirty--;
            playerFactorsDirty[stat] = false;
        }
        return f;
    }

    /// <summary>
    /// Same read-and-clear pattern as GetFactor, with 0 as the default for additive buffs.
    /// </summary>
    public override float GetBuff(DamageType stat)
    {
        float f;
        if (playerBuffs.TryGetValue(stat, out f))
        {
            if (playerBuffsDirty[stat])
            {
                numPlayerBuffsDirty--;
                playerBuffsDirty[stat] = false;
            }
            return f;
        }
        f = 0;
        playerBuffs.Add(stat, f);
        if (playerBuffsDirty[stat])
        {
            numPlayerBuffsDirty--;
            playerBuffsDirty[stat] = false;
        }
        return f;
    }

    /// <summary>
    /// Same read-and-clear pattern as GetBuff, for resistances.
    /// </summary>
    public override float GetResist(DamageType stat)
    {
        float f;
        if (playerResists.TryGetValue(stat, out f))
        {
            if (playerResistsDirty[stat])
            {
                numPlayerResistsDirty--;
                playerResistsDirty[stat] = false;
            }
            return f;
        }
        f = 0;
        playerResists.Add(stat, f);
        if (playerResistsDirty[stat])
        {
            numPlayerResistsDirty--;
            playerResistsDirty[stat] = false;
        }
        return f;
    }

    /// <summary>
    /// Multiplies the stat by val. With dur &gt; 0, a timer undoes it later. Each call marks the
    /// stat dirty and raises the count.
    /// </summary>
    public override void SetFactor(ModuleFactor stat, float val, float dur = -1)
    {
        SetMultFactor(playerFactors, stat, val, dur, playerStatTimers);
        playerFactorsDirty[stat] = true;
        numPlayerFactorsDirty++;
    }

    /// <summary>
    /// Adds val to the damage type's buff, with an optional timed reversal.
    /// </summary>
    public override void SetBuff(DamageType damageType, float val, float dur = -1)
    {
        SetAddFactor(playerBuffs, damageType, val, dur, playerBuffTimers);
        playerBuffsDirty[damageType] = true;
        numPlayerBuffsDirty++;
    }

    /// <summary>
    /// Adds val to the damage type's resistance, with an optional timed reversal.
    /// </summary>
    public override void SetResistance(DamageType damageType, float val, float dur = -1)
    {
        SetAddFactor(playerResists, damageType, val, dur, playerResistTimers);
        playerResistsDirty[damageType] = true;
        numPlayerResistsDirty++;
    }

    /// <summary>
    /// Shared helper for multiplicative tables: starts at 1 and multiplies in val. A timer is added
    /// only when there is a positive duration and a timer table.
    /// </summary>
    private void SetMultFactor<T>(Dictionary<T,float> factors, T factor, float val,
        float dur = -1, Dictionary<T, List<StatTime>> timers = null)
    {
        if (!factors.ContainsKey(factor))
            factors.Add(factor, 1f);

        factors[factor] *= val;

        if (dur > 0 && timers != null)
        {
            if (dur > 0 && timers != null)
                SetFactorTimer(factor, val, dur, timers);
        }
    }

    /// <summary>
    /// Additive counterpart: starts at 0 and adds val.
    /// </summary>
    private void SetAddFactor<T>(Dictionary<T, float> factors, T factor, float val,
        float dur = -1, Dictionary<T, List<StatTime>> timers = null)
    {
        if (!factors.ContainsKey(factor))
            factors.Add(factor, 0f);

        factors[factor] += val;

        if (dur > 0 && timers != null)
            SetFactorTimer(factor, val, dur, timers);
    }

    /// <summary>
    /// Stacks any number of timers per key, so each timed change expires and is undone on its own.
    /// </summary>
    private void SetFactorTimer<T>(T factor, float val, float dur,
        Dictionary<T, List<StatTime>> timers)
    {
        if (!timers.ContainsKey(factor))
            timers.Add(factor, new List<StatTime>());

        timers[factor].Add(new StatTime()
        {
            dur = dur,
            val = val
        });
    }

    /// <summary>
    /// True only while at least one stat of this kind is dirty and this particular stat is flagged.
    /// </summary>
    public override bool IsStatDirty(ModuleFactor stat)
    {
        return IsDirty(numPlayerFactorsDirty) && playerFactorsDirty[stat];
    }

    public override bool IsBuffDirty(DamageType damageType)
    {
        return IsDirty(numPlayerBuffsDirty) && playerBuffsDirty[damageType];
    }

    public override bool IsResistDirty(DamageType damageType)
    {
        return IsDirty(numPlayerResistsDirty) && playerResistsDirty[damageType];
    }

    /// <summary>
    /// A negative count means more flags were cleared than set, which is treated as an error.
    /// </summary>
    private bool IsDirty(int numDirty)
    {
        if (numDirty > 0)
            return true;
        else if (numDirty < 0)
            throw new UnityException("Factor dirty flag out of range");
        else
            return false;
    }
    #endregion

    /// <summary>
    /// Chains the fire perks in registration order. Each perk receives the list returned by the one
    /// before it.
    /// </summary>
    public override List<Projectile_View> ModifyPrjFire(List<Projectile_View> prj, ProjectileData data, float dT)
    {
        foreach (IPerk perk in _prjFirePerks)
            prj = perk.ModifyPrjFire(prj, data, dT);
        return prj;
    }

    /// <summary>
    /// Chains the hit perks the same way.
    /// </summary>
    public override List<Projectile_View> ModifyPrjHit(List<Projectile_View> prj, ProjectileData data, float dT)
    {
        foreach (IPerk perk in _prjHitPerks)
            prj = perk.ModifyPrjHit(prj, data, dT);
        return prj;
    }
}
