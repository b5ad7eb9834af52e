/*
 * Fades a CanvasGroup's alpha along a curve, in or out, and turns itself off once the fade ends.
 * FadeIn and FadeOut set the direction and wake the object; Update drives a 0 to 1 progress value.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class CanvasFader : MonoBehaviour
{
	[SerializeField] AnimationCurve _fade;
	[SerializeField] float _timeIn;
	[SerializeField] float _timeOut;

	[SerializeField] bool _fadeOnStart;
	[SerializeField] bool _deactivateAfterFadeOut = true;

	float _initAlpha;

	float _t;
	int _dir;

	CanvasGroup _group;

	void Awake()
	{
		_group = GetComponent<CanvasGroup> ();
		_initAlpha = _group.alpha;
	}

	void Start()
	{
		if(_fadeOnStart)
			_dir = 1;
	}

	void Update()
	{
		if (_dir != 0) {
			// Progress moves at 1/_timeIn per second inward and 1/_timeOut outward, e.g. _timeOut
			// 0.5 covers 1 to 0 in half a second.
			_t += _dir * (Time.deltaTime / (_dir > 0 ? _timeIn : _timeOut));
			if (_t < 0 || _t > 1)
				_dir = 0;
			_t = Mathf.Clamp (_t, 0, 1);
			_group.alpha = _fade.Evaluate (_t);
			// Only a finished fade-out lands exactly on 0; a fade-in stops at 1 and stays active.
			if (_t == 0) {
				_dir = 0;

				if (_deactivateAfterFadeOut)
					gameObject.SetActive (false);
			}
		} else
			enabled = false;
	}

	public void FadeIn()
	{
		_dir = 1;
		gameObject.SetActive (true);
		enabled = true;
	}

	public void FadeOut()
	{
		_dir = -1;
		gameObject.SetActive (true);
		enabled = true;
	}

	public void Reset()
	{
		_dir = 0;
		if (_group != null)
			_group.alpha = _initAlpha;
	}
}
