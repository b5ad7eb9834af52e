/*
 * Tracks heat for a ship engine module that can boost. Boost adds heat while the module has boost
 * enabled, and Update removes heat at a rate set by the COOLING factor, clamps it, and sets or
 * clears an overheated flag with hysteresis. Thrust, ram damage and cooling values come from
 * module factors inherited from ModuleEngine_Model. Listeners learn of changes through
 * onUpdateHeat, sent on every Update that does work, and through onOverheat. onOverheat is sent
 * with true when heat passes maxHeat and with false once heat drops below the threshold. canBoost
 * stays false for the whole overheated span.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;

[Serializable]
public class ShipEngine_Model : ModuleEngine_Model, IShipEngine_Model {

    #region Progenitor

    /// <summary>
    /// Heat gained per second of boosting; Boost multiplies it by the frame time.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    protected float _heatAdded = 0f;

    [SerializeField]
    [JsonProperty]
    private float _maxRotRate = 3f;

    [SerializeField]
    [JsonProperty]
    private float _rotSlew = 5f;

    /// <summary>
    /// Current heat and its ceiling are not serialized or copied, so a loaded or copied model
    /// starts at zero heat with a ceiling of 1.
    /// </summary>
    private float _heat = 0f;
    private float _maxHeat = 1f;

    /// <summary>
    /// Overheat clears only when heat falls below this value; with the defaults of 0.5 against a
    /// ceiling of 1, the flag cannot flicker at the ceiling.
    /// </summary>
    [JsonProperty]
    [SerializeField]
    private float _heatThreshold = 0.5f;

    public ShipEngine_Model() {}

    // Copy constructor
    protected ShipEngine_Model(ShipEngine_Model m) : base(m) {
        _maxRotRate = m._maxRotRate;
        _rotSlew = m._rotSlew;
        _heatAdded = m._heatAdded;
        _heatThreshold = m._heatThreshold;
        boost = m.boost;
    }

    public override IActor_Model Copy() {
        return new ShipEngine_Model(this);
    }

    [JsonIgnore]
    public float maxThrust {
        // Speed factor scaled by 100; boostThrust scales the BOOST factor the same way.
        get { return GetFactor(ModuleFactor.SPEED) * 100f; }
    }

    [JsonIgnore]
    public float maxThrustFactor {
        get { return GetPlainFactor(ModuleFactor.SPEED); }
    }

    [JsonIgnore]
    public float maxRotRate {
        get { return _maxRotRate; }
    }

    [JsonIgnore]
    public float rotSlew {
        get { return _rotSlew; }
    }

    [JsonProperty]
    public bool boost { get; private set; }

    [JsonIgnore]
    public float boostDamage {
        get { return GetFactor(ModuleFactor.RAM); }
    }

    [JsonIgnore]
    public float boostDamageFactor {
        get { return GetPlainFactor(ModuleFactor.RAM); }
    }

    [JsonIgnore]
    public float boostThrust {
        get { return GetFactor(ModuleFactor.BOOST) * 100; }
    }

    [JsonIgnore]
    public float boostThrustFactor {
        get { return GetPlainFactor(ModuleFactor.BOOST); }
    }

    [JsonIgnore]
    public bool isBoosting { get; set; }

    [JsonIgnore]
    public float heat {
        get { return _heat; }
    }

    [JsonIgnore]
    public float maxHeat {
        get { return _maxHeat; }
    }

    [JsonIgnore]
    public float cooling {
        get { return GetFactor(ModuleFactor.COOLING); }
    }

    [JsonIgnore]
    public float coolTime {
        // Seconds to cool off a full maxHeat; with a cooling factor of 2 that is 0.5.
        get { return 1 / GetFactor(ModuleFactor.COOLING); }
    }

    [JsonIgnore]
    public float coolFactor {
        get { return GetPlainFactor(ModuleFactor.COOLING); }
    }

    [JsonIgnore]
    public bool canBoost {
        get { return boost && !_isOverheated; }
    }

    private bool _isOverheated = false;

    private bool _paused = false;

    [JsonIgnore]
    public bool paused {
        get { return _paused; }
        set { _paused = value; }
    }

    private strange.extensions.signal.impl.Signal<FloatEvent> _onUpdateHeat = new strange.extensions.signal.impl.Signal<FloatEvent>();

    [JsonIgnore]
    public strange.extensions.signal.impl.Signal<FloatEvent> onUpdateHeat {
        get { return _onUpdateHeat; }
    }

    private strange.extensions.signal.impl.Signal<bool> _onOverheat = new strange.extensions.signal.impl.Signal<bool>();

    [JsonIgnore]
    public strange.extensions.signal.impl.Signal<bool> onOverheat {
        get { return _onOverheat; }
    }

    public void Update(float dT) {
        // Nothing happens, not even a heat event, while boost is disabled or heat is exactly zero.
        if (boost && _heat != 0) {
            float oldHeat = _heat;
            if (_heat > 0) {
                // maxHeat / coolTime equals maxHeat * cooling, so with maxHeat 1, cooling 2 and dT
                // 0.1 heat drops by 0.2.
                _heat -= _maxHeat / coolTime * dT;
            }
            // Heat may climb to twice maxHeat, which leaves room above the overheat point.
            _heat = Mathf.Clamp(_heat, 0, _maxHeat * 2);
            if (!_isOverheated && _heat > _maxHeat) {
                _isOverheated = true;
                _onOverheat.Dispatch(true);
            }
            if (_isOverheated && _heat < _heatThreshold) {
                _isOverheated = false;
                _onOverheat.Dispatch(false);
            }
            FloatEvent fe = new FloatEvent();
            fe.oldValue = oldHeat;
            fe.newValue = _heat;
            fe.maxValue = maxHeat;
            _onUpdateHeat.Dispatch(fe);
        }
    }

    [JsonIgnore]
    public bool wasBoosting { get; private set; }

    public void Boost(float dT) {
        if (boost) {
            _heat += _heatAdded * dT;
        }
    }

    #endregion
}
