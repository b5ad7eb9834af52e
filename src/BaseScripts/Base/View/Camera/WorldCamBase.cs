/*
 * After injection, looks for an ICameraController through the parent hierarchy and registers every
 * Camera component on this GameObject with it; if none is found, it does nothing.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class WorldCamBase : View
{
    private Camera[] _cams;
    protected Camera[] cams
    {
        get
        {
            if(_cams == null)
            {
				_cams = GetComponents<Camera>();
            }
            return _cams;
        }
    }

    [PostConstruct]
    public void Init()
    {
		ICameraController icc = gameObject.GetInterfaceInParent<ICameraController>();
		if(icc != null)
		{
			foreach(Camera cam in cams)
			{
				icc.RegisterCamera(cam);
			}
		}
    }
}
