/*
 * Turns this object toward the first camera passed in each pre-render pass. Start adds it to the
 * shared UI camera-effects list, and PreDestroy removes it.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class AllCameraBillboard : View, ICamFX
{
	[Inject(GCamFX.UI)]
	public ISettingWriter<System.Collections.Generic.List<ICamFX>> fx { get; set; }

	protected override void Start()
	{
		base.Start();
		// Adds itself during Start, once injection has filled fx, so the effects pass calls
		// PreRender.
		fx.val.Add(this);
	}
	
	public void RemoveCamera(Camera cam) { }

	public void PreRender(Camera[] cams)
	{
		// LookAt points the forward axis at the camera and uses the camera's up to set the roll.
		transform.LookAt(cams[0].transform, cams[0].transform.up);
	}

	protected override void PreDestroy()
	{
		base.PreDestroy();

		if (fx != null)
		{
			fx.val.Remove(this);
		}
	}
}
