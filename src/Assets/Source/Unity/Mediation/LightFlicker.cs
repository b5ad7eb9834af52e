/*
 * Drives a light's intensity from a looping curve, mapping curve output 0 to 1 onto min to max.
 */
using UnityEngine;

[RequireComponent (typeof(Light))]
public class LightFlicker : MonoBehaviour
{
	[SerializeField] AnimationCurve _flicker;
	[SerializeField, Tooltip("Times per second the entire flicker curve will loop")] float rate;
	[Tooltip("What intensity does 0 on the curve map to?")]
	[SerializeField] float min;
	[SerializeField, Tooltip("What intensity does 1 on the curve map to?")] float max;

	Light _l;

	void Awake()
	{
		_l = GetComponent< Light >();
	}
	
	void Update ()
	{
		// The curve is sampled at times from 0 up to 1/rate before wrapping; rate 4 samples 0 to
		// 0.25.
		_l.intensity = Mathf.Lerp(min, max, _flicker.Evaluate(Time.time % (1f/rate)));
	}
}
