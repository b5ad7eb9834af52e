/*
 * Fades one mood on a MoodMachine in and out as a watched object enters or leaves this box.
 * OnEnable registers a mood instance at full or zero intensity, depending on where the object
 * starts. FixedUpdate tests the collider bounds each step and starts a fade on each crossing.
 * OnDisable sets the intensity to zero, which takes the instance off the machine's list.
 */
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof (BoxCollider))]
public class MoodTrigger : MonoBehaviour
{
	public MoodMachine moodMachine;
	public Mood mood;
	public int depth;
	public GameObject triggerObject; //object we use to check if we entered the trigger
    public float intensity = 1f;
    public float fadeTime = 3f;

	private MoodMachine.MoodInstance instance;
	private bool inside;

    private Collider __collider;
    private Collider _collider
    {
        get
        {
            if (__collider == null)
            {
                __collider = GetComponent<Collider>();
            }
            return __collider;
        }
    }
	void OnEnable()
	{
		if (moodMachine == null)
			moodMachine = FindObjectOfType(typeof(MoodMachine)) as MoodMachine;

		if (triggerObject == null)
			triggerObject = moodMachine.gameObject;

		if (!_collider.isTrigger)
			_collider.isTrigger = true;

		if (_collider.bounds.Contains(triggerObject.transform.position))
		{
			inside = true;
            instance = moodMachine.AddMood(mood, intensity, depth);
		}
		else
		{
			inside = false;
			instance = moodMachine.AddMood(mood, 0, depth);
		}
	}

	void OnDisable()
	{
		if (instance != null)
		{
			instance.intensity = 0;
			instance = null;
		}
	}

	void FixedUpdate()
	{
		if (_collider.bounds.Contains(triggerObject.transform.position))
		{
			if (!inside)
			{
				inside = true;
				StartCoroutine(FadeIn());
			}
		}
		else if (inside)
		{
			inside = false;
			StartCoroutine(FadeOut());
		}
	}

	private IEnumerator FadeIn()
	{
		// Each frame adds intensity * deltaTime / fadeTime, so a full fade lasts about fadeTime
		// seconds. For example, intensity 1 and a fadeTime of 3 at 60 fps add about 0.0056 per
		// frame. The loop stops early if inside flips, leaving the opposite fade in charge.
		while (inside && instance.intensity < intensity)
		{
			yield return null;
			instance.intensity += intensity*(Time.deltaTime/fadeTime);
		}

		if (instance.intensity > intensity) instance.intensity = intensity;
	}

	private IEnumerator FadeOut()
	{
		while (!inside && instance.intensity > 0)
		{
			yield return null;
			instance.intensity -= intensity * ( Time.deltaTime/fadeTime);
		}

		if (instance.intensity < 0) instance.intensity = 0;
	}

	// Editor
	public void UpdateInstance()
	{
		instance.mood = mood;
		instance.depth = depth;

		if (inside)
		{
			instance.intensity = intensity;
		}
	}
}
