/*
 * Drives a continuous weapon effect in stages. PlayWarmup plays every particle system in the
 * hierarchy, including this one. PlayMain enables emission on the root system. Stop disables that
 * emission and stops all the systems. On first access the root system is started with emission
 * off, so PlayMain only has to enable emission.
 */
using UnityEngine;

public class ContinuousWeaponFX : MonoBehaviour {

	ParticleSystem _ps;
	ParticleSystem ps { get {
			if(_ps == null)
			{
				_ps = GetComponent<ParticleSystem>();
				_ps.Play();
				// _ps is already assigned at this point, so reading ps here does not enter this
				// branch again.
				var sub = ps.emission;
				sub.enabled = false;
			}
			return _ps;
	}}
	
	ParticleSystem[] _children;
	ParticleSystem[] children { get{
		if(_children == null)
			 _children = GetComponentsInChildren<ParticleSystem>();
		return _children;
	}}
	
	void Start () {
		// Starts every effect silent until PlayWarmup or PlayMain is called.
		Stop();
	}

    public void PlayWarmup()
    {
		for(int i=0; i<children.Length; ++i)
            children[i].Play();
    }

	public void PlayMain()
	{
		var sub = ps.emission;
		sub.enabled = true;
	}

    public void Stop()
	{
		var sub = ps.emission;
		sub.enabled = false;
		for(int i=0; i<children.Length; ++i)
				children[i].Stop();
    }
}
