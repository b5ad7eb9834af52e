/*
 * On destruction, runs the base action, then dispatches the quit-to-menu signal with false.
 */
using UnityEngine;
using strange.extensions.injector;

public class MainMenuOnDestroy : ActionOnDestroy
{
	#region Strange Dependencies
	[Inject]
	public QuitToMenuSignal menu {get; set;}
	#endregion
	
	protected override void DoOnDestroy ()
	{
		base.DoOnDestroy ();
		menu.Dispatch(false);
	}
}
