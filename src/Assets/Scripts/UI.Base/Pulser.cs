/*
 * Pulses a CanvasGroup's alpha along a looping curve inside an attack and release envelope.
 * StartPulse records the current alpha and starts one coroutine; calling it again while that runs
 * does nothing. The coroutine blends from the recorded alpha into the pulse over the attack curve,
 * pulses until stopped, then blends back over the sustain curve and restores the recorded alpha.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class Pulser : MonoBehaviour
{
	[SerializeField]
	private bool _active;
	
	public bool _pulseOnStart;
	
	[SerializeField]
	private float _ampFactor = 1f;
	
	[SerializeField]
	private float _pulseRate = 1f;

	[SerializeField]
	private float _attackTime = 0.25f;
	
	[SerializeField]
	private float _sustainTime = 0.25f;

	[SerializeField, Header("Loop")]
	private AnimationCurve _pulseCurve;

	[SerializeField, Header("Attack")]
	private AnimationCurve _attackCurve;
	
	[SerializeField, Header("Sustain")]
	private AnimationCurve _sustainCurve;

	private CanvasGroup __cg;
	private CanvasGroup _cg
	{
		get
		{
			if (__cg == null)
				__cg = GetComponent<CanvasGroup>();
			return __cg;
		}
	}
	private float _alpha
	{
		get
		{
			// Unity's overloaded null check is true once the component is destroyed, so the
			// accessors avoid touching a dead CanvasGroup.
			if (this == null)
				return 0;
			return _cg.alpha;
		}

		set
		{
			if (this == null)
				return;
			_cg.alpha = value;
		}
	}
	private float _initAlpha;

	private Coroutine _pulse;
	public void StartPulse()
	{
		if(_pulse == null)
		{
			_initAlpha = _alpha;
			_active = true;
			_pulse = StartCoroutine(Pulse());
		}
	}
	
	public void StopPulse(bool instant = false)
	{
		_active = false;
		// Without instant, only the flag clears and the coroutine runs its fade-out, clearing
		// _pulse itself.
		if (_pulse != null && instant)
		{
			StopCoroutine(_pulse);
			_pulse = null;
			_alpha = _initAlpha;
		}
	}
	
	private void Start()
	{
		if (_pulseOnStart)
			StartPulse();
	}
	
	private System.Collections.IEnumerator Pulse()
	{
		float _t = 0f;
		float _tEnv = 0f;

		while (_tEnv < 1f && _active)
		{
			_t = IncT(_t);
			_tEnv += Time.deltaTime / _attackTime;
			_alpha = Mathf.Lerp(_initAlpha, _pulseCurve.Evaluate(_t) * _ampFactor, _attackCurve.Evaluate(_tEnv));
			yield return null;
		}
		
		while (_active)
		{
			_t = IncT(_t);
			_alpha = _pulseCurve.Evaluate(_t) * _ampFactor;
			yield return null;
		}

		_tEnv = 0f;
		while (_tEnv < _sustainTime)
		{
			_t = IncT(_t);
			_tEnv += Time.deltaTime / _sustainTime;
			_alpha = Mathf.Lerp(_initAlpha, _pulseCurve.Evaluate(_t) * _ampFactor, _sustainCurve.Evaluate(_tEnv));
			yield return null;
		}
		
		_alpha = _initAlpha;
		_pulse = null;
	}
	
	private float IncT(float t)
	{
		t += Time.deltaTime*_pulseRate;
		// Wraps to exactly 0: at rate 1, t 0.99 plus 0.02 gives 0, not 0.01.
		if (t > 1f)
			t = 0f;
		return t;
	}
}
