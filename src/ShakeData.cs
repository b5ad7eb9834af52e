/*
 * One camera-shake contribution whose Update returns an XY offset equal to direction times
 * amplitude times scale. Kick shakes keep one random unit direction, while others follow Perlin
 * noise advanced by frequency times elapsed time.
 */
using UnityEngine;

public class ShakeData
{
	private float _totalAmp;
	private float _ampScale;
	private float _freq;

	private bool _kick;
	private Vector3 _shake = Vector3.zero;
	private float _perlinOffset;

	private float _dur;
	private float _elapsed;

	private float _slew;
	private float _fallSmooth = 0.2f;
	private float _targetAmp;
	private Interpolate.EaseFunction _ease;
	private bool _falling;

	public ShakeData(float amplitude, float time, float freq, bool kick, EaseType et, ShakeType chnl, float ampScale)
	{
		finished = false;
		channel = chnl;
		amp = _totalAmp = amplitude;
		_ampScale = ampScale;
		_dur = time;
		_elapsed = 0;
		_freq = freq;
		_kick = kick;
		_ease = Interpolate.Ease(et);

		if(kick)
		{
			_shake.x = Random.Range(-1f, 1f);
			_shake.y = Random.Range(-1f, 1f);
			_shake.Normalize();
		}
		else _perlinOffset = Random.Range(0f, 100f);
	}

	public float amp { get; private set; }
	public ShakeType channel { get; private set;}
	/// <summary>
	/// A duration of zero or less makes the shake persistent: it never finishes and its amplitude
	/// tracks AddAmp.
	/// </summary>
	private bool _persistent { get { return _dur <= 0; } }

	public bool finished { get; private set; }

	public Vector3 Update(float dT)
	{
		_elapsed += dT;
		
		_perlinOffset += _freq * dT;

		if(!_kick)
		{
			// Maps Perlin output of roughly 0 to 1 onto about -1 to 1, using separate rows per
			// axis.
			_shake.x = (Mathf.PerlinNoise(_perlinOffset, 1) - 0.5f) * 2;
			_shake.y = (Mathf.PerlinNoise(_perlinOffset, 2) - 0.5f) * 2;
		}	

		if(!_persistent)
		{
			// Timed shakes ease from full amplitude to zero over the duration, then report
			// finished.
			if(_elapsed < _dur) amp = _ease(_totalAmp, -_totalAmp, _elapsed, _dur);
			else
			{
				amp = 0;
				finished = true;
			}
		}
		else
		{
			// Drops are smoothed over about _fallSmooth seconds; rises apply at once.
			if(_falling && amp > 0)
			{
				amp = Mathf.SmoothDamp(amp, _targetAmp, ref _slew, _fallSmooth);
				if(amp < 0.000001) amp = 0;
			}
			else amp = _targetAmp;
		}

		return _shake * amp * _ampScale;
	}

	public void AddAmp(float a)
	{
		_falling = a < 0;
		_targetAmp += a;
		if(_targetAmp < 0) _targetAmp = 0;
	}
}
