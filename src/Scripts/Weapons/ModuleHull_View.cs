/*
 * Drives a hull's visual and audio reaction to hits, stuns and death. It does this by swapping
 * whole material arrays per renderer. Start captures four sets: the original shared materials,
 * instanced "hit" materials with a white override, dimmed and pulsing "stun" copies, and dimmed
 * "dead" copies. OnDamaged shows the hit set for _flashTime seconds. Update then restores the
 * stun/normal or dead set and clears the per-frame hit flags the mediator relies on. It also
 * defers the collision-layer assignment until the ActorCollider is found, and toggles hull shrouds
 * around mesh swaps.
 */
using UnityEngine;
using System.Collections.Generic;
using InControl;
using RSG;
using System;
using strange.extensions.signal.impl;

public class ModuleHull_View : Module_View
{
    [Inject]
    public ITime time { get; set; }

    [SerializeField]
    private HardpointSwitch _engine;
    public HardpointSwitch engine
    {
        get { return _engine; }
    }

    [SerializeField]
    private HardpointSwitch _primaries;
    public HardpointSwitch primaries
    {
        get { return _primaries; }
    }

    [SerializeField]
    private HardpointSwitch _secondaries;
    public HardpointSwitch secondaries
    {
        get { return _secondaries; }
    }

    [SerializeField]
    [FMODUnity.EventRef]
    private string _hitSound;

    [SerializeField]
    private float _flashTime = 0.1f;

    [SerializeField]
    private bool _teamDamage = true;
    public bool teamDamage
    {
        get { return _teamDamage; }
        set { _teamDamage = value; }
    }

    public ActorCollider myCollider { get; private set; }
    bool _hitThisFrame = false;
    [System.NonSerialized]
    public bool envDamageThisFrame = false;

    bool _setCollisionLayer = false;
    int _collisionLayer = 0;
    float timeForFlash = 0f;

    public override ModuleType moduleType { get { return ModuleType.HULL; } }
    /// <summary>
    /// A hull occupies two slots, against one for an item.
    /// </summary>
    public override int size { get { return 2; } }

    Dictionary<Renderer, Material[]> _hullHitMats;
    Dictionary<Renderer, Material[]> _hullSharedMats;
    Dictionary<Renderer, Material[]> _hullKilledMats;
    Dictionary<Renderer, Material[]> _hullStunnedMats;
    bool _stunned = false;
    bool _dead = false;

    protected override void Awake()
    {
        base.Awake();
        // Takes the first ActorCollider in the hierarchy, including inactive ones; a layer set
        // before Awake is applied here.
        myCollider = GetComponentsInChildren<ActorCollider>(true)[0];
        if (_setCollisionLayer)
        {
            myCollider.collisionLayer = _collisionLayer;
            _setCollisionLayer = false;
        }
    }

    protected override void Start()
    {
        base.Start();
        myCollider.gameObject.SetActive(true);

        _hullSharedMats = new Dictionary<Renderer, Material[]>();
        _hullKilledMats = new Dictionary<Renderer, Material[]>();
        _hullStunnedMats = new Dictionary<Renderer, Material[]>();
        _hullHitMats = new Dictionary<Renderer, Material[]>();

        int gain = Shader.PropertyToID("_Gain");
        int emission = Shader.PropertyToID("_Emission");
        int Pulse = Shader.PropertyToID("_Pulse");
        int Override = Shader.PropertyToID("_Override");
        int OverrideStrength = Shader.PropertyToID("_OverrideStrength");

        foreach (Renderer _rend in GetComponentsInChildren<Renderer>(true))
        {
            if (_rend.GetComponent<ExcludeFromHullFlash>())
            {
                continue;
            }

            _hullSharedMats.Add(_rend, _rend.sharedMaterials);

            // Reading materials gives per-renderer instances, which become the hit set; the
            // originals stay in _hullSharedMats for restoring.
            Material[] baseMats = _rend.materials;
            Material[] stunMats = new Material[baseMats.Length];
            Material[] killMats = new Material[baseMats.Length];
            _hullHitMats.Add(_rend, baseMats);
            _hullStunnedMats.Add(_rend, stunMats);
            _hullKilledMats.Add(_rend, killMats);

            for (int i = 0; i < baseMats.Length; i++)
            {
                bool createMat = true;
                if (baseMats[i].HasProperty(gain))
                {
                    // Dims the glow to a twentieth, e.g. gain 40 becomes 2; the dead copy is
                    // cloned before Pulse is set, so only the stun set pulses.
                    float strength = baseMats[i].GetFloat(gain) / 20f;
                    stunMats[i] = Instantiate(baseMats[i]);
                    stunMats[i].SetFloat(gain, strength);
                    killMats[i] = Instantiate(stunMats[i]);

                    stunMats[i].SetFloat(Pulse, 1f);

                    baseMats[i].SetColor(Override, Color.white);
                    baseMats[i].SetFloat(OverrideStrength, 1f);
                }
                else if (baseMats[i].HasProperty(emission))
                {
                    float strength = baseMats[i].GetFloat(emission) / 20f;
                    stunMats[i] = Instantiate(baseMats[i]);
                    stunMats[i].SetFloat(emission, strength);
                    killMats[i] = Instantiate(stunMats[i]);

                    stunMats[i].SetFloat(Pulse, 1f);

                    baseMats[i].SetColor(Override, Color.white);
                    baseMats[i].SetFloat(OverrideStrength, 1f);
                }
                else
                {
                    // Materials with neither property are shared across all three sets and get no
                    // suffix.
                    stunMats[i] = killMats[i] = baseMats[i];
                    createMat = false;
                }

                if (createMat)
                {
                    baseMats[i].name += "_HIT";
                    stunMats[i].name += "_STUN";
                    killMats[i].name += "_DEAD";
                }
            }
        }

        // Starts on the shared materials, so the white-override hit instances show only while
        // flashing.
        OnStunned(false);
    }

    /// <summary>
    /// If Awake hasn't yet found the collider, the layer is stored and applied there.
    /// </summary>
    public void SetCollisionLayer(int cLayer)
    {
        _collisionLayer = cLayer;
        _setCollisionLayer = true;
        if (myCollider)
        {
            myCollider.collisionLayer = cLayer;
            _setCollisionLayer = false;
        }
    }

    public void OnDamaged(float damage, float damageFraction, Vector3 point, DamageType damageType = DamageType.NORMAL)
    {
        // Limits the flash and hit sound to once per frame; Update clears the flag.
        if (_hitThisFrame)
        {
            return;
        }

        foreach (KeyValuePair<Renderer, Material[]> pair in _hullHitMats)
        {
            if (pair.Key != null)
            {
                pair.Key.materials = pair.Value;
            }
        }
        timeForFlash = _flashTime;
        Sound.PlayOneShot(_hitSound, point);
        _hitThisFrame = true;
    }

    public void OnStunned(bool stunned)
    {
        _stunned = stunned;

        if (_hullSharedMats == null || _hullStunnedMats == null)
        {
            return;
        }

        if (_stunned)
        {
            foreach (KeyValuePair<Renderer, Material[]> pair in _hullStunnedMats)
            {
                if (pair.Key != null)
                {
                    pair.Key.materials = pair.Value;
                }
            }
        }
        else
        {
            foreach (KeyValuePair<Renderer, Material[]> pair in _hullSharedMats)
            {
                if (pair.Key != null)
                {
                    pair.Key.sharedMaterials = pair.Value;
                }
            }
        }
    }

    public void OnDie()
    {
        _dead = true;

        if (_hullSharedMats == null || _hullKilledMats == null)
        {
            return;
        }

        foreach (KeyValuePair<Renderer, Material[]> pair in _hullKilledMats)
        {
            if (pair.Key != null)
            {
                pair.Key.materials = pair.Value;
            }
        }
    }

    /// <summary>
    /// When the flash ends, the dead look wins over the stun/normal look; the per-frame flags reset
    /// on every frame, not just after a flash.
    /// </summary>
    void Update()
    {
        if (timeForFlash > 0)
        {//flashing
            timeForFlash -= time.deltaTime;
            if (timeForFlash <= 0f)
            {
                if (_dead)
                {
                    OnDie();
                }
                else
                {
                    OnStunned(_stunned);
                }
            }
        }
        _hitThisFrame = false;
        envDamageThisFrame = false;
    }

    protected override void InstantiateMesh(Transform t, int index)
    {
        // Index 0 reuses the mesh already on the prefab; other indices spawn a new mesh with
        // shrouds on during creation and off afterwards.
        if (index == 0)
        {
            mesh.SetActive(true);
            ToggleShroud(false);
        }
        else
        {
            ToggleShroud(true);
            base.InstantiateMesh(t, index);
            ToggleShroud(false);
        }
    }

    protected override void RemoveMeshes()
    {
        if (mesh)
        {
            mesh.SetActive(false);
            ToggleShroud(true);
        }
        base.RemoveMeshes();
    }

    /// <summary>
    /// Destroys the material instances created in Start along with the hull.
    /// </summary>
    protected override void PreDestroy()
    {
        base.PreDestroy();

        if (_hullKilledMats != null)
        {
            foreach (KeyValuePair<Renderer, Material[]> pair in _hullKilledMats)
            {
                for (int i = 0; i < pair.Value.Length; i++)
                {
                    Destroy(pair.Value[i]);
                }
            }
        }

        if (_hullStunnedMats != null)
        {
            foreach (KeyValuePair<Renderer, Material[]> pair in _hullStunnedMats)
            {
                for (int i = 0; i < pair.Value.Length; i++)
                {
                    Destroy(pair.Value[i]);
                }
            }
        }

        if (_hullHitMats != null)
        {
            foreach (KeyValuePair<Renderer, Material[]> pair in _hullHitMats)
            {
                for (int i = 0; i < pair.Value.Length; i++)
                {
                    Destroy(pair.Value[i]);
                }
            }
        }

    }

    void ToggleShroud(bool on)
    {
        // Inactive shrouds are searched only when turning them on, since turning off needs only
        // the active ones.
        HullShroud[] shrouds = mesh.GetComponentsInChildren<HullShroud>(on);
        foreach (HullShroud shroud in shrouds)
        {
            shroud.gameObject.SetActive(on);
        }
    }
}
