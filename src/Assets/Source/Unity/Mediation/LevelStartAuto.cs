/*
 * On start, fades the screen from black to clear over two seconds, then initialises the sound
 * manager.
 */
using UnityEngine;

public class LevelStartAuto : strange.extensions.mediation.impl.View
{
	[Inject] public ISoundMgr sndMgr{get;set;}
	[Inject] public FadeSignal fadeIn{get;set;}
    
	protected override void Start()
	{
        base.Start();

		fadeIn.Dispatch(new FadeStage[]
		{
			new FadeStage(Color.black, Color.clear, 2f)
		}, delegate(){}, true);

		sndMgr.Init();
	}
}
