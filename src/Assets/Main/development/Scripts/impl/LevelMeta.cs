/*
 * Starts playing this scene's serialized music event through the injected music manager.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using FMODUnity;

public class LevelMeta:View
{
	[SerializeField]
	[EventRef]
	private string _music;
	
	[Inject]
	public IMusicMgr _audio{ get; set;}
	
	protected override void Start()
	{
		base.Start();
		_audio.Play(_music);
	}
}
