/*
 * A loot box that opens only after its room's event. Using it while locked asks the room to start
 * the event. Once started, the box can't be used until Unlock is called, after which use and
 * post-use defer to the base loot box. Damage from a player while locked acts as a use by that
 * player.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootBoxLocked : LootBox, IDamageableBase, IDamageable
{
    private enum LootLockState 
    {
        LOCKED,
        TRIGGERED,
        UNLOCKED
    }

    private LootLockState _state;
    [HideInInspector]
    public Room room;

    [Inject]
    public ISetting<Dictionary<PlayerID, IPlayer_Mediator>> _players { get; set; }   

    /// <summary>
    /// TRIGGERED hides the box from use while the room event runs.
    /// </summary>
    public override bool canUse { get { return _state != LootLockState.TRIGGERED && base.canUse; } }

    public override void Use(IPlayer_Mediator user)
    {
        switch (_state)
        {
            case LootLockState.LOCKED:
                // If the room declines, the box stays LOCKED and can be tried again.
                if (room.ActivateEventRoom(user))
                {
                    _state = LootLockState.TRIGGERED;
                }
                break;
            case LootLockState.UNLOCKED:
                base.Use(user);
                break;
        }
    }

    public override void PostUse()
    {
        if (_state == LootLockState.UNLOCKED)
        {
            base.PostUse();
        }
    }

    /// <summary>
    /// Unlocks from any state, including straight from LOCKED.
    /// </summary>
    public void Unlock()
    {
        _state = LootLockState.UNLOCKED;
    }

    public void Damage(IDamager damager, Vector3 point, Collider collider)
    {
        if (_state == LootLockState.LOCKED && damager.playerID != PlayerID.NONE && damager.playerID != PlayerID.AI)
        {
            // The player dictionary must hold the damager's ID, or the indexer throws.
            Use(_players.val[damager.playerID]);
        }
    }

    public void Damage(IDamager damager, Vector3 point, Vector3 normal, Collider collider) { Damage(damager, point, collider); }

    public void Damage(IDamager damager, float splashFactor, Vector3 point, Collider collider) { Damage(damager, point, collider); }

    public void Damage(IDamager damager, float splashFactor, Vector3 point, Vector3 normal, Collider collider) { Damage(damager, point, collider); }

    public void AddForce(Vector3 force, IDamager damager) {}

    private DamageSignal _onDamaged = new DamageSignal();
    public DamageSignal onDamaged
    {
        get { return _onDamaged; }
    }

    private string _entityName;
    public string entityName
    {
        get
        {
            // Built on first read and cached.
            if (_entityName == null) _entityName = LangText.ToCompKey("LootChest", LangObjs.KEY_NAME);
            return _entityName;
        }
    }

    Transform IDamageableBase.transform
    {
        get { return transform; }
    }
}
