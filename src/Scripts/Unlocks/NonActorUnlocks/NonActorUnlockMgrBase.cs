/*
 * Base for unlock managers whose data is a JSON list loaded from Resources. The list is read once,
 * on first access to the unlockables, and a subclass hook then runs. The same list is exposed
 * read-only and also indexed by GUID on demand. The unlock manager is resolved from the injection
 * binder when first needed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using strange.extensions.injector.api;
using Newtonsoft.Json;
using strange.framework.api;

public abstract class NonActorUnlockMgrBase<T> where T : IUnlockable {
    private IUnlockMgr _mgr;

    private List<T> _raw;
    private ReadOnlyCollection<IUnlockable> _unlockables;
    private Dictionary<string, IUnlockable> _unlockablesByGuid;

    protected abstract string resourcesJsonPath { get; }

    [Inject]
    public IInjectionBinder injectionBinder { get; set; }

    /// <summary>
    /// Resolved lazily, so the binder must be injected before the first use.
    /// </summary>
    protected IUnlockMgr mgr {
        get {
            if( _mgr == null ) {
                _mgr = injectionBinder.GetInstance<IUnlockMgr>();
            }
            return ( _mgr );
        }
    }

    private string dataTextAssetPath { get { return ( "Assets/Resources/" + resourcesJsonPath ); } }
    private string dataJsonPath { get { return ( dataTextAssetPath + ".json" ); } }

    [Inject]
    public JsonSerializerSettings _jss { get; set; }

    public ReadOnlyCollection<IUnlockable> unlockables {
        get {
            // First access loads the data through Init and caches a read-only copy typed as
            // IUnlockable.
            if( _unlockables == null ) {
                Init();
                var temp = new List<IUnlockable>();
                foreach( T t in _raw ) {
                    temp.Add( t );
                }
                _unlockables = temp.AsReadOnly();
            }
            return ( _unlockables );
        }
    }

    protected Dictionary<string, IUnlockable> unlockablesByGuid {
        get {
            if( _unlockablesByGuid == null ) {
                _unlockablesByGuid = new Dictionary<string, IUnlockable>();
                foreach( IUnlockable t in unlockables ) {
                    // A duplicate GUID in the data makes this Add throw.
                    _unlockablesByGuid.Add( t.guid, t );
                }
            }
            return ( _unlockablesByGuid );
        }
    }

    /// <summary>
    /// Does nothing once data is loaded, so OnInit runs at most once per instance.
    /// </summary>
    protected void Init() {
        if( _raw == null ) {
            _raw = JsonConvert.DeserializeTextAsset<List<T>>( resourcesJsonPath );
            OnInit( _raw );
        }
    }

    protected virtual void OnInit( List<T> raw ) { }

    public IUnlockable GetUnlockable( string guid ) {
        IUnlockable temp;
        if( unlockablesByGuid.TryGetValue( guid, out temp ) ) {
            return ( temp );
        }
        // An unknown GUID raises ArgumentException rather than returning null.
        throw new System.ArgumentException( "Guid " + guid + " does not correspond to an unlockable in category " + UnlockCat.BLUEPRINT.ToString() );
    }

    /// <summary>
    /// The default returns null, not an empty collection; subclasses that evaluate unlocks override
    /// it.
    /// </summary>
    public virtual ReadOnlyCollection<IUnlockable> EvalMiscUnlocks( Dictionary<StatName, StatNameData> stats ) {
        return ( null );
    }
}
