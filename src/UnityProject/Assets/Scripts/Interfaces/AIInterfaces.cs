/*
 * Sets out the contracts between AI behaviour code and the mob it controls. An IAIDriver gets an
 * IAIInput through SetOutput and drives it with paired start/end calls for two fire channels and
 * boost, plus torque and thrust vectors, each given the frame delta dT. IAIInterface is the larger
 * surface a behaviour reads and writes: setters for thrust, rotation, force, torque and firing,
 * polls for seeing, hearing and proximity, alert and effect hooks, the mob's own health and hit
 * bookkeeping, and read-only snapshots of the player's pose, health and last fire times.
 * IAgentView binds a behaviour agent to one IAIInterface, and IAutoAimer picks target transforms.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IAIDriver
{
    void SetOutput(IAIInput op);
}

/// <summary>
/// Extends IInputReader, so an IAIInput can be passed anywhere an IInputReader is expected.
/// </summary>
public interface IAIInput : IInputReader
{
    void StartFire1(float dT);
    void EndFire1(float dT);
    void StartFire2(float dT);
    void EndFire2(float dT);
    void StartBoost(float dT);
    void EndBoost(float dT);
    void Torque(Vector3 torque, float dT);
    void Thrust(Vector3 thrust, float dT);
}

public interface IAIInterface
{
    string name { get; }

    void Destruct();
    void SetThrustState(Vector3 thrust);
    void RotateState(Vector3 aVel);
    void BoostState(bool on);
    void EnginePauseState(bool on);
    void Fire1State(bool on);
    void Fire1();
    void Fire2State(bool on);
    void Fire2();
    void ForceState(Vector3 force);
    void ForceStateRelative(Vector3 force);
    void TorqueState(Vector3 torque);
    void TorqueStateRelative(Vector3 torque);
    /// <summary>
    /// When the caller omits them, visionAngle and proxRange are passed as -1.
    /// </summary>
    bool PollSeePlayer(float visionRange, float visionAngle = -1, float proxRange = -1);
    bool PollHearPlayer(float sensitivity);
    List<RaycastHit> PollProximitySensor(SensorDensity density, float range);
    void AlertFriends(float range);
    /// <summary>
    /// Same as the range-only overload, with a PlayerID passed along as well.
    /// </summary>
    void AlertFriends(float range, PlayerID pid);
    void PlayAlertSound();
    void PlayFireSound();
    void PlaySpecialSound();
    void PlaySplodeSound();
    void PreFireFX(bool on);
    void PreSpecialFX(bool on);
    void SpawnMinisplosm();
    void ScreenShake(PlayerID pid, float amp, float time, ShakeType channel);
    void AddPersistentShake(PlayerID pid, float amp, ShakeType channel);
    void StartReactorDeathSounds();
    void OnStunned(bool stunned);

    float reactorSpinRate { get; set; }
    Room room { get; }
    float health { get; }
    float maxHealth { get; }
    float maxThrust { get; }
    float maxAVel { get; }
    Vector3 thrustState { get; }
    bool invincible { get; set; }
    Rigidbody rb { get; }
    Transform transform { get; }
    List<IAIInterface> swarm { get; }
    Transform hullMesh { get; }
    Transform weaponMesh { get; }
    Transform specialMesh { get; }
    bool forceDeath { get; }
    List<MobHitData> hits { get; }
    bool hasDied { get; set; }
    bool isDead { get; set; }
    bool hasDestructed { get; }
    bool hasBeenHit { get; set; }
    bool hasBeenHitByPlayer { get; set; }
    bool friendWasHitByPlayer { get; set; }
    PlayerID lastPlayerHitBy { get; }
    PlayerID lastHitBy { get; }
    PlayerID friendLastPlayerHitBy { get; }
    bool isAlert { get; set; }
    int enemiesAlert { get; }
    bool soundEnabled { get; set; }
    bool canSeePlayer { get; }
    bool canHearPlayer { get; }
    List<RaycastHit> proximitySensorHits { get; }
    Vector3 playerPos { get; }
    Vector3 playerVel { get; }
    Vector3 playerAVel { get; }
    Vector3 playerFwd { get; }
    Vector3 playerUp { get; }
    Vector3 playerRight { get; }
    Quaternion playerRot { get; }
    float playerHealth { get; }
    float playerMaxHealth { get; }
    float playerVolume { get; }
    float lastTimePlayerFired1 { get; }
    float lastTimePlayerFired2 { get; }
}

/// <summary>
/// Extends the Behave runtime agent interface; Init gives the agent the IAIInterface it works
/// through.
/// </summary>
public interface IAgentView : Behave.Runtime.IAgent
{
    void Init(IAIInterface aiInterface);
}

public interface IAutoAimer
{
    /// <summary>
    /// The two layer arguments are plain int masks, mode falls back to SHALLOWEST when omitted, and
    /// the result is an array of transforms.
    /// </summary>
    Transform[] AutoAim(Vector3 origin, Vector3 fwd, float distance, float angle, Transform owner, int allLayers, int targetLayers, AutoAimMode mode = AutoAimMode.SHALLOWEST);
}
