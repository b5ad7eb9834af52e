/*
 * A camera view that feeds its camera to a list of camera effects. The injected binder's setter
 * fetches the effect list under a tag chosen by the subclass. OnPreRender calls PreRender on each
 * effect with a one-element camera array, and PreDestroy removes the camera from each effect.
 * FXCamGui and FXCamVolumetrics only pick the tag, UI or LIGHT.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.injector.api;


#pragma warning disable 0414

[RequireComponent(typeof(Camera))]
public class FXCam : strange.extensions.mediation.impl.View
{
    public ISetting<List<ICamFX>> fx {get;set;}
    [Inject]
    public IInjectionBinder injectionBinder{set{
        // The binder is not stored; it is used only once, at injection time, to resolve the effect
        // list.
        fx=value.GetInstance<ISetting<List<ICamFX>>>(listTag);
        }
    }
    /// <summary>
    /// The base getter throws, so injecting a plain FXCam fails at the binder setter.
    /// </summary>
    protected virtual GCamFX listTag { get { throw new System.NotImplementedException("CamFX list tag must be overriden in children of FXCam"); } }
    Camera _cam;
    Camera cam { get { return _cam != null ? _cam : _cam = GetComponent<Camera>(); } }
    Camera[] _cams;
    /// <summary>
    /// The one-camera array is built once and reused on every PreRender call.
    /// </summary>
    Camera[] cams { get { return _cams == null ? _cams = new Camera[] { cam } : _cams; } }
    void OnPreRender()
    {
        if(fx!=null && fx.val!=null)
            for (int i = 0; i < fx.val.Count; i++)
                fx.val[i].PreRender(cams);
    }
    protected override void PreDestroy()
    {
        base.PreDestroy();
        if(fx.val!=null)
            for (int i = 0; i < fx.val.Count; i++){
                fx.val[i].RemoveCamera(cam);
            }
    }
}

public class FXCamGui : FXCam {
        protected override GCamFX listTag {
            get {
            return GCamFX.UI;    
            }
        }
}

public class FXCamVolumetrics : FXCam{
    protected override GCamFX listTag {get{return GCamFX.LIGHT;}}
}
