/*
 * Spawns clone and clones from the pool either on destroy or on disable, as _onDisable chooses,
 * optionally after a random number of waits.
 */
using System.Collections;
using UnityEngine;
public class SpawnOnDestroy : ActionOnDestroy
{
    [SerializeField] bool _onDisable;
	public GameObject clone;
    public GameObject[] clones;
    [SerializeField]
    [Range(0, 10)]
    int minFramesToWait;
    [Range(0, 10)]
    [SerializeField]
    int maxFramesToWait;
    /// <summary>
    /// Only one of the two hooks acts, so the other hook does neither the base call nor the spawn.
    /// </summary>
    protected override void DoOnDestroy()
    {
        if (!_onDisable)
        {
            base.DoOnDestroy();
            Spawn();
        }
    }
    protected override void DoOnDisable()
    {
        if (_onDisable)
        {
            base.DoOnDisable();
            Spawn();
        }
    }
    void Spawn()
    {
        // Unity's int Random.Range excludes the max, so min 2 and max 5 give 2, 3 or 4 waits; max
        // 0 means no wait.
        int numToWait = maxFramesToWait > 0 ? UnityEngine.Random.Range(minFramesToWait, maxFramesToWait) : 0;

        if (numToWait == 0)
        {
            if (clone)
            {
                PoolablePrefab.Get(clone, transform.position, transform.rotation);
            }
            if (clones.Length > 0)
            {
                // Clone is passed as null here because it was just spawned above.
                Coroutiner.StartCoroutine(SpawnLoop(null, clones, transform.position, transform.rotation));
            }
        }
        else
        {
            Coroutiner.StartCoroutine(SpawnLoop(clone, clones, transform.position, transform.rotation, numToWait));
        }
    }

    /// <summary>
    /// The caller captures position and rotation, so the spawns land where the object was even if
    /// it later moves; a TELDANEX.Wait.eof yield follows each spawn.
    /// </summary>
    IEnumerator SpawnLoop(GameObject spawn, GameObject[] spawns, Vector3 pos, Quaternion rot, int delay = 0)
    {
        for (int i = 0; i < delay; i++) yield return TELDANEX.Wait.eof;

        if (spawn)
        {
            PoolablePrefab.Get(spawn, pos, rot);
            yield return TELDANEX.Wait.eof;
        }

        for (int i = 0; i < spawns.Length; i++)
        {
            if (spawns[i])
            {
                PoolablePrefab.Get(spawns[i], pos, rot);
                yield return TELDANEX.Wait.eof;
            }
        }
    }
}
