/*
 * Stands in for an IDamageable that lives on another GameObject by forwarding every Damage
 * overload to it. Awake resolves the target and throws if it has none, while AddForce is ignored
 * and the damage signal and name come from the target.
 */
using TELDANEX.Behave;
using UnityEngine;

public class DummyDamageable : MonoBehaviour, IDamageable {
    public GameObject damageable;
    private IDamageable child;

    private DamageSignal _onDamaged = new DamageSignal();
    public string entityName { get { return child.entityName; } }

    private void Awake()
    {
        // Resolves the IDamageable on the linked object once. If none is found, this throws, so a
        // miswired object fails at load rather than on the first hit.
        child = damageable.GetInterface<IDamageable>();

        if (child == null)
        {
            throw new MissingComponentException("DummyDamageable (" + this.name + ")damageable' reference (" + damageable.name + ") must contain an IDamageable component");
        }
    }

    public void Damage(IDamager damager, Vector3 point, Collider col)
    {
        child.Damage(damager, point, col);
    }

    public void Damage(IDamager damager, Vector3 point, Vector3 normal, Collider col)
    {
        child.Damage(damager, point, normal, col);
    }

    public void Damage(IDamager damager, float splashFactor, Vector3 point, Collider col)
    {
        child.Damage(damager, splashFactor, point, col);
    }

    public void Damage(IDamager damager, float splashFactor, Vector3 point, Vector3 normal, Collider col)
    {
        child.Damage(damager, splashFactor, point, normal, col);
    }

    /// <summary>
    /// Forces are dropped here and are not passed on to the target.
    /// </summary>
    public void AddForce(Vector3 force, IDamager damager)
    {
    }

    /// <summary>
    /// Returns the target's signal, so listeners see its damage. The local signal is returned only
    /// when no target was resolved.
    /// </summary>
    public DamageSignal onDamaged { get { return child != null ? child.onDamaged : _onDamaged; } }
    Transform IDamageableBase.transform { get {return transform; } }
}
