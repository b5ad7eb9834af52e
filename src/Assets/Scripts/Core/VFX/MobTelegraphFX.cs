/*
 * Switches a telegraph effect on or off. Fire toggles emission on every child particle system
 * gathered in Awake, and when switching on it also spawns one-shot prefabs at this transform. If
 * _maxOneShots is zero or below, every one-shot is spawned. Otherwise a random count between
 * _minOneShots and _maxOneShots is drawn and that many distinct prefabs are picked.
 */
using UnityEngine;
using System.Collections.Generic;

public class MobTelegraphFX : MonoBehaviour {

    ParticleSystem[] _loops;

    [SerializeField]
    GameObject[] _oneShots;
    [SerializeField]
    int _maxOneShots;
    [SerializeField]
    int _minOneShots = 1;

	void Awake () {
        _loops = GetComponentsInChildren<ParticleSystem>();
	}
	
    public void Fire(bool on)
    {
        foreach (ParticleSystem ps in _loops)
        {
            var sub = ps.emission;
            sub.enabled = on;
        }

        if (on)
        {

            if (_maxOneShots <= 0)
            {
                for(int i=0; i<_oneShots.Length; ++i)
                    Instantiate(_oneShots[i], transform.position, transform.rotation);
            }
            else
            {
                // The integer Random.Range excludes its upper bound, so the +1 makes _maxOneShots
                // reachable; min 1 and max 3 give 1, 2 or 3.
                int count = Random.Range(_minOneShots, _maxOneShots + 1);
                List<int> used = new List<int>();
                // Slots start at -1 so the while loop below draws at least once, and each index
                // already placed is redrawn, keeping picks distinct.
                for (int i = 0; i < count; ++i)
                    used.Add(-1);
                for (int i = 0; i < count;++i )
                {
                    int rand = -1;
                    while (used.Contains(rand))
                        rand = Random.Range(0, _oneShots.Length);
                    Instantiate(_oneShots[rand], transform.position, transform.rotation);
                    used[i] = rand;
                }
            }
        }
    }
}
