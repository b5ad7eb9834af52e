/*
 * Drives a door whose parts are SimpleAnimation components under the same parent, moving them
 * between closed at t 0 and open at t 1. Update runs a small state machine, while Open and Close
 * only change state and reset progress. Non-manual doors open when something passing CheckUnlock
 * enters the trigger, and close after a hold time once nothing keeps resetting the timer. A key
 * colour locks the door, recolours its meshes and map icon and adds a padlock; a player holding
 * that key, per a shared injected dictionary, unlocks it for good. Damage also counts as an
 * opening attempt.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.mediation.impl;

public class Door : View, IDamageableBase, IDamageable
{   
    /// <summary>
    /// NONE and CLOSED are both idle: Update does no work in either.
    /// </summary>
    private enum DoorState { NONE, CLOSED, OPEN, CLOSING, OPENING }

    private const string LOCKPATH = "Map/Padlock";
    private const string MAPPATH = "Map/Door";

    [Header("Locks")]
    [SerializeField]
    private Material _matBlue;
    [SerializeField]
    private Material _matYellow;
    [SerializeField]
    private Material _matRed;
    /// <summary>
    /// Static, so the prefab is loaded once and shared by every door.
    /// </summary>
    private static GameObject _padlockPrefab;
    private GameObject _padlock;
    private DoorKeyColour _keyColour;

    [Inject]
    public ISetting<Dictionary<DoorKeyColour, bool>> _keysGained { get; set;}

    /// <summary>
    /// Matters only with a key colour set; the unlocked property treats a door without one as
    /// unlocked.
    /// </summary>
    private bool _unlocked = true;
    [Header("Behaviour")]
    public int emissiveIndex;
    public bool permaLock;
    public bool manual;
    public bool openableByMobs = true;
    [SerializeField]
    private float _holdTime = 4f;
    [SerializeField]
    private float _transitionTime = 1f;
    private DoorState _state = DoorState.CLOSED;
    [SerializeField]
    private bool startOpen;
    /// <summary>
    /// _t is animation progress from 0 (closed) to 1 (open), pushed to every part while moving.
    /// </summary>
    private float _timeSinceOpened;
    private float _t;
    private bool _collidersEnabled = true;
    private SimpleAnimation[] _parts;

    [Header("Sounds")]
    [SerializeField]
    [FMODUnity.EventRef]
    private string _openSound;
    [SerializeField]
    [FMODUnity.EventRef]
    private string _closeSound;

    [Header("Misc")]
    [SerializeField]
    private GameObject _mapMesh;

    private DamageSignal _onDamaged = new DamageSignal();

    private GameObject padlockPrefab
    {
        get
        {
            if (_padlockPrefab == null)
            {
                _padlockPrefab = Resources.Load<GameObject>(LOCKPATH);
            }
            return _padlockPrefab;
        }
    }
    private GameObject padlock
    {
        get
        {
            // Created on first access only for coloured doors, and parented to the map mesh
            // keeping its world pose.
            if (_padlock == null && keyColour != DoorKeyColour.NONE)
            {
                _padlock = Instantiate(padlockPrefab, _mapMesh.transform.position, _mapMesh.transform.rotation) as GameObject;
                _padlock.transform.SetParent(_mapMesh.transform, true);
            }
            return _padlock;
        }
    }

    public string entityName { get { return "DOOR"; } }

    public DoorKeyColour keyColour
    {
        get { return _keyColour; }
        set
        {
            _keyColour = value;
            if (_keyColour != DoorKeyColour.NONE)
            {
                unlocked = false;
                name = _keyColour.ToString() + " Door";
                // Every renderer under the parent with a material slot at emissiveIndex gets the
                // colour's material; renderers with fewer materials are skipped.
                foreach (MeshRenderer r in transform.parent.GetComponentsInChildren<MeshRenderer>())
                {
                    if (emissiveIndex < r.sharedMaterials.Length)
                    {
                        // sharedMaterials hands back an array copy, so the edited array has to be
                        // assigned back.
                        Material[] mats = r.sharedMaterials;
                        switch (value)
                        {
                            case DoorKeyColour.BLUE:
                                mats[emissiveIndex] = _matBlue;
                                break;
                            case DoorKeyColour.YELLOW:
                                mats[emissiveIndex] = _matYellow;
                                break;
                            case DoorKeyColour.RED:
                                mats[emissiveIndex] = _matRed;
                                break;
                        }
                        r.sharedMaterials = mats;
                    }
                }
                // Map and padlock materials are loaded by appending the colour name to the
                // resource paths.
                _mapMesh.GetComponent<Renderer>().sharedMaterial = Resources.Load<Material>(MAPPATH + _keyColour.ToString());
                padlock.GetComponentsInChildren<Renderer>(true)[0].sharedMaterial = Resources.Load<Material>(LOCKPATH + _keyColour.ToString());
            }
            else
            {
                name = "Door";
                unlocked = true;
            }
        }
    }

    private bool unlocked
    {
        get { return _unlocked || _keyColour == DoorKeyColour.NONE; }
        set { _unlocked = value; }
    }

    private SimpleAnimation[] parts
    {
        get
        {
            if (_parts == null)
            {
                // Looked up once; parts added under the parent later aren't picked up.
                _parts = transform.parent.GetComponentsInChildren<SimpleAnimation>();
            }
            return _parts;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Colliders start disabled and are switched back on in Start.
        ToggleColliders(false);
    }

    protected override void Start()
    {
        base.Start();
        // startOpen only applies to manual doors.
        if (manual && startOpen) Open();
        // Runs only if nothing re-enabled the colliders between Awake and Start.
        if (!_collidersEnabled) ToggleColliders(true);
    }

    public void ToggleColliders(bool on)
    {
        _collidersEnabled = on;
        // includeInactive equals on, so enabling also reaches colliders on inactive objects while
        // disabling touches only active ones.
        foreach (Collider c in transform.parent.gameObject.GetComponentsInChildren<Collider>(on))
        {
            c.enabled = on;
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (!manual && CheckUnlock(col) && !permaLock) Open();
    }

    private void OnTriggerStay(Collider col)
    {
        // Resetting the hold timer keeps an automatic door open while an allowed collider stays
        // inside.
        if (!manual && CheckUnlock(col) && !permaLock) _timeSinceOpened = 0;
    }

    public void Open()
    {
        // An open or opening door ignores the call, and a permanently locked one stays shut.
        if (_state == DoorState.CLOSED || _state == DoorState.CLOSING)
        {
            if (!permaLock)
            {
                _state = DoorState.OPENING;
                // Progress restarts from 0, so a door caught mid-close animates from the closed
                // pose.
                _t = 0;
                Sound.PlayOneShot(_openSound, transform.position);
            }
        }
    }

    public void Close()
    {
        // Acts from OPEN, OPENING or NONE; progress restarts at 1, so an interrupted opening jumps
        // to the open pose.
        if (_state != DoorState.CLOSED && _state != DoorState.CLOSING)
        {
            _state = DoorState.CLOSING;
            _t = 1;
            Sound.PlayOneShot(_closeSound, transform.position);
        }
    }

    public void Lock()
    {
        // Close ignores permaLock, so the door still shuts; setting the flag afterwards blocks
        // every later Open.
        Close();
        permaLock = true;
    }
    
    private void Update()
    {
        if (_state != DoorState.CLOSED && _state != DoorState.NONE)
        {
            switch(_state)
            {
                case DoorState.OPENING:
                    if (_t < 1)
                    {
                        // The step is deltaTime over _transitionTime: with 1 second at 60 frames
                        // per second, about 60 frames take _t from 0 to 1.
                        _t += Time.deltaTime / _transitionTime;
                        foreach (SimpleAnimation part in parts)
                        {
                            part.t = _t;
                        }
                    }
                    else
                    {
                        _t = 1f;
                        _state = DoorState.OPEN;
                        _timeSinceOpened = 0;
                    }
                    break;
                case DoorState.OPEN:
                    // Manual doors stay open until Close is called; automatic ones count up to
                    // _holdTime, then close from _t 1 left by the opening phase.
                    if (!manual)
                    {
                        if (_timeSinceOpened < _holdTime)
                        {
                            _timeSinceOpened += Time.deltaTime;
                        }
                        else
                        {
                            _state = DoorState.CLOSING;
                            Sound.PlayOneShot(_closeSound, transform.position);
                        }
                    }
                    break;
                case DoorState.CLOSING:
                    if (_t > 0)
                    {
                        _t -= Time.deltaTime / _transitionTime;
                        foreach (SimpleAnimation part in parts)
                        {
                            part.t = _t;
                        }
                    }
                    else
                    {
                        _t = 0;
                        _state = DoorState.CLOSED;
                    }
                    break;
            }
        }
    }

    public void Damage(IDamager damager, Vector3 point, Collider col)
    {
        // All four overloads end here; a hit opens the door when the damager's player passes the
        // lock check.
        if (CheckUnlock(damager))
        {
            Open();
        }
    }

    public void Damage(IDamager damager, Vector3 point, Vector3 normal, Collider col)
    {
        Damage(damager, point, col);
    }

    public void Damage(IDamager damager, float splashFactor, Vector3 point, Collider col)
    {
        Damage(damager, point, col);
    }

    public void Damage(IDamager damager, float splashFactor, Vector3 point, Vector3 normal, Collider col)
    {
        Damage(damager, point, col);
    }

    public void AddForce(Vector3 force, IDamager damager)
    {
    }

    public DamageSignal onDamaged
    {
        get { return _onDamaged; }
    }

    private bool CheckUnlock(IDamager unlocker)
    {
        // A null damager, or a collider without a chassis mediator above it, gives the current
        // unlocked state.
        return unlocker == null ? unlocked : CheckUnlock(unlocker.playerID);
    }

    private bool CheckUnlock(Collider unlocker)
    {
        IChassis_Mediator cm = Ext_MB_GetInterface.GetInterfaceInParent<IChassis_Mediator>(unlocker.gameObject);
        return cm == null ? unlocked : CheckUnlock(cm.playerID);
    }

    private bool CheckUnlock(PlayerID unlocker)
    {
        // On a locked door the result is whether this call unlocked it; on an unlocked door mobs
        // pass only when openableByMobs is set, while players always pass.
        if (!unlocked)
        {
            // Only a real player (not AI or NONE) holding the matching key unlocks it, and the
            // unlock persists; the dictionary indexer throws if it has no entry for this colour.
            if (unlocker != PlayerID.AI && unlocker != PlayerID.NONE && _keysGained.val[keyColour])
            {
                unlocked = true;
            }
        }
        else return openableByMobs || (unlocker != PlayerID.AI && unlocker != PlayerID.NONE);
        return unlocked;
    }
    
    /// <summary>
    /// Explicit interface property handing out this component's transform.
    /// </summary>
    Transform IDamageableBase.transform
    {
        get { return transform; }
    }
}
