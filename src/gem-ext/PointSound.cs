/*
 * Plays the attached FMOD emitter only while at least one player-controlled chassis is inside a
 * trigger sphere sized to the event's maximum audible distance. Enter and exit add or remove the
 * chassis mediator from a list, ignoring AI and unassigned players, then re-evaluate play or stop.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider),typeof(FMODUnity.StudioEventEmitter))]
public class PointSound : MonoBehaviour 
{
	private List<IChassis_Mediator>	_chassisWithin = new List<IChassis_Mediator>();

	private FMODUnity.StudioEventEmitter _evt;
	private FMODUnity.StudioEventEmitter evt
	{
		get
		{
			if ( !_evt )
				_evt = GetComponent<FMODUnity.StudioEventEmitter>();
			return _evt;
		}
	}

	private void Start()
	{
		FMOD.Studio.EventDescription desc = null;
		FMOD.Studio.EventInstance eventInst = Sound.CreateInstance(evt.Event);
		eventInst.getDescription(out desc);
		// The instance exists only to read its description and is released right away.
		eventInst.release();
		
		if (desc != null)
		{
			float maxD;
			desc.getMaximumDistance(out maxD);
			Vector3 lossyScale = transform.lossyScale;
			float scaleMax = Mathf.Max(lossyScale.x,lossyScale.y,lossyScale.z);
			
			// Radius is in local units, so dividing by the largest scale axis makes the sphere
			// reach maxD; maxD 20 at scale 2 gives radius 10.
			GetComponent<SphereCollider>().radius = maxD / scaleMax;
		}
		
		GetComponent<SphereCollider>().isTrigger = true;
	}
	
	private void OnTriggerEnter(Collider col)
	{
		IChassis_Mediator mediator = Ext_MB_GetInterface.GetInterfaceInParent<IChassis_Mediator>(col.gameObject);
		if 
		( 
			mediator != null 
			&& mediator.playerID != PlayerID.AI 
			&& mediator.playerID != PlayerID.NONE
		)
		{
			_chassisWithin.Add(mediator);
			Eval();
		}
	}
	
	private void OnTriggerExit(Collider col)
	{
		IChassis_Mediator mediator = Ext_MB_GetInterface.GetInterfaceInParent<IChassis_Mediator>(col.gameObject);
		if 
		( 
			mediator != null 
			&& mediator.playerID != PlayerID.AI 
			&& mediator.playerID != PlayerID.NONE
		)
		{
			_chassisWithin.Remove(mediator);
			Eval();
		}
	}

	private void Eval()
	{
		if ( _chassisWithin.Count > 0 )
			evt.Play();
		else
			evt.Stop();
	}
}
