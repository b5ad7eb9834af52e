/*
 * Defines a codex entry deserialized from JSON. It has a visibility flag, a codex category, a
 * module type and a kill threshold. It always reports the DATA unlock category and is never
 * treated as noLock.
 */
using System;
using Newtonsoft.Json;


public class CodexUnlock : ICodexUnlock {
    [JsonProperty]
    public bool visible { get; private set; }

    [JsonProperty]
    public UnlockCat codexType { get; private set; }

    [JsonProperty]
    public ModuleType moduleType { get; private set; }

    [JsonProperty]
    public int killsToUnlock { get; private set; }

    [JsonProperty]
    public string name { get; private set; }

    [JsonProperty]
    public string guid { get; private set; }

    [JsonProperty]
    public int tier { get; private set; }

    [JsonIgnore]
    public bool noLock { get { return ( false ); } }

    [JsonIgnore]
    public bool rex { get { return ( true ); } }

    [JsonIgnore]
    public UnlockCat unlockCat { get { return ( UnlockCat.DATA ); } }

    /// <summary>
    /// Generates a GUID only when it is null or empty, returning true if one was assigned.
    /// </summary>
    public bool SetGuid() {
        if ( guid == null || String.Compare( guid, String.Empty ) == 0 ) {
            guid = Guid.NewGuid().ToString();
            return ( true );
        }
        return ( false );
    }
}
