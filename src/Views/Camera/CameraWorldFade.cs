/*
 * Implements the camera fade as a full-screen image effect. One material holds both the _Fade
 * value and the _Color, and every rendered frame is blitted through it. The serialized layer
 * choice names this fade's layer and selects which stage flag (camWorld, camMap or camTop) it
 * reacts to.
 */
using UnityEngine;
using strange.extensions.pool.api;
using strange.extensions.mediation.impl;

public class CameraWorldFade : CameraFade {
    [SerializeField]
    FadeLayer _fadeType;
    public override string layer { get { return _fadeType.ToString(); } }
    enum FadeLayer {
        WORLD, MAP, TOP
    }
    
    protected override float fade {
        get { return _m.GetFloat("_Fade"); }
        set { _m.SetFloat("_Fade", value); }
    }
    protected override Color col {
        get { return _m.GetColor("_Color"); }
        set { _m.SetColor("_Color", value); }
    }
    protected override void Init() {
        _m = new Material(Shader.Find("Hidden/WorldFade"));
        fade = 0f;
        col = Color.clear;
    }

    Material _m;
    protected override bool ShouldFade(FadeStage fs) {
        return (fs.camWorld && _fadeType == FadeLayer.WORLD) || (fs.camMap && _fadeType == FadeLayer.MAP) || (fs.camTop && _fadeType == FadeLayer.TOP);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest) {
		Graphics.Blit(src, dest, _m);
	}
}
