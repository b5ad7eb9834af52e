/*
 * Places a trigger sphere at a random clear spot around where it spawned, plays a looping 3D
 * sound, and reacts to the first collider that enters. On that entry it plays a one-shot sound,
 * dispatches the entering object through the injected signal and releases the loop, or PreDestroy
 * releases the loop if nothing entered.
 */
using UnityEngine;
using strange.extensions.injector;
using strange.extensions.mediation.impl;

public class Portal : View 
{
	[SerializeField]
	private LayerMask checkLayers;

	[FMODUnity.EventRef, SerializeField]
	private string enterSound;

	[FMODUnity.EventRef, SerializeField]
	private string loop;
	FMOD.Studio.EventInstance loopInstance;
	private bool entered;

	[SerializeField] 
	private float minRadiusFromSpawner = 10;
	
	[SerializeField]
	private float maxRadiusFromSpawner = 50;

	[SerializeField]
	private float triggerRadius = 7;
	
	[SerializeField]
	private float safetyRadius = 5;
	
	#region Strange Dependencies
	[Inject]
	public EnterPortalSignal enterPortal { get; set; }
	#endregion

	protected override void Start() 
	{
		base.Start();
		SphereCollider spherette = gameObject.AddComponent<SphereCollider>();
		spherette.isTrigger = true;
		spherette.radius = triggerRadius;

		bool safeSpawn = false;
		// Up to 100 random directions are tried, and the portal moves only if a sphere-cast over
		// the chosen distance hits nothing, so after 100 failures it stays at its spawn point.
		for (int tries = 0; !safeSpawn && tries < 100; tries++)
		{
			transform.rotation = Random.rotation;
			float r = Random.Range(minRadiusFromSpawner, maxRadiusFromSpawner);
			if (!Physics.SphereCast(new Ray(transform.position, transform.forward), safetyRadius, r, checkLayers.value))
			{
				transform.position += (transform.forward * r);
				safeSpawn = true;
			}
		}
		
		loopInstance = Sound.CreateInstance(loop);
		if (loopInstance != null)
		{
			loopInstance.start();
			loopInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
		}
	}
	
	private void OnTriggerEnter(Collider col) 
	{
		// The flag limits the signal and sound to the first entry and tells PreDestroy the loop is
		// already released.
		if (entered)
			return;
		entered = true;
		Sound.PlayOneShot(enterSound, transform.position);
		enterPortal.Dispatch(col.gameObject);
		enabled = false;
		
		if (loopInstance != null)
		{	
			loopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			loopInstance.release();
		}
	}

	protected override void PreDestroy()
	{
		base.PreDestroy();
		if (!entered && loopInstance != null)
		{
			loopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
			loopInstance.release();
		}
	}
}
