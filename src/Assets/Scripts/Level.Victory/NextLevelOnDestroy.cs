/*
 * On destruction, runs the base destroy action first, then dispatches the next-level signal with
 * no arguments.
 */
using UnityEngine;
using strange.extensions.injector;

public class NextLevelOnDestroy : ActionOnDestroy
{
	#region Strange Dependencies
	[Inject]
    public NextLevelSignal nextLevel {get; set;}
	#endregion Strange Dependencies
	
	protected override void DoOnDestroy ()
	{
		base.DoOnDestroy();
		nextLevel.Dispatch();
	}
}
