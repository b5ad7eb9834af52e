/*
 * Points the scene's depth-of-field focus at this object when it is enabled and hands focus back
 * to the previous target when disabled.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class DofTarget : MonoBehaviour
{
	static DofTarget _instance;
	DofTarget _lastInstance;

	DepthOfField _dof;

	DepthOfField dof
	{ get {
			if(_dof == null)
				_dof = FindObjectOfType< DepthOfField >();
			return _dof;
		}}

	void OnEnable ()
	{
		Target();
	}

	public void Target()
	{
		if(dof)
			dof.focalTransform = transform;
		// Each instance remembers only the one that was current when it took focus.
		_lastInstance = _instance;
		_instance = this;
	}

	void OnDisable ()
	{
		// Example: A enables, then B (B remembers A); disabling B calls A.Target, so focus returns
		// to A.
		if(_instance == this && _lastInstance)
			_lastInstance.Target ();
	}
}
