/*
 * On any trigger entry, removes the target object, falling back to this object, by repooling it if
 * pooled or else destroying it.
 */
using UnityEngine;

public class DestroyOnTrigger : MonoBehaviour
{
	[SerializeField] GameObject toDestroy;

	void OnTriggerEnter (Collider col)
	{
		GameObject go = toDestroy;
		if (go == null)
			go = gameObject;
		PoolablePrefab pp = go.GetComponent< PoolablePrefab >();
		if(pp)
			pp.Repool();
		else
			Destroy(go);
	}
}
