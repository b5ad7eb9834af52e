/*
 * Plays a shield shell on a fixed timeline driven by the timer t in Update. Over expandTime it
 * grows and tints in. It then holds until fadeLimit, shrinks and fades over fadeTime, and destroys
 * its GameObject once t passes lifetime. Awake captures the base scale and colours and computes
 * fadeLimit.
 */
using UnityEngine;

public class ShieldShell : MonoBehaviour {

	Vector3 initScale;
	float t;
	float fadeLimit;
	[SerializeField]
	float expandTime = 0.2f;
	[SerializeField]
	float lifetime = 5.0f;
	[SerializeField]
	float fadeTime = 0.5f;
	Interpolate.EaseFunction _easeIn;
	Interpolate.EaseFunction easeIn { get {return _easeIn != null ? _easeIn : _easeIn = Interpolate.Ease(scaleEaseIn); }}
	[SerializeField]
	EaseType scaleEaseIn = EaseType.EaseInOutQuad;	
	Interpolate.EaseFunction _easeOut;
	Interpolate.EaseFunction easeOut { get {return _easeOut != null ? _easeOut : _easeOut = Interpolate.Ease(scaleEaseOut); }}
	[SerializeField]
    EaseType scaleEaseOut = EaseType.EaseInOutQuad;
	Material _mat;
	Material mat { get { return _mat == null ? _mat = GetComponentInChildren<Renderer>().material : _mat; } }
	Color startCol, mainCol, clearCol;
	[SerializeField]
	float alpha = 0.2f;
    
	void Awake(){
		// Fading starts this long after spawn; lifetime 5 and fadeTime 0.5 give 4.5 seconds.
		fadeLimit = lifetime - fadeTime;
		initScale = transform.localScale;
		startCol = mat.GetColor("_TintColor");
		mainCol = clearCol = startCol;
		mainCol.a = alpha;
		clearCol.a = 0.0f;
	}

	void Update(){
		if(t > lifetime)
			Destroy(gameObject);
		// Open
		else if(t < expandTime)
		{
			transform.localScale = initScale*easeIn(0.25f, 0.75f, t, expandTime);
			mat.SetColor("_TintColor", Color.Lerp(startCol, mainCol, t/expandTime));
		}
		// Close
		else if(t > fadeLimit)
		{
			// The ease is fed time since fadeLimit; start 1 and change -0.5 shrink the shell from
			// full size towards half.
			transform.localScale = initScale*easeOut(1.0f, -0.5f, t-fadeLimit, fadeTime);
			mat.SetColor("_TintColor", Color.Lerp(mainCol, startCol, (t-fadeLimit)/fadeTime));
		}
		t+=Time.deltaTime;
	}
	void OnDestroy(){
		Destroy(mat);
	}
}
