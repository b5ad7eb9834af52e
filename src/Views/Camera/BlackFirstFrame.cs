/*
 * Blits the first rendered frame through the Hidden/Black shader. It then destroys that material
 * and removes itself, so later frames pass through unchanged.
 */
using UnityEngine;

public class BlackFirstFrame : MonoBehaviour {

	void OnRenderImage(RenderTexture src, RenderTexture dest) {
		Material m = new Material(Shader.Find("Hidden/Black"));
		Graphics.Blit(src, dest, m);
		Destroy(m);
		Destroy(this);
	}
}
