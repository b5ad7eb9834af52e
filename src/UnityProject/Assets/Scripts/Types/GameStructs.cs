/*
 * Plain value structs shared between systems. ActorTags and BuffData carry [Serializable], so
 * Unity can store them in serialized fields. AmmoEvent and FloatEvent carry old, new and maximum
 * values for a change. The other structs group references, such as a blueprint with its buttons.
 */
using System.Collections.Generic;

[System.Serializable]
public struct ActorTags
{
    public TagDifficulty[] difficulties;
    public TagBiome[] biomes;
    public TagSpeed[] speeds;
    public TagOffense[] weapons;
    public TagDefense[] defenses;
    public DamageType[] damageTypes;
}

public struct AmmoEvent
{
    public AmmoType ammoType;
    public float oldAmmo;
    public float newAmmo;
    public float maxAmmo;
    public bool autoRegen;
}

public struct BlueprintButtonsRelationship
{
    public IBlueprint blueprint;
    /// <summary>
    /// A List is a reference, so copies of this struct share one button list.
    /// </summary>
    public List<CraftingItemBtn> btns;
}

[System.Serializable]
public struct BuffData
{
    public float baseVal;
    public float range;
    public float factor;
    public float weight;
}

public struct FactorInfo
{
    public ModuleFactor factorType;
    public float factor;
    public float val;
}

public struct FloatEvent
{
    public float oldValue;
    public float newValue;
    public float maxValue;
}

public struct HardpointSetupList
{
    public HardpointSwitch engine;
    public HardpointSwitch primaries;
    public HardpointSwitch secondaries;
}
