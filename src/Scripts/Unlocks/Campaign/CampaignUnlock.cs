/*
 * Defines a campaign unlock record filled from JSON through private setters. Its mode, preceding
 * mode and win count are what CampaignUnlockMgr checks before it offers the unlock.
 */
using System;
using Newtonsoft.Json;

public class CampaignUnlock : ICampaignUnlock {
    [JsonProperty]
    public string name { get; private set; }
    [JsonProperty]
    public string guid { get; private set; }
    [JsonProperty]
    public int tier { get; private set; }
    [JsonProperty]
    public bool noLock { get; private set; }
    public UnlockCat unlockCat { get { return ( UnlockCat.CAMPAIGN ); } }

    [JsonIgnore]
    public bool rex { get { return ( true ); } }

    [JsonProperty]
    public string path { get; private set; }

    [JsonProperty]
    public GameMode mode { get; private set; }

    [JsonProperty]
    public GameMode prevMode { get; private set; }

    [JsonProperty]
    public int winsToUnlock { get; private set; }

    /// <summary>
    /// Assigns a fresh GUID only when none is set, and returns true only in that case.
    /// </summary>
    public bool SetGuid() {
        if ( guid == null || String.Compare( guid, String.Empty ) == 0 ) {
            guid = Guid.NewGuid().ToString();
            return ( true );
        }
        return ( false );
    }
}
