/*
 * Loads each named prefab from Resources once, caches it by full path in a static dictionary, and
 * returns a new instance on every Fetch. The most recently awakened component supplies the path
 * prefix, and with none alive the name is used as given.
 */
using UnityEngine;
using System.Collections.Generic;

// Instantiates the generator's named prefabs from Resources/<rootPath><name> (SUBGEN2 adds this component and sets rootPath).
public class Prefabs : MonoBehaviour
{
    public string rootPath = string.Empty;

    private static Prefabs _instance;
    private static readonly Dictionary<string, GameObject> _cache = new Dictionary<string, GameObject>();

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static GameObject Fetch(string name)
    {
        string path = (_instance != null ? _instance.rootPath : string.Empty) + name;
        GameObject prefab;
        // A cached entry that now compares equal to null is loaded again. A failed load is not
        // cached, so the next Fetch for that name tries again.
        if (!_cache.TryGetValue(path, out prefab) || prefab == null)
        {
            prefab = Resources.Load<GameObject>(path);
            if (prefab == null)
            {
                Debug.LogError("Prefabs: no prefab at " + path);
                return null;
            }
            _cache[path] = prefab;
        }
        return (GameObject)Object.Instantiate(prefab);
    }
}
