/*
 * Spawns a random number of _fxPrefab from the pool at this transform on start; Go repeats it.
 */
using UnityEngine;

public class SpawnFXOnStart : MonoBehaviour {
    [SerializeField] GameObject _fxPrefab;
    [SerializeField] int _min, _max;

    void Start() {
        Go();
    }

    public void Go() {
        for(int i = 0; i < UnityEngine.Random.Range(_min, _max+1); i++) {
            PoolablePrefab.Get(_fxPrefab, transform.position, transform.rotation);
        }
    }
}
