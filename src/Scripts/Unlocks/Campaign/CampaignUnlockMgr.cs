/*
 * Loads campaign unlocks from the CampaignUnlocks resource and decides which locked ones are now
 * earned. A campaign qualifies when some unlocked campaign has the mode named as its preceding
 * mode. The stats must also record at least winsToUnlock runs won in that preceding mode. The
 * explicit interface members forward to the base class lookups.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public class CampaignUnlockMgr : NonActorUnlockMgrBase<CampaignUnlock>, ICampaignUnlockMgr, IUnlockablesMgr {
    protected override string resourcesJsonPath { get { return ( "Data/Campaigns/CampaignUnlocks" ); } }

    public override ReadOnlyCollection<IUnlockable> EvalMiscUnlocks( Dictionary<StatName, StatNameData> stats ) {
        List<IUnlockable> diff = new List<IUnlockable>();

        StatNameData nameData;
        StatCatData catData;
        // Without a RUNS_WON stat that has a MODE category, nothing is evaluated and an empty
        // collection is returned.
        if ( stats.TryGetValue( StatName.RUNS_WON, out nameData ) && nameData.cats.TryGetValue( StatCat.MODE, out catData ) ) {
            for ( int iter = 0; iter < unlockables.Count; iter++ ) {
                IUnlockable unlock = unlockables[ iter ];
                ICampaignUnlock temp = unlock as ICampaignUnlock;
                if ( mgr.IsUnlocked( UnlockCat.CAMPAIGN, temp.guid ) ) { //  We have it already
                    continue;
                }

                //  The campaign of the preceding mode has to be unlocked first
                bool prevUnlocked = false;
                // Scans every unlockable for each candidate, checking whether any campaign with
                // the preceding mode is already unlocked.
                for ( int iter2 = 0; iter2 < unlockables.Count; iter2++ ) {
                    if ( ( unlockables[ iter2 ] as ICampaignUnlock ).mode == temp.prevMode && mgr.IsUnlocked( UnlockCat.CAMPAIGN, unlockables[ iter2 ].guid ) ) {
                        prevUnlocked = true;
                        break;
                    }
                }
                if ( !prevUnlocked ) {
                    continue;
                }

                //  Enough wins in the preceding mode
                StatData statData;
                // Win tags are keyed by the preceding mode's enum name; with winsToUnlock 3, a
                // total of exactly 3 qualifies.
                if ( catData.tags.TryGetValue( temp.prevMode.ToString(), out statData ) && statData.total >= temp.winsToUnlock ) {
                    diff.Add( unlock );
                }
            }
        }

        return ( diff.AsReadOnly() );
    }

    IUnlockable IUnlockablesMgr.GetUnlockable( string guid ) {
        return ( GetUnlockable( guid ) );
    }

    ReadOnlyCollection<IUnlockable> IUnlockablesMgr.unlockables { get { return ( unlockables ); } }
}
