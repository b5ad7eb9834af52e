/*
 * Callback given the adjusted rotation as a Vector3.
 */
using UnityEngine;

public delegate void PostRotateCallback (Vector3 adjustedRotation);
