/*
 * Implements the camera fade with two renderers. A multiplying black overlay's _Fade value backs
 * fade, and an additive colour overlay's _Color backs col. Init gives both renderers new
 * materials, resets to no fade and no colour, and activates them. It reacts only to stages flagged
 * camGui and reports the GUI layer.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class CameraGuiFade : CameraFade {

    [SerializeField]
    Renderer _fader;
    [SerializeField]
    Renderer _colour;

    Material black;
    Material colour;

    protected override void Init() {
        _fader.material = new Material(Shader.Find("Hidden/FadeBlackMul2"));
        black = _fader.material;
        _colour.material = new Material(Shader.Find("Hidden/FadeColourAdd2"));
        colour = _colour.material;
        fade = 0;
        col = Color.clear;
        _fader.gameObject.SetActive(true);
        _colour.gameObject.SetActive(true);
    }

    protected override float fade { get { return black.GetFloat("_Fade"); } set { black.SetFloat("_Fade", value); } }
    protected override Color col { get { return colour.GetColor("_Color"); } set { colour.SetColor("_Color", value); } }

    protected override bool ShouldFade(FadeStage fs) {
        return fs.camGui;
    }

    public override string layer { get { return "GUI"; } }
}
