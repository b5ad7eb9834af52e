/*
 * Tutorial is always false, so ActivateStage and Skip never change or dispatch anything.
 */
using strange.extensions.signal.impl;

public class TutorialMgrDummy : TutorialMgr
{
	public override bool tutorial { get { return false; } }
}
