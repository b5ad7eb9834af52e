/*
 * Waits a random time, then plays a particle system and an FMOD emitter if present.
 */
using UnityEngine;
using System.Collections;

public class EmitAfterRandomTime : MonoBehaviour
{
	[SerializeField] float _min = 1;
	[SerializeField] float _max = 3;
	[SerializeField] bool _onStart = true;

	void Start()
	{
		if(_onStart)
			Begin();
	}
	
	/// <summary>
	/// Only positive arguments replace the stored range; the default -1 keeps the serialized
	/// values. Each call starts its own timer, so repeated calls play again.
	/// </summary>
	public void Begin(float min = -1, float max = -1)
	{
		if(min > 0)
			_min = min;
		if(max > 0)
			_max = max;
		StartCoroutine(Delay(Random.Range(_min, _max)));
	}

	IEnumerator Delay (float d)
	{
		yield return new WaitForSeconds(d);

		// Falls back to the first particle system among the children, inactive ones included.
		ParticleSystem ps = GetComponent< ParticleSystem >();
		if(ps == null)
		{
			ParticleSystem[] pss = GetComponentsInChildren< ParticleSystem >(true);
			if(pss != null && pss.Length > 0 && pss[0] != null)
				ps = pss[0];
		}

		if(ps != null)
			ps.Play();

		FMODUnity.StudioEventEmitter fsee = GetComponent< FMODUnity.StudioEventEmitter >();
		if(fsee != null)
			fsee.Play();
	}
}
