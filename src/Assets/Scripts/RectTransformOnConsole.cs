/*
 * At start, unless defaultIsPc is set, replaces this RectTransform's offsets and local scale with
 * the configured console values.
 */
using UnityEngine;

public class RectTransformOnConsole : MonoBehaviour
{
	public Vector2 upperRight;
	public Vector2 lowerLeft;
	
	public bool defaultIsPc = true;
	
	public Vector3 scale = Vector3.one;
	
	private void Start()
	{
		if (defaultIsPc) return;
		
		RectTransform rt = GetComponent<RectTransform>();
		
		rt.offsetMax = upperRight;
		rt.offsetMin = lowerLeft;
		rt.localScale = scale;
	}
}
