/*
 * Base for pool managers that load a JSON list of pools from Resources after construction. Each
 * pool is pruned of entries outside the current difficulty or reported locked by the subclass. The
 * pools are then stored by name.
 */
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.mediation.impl;
using Newtonsoft.Json;

public abstract class PoolMgrBase<TPool, TData, TEnum> where TPool : SL0Pool<TEnum, TData> where TData : SL0PoolData<TEnum> where TEnum : struct {
    protected abstract string RESOURCES_PATH { get; }
    protected Dictionary<string, TPool> _pools = new Dictionary<string, TPool>();

    [Inject]
    public IUnlockMgr unlockMgr { get; set; }

    [Inject]
    public ILevelMgr _levelMgr { get; set; }

    protected abstract bool IsLocked( TData data );

    [PostConstruct]
    public void Init() {
        List<TPool> temp = JsonConvert.DeserializeFile<List<TPool>>( Resources.Load<TextAsset>( RESOURCES_PATH ) );
        foreach ( TPool tp in temp ) {
            List<TData> rem = new List<TData>();
            foreach ( TData td in tp.data ) {
                // A negative bound disables that check; for example, difficulty 3 against a
                // minDifficulty of 5 removes the entry. Removals are applied after the scan
                // because the list cannot change while it is being enumerated.
                if ( ( td.minDifficulty >= 0 && _levelMgr.difficulty < td.minDifficulty ) || ( td.maxDifficulty >= 0 && _levelMgr.difficulty > td.maxDifficulty ) || IsLocked( td ) ) {
                    rem.Add( td );
                }
            }
            foreach ( TData td in rem ) {
                tp.data.Remove( td );
            }
            // A duplicate pool name makes this Add throw.
            _pools.Add( tp.name, tp );
        }
    }
}
