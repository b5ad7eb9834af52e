/*
 * Component whose Start method is empty and does nothing.
 */
using UnityEngine;

public class LinuxForceToggleScreen : MonoBehaviour
{
	void Start ()
	{}
}
