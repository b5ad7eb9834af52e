using System.Collections.Generic;
using UnityEngine;

// GameObject.Find with a cache, alive while the level generator holds this component; found objects stay
// findable by name even after they are deactivated.
public class GO : MonoBehaviour
{
    static GO _instance;
    readonly Dictionary<string, GameObject> _cache = new Dictionary<string, GameObject>();

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this) _instance = null;
    }

    public static GameObject Find(string name)
    {
        if (_instance == null) return GameObject.Find(name);
        if (_instance._cache.TryGetValue(name, out GameObject go) && go != null) return go;
        go = GameObject.Find(name);
        if (go != null) _instance._cache[name] = go;
        return go;
    }
}
