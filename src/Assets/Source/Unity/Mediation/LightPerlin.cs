/*
 * Gives a light a Perlin-noise wobble and ramps it on or off. Switch sets the ramp direction and
 * wakes the script, and Update scales intensity by the ramp and disables itself once fully off.
 */
using UnityEngine;

[RequireComponent (typeof(Light))]
public class LightPerlin : MonoBehaviour
{
	[SerializeField] float _rate = 5;
	[SerializeField] float _range = 0.5f;
	[SerializeField] float _rampTime = 0.5f;

	[SerializeField] bool _startOn;
	[SerializeField] bool _independentLight;

	Light _light;
	float _initIntensity = 1f;
	float _offset;
	float _t;
	float _dir = 1;

	void Awake()
	{
		_light = GetComponent< Light >();
		if(!_startOn)
			enabled = false;
		// A random start offset keeps several lights from wobbling in step.
		_offset = Random.Range(0,1000);
		_initIntensity = _light.intensity;
	}

	void OnEnable()
	{
		if(!_independentLight)
			_light.enabled = true;
	}

	void OnDisable()
	{
		if(!_independentLight)
			_light.enabled = false;
	}

    void Update ()
    {
		// Ramp runs 0 to 1 over _rampTime seconds; it starts at 0, so first enabling fades in.
		_t += _dir * Time.deltaTime / _rampTime;
		_t = Mathf.Clamp( _t, 0, 1 );

        _offset += Time.deltaTime * _rate;
        // Noise is recentred from about 0 to 1 to about -_range to +_range around the initial
        // intensity.
        float output = ( Mathf.PerlinNoise ( _offset, 0 ) - 0.5f ) * 2.0f * _range;
        _light.intensity = ( _initIntensity + output ) * _t;

		// Disabling also turns the light off through OnDisable, unless it is marked independent.
		if(_t == 0 && _dir < 0)
			enabled = false;
    }

	public void Switch (bool on)
	{
		enabled = true;
		_dir = on ? 1 : -1;
	}
}
