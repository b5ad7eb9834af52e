/*
 * Shows a brief two-point tracer behind a hitscan shot, drawn only with probability prob, and
 * fades it to black before disabling or destroying itself. Init runs from Awake and again from
 * Reset for reuse; it restarts the timers and rolls visibility. Persist detaches the object and
 * moves the line's second point to the current position. With singleFrame the tracer lasts until
 * the second Update; otherwise it keeps its colours until the remaining time falls below the fade
 * window, then fades.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class HitscanTracer : PersistentFX {

    [SerializeField]
    float prob = 1.0f;
	
    [SerializeField]
    bool singleFrame;
    bool kill;

    [SerializeField]
    float lifetime = 0.1f;
    float _wLifetime;

    [SerializeField]
    float sustain;
    float _wSustain;

    [SerializeField]
    Color startCol;

    [SerializeField]
    Color endCol;

    Color scol0, scol1, ecol;

    [SerializeField]
    float rearBias = 3.0f;

    LineRenderer lr;

    bool show;


    void Init () {

        _wLifetime = lifetime;
        _wSustain = sustain;

        kill = false;

        // A prob of exactly 1 skips the random roll.
        show = prob == 1.0f ? true : Random.Range(0.0f, 1.0f) < prob;

        if(show)
        {
            lr.SetPosition(0, transform.position - transform.forward * rearBias);
            lr.SetPosition(1, transform.position - transform.forward*rearBias);
            lr.SetColors(scol0, scol1);

            // _wSustain becomes the remaining time at which fading begins; lifetime 0.1 and
            // sustain 0.04 hold for 0.04 seconds and then fade over the last 0.06.
            _wSustain = _wLifetime - _wSustain;
            if(_wSustain < 0.0f)
                throw new UnityException("HitscanTracer lifetime must be greater than sustain time");
        } 
        else
            gameObject.SetActive(false);
    }

	void Awake () {
        lr = GetComponent<LineRenderer>();
        scol0 = startCol;
        scol1 = endCol;
        ecol = Color.black;
        Init();
    }

    public override void Reset()
    {
        gameObject.SetActive(true);
        Init();
    }

    public override void Persist()
    {
        // Hidden tracers are left alone; unlike the base, this override stops no particle system.
        if (show) {
            Disconnect();
            lr.SetPosition(1, transform.position);
        }
    }
	// Update is called once per frame
	void Update () {

        if(show)
        {
            if (singleFrame)
            {
                // The first Update only sets kill, so the tracer is removed on the second.
                if (kill)
                    Die();
                else
                    kill = true;
            }
            else
            {
                if (_wLifetime < _wSustain)
                {
                    // _wLifetime/_wSustain falls from 1 to 0 across the fade window, taking both
                    // ends from their colours to black.
                    lr.SetColors(Color.Lerp(ecol, scol0, _wLifetime / _wSustain),
                                Color.Lerp(ecol, scol1, _wLifetime / _wSustain));

                    if (_wLifetime < 0.0f)
                        Die();
                }

                _wLifetime -= Time.deltaTime;
            }
        }
	}

    void Die()
    {
        // Objects with _disconnect set are destroyed; the others are only deactivated so that
        // Reset can reuse them.
        if(_disconnect)
            GameObject.Destroy(gameObject);
        else
            gameObject.SetActive(false);
    }
}
