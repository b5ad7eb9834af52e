/*
 * Serializable hull data. It extends the module model with a JSON-stored item-slot count and reads
 * health, capacity and ammo from the module factor lookups. itemSlots adds the chassis' own slots
 * when a chassis model is attached. The invincible flag is runtime-only: it is not serialized, and
 * the copy constructor leaves it false.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ModuleHull_Model : Module_Model, IActor_Model, IModuleHull_Model, IModule_Model
{
    [JsonProperty]
    private int _itemSlots;

    public ModuleHull_Model()
    {
    }

    /// <summary>
    /// Copies only _itemSlots beyond the base data, so copies always start with invincible false.
    /// </summary>
    protected ModuleHull_Model(ModuleHull_Model m)
        : base(m)
    {
        _itemSlots = m._itemSlots;
    }

    public override IActor_Model Copy()
    {
        IActor_Model actor = new ModuleHull_Model(this);
        return actor;
    }

    [JsonIgnore]
    public float maxHealth { get { return GetFactor(ModuleFactor.HEALTH); } }
    [JsonIgnore]
    public float maxHealthFactor { get { return GetPlainFactor(ModuleFactor.HEALTH); } }
    [JsonIgnore]
    public int capacity { get { return Mathf.RoundToInt(GetFactor(ModuleFactor.CAPACITY)); } }
    [JsonIgnore]
    public float capacityFactor { get { return GetPlainFactor(ModuleFactor.CAPACITY); } }
    public int itemSlots { get { return chassisModel != null ? _itemSlots + chassisModel.itemSlots : _itemSlots; } }

    [JsonIgnore]
    public float primAmmo { get { return GetFactor(ModuleFactor.PRIMARY_AMMO); } }
    [JsonIgnore]
    public float secAmmo { get { return GetFactor(ModuleFactor.SECONDARY_AMMO); } }
    [JsonIgnore]
    public float primAmmoFactor { get { return GetPlainFactor(ModuleFactor.PRIMARY_AMMO); } }
    [JsonIgnore]
    public float secAmmoFactor { get { return GetPlainFactor(ModuleFactor.SECONDARY_AMMO); } }

    bool _invincible = false;
    [JsonIgnore]
    public bool invincible
    {
        get { return _invincible; }
        set { _invincible = value; }
    }
}
