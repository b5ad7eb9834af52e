/*
 * Plays the attached FMOD emitter whenever this object is enabled and stops it when disabled,
 * looking the emitter up lazily.
 */
using UnityEngine;

[RequireComponent(typeof(FMODUnity.StudioEventEmitter))]
public class RoomPointSound : EnableOnRoomEnter
{
	private FMODUnity.StudioEventEmitter _fmod;
	private FMODUnity.StudioEventEmitter fmod
	{
		get
		{
			if ( !_fmod )
				_fmod = GetComponent<FMODUnity.StudioEventEmitter>();
			return _fmod;
		}
	}

	private void OnEnable()
	{
		fmod.Play();
	}
	
	private void OnDisable()
	{
		fmod.Stop();
	}
}
