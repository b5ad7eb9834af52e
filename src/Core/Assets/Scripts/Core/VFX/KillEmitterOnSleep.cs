/*
 * Checks about once a second whether its particle system has finished, then returns the object to
 * its PoolablePrefab pool or destroys it. The first check is delayed by a random part of the
 * interval, so emitters spawned together check on different frames.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class KillEmitterOnSleep : MonoBehaviour
{
    float _tick = 1f;

    ParticleSystem ps;
    float _timeTilTick;

	void Awake()
    {
        ps = GetComponent<ParticleSystem>();
        if (ps == null)
            ps = GetComponentInChildren<ParticleSystem>();

        _timeTilTick = Random.Range(0f, _tick);
    }

    void Update()
    {
        _timeTilTick -= Time.deltaTime;

        if(_timeTilTick <= 0f)
        {
            _timeTilTick = _tick;
            // IsAlive stays true while any particle remains, so the object is only removed after
            // its last particle dies.
            if (!ps.IsAlive())
            {
                PoolablePrefab pp = GetComponent<PoolablePrefab>();
                if (pp)
                    pp.Repool();
                else
                    Destroy(gameObject);
            }
        }
    }
}
