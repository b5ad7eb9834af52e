/*
 * Declares the contracts for game-wide services: achievements, an action queue advanced by
 * Update(dT), actor spawning and persistence, audio preferences, crafting blueprints, camera
 * effects and control, and campaign unlocks. Actor state moves as JSON strings. An IActor_Mediator
 * turns JSON into an IActor_Model, loads it or clones a model, and serializes itself back through
 * an IActorManager with a SaveMode. The manager registers and unregisters mediators and exposes
 * its actor list only as a read-only collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public interface IAchievementMgr
{
    void SetAchievement(string cheevo);
}

public interface IActionQ
{
    void Update(float dT);
    void PushFront(IQAction qa);
    void PushBack(IQAction qa);
    /// <summary>
    /// The two Insert methods place newAction relative to an existing marker action instead of at
    /// either end of the queue.
    /// </summary>
    void InsertAhead(IQAction marker, IQAction newAction);
    void InsertBehind(IQAction marker, IQAction newAction);
    bool isEmpty { get; }
}

public interface IActorManager : IUnlockablesMgr
{
    GameObject Spawn(string actorName);
    void RegisterActor(IActor_Mediator med);
    void UnregisterActor(IActor_Mediator med);
    void SerializeModel(string json, int id, SaveMode mode);
    /// <summary>
    /// A ReadOnlyCollection lets callers read the actor list but not add to it or remove from it.
    /// </summary>
    ReadOnlyCollection<ActorMeta> actors { get; }
}

public interface IActor_Mediator
{
    int id { get; set; }
    string actorName { get; }
    PlayerID playerID { get; set; }
    GameObject gameObject { get; }
    IActor_Model DeserializeModel(string json);
    void LoadModel(string json);
    void CloneModel(IActor_Model m);
    void SerializeModel(IActorManager manager, SaveMode mode);
}

public interface IActor_Model
{
    PlayerID playerID { get; set; }
    string name { get; set; }
    IActor_Model Copy();
}

public interface IActor_View
{
    PlayerID playerID { get; set; }
    string json { get; set; }
}

public interface IAudioPrefsService
{
    AudioPrefs prefs { get; set; }
    void SavePrefs();
}

public interface IBlueprint : IUnlockable
{
    ReadOnlyCollection<string> parts { get; }
    string resultName { get; }
    ModuleType resultType { get; }
    /// <summary>
    /// Takes the ingredients as a list of name strings, matching the string list in parts.
    /// </summary>
    bool CheckParts(List<string> ingredients);
}

public interface IBlueprintManager : IUnlockablesMgr
{
    List<IBlueprint> GetBlueprints(IModule_Mediator mod);
    float GetCraftCost(ModuleType mt, int tier);
}

public interface ICamFX
{
    void PreRender(Camera[] cams);
    void RemoveCamera(Camera cam);
}

public interface ICameraController
{
    GameObject gameObject { get; }
    Camera camGuiMono { get; }
    Camera camGuiStereo { get; }
    Vector3 fwd { get; }
    Vector3 pos { get; }
    float dot { get; }
    void SetupChassis(IChassis_Model model, IInventory inv);
    void SetBiome(Biome b);
    void Shake(float amp, float dur, ShakeType st);
    void Glitch(float amp, float time);
    void AddPersistentShake(float amp, ShakeType st);
    void FadeOutFX();
    void RegisterCamera(Camera c);
    void UnregisterCamera(Camera c);
}

public interface ICampaignUnlock : IUnlockable
{
    string path { get; }
    GameMode mode { get; }
    GameMode prevMode { get; }
    int winsToUnlock { get; }
}

/// <summary>
/// IUnlockablesMgr is inherited twice, directly and through IActorManager; C# merges the two, so
/// one implementation satisfies both.
/// </summary>
public interface IChassisManager : IUnlockablesMgr, IActorManager
{
    ChassisType chassisType { get; }
}
