/*
 * Removes its object after lifetime seconds: repooling if pooled, else a scheduled Destroy.
 */
using UnityEngine;

public class KillAfterTime : MonoBehaviour
{
	public float lifetime = 1;

	float _t;
	PoolablePrefab _pp;

	void Awake()
	{
		_pp = GetComponent< PoolablePrefab >();
	}
	
	void OnEnable ()
	{
		_t = 0;
		// Time resets on each enable, so a reused pooled object gets its full lifetime.
		if(!_pp)
			Destroy(gameObject, lifetime);
	}
	
	void Update ()
	{
		if(_t > lifetime && _pp)
			_pp.Repool();
		_t += Time.deltaTime;
	}
}
