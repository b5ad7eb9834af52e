/*
 * Plays a one-shot spin-up sound and starts a looping FMOD event that follows this object's
 * position every frame, exposing its "Speed" parameter through the speed property. StartSpin must
 * run before speed has any effect, and OnDestroy releases and stops the loop immediately.
 */
using UnityEngine;

public class ReactorSounds : MonoBehaviour
{
	[SerializeField, FMODUnity.EventRef]
	private string _spinStart;

	[SerializeField, FMODUnity.EventRef]
	private string _spinLoop;
	private FMOD.Studio.EventInstance _loop;
	private FMOD.Studio.ParameterInstance _loopRate;

	public float speed
	{
		get
		{
			// Stays -1 until StartSpin has fetched the parameter.
			float ret = -1;
			if (_loopRate != null)
				_loopRate.getValue(out ret);
			return ret;
		}
		set
		{
			if (_loopRate != null)
				_loopRate.setValue(value);
		}
	}

	public void StartSpin()
	{
		Sound.PlayOneShot(_spinStart, transform.position);
		_loop = Sound.CreateInstance(_spinLoop);
		_loop.getParameter("Speed", out _loopRate);
		_loop.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
		_loop.start();
	}

	private void Update()
	{
		if (_loop != null)
			_loop.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
	}

	private void OnDestroy()
	{
		if (_loop != null)
		{
			_loop.release();
			_loop.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
		}
	}
}
