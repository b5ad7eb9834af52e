/*
 * On a VR mode switch, reparents this transform under the stereo or mono parent, keeping local
 * values; unassigned parents are skipped.
 */
using UnityEngine;

public class ParentOnVR: ActionOnSwitchVR
{
	[SerializeField]
	private Transform _monoParent;
	[SerializeField]
	private Transform _stereoParent;
	
	protected override void OnSwitchVR(bool stereo)
	{
		if (stereo)
		{
			if (_stereoParent)
				transform.SetParent(_stereoParent, false);
		}
		else if (_monoParent)
			transform.SetParent(_monoParent, false);
	}
}
