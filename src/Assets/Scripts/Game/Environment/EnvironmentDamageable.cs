/*
 * Reacts to hits on environment pieces by spawning an impact effect at the hit point and sometimes
 * playing a sound, both throttled by frame count. Of the Damage overloads, only the two without a
 * splash factor do anything; the one without a normal picks a random direction and forwards to the
 * full version. Hits from playerID 0, or with damage not above _minSpawnDmg, are ignored. When the
 * spawn prefab has a DamageZone it is obtained through DamageZone.Get; otherwise the prefab is
 * instantiated directly.
 */
using UnityEngine;

public class EnvironmentDamageable : MonoBehaviour, IDamageableBase, IDamageable
{
    public EnvironmentDamageableType damageableType;
    public GameObject _spawnOnHit;
    DamageZone _dmgZoneToSpawn;
    [SerializeField]
    float _minSpawnDmg;
    int _lastFrameHit;
    string _entityName;
    const int FRAMES_PER_SOUND = 10;
    const int FRAMES_PER_HIT = 5;

    const string EVT_LAVA = "event:/SFX/lava_explosion";
    const string EVT_CRYSTAL = "event:/SFX/crystal_explosion";
    int _lastFrameSound;
    string _kObj = "environment";

    void Awake()
    {
        // A null result here selects the plain Instantiate path in Damage.
        _dmgZoneToSpawn = _spawnOnHit.GetComponent<DamageZone>();
    }

    public void Damage(IDamager damager, Vector3 point, Vector3 normal, Collider col)
    {
        if (damager.playerID == 0)
            return;

        if (damager.damage > _minSpawnDmg)
        {
            int f = Time.frameCount;
            // With FRAMES_PER_HIT at 5, a hit that spawned on frame 100 blocks further effects
            // until frame 106.
            if (f > _lastFrameHit + FRAMES_PER_HIT)
            {
                GameObject g = null;

                if (_dmgZoneToSpawn != null)
                    DamageZone.Get(_dmgZoneToSpawn, point, Quaternion.LookRotation(normal));
                else
                {
                    g = (GameObject)Instantiate(_spawnOnHit);
                    g.transform.position = point;
                    g.transform.forward = normal;
                }

                _lastFrameHit = f;

                // The sound has its own 10-frame throttle and is only checked on frames that
                // spawned an effect.
                if (f > _lastFrameSound + FRAMES_PER_SOUND)
                {
                    // Pieces of type CRYSTAL play no sound from this method.
                    if (damageableType != EnvironmentDamageableType.CRYSTAL)
                    {
                        Sound.PlayOneShot(damageableType == EnvironmentDamageableType.CRYSTAL ? EVT_CRYSTAL : EVT_LAVA, transform.position);
                        _lastFrameSound = f;
                    }
                }
            }
        }
    }

    public void Damage(IDamager damager, Vector3 point, Collider col)
    {
        // No normal is supplied, so a random direction stands in for the effect's facing.
        Damage(damager, point, Random.rotation * Vector3.forward, col);
    }

    public void Damage(IDamager damager, float splashFactor, Vector3 point, Collider col)
    {
    }

    public void Damage(IDamager damager, float splashFactor, Vector3 point, Vector3 normal, Collider col)
    {
    }

    public void AddForce(Vector3 force, IDamager damager)
    {
    }


    DamageSignal _onDamaged = new DamageSignal();
    public DamageSignal onDamaged { get { return _onDamaged; } }
    /// <summary>
    /// Built once from _kObj and the type's name through LangText.ToCompKey, then cached.
    /// </summary>
    public string entityName { get { return _entityName == null ? _entityName = LangText.ToCompKey(_kObj, damageableType.ToString()) : _entityName; } }
    Transform IDamageableBase.transform { get { return transform; } }
}
