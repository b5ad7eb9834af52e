/*
 * View for a player ship. It plays FMOD sound events for equip, dequip, pickup, teleport, damage
 * and death, and it randomises the force used to eject dropped inventory. It also animates two
 * cockpit joysticks: OnThrust and OnTorque set targets, and Update smooths toward them and applies
 * the result on top of the rest rotations captured in Awake. Each frame it also resets the
 * rigidbody's inertia tensor to a fixed value. Most sounds are gated by allowSounds; the damage
 * and death sounds are not.
 */
using FMODUnity;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Player_View : Chassis_View {
    /// <summary>
    /// Serialized so it can be set in the inspector; read and written through playerID.
    /// </summary>
    [SerializeField] private PlayerID     _playerID;

    [Header("Damage Sounds")]
    [EventRef][SerializeField] private string _deathSound;
    [EventRef][SerializeField] private string _hitMetal;
    [EventRef][SerializeField] private string _hitGlass;
    [EventRef][SerializeField] private string _hitDigital;
    [EventRef][SerializeField] private string _stressMetal;
    [EventRef][SerializeField] private string _stressGlass;

    [Header("Equip sounds")]
    [EventRef][SerializeField] private string _equipPrim;
    [EventRef][SerializeField] private string _equipSec;
    [EventRef][SerializeField] private string _equipEngine;
    [EventRef][SerializeField] private string _equipHull;
    [EventRef][SerializeField] private string _dequipPrim;
    [EventRef][SerializeField] private string _dequipSec;
    [EventRef][SerializeField] private string _dequipCore;
    [EventRef][SerializeField] private string _dequipEngine;
    [EventRef][SerializeField] private string _dequipHull;

    [Header("Pickup Sounds")]
    [EventRef][SerializeField] private string _pickupAmmo;
    [EventRef][SerializeField] private string _pickupModule;
    [EventRef][SerializeField] private string _pickupItem;
    [EventRef][SerializeField] private string _pickupNanites;
    [EventRef][SerializeField] private string _pickupKey;
    [EventRef][SerializeField] private string _teleportSound;
    [SerializeField] private GameObject _mapPointer;
    [SerializeField] private bool _invulnerableOnStart;

    [Header("Damage")]
    [SerializeField] private float _healthTotalStressSoundsThresholdFactor = 0.25f;
    [SerializeField] private float _healthRemainingStressSoundsThresholdFactor = 0.25f;
    /// <summary>
    /// Probability, 0 to 1, that a hit plays one of the three hit sounds.
    /// </summary>
    [SerializeField] private float _hitSoundChance = 0.2f;
    /// <summary>
    /// FMOD parameter that receives the damage intensity ratio.
    /// </summary>
    [SerializeField] private string _dmgIntensityParamName = "intensity";

    [Header("Inventory Drop Forces")]
    [SerializeField] private float _dropCone     = 25;  // in degrees from forward, outward
    [SerializeField] private float _dropForceMin = 3000f;  // these ignore DT but it's okay, as we're just positioning in editor so far :P
    [SerializeField] private float _dropForceMax = 5000f;  // these ignore DT but it's okay, as we're just positioning in editor so far :P

    [Header("Animation")]
    [SerializeField] private Transform _joystickLeft;
    [SerializeField] private Transform _joystickRight;
    /// <summary>
    /// Degrees of stick rotation per unit of smoothed input.
    /// </summary>
    [SerializeField] private float _joystickRotScale;
    [SerializeField] private float _joystickSmoothTime;
    /// <summary>
    /// Targets written by OnThrust and OnTorque and approached in Update.
    /// </summary>
    Vector3 _joystickThrustTgt;
    Vector3 _joystickTorqueTgt;

    Vector3 _joystickThrust;
    Vector3 _joystickTorque;
    /// <summary>
    /// SmoothDamp velocity state for each stick; it must persist between frames for the smoothing
    /// to stay continuous.
    /// </summary>
    Vector3 _joystickLeftRotSlew;
    Vector3 _joystickRightRotSlew;
    /// <summary>
    /// Rest rotations captured in Awake; Update multiplies the smoothed offset on top of them.
    /// </summary>
    Quaternion _joystickLeftInitRot;
    Quaternion _joystickRightInitRot;

    [Header("Misc")]
    [Tooltip("Use angle far from useable")]
    [SerializeField] private float _useTargetAngleMin = 15f;
    [Tooltip("Use angle close to useable")]
    [SerializeField] private float _useTargetAngleMax = 75f;

    /// <summary>
    /// Public gate for equip, pickup and teleport sounds; hidden from the inspector.
    /// </summary>
    [HideInInspector] public bool allowSounds;
    protected Rigidbody _rigidbody;

    /// <summary>
    /// Reapplied to the rigidbody every Update.
    /// </summary>
    protected Vector3 tensor = new Vector3(150, 150, 150);

    #region Properties
    public override PlayerID playerID { get { return _playerID; } set { _playerID = value; } }
    /// <summary>
    /// Rotates forward by Euler angles from a random unit direction scaled by a random angle within
    /// plus or minus _dropCone, then scales by a random force between min and max; e.g. a cone of
    /// 25 tilts by up to 25 degrees per axis with a force of 3000 to 5000. If the random direction
    /// is near zero, normalized returns zero and the force goes straight forward.
    /// </summary>
    public override Vector3 dropForce {
        get {
            Vector3 temp = this.transform.forward;

            Quaternion random = Quaternion.Euler((new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized) * (Random.Range(-_dropCone, _dropCone)));
            temp = random * temp;

            temp *= Random.Range(_dropForceMin, _dropForceMax);

            return temp;
        }
    }
    public float useTargetAngleMin { get { return _useTargetAngleMin; } }
    public float useTargetAngleMax { get { return _useTargetAngleMax; } }
    public bool invulnerableOnStart { get { return _invulnerableOnStart; } }
    #endregion

    #region Lifecycle
    /// <summary>
    /// Caches the rigidbody and rest rotations that Update needs, and turns on the map pointer; the
    /// joystick transforms and pointer must be assigned in the inspector.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        _rigidbody = GetComponent<Rigidbody>();
        _mapPointer.SetActive(true);

        _joystickLeftInitRot = _joystickLeft.localRotation;
        _joystickRightInitRot = _joystickRight.localRotation;
    }

    private void Update() {
        // Overwrites the inertia tensor every frame, so it stays at tensor even if the physics
        // engine recomputes it.
        _rigidbody.inertiaTensor = tensor;

        // The left stick follows thrust and the right stick follows torque, each with its own
        // SmoothDamp velocity.
        _joystickThrust = Vector3.SmoothDamp(_joystickThrust, _joystickThrustTgt, ref _joystickLeftRotSlew, _joystickSmoothTime);
        _joystickLeft.localRotation = _joystickLeftInitRot * Quaternion.Euler(_joystickRotScale * _joystickThrust);

        _joystickTorque = Vector3.SmoothDamp(_joystickTorque, _joystickTorqueTgt, ref _joystickRightRotSlew, _joystickSmoothTime);
        _joystickRight.localRotation = _joystickRightInitRot * Quaternion.Euler(_joystickRotScale * _joystickTorque);
    }
    #endregion

    #region ISoundable
    /// <summary>
    /// Equip and dequip sounds are skipped when triggered by a hull equip, except the hull's own
    /// sounds, which only check allowSounds.
    /// </summary>
    public void OnEquipPrimary(IModule_Mediator mod, int slot, bool hullEquipping = false) {
        if (!hullEquipping && allowSounds) {
            Sound.PlayLocal(_equipPrim, transform, null, 0f);
        }
    }
    public void OnEquipSecondary(IModule_Mediator mod, int slot, bool hullEquipping = false) {
        if (!hullEquipping && allowSounds) {
            Sound.PlayLocal(_equipSec, transform, null, 0f);
        }
    }
    public void OnEquipEngine(IModule_Mediator mod, int slot, bool hullEquipping = false) {
        if (!hullEquipping && allowSounds) {
            Sound.PlayLocal(_equipEngine, transform, null, 0f);
        }
    }
    public void OnEquipHull(IModule_Mediator mod, int slot, bool hullEquipping = false) {
        if (allowSounds) {
            Sound.PlayLocal(_equipHull, transform, null, 0f);
        }
    }
    public void OnDequipPrimary(IModule_Mediator mod, int slot, bool hullEquipping = false) {
        if (!hullEquipping && allowSounds) {
            Sound.PlayLocal(_dequipPrim, transform, null, 0f);
        }
    }
    public void OnDequipSecondary(IModule_Mediator mod, int slot, bool hullEquipping = false) {
        if (!hullEquipping && allowSounds) {
            Sound.PlayLocal(_dequipSec, transform, null, 0f);
        }
    }
    public void OnDequipEngine(IModule_Mediator mod, int slot, bool hullEquipping = false) {
        if (!hullEquipping && allowSounds) {
            Sound.PlayLocal(_dequipEngine, transform, null, 0f);
        }
    }
    public void OnDequipHull(IModule_Mediator mod, int slot, bool hullEquipping = false) {
        if (allowSounds) {
            Sound.PlayLocal(_dequipHull, transform, null, 0f);
        }
    }
    #endregion

    #region Input/Output
    public void OnThrust(Vector3 thrust) {
        // Forward thrust tilts the stick about X and strafe turns it about Y; e.g. thrust
        // (0.5,0,1) targets (1,0.5,0) before scaling.
        _joystickThrustTgt = new Vector3(thrust.z, thrust.x, 0);
    }
    public void OnTorque(Vector3 torque) {
        // Roll is dropped, so the right stick only pitches and yaws.
        torque.z = 0;
        _joystickTorqueTgt = torque;
    }
    #endregion

    #region Inventory
    public void OnPickupModule() {
        if (allowSounds) {
            Sound.PlayLocal(_pickupModule, transform, null, 0f);
        }
    }
    public void OnPickupItem() {
        if (allowSounds) {
            Sound.PlayLocal(_pickupItem, transform, null, 0f);
        }
    }
    public void OnPickupAmmo(AmmoType aT, float ammo) {
        if (allowSounds) {
            // Nanites use their own pickup sound; every other ammo type shares one.
            if (aT != AmmoType.NANITES) {
                Sound.PlayLocal(_pickupAmmo, transform, null, 0f);
            } else {
                Sound.PlayLocal(_pickupNanites, transform, null, 0f);
            }
        }
    }
    public void OnPickupKey(DoorKey key) {
        if (allowSounds) {
            Sound.PlayLocal(_pickupKey, transform, null, 0f);
        }
    }
    public void OnSwitchPrimary() {
    }
    public void OnSwitchSecondary() {
    }
    public void OnSwitchItem() {
    }
    public void OnTeleport() {
        if (allowSounds) {
            Sound.PlayLocal(_teleportSound, transform, null, 0f);
        }
    }
    #endregion

    #region Damage
    /// <summary>
    /// A hit sound plays with _hitSoundChance; the integer Random.Range excludes its max, so each
    /// of the three sounds has equal odds, with intensity equal to damage over max health.
    /// </summary>
    public void OnDamaged(DamageEvent de) {
        if (Random.Range(0f, 1f) < _hitSoundChance) {
            switch (Random.Range(0, 3)) {
                case 0:
                    Sound.PlayLocal(_hitMetal, transform, _dmgIntensityParamName, de.damage / de.maxHealth);
                    break;
                case 1:
                    Sound.PlayLocal(_hitGlass, transform, _dmgIntensityParamName, de.damage / de.maxHealth);
                    break;
                case 2:
                    Sound.PlayLocal(_hitDigital, transform, _dmgIntensityParamName, de.damage / de.maxHealth);
                    break;
            }
        }

        // Stress plays when health falls to a quarter of max or less and the hit took at least a
        // quarter of pre-hit health. Example: max 100, prior health 40, damage 15 gives new health
        // 25 (25 <= 25) and 15 >= 10, so it plays at intensity 15/40.
        float threshTotal = de.maxHealth * _healthTotalStressSoundsThresholdFactor,
            threshRemaining = (de.newHealth + de.damage) * _healthRemainingStressSoundsThresholdFactor;
        if (de.newHealth <= threshTotal && de.damage >= threshRemaining) {
            // Integer range 0..1, so metal and glass stress sounds are equally likely.
            switch (Random.Range(0, 2)) {
                case 0:
                    Sound.PlayLocal(_stressMetal, transform, _dmgIntensityParamName, de.damage / (de.newHealth + de.damage));
                    break;
                case 1:
                    Sound.PlayLocal(_stressGlass, transform, _dmgIntensityParamName, de.damage / (de.newHealth + de.damage));
                    break;
            }
        }
    }
    public void OnDie() {
        // Plays regardless of allowSounds.
        Sound.PlayLocal(_deathSound, transform, null, 0f);
    }
    #endregion
}
