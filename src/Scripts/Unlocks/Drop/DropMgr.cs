/*
 * Rolls named drop pools loaded from the Drops resource and turns the results into spawned
 * objects. Each rolled entry is handed to the spawner bound for its drop type. SUBPOOL entries are
 * expanded instead by rolling the pool they name. The pool's roll is shaped by the injected
 * flatness setting.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using strange.extensions.injector.api;

public class DropMgr : PoolMgrBase<DropPool, DropData, DropPool.DropType>, IDropMgr {
    protected override string RESOURCES_PATH { get { return ( "Data/Drops" ); } }

    [Inject]
    public IInjectionBinder injectionBinder {
        // On injection, resolves one spawner per drop type from the binder, using the type as the
        // binding name. SUBPOOL is skipped because it never reaches a spawner.
        set {
            _spawners = new Dictionary<DropPool.DropType, IDropSpawner>();
            foreach( DropPool.DropType dt in Enum.GetValues( typeof( DropPool.DropType ) ) ) {
                if( dt == DropPool.DropType.SUBPOOL ) {
                    continue;
                };
                _spawners.Add( dt, value.GetInstance<IDropSpawner>( dt ) );
            }
        }
    }

    [Inject( SWorld.fDROP_FLATNESS )]
    public ISetting<float> _levelFlatness { get; set; }

    private Dictionary<DropPool.DropType, IDropSpawner> _spawners;

    /// <summary>
    /// SUBPOOL, NANITES, AMMO and HP entries are always kept; any other type stays only if its
    /// module GUID is unlocked.
    /// </summary>
    protected override bool IsLocked( DropData td ) {
        return ( td.type != DropPool.DropType.SUBPOOL && td.type != DropPool.DropType.NANITES && td.type != DropPool.DropType.AMMO && td.type != DropPool.DropType.HP && !unlockMgr.IsUnlocked( UnlockCat.MODULE, td.guid ) );
    }

    public List<GameObject> Drop( DropPoolName pool ) {
        // Pools are keyed by the enum's integer value as a string, so a value of 2 looks up pool
        // "2".
        string temp = ( (int)pool ).ToString();
        return ( Drop( temp ) );
    }

    private List<GameObject> Drop( string pool ) {
        List<GameObject> drops = new List<GameObject>();
        List<DropData> rolled = _pools[ pool ].Roll( _levelFlatness.val );
        foreach( DropData dat in rolled ) {
            if( dat.type == DropPool.DropType.SUBPOOL ) {
                // A subpool entry's name is used as the key of the next pool to roll, and its
                // results are merged in.
                var vals = Drop( dat.name );
                foreach( GameObject g in vals ) {
                    drops.Add( g );
                }
                continue;
            }
            
            var newDrops = _spawners[ dat.type ].Drop( dat.name, dat.num );
            foreach( var g in newDrops ) {
                drops.Add( g );
            }
        }
        return ( drops );
    }
}
