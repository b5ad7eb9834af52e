/*
 * Rotates a world canvas toward the current camera's orientation with damping. It keeps a separate
 * angle and velocity for each camera so one camera's smoothing does not carry into another's.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllCameraWorldCanvas : CameraWorldCanvas
{
	/// <summary>
	/// Per-camera damping state: the current angle and the velocity that SmoothDampAngle carries
	/// between frames.
	/// </summary>
	private struct SDACache { public Vector3 rate, angle; }

	Dictionary<Camera, SDACache> lerpCache = new Dictionary<Camera, SDACache>();

	public override void PreRender(Camera[] cams)
	{
		SDACache c;
		if (!lerpCache.TryGetValue(cams[0], out c))
		{
			// A camera seen for the first time starts from the canvas's present rotation with zero
			// velocity, so it does not snap.
			c = new SDACache() { rate = Vector3.zero, angle = transform.eulerAngles };
			lerpCache.Add(cams[0], c);
		}

		c.angle = Ext_V3.SmoothDampAngle(c.angle, cams[0].transform.eulerAngles, ref c.rate, _smoothTime);
		_transform.eulerAngles = c.angle;
		// SDACache is a struct and TryGetValue returned a copy, so the updated angle and velocity
		// must be written back or the damping would restart every frame.
		lerpCache[cams[0]] = c;
	}

	public override void RemoveCamera(Camera cam)
	{
		if (lerpCache.ContainsKey(cam))
		{
			lerpCache.Remove(cam);
		}
	}
}
