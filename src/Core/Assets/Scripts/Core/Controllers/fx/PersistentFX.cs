/*
 * Base for effects that can outlive their parent. Persist unparents the object when _disconnect is
 * set and, when _stopSpawningOnDisconnect is set, stops its ParticleSystem. Reset plays that
 * system again for reuse. Subclasses may override both, as HitscanTracer does.
 */
using UnityEngine;

public class PersistentFX : MonoBehaviour {

    [SerializeField]
    bool _stopSpawningOnDisconnect = true;
    [Tooltip("For pooled objects, set this false")]
    [SerializeField]
    protected bool _disconnect = true;

	public virtual void Persist()
    {
        Disconnect();
        if (_stopSpawningOnDisconnect)
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();
            if (ps != null)
                ps.Stop();
        }
    }

    public virtual void Reset()
    {
        if (_stopSpawningOnDisconnect)
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();
            if (ps != null)
                ps.Play();
        }
    }

    protected void Disconnect()
    {
        if (_disconnect)
            transform.parent = null;
    }
}
