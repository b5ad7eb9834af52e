using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;

[ExecuteInEditMode]
public class MovieTextureCtrl : MonoBehaviour
{
	public enum MovieTextureStatus
	{
		/// <summary>
		/// No movie is assigned.
		/// </summary>
		NONE,
		/// <summary>
		/// Loading movie.
		/// </summary>
		LOADING,
		/// <summary>
		/// Movie is not paused, and not playing.
		/// </summary>
		STOPPED,
		/// <summary>
		/// Movie is paused.
		/// </summary>
		PAUSED,
		/// <summary>
		/// Movie is playing.
		/// </summary>
		PLAYING,
		/// <summary>
		/// Movie is playing and looping.
		/// </summary>
		LOOPING
	}

	[SerializeField, HideInInspector]
	private Renderer _r;
	[SerializeField, HideInInspector]
	private Image _i;
	[SerializeField, HideInInspector]
	private int _matIndex = 0;
	[SerializeField, HideInInspector]
	private Material _m = null;
	[SerializeField, HideInInspector]
	private string _texProp = null;
	[SerializeField, HideInInspector]
	private MovieTexture _t;

	[SerializeField]
	private bool _loop = false;

	/// <summary>
	/// Auto-plays movie and disables this script when finished (unless looping).
	/// </summary>
	[Tooltip("Auto-plays movie and disables this script when finished (unless looping)")]
	public bool playOnStart = false;

	public float startDelay = 0;

	/// <summary>
	/// Triggered every time movie finishes playing BY ITSELF.
	/// </summary>
	[SerializeField, Tooltip("Triggered every time movie finishes playing BY ITSELF.")]
	private UnityEvent _onEnd = null;

	private bool _wasPlaying = false;
	private bool _manualStop = false;

	public MovieTexture texture { get { return _t; } }
	public bool loop { get { return _t == null ? false : _t.loop; } set { _loop = value; if (_t != null) _t.loop = _loop; } }
	private bool _ui { get { return _r == null && _i != null; } }
	private bool __paused = false;
	private bool _paused
	{
		get
		{return _t != null && __paused && !_t.isPlaying;}

		set
		{__paused = value;}
	}

	public bool hasMovie
	{
		get
		{
			if (_t == null)
				return false;
			if (!_ui)
			{
				if (_r == null)
				{
					_r = GetComponent<Renderer>();
					if (_r == null)
						return false;
				}
			}
			else if (_i == null)
			{
				_i = GetComponent<Image>();
				if (_i == null)
					return false;
			}

			Material[] mats = null;
			if (!_ui)
				mats = _r.sharedMaterials;
			else
				mats = new[] { _i.material };
			if (mats.Length == 0)
				return false;
			bool diffMat = false;
			diffMat = _matIndex >= 0 && mats.Length > _matIndex && mats[_matIndex] == _m;
			if (!diffMat)
				for (int i = mats.Length, j = 0; j < i; ++j)
					if (mats[j] == _m)
					{
						_m = mats[j];
						diffMat = true;
						break;
					}
			if (!diffMat)
				return false;
			return _m.HasProperty(_texProp) && _m.GetTexture(_texProp) == _t && _t.isReadyToPlay;
		}
	}

	public MovieTextureStatus status
        {
            get
            {
                if (!hasMovie)
                    return MovieTextureStatus.NONE;

                if (!_t.isReadyToPlay)
                    return MovieTextureStatus.LOADING;

                if (_paused)
                    return MovieTextureStatus.PAUSED;

                if (_t.isPlaying)
                {
                    if (loop)
                        return MovieTextureStatus.LOOPING;
                    return MovieTextureStatus.PLAYING;
                }

                return MovieTextureStatus.STOPPED;
        }
	}

	public bool isPlaying
	{
		get
		{
			if (_t == null)
				return false;

			return _t.isPlaying;
		}
	}

	public string movieName
	{
		get
		{
			if (_t == null)
				return string.Empty;

			return _t.name;
		}
	}

	public float duration
	{
		get
		{
			if (_t == null)
				return -1;

			return _t.duration;
		}
	}

	public AudioClip audioClip
	{
		get
		{
			if (_t == null)
				return null;

			return _t.audioClip;
		}
	}

	private void Awake()
	{
		_r = GetComponent<Renderer>();
		_i = GetComponent<Image>();
	}

	private IEnumerator Start()
	{
		if (playOnStart)
		{
			if (startDelay > 0)
				yield return new WaitForSeconds(startDelay);

			Play();
			if (!loop)
			{
				while (isPlaying)
					yield return null;
				if (Application.isPlaying)
				{
					_onEnd.Invoke();
					enabled = false;
				}
			}
		}
	}

	private void LateUpdate()
	{
		if (!hasMovie)
			return;

		if (_loop != loop)
		{
			loop = _loop;
		}

		if (Application.isPlaying && !_t.isPlaying && _wasPlaying && !_manualStop)
		{
			_onEnd.Invoke();
		}
		_wasPlaying = _t.isPlaying;
		_manualStop = false;
	}
	
	/// <summary>
	/// Sets the current movie texture.
	/// </summary>
	/// <param name="r">Renderer that holds the material with the movie texture.</param>
	/// <param name="propName">Shader property name of the movie texture.</param>
	/// <param name="mt">The movie so we can do movie things.</param>
	public void SetTexture(Renderer r, int matIndex, Material m, string propName, MovieTexture mt)
	{
		_i = null;
		_r = r;
		_matIndex = matIndex;
		_m = m;
		_texProp = propName;
		_t = mt;
	}

	public void SetTexture(Image i, Material m, string propName, MovieTexture mt)
	{
		SetTexture(null, 0, m, propName, mt);
		_i = i;
	}

	/// <summary>
	/// Plays the movie either from the beginning (non-paused) or from the point it left off since pausing.
	/// </summary>
	public void Play()
	{
		if (!hasMovie)
			return;
		if (!_paused)
			_t.Stop();
		_t.Play();
		_paused = false;
	}

	/// <summary>
	/// Pauses the movie wherever it is currently at.
	/// </summary>
	public void Pause()
	{
		if (!hasMovie)
			return;
		_t.Pause();
		_manualStop = true;
		_paused = true;
	}

	/// <summary>
	/// Stops the movie, returning it to the start. (the 'Play' function will always play from the beginning)
	/// </summary>
	public void Stop()
	{
		if (!hasMovie)
			return;
		_t.Stop();
		_manualStop = true;
		_paused = false;
	}
}
