/*
 * An empty Unity component with only an explicit parameterless constructor.
 */
using UnityEngine;

public class InputDebug : MonoBehaviour
{
	public InputDebug()
	{
	}

}
