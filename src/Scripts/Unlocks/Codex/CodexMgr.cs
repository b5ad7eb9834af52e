/*
 * Manages codex entries loaded from the Codex resource. It indexes them by name, by visibility and
 * by codex category. It spawns the object an entry describes through the chassis, perk or module
 * manager that matches its category. It also reports which visible entries have reached their kill
 * threshold. Lookups by GUID go through the base class's lazily built index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using strange.extensions.injector.api;

public class CodexMgr : NonActorUnlockMgrBase<CodexUnlock>, ICodexMgr {
    /// <summary>
    /// Only visible entries are checked for kill-based unlocks.
    /// </summary>
    private List<ICodexUnlock> _dataVis = new List<ICodexUnlock>();
    private Dictionary<string, ICodexUnlock> _dataByName = new Dictionary<string, ICodexUnlock>();
    /// <summary>
    /// Entries grouped by their codexType, so a category appears here only if at least one entry
    /// uses it.
    /// </summary>
    private Dictionary<UnlockCat, List<ICodexUnlock>> _dataByCat = new Dictionary<UnlockCat, List<ICodexUnlock>>();

    [Inject( ChassisType.SHIP )]
    public IChassisManager _shipMgr { get; set; }

    [Inject( ChassisType.GROUND )]
    public IChassisManager _groundMgr { get; set; }

    [Inject( ChassisType.TURRET )]
    public IChassisManager _turretMgr { get; set; }

    [Inject]
    public IPerkMgr _perkMgr { get; set; }

    [Inject]
    public Dictionary<ModuleType, IModuleManager> _moduleMgrs { get; set; }

    protected override string resourcesJsonPath { get { return ( "Data/Codex" ); } }

    /// <summary>
    /// Runs once when the base class first deserializes the data; a duplicate name makes the Add
    /// throw.
    /// </summary>
    protected override void OnInit( List<CodexUnlock> raw ) {
        //  Create all the deets
        foreach ( var d in raw ) {
            _dataByName.Add( d.name, d );
            if ( d.visible ) {
                _dataVis.Add( d );
            }
        }

        //  Sort out the Unlocks by category
        foreach ( var d in raw ) {
            List<ICodexUnlock> temp;
            if ( _dataByCat.TryGetValue( d.codexType, out temp ) ) {
                temp.Add( d );
            }
            else {
                _dataByCat.Add( d.codexType, new List<ICodexUnlock>() { d } );
            }
        }
    }

    /// <summary>
    /// Uses the dictionary indexer, so an unknown GUID throws instead of returning false.
    /// </summary>
    public bool IsVisible( string guid ) {
        return ( (ICodexUnlock)unlockablesByGuid[ guid ] ).visible;
    }

    //  Spawn the appropriate... OBJECT
    public GameObject Spawn( string guid ) {
        ICodexUnlock temp = (ICodexUnlock)unlockablesByGuid[ guid ];
        switch ( temp.codexType ) {
            // Ground and turret managers are checked by actor name; if neither lists the name, the
            // ship manager is used without a check.
            case UnlockCat.MOB:
                //  CHASSIS, through the manager that lists it
                foreach ( var m in new[] { _groundMgr, _turretMgr } ) {
                    if ( m.actors.Any( a => a.name == temp.name ) ) return m.Spawn( temp.name );
                }
                return _shipMgr.Spawn( temp.name );
            case UnlockCat.PERK:
                //  PERK
                return _perkMgr.Spawn( temp.name );
            case UnlockCat.MODULE:
                //  MODULE
                return _moduleMgrs[ temp.moduleType ].Spawn( temp.name );
            default:
                throw new System.ArgumentOutOfRangeException( "Codex manager only handles MOB, PERK and MODULE unlock types. Given: " + temp.unlockCat.ToString() );

        }
    }

    /// <summary>
    /// Any category with no loaded entries throws, even if it is one of the handled types.
    /// </summary>
    public ReadOnlyCollection<ICodexUnlock> GetUnlockables( UnlockCat cat ) {
        List<ICodexUnlock> temp;
        if ( _dataByCat.TryGetValue( cat, out temp ) ) {
            return ( temp.AsReadOnly() );
        }

        throw new System.ArgumentOutOfRangeException( "Codex manager only handles MOB, PERK and MODULE unlock types. Given: " + cat.ToString() );
    }

    /// <summary>
    /// Requires a KILLS stat with an ENEMY category; otherwise nothing is evaluated and an empty
    /// collection is returned.
    /// </summary>
    public override ReadOnlyCollection<IUnlockable> EvalMiscUnlocks( Dictionary<StatName, StatNameData> stats ) {
        int max = _dataVis.Count;

        List<IUnlockable> diff = new List<IUnlockable>();

        StatNameData nameData;
        StatCatData catData;
        if ( stats.TryGetValue( StatName.KILLS, out nameData ) && nameData.cats.TryGetValue( StatCat.ENEMY, out catData ) ) {
            ICodexUnlock temp;
            for ( int iter = 0; iter < max; iter++ ) {
                temp = _dataVis[ iter ];
                if ( !mgr.IsUnlocked( UnlockCat.DATA, temp.guid ) ) { //  If we don't have it already
                    StatData statData;
                    // Kill tags are keyed by the composite "{name.key}" string, built from the
                    // entry name and the name key. An entry qualifies once its total reaches
                    // killsToUnlock.
                    if ( catData.tags.TryGetValue( LangText.ToCompKey( temp.name, LangObjs.KEY_NAME ), out statData ) && statData.total >= temp.killsToUnlock ) {
                        diff.Add( temp );
                    }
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
