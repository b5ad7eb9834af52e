/*
 * A crafting recipe filled from JSON through private setters and the "parts" list, with the parts
 * exposed read-only. CheckParts matches an ingredient list against the parts as a multiset, and
 * SetGuid assigns an identifier only when there is none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

// A crafting recipe: the modules (by actor name) that combine into the result module.
public class Blueprint : IBlueprint
{
    [JsonProperty]
    public string name { get; private set; }
    [JsonProperty]
    public string guid { get; private set; }
    [JsonProperty]
    public int tier { get; private set; }
    [JsonProperty]
    public bool noLock { get; private set; }
    [JsonProperty]
    public string resultName { get; private set; }
    [JsonProperty]
    public ModuleType resultType { get; private set; }
    [JsonProperty("parts")]
    private List<string> _parts = new List<string>();

    [JsonIgnore]
    public ReadOnlyCollection<string> parts { get { return _parts.AsReadOnly(); } }
    [JsonIgnore]
    public UnlockCat unlockCat { get { return UnlockCat.BLUEPRINT; } }
    [JsonIgnore]
    public bool rex { get { return true; } }

    // The ingredients are exactly the parts, in any order.
    public bool CheckParts(List<string> ingredients)
    {
        if (ingredients == null || ingredients.Count != _parts.Count) return false;
        // Each ingredient removes one matching copy from a working list, so duplicates count.
        // Parts [a, a, b] accept [b, a, a] but reject [a, b, b], because the second b finds
        // nothing left to remove.
        List<string> left = new List<string>(_parts);
        foreach (string i in ingredients)
        {
            if (!left.Remove(i)) return false;
        }
        return true;
    }

    public bool SetGuid()
    {
        if (string.IsNullOrEmpty(guid))
        {
            // Returns true only when a new identifier was generated; an existing one is kept.
            guid = Guid.NewGuid().ToString();
            return true;
        }
        return false;
    }
}
