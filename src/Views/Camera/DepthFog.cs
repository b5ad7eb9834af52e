/*
 * Applies fog after opaque geometry. It makes the camera render a depth texture, then blits each
 * frame through the Hidden/DepthFog material using the public colour.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent(typeof(Camera))]
public class DepthFog : MonoBehaviour {
	Camera _cam;
	Material _m;
	CommandBuffer _cb;
	public Color color;

	void Awake() {
		_cam = GetComponent<Camera>();
		_cam.depthTextureMode = DepthTextureMode.Depth;
		_m = new Material(Shader.Find("Hidden/DepthFog"));
	}

	[ImageEffectOpaque]void OnRenderImage(RenderTexture src, RenderTexture dest) {
		_m.SetColor("_Color", color);
		Graphics.Blit(src, dest, _m);
	}
}
