/*
 * Animates an enemy shield shell that grows and tints in while shieldEnabled is true, and shrinks
 * and fades out once it is false. A looping sound runs while the shield is open. ToggleShield
 * changes the state, resets the shared timer t to zero and starts or stops the loop event. Update
 * then reads shieldEnabled and t each frame to set the scale and the material's _TintColor. Awake
 * must capture the base scale and colours before the first Update.
 */
using UnityEngine;
using FMOD.Studio;
using FMODUnity;

public class EnemyShieldShell : MonoBehaviour {

	public bool shieldEnabled;

	Vector3 initScale;
	float t;
	float fadeLimit;
	Interpolate.EaseFunction _easeIn;
	/// <summary>
	/// Built from scaleEaseIn on first use and cached, so changing scaleEaseIn after the first open
	/// has no effect.
	/// </summary>
	Interpolate.EaseFunction easeIn { get {return _easeIn != null ? _easeIn : _easeIn = Interpolate.Ease(scaleEaseIn); }}	
	Interpolate.EaseFunction _easeOut;
	Interpolate.EaseFunction easeOut { get {return _easeOut != null ? _easeOut : _easeOut = Interpolate.Ease(scaleEaseOut); }}
	Material _mat;
	/// <summary>
	/// Uses the first Renderer found in the children; reading .material gives this object its own
	/// material copy, which is why OnDestroy destroys it.
	/// </summary>
	Material mat { get { return _mat == null ? _mat = GetComponentInChildren<Renderer>().material : _mat; } }
	Color startCol, mainCol, clearCol;

	[SerializeField]
	float expandTime = 0.2f;
	[SerializeField]
	float fadeTime = 0.5f;
	[SerializeField]
	EaseType scaleEaseIn = EaseType.EaseInOutQuad;
	[SerializeField]
    EaseType scaleEaseOut = EaseType.EaseInOutQuad;
	[SerializeField]
	float alpha = 0.2f;

    [Header("Sound")]
    [SerializeField, EventRef]
    string loop;
    EventInstance _loopEvent;
    EventInstance loopEvent { get { return _loopEvent == null ? _loopEvent = Sound.CreateInstance(loop) : _loopEvent; } }
    [EventRef, SerializeField]
    string close;

	void Awake(){
		initScale = transform.localScale;
		// startCol is the material's current tint; mainCol is the same colour with its alpha
		// replaced by the alpha field.
		startCol = mat.GetColor("_TintColor");
		mainCol = clearCol = startCol;
		mainCol.a = alpha;
		clearCol.a = 0.0f;
	}

	void Update(){
		if(shieldEnabled)
		{
			// Open
			if(t < expandTime)
			{
				// Start 0.25 and change 0.75 grow the shell from a quarter of initScale towards
				// full size, matching the snap to initScale once t reaches expandTime.
				transform.localScale = initScale*easeIn(0.25f, 0.75f, t, expandTime);
				mat.SetColor("_TintColor", Color.Lerp(startCol, mainCol, t/expandTime));
			}
				
			else
			{
				transform.localScale = initScale;
			}
		}
		// Close
		else
		{
			if(t < fadeTime)
            {
				// Start 1.0 and change -1.0 shrink the shell from full size towards zero, matching
				// the snap to Vector3.zero after fadeTime.
				transform.localScale = initScale*easeOut(1.0f, -1.0f, t, fadeTime);
				mat.SetColor("_TintColor", Color.Lerp(mainCol, startCol, t/fadeTime));
			}
			else
				transform.localScale = Vector3.zero;
		}
		// t keeps growing in both states; only ToggleShield sets it back to zero, which restarts
		// whichever animation applies.
		t+=Time.deltaTime;
	}

	void OnDestroy(){
		Destroy(mat);
        PLAYBACK_STATE state;
        // The backing field is checked so that an event that was never created is not created here
        // just to be stopped.
        if(_loopEvent != null)
        {
            loopEvent.getPlaybackState(out state);
            if(state != PLAYBACK_STATE.STOPPED)
            {
                loopEvent.stop(STOP_MODE.IMMEDIATE);
                loopEvent.release();
            }
        }
    }

	public void ToggleShield(bool shieldEnabled){
		// Calling with the current state does nothing, so a running animation is not restarted.
		if(this.shieldEnabled != shieldEnabled)
		{
			this.shieldEnabled = shieldEnabled;
			t = 0.0f;
            if(shieldEnabled)
            {
                if(loopEvent != null)
                {
                    loopEvent.start();
                    // The loop's 3D position is set once, from where the object is when the shield
                    // opens.
                    loopEvent.set3DAttributes(RuntimeUtils.To3DAttributes(gameObject));
                } 
            }
            else
            {
                if(loopEvent != null)
                    loopEvent.stop(STOP_MODE.ALLOWFADEOUT);
                Sound.PlayOneShot(close, transform.position);
            }
        }
    }
}
