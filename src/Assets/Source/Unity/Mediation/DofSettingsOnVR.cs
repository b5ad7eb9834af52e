/*
 * Turns depth of field off in stereo view and back on in mono view.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(DepthOfField))]
public class DofSettingsOnVR : ActionOnSwitchVR
{
	DepthOfField _dof;

	DepthOfField dof
	{ get {
			if(_dof == null)
				_dof = GetComponent< DepthOfField >();
			return _dof;
		}}

	protected override void OnSwitchVR(bool stereo)
	{
		dof.enabled = stereo == false;
	}
}
