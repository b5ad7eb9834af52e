/*
 * Scales this object from its starting scale in steps of 0.1: = grows, - shrinks, Backspace
 * resets; if several are pressed at once, only the first in that order counts.
 */
using UnityEngine;
public class ScaleTest : MonoBehaviour
{
	private Vector3 initScale;
	private float scale = 1f;
	private void Awake()
	{
		initScale = transform.localScale;
	}
	private void FixedUpdate()
	{
		bool flag = false;
		if (Input.GetKeyDown(KeyCode.Equals))
		{
			scale += 0.1f;
			flag = true;
		}
		else if (Input.GetKeyDown(KeyCode.Minus))
		{
			scale -= 0.1f;
			flag = true;
		}
		else if (Input.GetKeyDown(KeyCode.Backspace))
		{
			scale = 1f;
			flag = true;
		}
		if (flag)
		{
			transform.localScale = initScale * scale;
		}
	}
}
