/*
 * Blinks a CanvasGroup's alpha or child meshes' visibility along a curve. A flash can wait first,
 * plays a sound, repeats the curve _rate times over _time seconds and ends fully visible,
 * optionally holding then fading out. Start can trigger one with a random delay; Reset stops it
 * and sets a fixed alpha.
 */
using UnityEngine;
using System.Collections;

public class Flasher : MonoBehaviour
{
	[SerializeField] AnimationCurve _flashCurve;
	[SerializeField] float _startFlashTime = 2;
	[SerializeField] float _startFlashRate = 8;
	[SerializeField] float _startSustainTime = -1;
	[SerializeField] float _startReleaseTime = -1;
	[FMODUnity.EventRef][SerializeField] string _soundOnFlash;

	[Header("Flash on Start")]
	public bool _flashOnStart;
	[SerializeField] bool _startFlashRealtime;
	[SerializeField] float _startDelayTime;
	[SerializeField,Tooltip("If non-zero, random time between StartDelay and StartMaxDelay will be used")] float _startMaxDelayTime;

	float _time = 1;
	float _t = 1;
	float _rate = 1;
	bool _realtime;
	float _delayTime = -1;
	float _sustainTime = -1;
	float _releaseTime = -1;

	Coroutine _flash;
	CanvasGroup _cg;
	MeshRenderer [] _meshes;

	float alpha
	{
		set
		{
			// Unity's overloaded equality makes this true once the component is destroyed, so a
			// late set does nothing.
			if(this == null)
				return;
			if(_cg == null && _meshes == null)
			{
				_cg = GetComponent< CanvasGroup >();
				_meshes = GetComponentsInChildren< MeshRenderer >(true);
				if(_cg == null && _meshes == null)
					throw new UnityEngine.MissingComponentException("Flasher must have CanvasGroup sibling or MeshRenderer children");
			}

			if(_cg != null)
				_cg.alpha = value;

			if(_meshes != null && _meshes.Length > 0)
			{
				bool reset = false;
				foreach(MeshRenderer mr in _meshes)
					if(mr == null)
					{
						reset = true;
						break;
					}
				// Rebuilds the mesh list when any listed renderer has been destroyed.
				if(reset)
					_meshes = GetComponentsInChildren< MeshRenderer >(true);
				if(_meshes != null && _meshes.Length > 0)
					foreach(MeshRenderer mr in _meshes)
					      mr.enabled = Mathf.RoundToInt(value) > 0;
			}
		}
	}

	public void Flash()
	{
		Flash(_startFlashTime, _startFlashRate, true, _startFlashRealtime, 0, _startSustainTime, _startReleaseTime);
	}
	
	public void Flash(float delay)
	{
		Flash (_startFlashTime, _startFlashRate, true, _startFlashRealtime, delay, _startSustainTime, _startReleaseTime);
	}

	public void Flash(float time, float rate, bool sound = true, bool realtime = false, float delayTime = -1, float sustainTime = -1, float releaseTime = -1)
	{
		_time = time;
		_rate = rate;
		_t = 0;
		_realtime = realtime;
		_delayTime = delayTime;
		_sustainTime = sustainTime;
		_releaseTime = releaseTime;
		if(_flash != null)
			StopCoroutine(_flash);
		// Parameters are stored even when inactive or disabled, but no flash runs then.
		if(gameObject.activeInHierarchy && enabled)
			_flash = Coroutiner.StartCoroutine(Loop(sound), this);
	}

	public void Reset(float alpha)
	{
		if(_flash != null)
			StopCoroutine(_flash);
		this.alpha = alpha;
	}
	
	void Start()
	{
		if(_flashOnStart)
		{
			float randDelay = _startDelayTime;

			if(_startMaxDelayTime > 0f)
			{
				randDelay = Random.Range(_startDelayTime, _startMaxDelayTime);
			}

			Flash(randDelay);
		}
	}
	
	IEnumerator Loop(bool sound)
	{
		// Any delay above -1, zero included, hides the object first.
		if(_delayTime > -1)
		{
			alpha = 0;
			yield return new WaitForSeconds(_delayTime);
		}
		if(sound)
			Sound.PlayLocal(_soundOnFlash, transform, null, 0);
		while(_t < _rate)
		{
			alpha = _flashCurve.Evaluate (_t % 1);
			// _t counts curve cycles: time 2 and rate 8 give 8 cycles of 0.25 seconds each,
			// sampled by the fractional part.
			_t += (_realtime ? Time.unscaledDeltaTime : Time.deltaTime) / _time * _rate;
			yield return TELDANEX.Wait.eof;
		}
		_t = _rate;
		alpha = 1;
		// Sustain and release run only when both are set above -1; fade drops linearly from 1 to 0
		// over _releaseTime seconds.
		if(_sustainTime > -1 && _releaseTime > -1)
		{
			yield return new WaitForSeconds(_sustainTime);
			float fade = 1;
			while(fade > 0f)
			{
				fade -= (_realtime ? Time.unscaledDeltaTime : Time.deltaTime) / _releaseTime;
				alpha = fade;
				yield return TELDANEX.Wait.eof;
			}
			alpha = 0;
		}
	}

	void OnDestroy()
	{
		if(_flash != null)
			StopCoroutine(_flash);
	}
}
