/*
 * Rebroadcasts Unity's FixedUpdate and Update callbacks as signals that carry the step length and
 * the times from the injected clock. Fixed steps use fixedDeltaTime, and frames use deltaTime.
 */
using UnityEngine;

using strange.extensions.mediation.impl;

public class Input_View : View
{
	public UpdateSignal onFixedUpdate = new UpdateSignal();

	public UpdateSignal onUpdate = new UpdateSignal();

	[Inject]
	public ITime time
	{
		get;
		set;
	}

	private void FixedUpdate()
	{
		UpdateTime arg = new UpdateTime
		{
			dT = time.fixedDeltaTime,
			time = time.time,
			uTime = time.uTime
		};
		onFixedUpdate.Dispatch(arg);
	}

	private void Update()
	{
		UpdateTime arg = new UpdateTime
		{
			dT = time.deltaTime,
			time = time.time,
			uTime = time.uTime
		};
		onUpdate.Dispatch(arg);
	}
}
