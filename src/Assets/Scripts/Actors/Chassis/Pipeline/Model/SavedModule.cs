using System.Collections.Generic;

// The saved record of one module of a chassis: its rolled factors, type, name and equip slot (-1: not equipped).
[System.Serializable]
public class SavedModule
{
    public Dictionary<ModuleFactor, ModuleFactorData> factors;
    public ModuleType type;
    public string name;
    public int slot;
}
