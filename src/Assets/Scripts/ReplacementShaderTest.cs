/*
 * While enabled, the camera renders with the assigned replacement shader, matched by RenderType
 * tag.
 */
using UnityEngine;

public class ReplacementShaderTest : MonoBehaviour
{
	public Shader shader;
	
	private void OnEnable()
	{
		GetComponent<Camera>().SetReplacementShader(shader, "RenderType");
	}
	
	private void OnDisable()
	{
		GetComponent<Camera>().ResetReplacementShader();
	}
}
