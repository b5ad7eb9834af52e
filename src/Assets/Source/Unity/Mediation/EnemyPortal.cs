/*
 * Runs a portal's FMOD sound loop and particle emission. In manual mode emission is zeroed at
 * start and no sound starts; otherwise the loop starts at once. DelayedStop later fades out the
 * sound and zeroes emission together.
 */
using UnityEngine;
using System.Collections;
using FMODUnity;
using FMOD.Studio;

public class EnemyPortal : MonoBehaviour
{
	[SerializeField,FMODUnity.EventRef] 
	string loop;

	FMOD.Studio.EventInstance loopInstance;

	public bool manual = false;
	public float manualEmission = 500f;
	
	void Start()
	{
		if(manual)
		{
			ParticleSystem.EmissionModule emission = gameObject.GetComponent< ParticleSystem >().emission;
			emission.rate = new ParticleSystem.MinMaxCurve(0f);
		}
		else
			StartLoop();
	}
	
	public void DelayedStop(float delay)
	{
		StartCoroutine(StopAfterTime(delay));
	}

	IEnumerator StopAfterTime(float delay)
	{
		yield return new WaitForSeconds(delay);
		StopLoop();
		
		ParticleSystem.EmissionModule emission = gameObject.GetComponent< ParticleSystem >().emission;
		emission.rate = new ParticleSystem.MinMaxCurve(0f);
	}

	public void StartLoop()
	{
		// The 3D position is set once from the object here and not updated while the loop plays.
		loopInstance = Sound.CreateInstance(loop);
		if(loopInstance != null)
		{
			loopInstance.start();
			loopInstance.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
		}
	}
	
	public void StopLoop()
	{
		if(loopInstance != null)
		{
			// Stops with fade-out before releasing the instance.
			loopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			loopInstance.release();
		}
	}
}
