/*
 * Turns incoming hits on a hull into scaled damage against the owning chassis model. The Damage
 * overloads all funnel into one virtual method, which filters hits and scales them by owner. It
 * then tells the view to flash, builds a DamageEvent, applies it through chassisModel.Damage and
 * dispatches onDamaged with a camera-shake event. It also exposes hull stats as factor infos,
 * caches its colliders, and forwards collision-layer, stun and death calls to the view. The view's
 * envDamageThisFrame flag is shared state: Damage sets it, AddForce reads it, and the view clears
 * it each Update.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;
using strange.extensions.signal.impl;
using strange.extensions.injector.api;
using RSG;

public class ModuleHull_Mediator : Module_Mediator<IModuleHull_Model, ModuleHull_View>, ICraftable, IActor_Mediator, IModuleHull_Mediator, IModule_Mediator, IDamageableBase, IDamageable
{
    [Inject]
    public EquipHullSignal equipHull { get; set; }

    public override ModuleType moduleType { get { return ModuleType.HULL; } }

    Collider[] _colliders;

    DamageSignal _onDamaged = new DamageSignal();
    public DamageSignal onDamaged { get { return _onDamaged; } }

    [Inject(SWorld.sPLAYER_LAYER)]
    public ISetting<string> _playerLayerName { get; set; }
    /// <summary>
    /// -1 marks "not yet looked up"; the layer name is resolved once, on first use.
    /// </summary>
    int _playerLayer = -1;
    protected int playerLayer
    {
        get
        {
            if (_playerLayer == -1)
            {
                _playerLayer = LayerMask.NameToLayer(_playerLayerName.val);
            }
            return _playerLayer;
        }
    }

    /// <summary>
    /// Caches gameObject.layer on first read, so a later layer change on this object is not seen by
    /// DiffFactor.
    /// </summary>
    int __layer = -1;
    protected int _layer
    {
        get
        {
            if (__layer == -1)
            {
                __layer = gameObject.layer;
            }
            return __layer;
        }
    }

    /// <summary>
    /// Picks the player value when this hull sits on the player layer, otherwise the enemy value.
    /// </summary>
    float DiffFactor(ISetting<float> playerFactor, ISetting<float> enemyFactor)
    {
        return _layer == playerLayer ? playerFactor.val : enemyFactor.val;
    }

    [Inject(SWorld.sSHIELD_TAG)]
    public ISetting<string> _shieldTag { get; set; }

    [Inject(WorldFactor.ENEMY_DMG)]
    public ISetting<float> _enemyDmgFactor { get; set; }

    [Inject(WorldFactor.PLAYER_ENV_DMG)]
    public ISetting<float> _playerEnvDmgFactor { get; set; }

    public bool invincible
    {
        get { return model.invincible; }
        set { model.invincible = value; }
    }

    /// <summary>
    /// The surface normal is dropped and splash scale defaults to 1, so every overload lands in the
    /// main Damage method.
    /// </summary>
    public void Damage(IDamager damager, Vector3 point, Vector3 normal, Collider col)
    {
        Damage(damager, 1f, point, col);
    }

    public void Damage(IDamager damager, Vector3 point, Collider col)
    {
        Damage(damager, 1f, point, col);
    }

    public void Damage(IDamager damager, float splashScale, Vector3 point, Vector3 normal, Collider col)
    {
        Damage(damager, splashScale, point, col);
    }

    /// <summary>
    /// Hits are ignored unless the chassis is interacting, alive and not invincible; friendly fire
    /// when team damage is off and hits landing on a shield-tagged collider are also dropped.
    /// </summary>
    public virtual void Damage(IDamager damager, float splashScale, Vector3 point, Collider col)
    {
        if (chassisModel.isInteracting && chassisModel.isAlive && !invincible)
        {
            if (!view.teamDamage && damager.playerID == playerID)
            {
                return;
            }

            if (col != null && col.CompareTag(_shieldTag.val))
            {
                return;
            }

            // Example: damage 20 at splash 0.5 gives 10; if an AI dealt it and the enemy factor is
            // 1.5, the result is 15.
            float dmg = damager.damage * splashScale;
            if (damager.playerID == playerID)
            {
                dmg *= chassisModel.GetFactor(ModuleFactor.SELF_DAMAGE);
            }
            else if (damager.playerID == PlayerID.AI)
            {
                dmg *= _enemyDmgFactor.val;
            }
            else
            {
                // Only player-owned hulls (not AI or NONE) throttle environmental damage: the
                // first such hit in a frame is scaled and sets the view flag, and later ones that
                // frame are discarded entirely.
                if (!(playerID == PlayerID.AI || playerID == PlayerID.NONE) && damager.envDamage)
                {
                    if (view.envDamageThisFrame)
                    {
                        return;
                    }
                    else
                    {
                        dmg *= _playerEnvDmgFactor.val;
                        view.envDamageThisFrame = true;
                    }
                }
            }

            float extraCDmg = dmg;
            DamageType type = DamageType.NORMAL;

            // Chain damage is scaled by the chassis' CHAIN_DAMAGE factor on top of the owner
            // scaling above.
            if (damager.chainDamage)
            {
                extraCDmg *= chassisModel.GetFactor(ModuleFactor.CHAIN_DAMAGE);
            }

            if (damager.damage > 0f && extraCDmg > 0f)
            {
                // The second argument is the final-to-raw ratio, e.g. 15 / 20 = 0.75 in the
                // example above.
                view.OnDamaged(extraCDmg, extraCDmg / damager.damage, point, type);

                DamageEvent damage = new DamageEvent();
                damage.damager = damager;
                damage.damaged = this;
                damage.damagerPlayer = damager.playerID;
                damage.damagedPlayer = playerID;
                damage.damagerName = damager.entityName;
                damage.damagedName = entityName;
                damage.weaponName = damager.weaponName;
                damage.damage = extraCDmg;
                damage.maxHealth = model.maxHealth;
                // Holds the health before the hit; it is replaced only if chassisModel.Damage
                // actually changed health.
                damage.newHealth = chassisModel.health;
                damage.damageTypes = null;
                damage.position = point;

                damage.stunChance = damager.stunChance;
                damage.stunTimeMin = damager.stunTimeMin;
                damage.stunTimeMax = damager.stunTimeMax;

                float OldHealth = damage.newHealth;
                float NewHealth = chassisModel.Damage(damage);

                // onDamageOther fires only when health really moved, so hits fully absorbed by the
                // chassis produce no callback.
                if (OldHealth != NewHealth)
                {
                    damage.newHealth = chassisModel.health;
                    if (damager.onDamageOther != null)
                    {
                        damager.onDamageOther.Invoke(damage, false);
                    }
                }

                ShakeEvent shake = new ShakeEvent();
                shake.amp = 1;
                shake.dur = 0.3f;
                onDamaged.Dispatch(damage, shake);
            }
        }
    }

    public void AddForce(Vector3 force, IDamager damager)
    {
        // Knockback from environmental damagers is skipped on a player-owned hull once
        // environmental damage has been registered this frame.
        if (damager.envDamage && !(playerID == PlayerID.AI || playerID == PlayerID.NONE) && view.envDamageThisFrame)
        {
            return;
        }

        // The force goes to the nearest Rigidbody up the hierarchy; a hull without one takes no
        // knockback.
        Rigidbody rb = GetComponentInParent<Rigidbody>();
        if (rb)
        {
            rb.AddForce(force);
        }
    }
    /// <summary>
    /// Reuses the shared _factorInfos list, clearing and refilling it on each read, so a caller
    /// holding the list sees it change. Ammo values are the chassis base ammo times the hull's
    /// multiplier.
    /// </summary>
    public override List<FactorInfo> factorInfos
    {
        get
        {
            _factorInfos.Clear();
            _factorInfos.Add(new FactorInfo { factorType = ModuleFactor.HEALTH, factor = model.maxHealthFactor, val = model.maxHealth });
            _factorInfos.Add(new FactorInfo { factorType = ModuleFactor.PRIMARY_AMMO, factor = model.primAmmoFactor, val = chassisModel.baseAmmoPrim * model.primAmmo });
            _factorInfos.Add(new FactorInfo { factorType = ModuleFactor.SECONDARY_AMMO, factor = model.secAmmoFactor, val = chassisModel.baseAmmoSec * model.secAmmo });
            _factorInfos.Add(new FactorInfo { factorType = ModuleFactor.CAPACITY, factor = model.capacityFactor, val = model.capacity });

            return _factorInfos;
        }
    }

    /// <summary>
    /// Builds a fresh setup object on each read from the view's three hardpoint switches.
    /// </summary>
    public HardpointSetupList hardpoints
    {
        get
        {
            HardpointSetupList hardSL = new HardpointSetupList();
            hardSL.engine = view.engine;
            hardSL.primaries = view.primaries;
            hardSL.secondaries = view.secondaries;
            return hardSL;
        }
    }

    public int capacity { get { return model.capacity; } }
    public int itemSlots { get { return model.itemSlots; } }
    public float maxHealth { get { return model.maxHealth; } }

    /// <summary>
    /// Computed once and cached: the object's own collider plus enabled, non-trigger colliders
    /// found among its children, including inactive ones.
    /// </summary>
    public Collider[] colliders
    {
        get
        {
            if (_colliders == null)
            {
                List<Collider> allCs = new List<Collider>();
                Collider myC = GetComponent<Collider>();
                if (myC != null)
                {
                    allCs.Add(myC);
                }

                Collider[] cs = GetComponentsInChildren<Collider>(true);
                foreach (Collider c in cs)
                {
                    if (c.enabled && !c.isTrigger)
                    {
                        allCs.Add(c);
                    }
                }
                _colliders = allCs.ToArray();
            }
            return _colliders;
        }
    }

    public float primAmmoFactor { get { return model.primAmmo; } }
    public float secAmmoFactor { get { return model.secAmmo; } }

    public void SetCollisionLayer(int layer)
    {
        view.SetCollisionLayer(layer);
    }

    /// <summary>
    /// Lets each attached weapon ask the hull to shunt its collider layer through the view's
    /// ActorCollider.
    /// </summary>
    public void AddWeapon(IModuleWeapon_Mediator weapon)
    {
        weapon.onShuntCollisionLayer.AddListener(ShuntCollisionLayer);
    }

    protected void ShuntCollisionLayer(bool shunt = true)
    {
        if (view != null && view.myCollider != null)
        {
            view.myCollider.ShuntLayer(shunt);
        }
    }

    public void OnStunned(bool stunned)
    {
        view.OnStunned(stunned);
    }

    public void OnDie()
    {
        view.OnDie();
    }

    string IDamageableBase.entityName
    {
        get { return entityName; }
    }

    Transform IDamageableBase.transform
    {
        get { return transform; }
    }
}
