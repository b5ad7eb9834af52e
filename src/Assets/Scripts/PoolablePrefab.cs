/*
 * Keeps a static pool of inactive instances for each source prefab, so Get reuses a returned
 * instance before instantiating a new one. Get takes the most recently returned instance, places
 * and activates it, fires its spawn events and records which list it belongs to. Repool fires its
 * event, moves the object under one persistent parent, deactivates it and pushes it back onto that
 * list. OnDestroy removes it from the list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class PoolablePrefab : MonoBehaviour
{
	private static Dictionary<GameObject,List<PoolablePrefab>> _pool = new Dictionary<GameObject, List<PoolablePrefab>>();

	private static Transform __poolParent;
	private static Transform _poolParent
	{
		get
		{
			if (__poolParent == null)
			{
				// Create globaly persistent parent transform for all pooled objects.
				GameObject go = new GameObject("PoolablePrefabs");
				GameObject.DontDestroyOnLoad(go);
				__poolParent = go.transform;
			}
			return __poolParent;
		}
	}

	public static GameObject Get(GameObject assetRef, Vector3 pos, Quaternion rot, bool force = true)
	{
		List<PoolablePrefab> poolable = null;
		PoolablePrefab pp = null;
		bool fresh = true;
		// Only prefabs carrying a PoolablePrefab get an entry; on the first Get the list starts
		// empty and fills only when instances call Repool.
		if (_pool.TryGetValue(assetRef, out poolable))
		{
			if (poolable.Count > 0)
			{
				// Taking the last element means RemoveAt shifts nothing, so the pool works as a
				// stack.
				int lastIndex = poolable.Count-1;
				pp = poolable[lastIndex];
				poolable.RemoveAt(lastIndex);
				fresh = false;
			}
			else
			{
				GameObject go = Instantiate(assetRef) as GameObject;
				pp = go.GetComponent<PoolablePrefab>();
			}
		}
		else
		{
			PoolablePrefab pPP = assetRef.GetComponent<PoolablePrefab>();
			if (pPP)
			{
				poolable = new List<PoolablePrefab>();
				_pool.Add(assetRef, poolable);
				GameObject go = Instantiate(assetRef) as GameObject;
				pp = go.GetComponent<PoolablePrefab>();
			}
			else if (force)
			{
				GameObject go = Instantiate(assetRef) as GameObject;
				go.transform.position = pos;
				go.transform.rotation = rot;
				return go;
			}
			else
				return null;
		}
		
		Transform t = pp.transform;
		t.position = pos;
		t.rotation = rot;

		// Repool pushes into this list, so it needs an instance handed out by Get for a pooled
		// prefab.
		pp._myPool = poolable;

		pp.gameObject.SetActive(true);
		pp._onSpawn.Invoke();
		if (!fresh)
			pp._onRespawn.Invoke();

		return pp.gameObject;
	}

	[SerializeField, Tooltip("Called when instantiated or respawned.")]
	private UnityEvent _onSpawn;
	[SerializeField, Tooltip("Called when respawned; not when first instantiated.")]
	private UnityEvent _onRespawn;
	[SerializeField]
	private UnityEvent _onRepool;

	private List<PoolablePrefab> _myPool;

	public void Repool()
	{
		_onRepool.Invoke();
		transform.parent = _poolParent;
		gameObject.SetActive(false);

		// Push this object into the appropriate pool.
		_myPool.Add(this);
	}

	private void OnDestroy()
	{
		if (_myPool != null)
			_myPool.Remove(this);
	}
}
