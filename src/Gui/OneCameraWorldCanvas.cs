/*
 * World-space canvas variant with two inspector flags, one for aligning to the camera and one for
 * smoothing.
 */
using UnityEngine;

public class OneCameraWorldCanvas : CameraWorldCanvas {
	[SerializeField] private bool	_alignToCamera	= false;
	[SerializeField] private bool	_smoothed		= false;
}
