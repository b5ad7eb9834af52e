/*
 * Full-screen effect that blits each frame through the Hidden/DebugStencil material. Before each
 * blit it passes the inspector's stencil value and mask (each 0 to 255) as floats. The material is
 * created in Awake and destroyed with the component.
 */
using UnityEngine;

public class DebugStencil : MonoBehaviour {
	[SerializeField, Range(0, 255)]
	int _stencilValue;
	[Range(0, 255), SerializeField]
	int _stencilMask = 255;

	Material _m;
	int _pStencil;
	int _pMask;

	void Awake() {
		_m = new Material(Shader.Find("Hidden/DebugStencil"));
		_pStencil = Shader.PropertyToID("_Stencil");
		_pMask = Shader.PropertyToID("_Mask");
	}

	void OnDestroy() {
		Destroy(_m);
	}

	void OnRenderImage(RenderTexture src, RenderTexture dest) {
		_m.SetFloat(_pStencil, _stencilValue);
		_m.SetFloat(_pMask, _stencilMask);
		Graphics.Blit(src, dest, _m);
	}
}
