/*
 * A consumable item that heals the chassis it is used on by the amount set on its view. Use hands
 * the whole amount and the duration t to the chassis model in one call. HealthLoop instead drips
 * it in step-second ticks, reporting progress through onUpdate and finally raising onExpire and
 * destroying the given object.
 */
using UnityEngine;
using InControl;
using strange.extensions.signal.impl;
using strange.extensions.injector.api;
using RSG;
using System.Collections;

public class ItemHealth_Mediator : ModuleItem_Mediator, ICraftable, IActor_Mediator, IModule_Mediator, IItemHealth_Mediator, IModuleItem_Mediator
{
    /// <summary>
    /// Healing duration in seconds, passed to AddHealth and used as the countdown length in
    /// HealthLoop.
    /// </summary>
    float t = 10f;
    float step = 1f;

    [Inject]
    public new ItemHealth_View view
    {
        get
        {
            return base.view as ItemHealth_View;
        }
        set
        {
            base.view = value;
        }
    }

    protected override string kIconKey { get { return "HP"; } }

    public override bool isHealth
    {
        get
        {
            return true;
        }
    }

    public float health
    {
        get
        {
            return view.health;
        }
    }

    public override void Use(IChassis_Mediator chassis)
    {
        chassis.chassisModel.AddHealth(view.health, t);
    }

    /// <summary>
    /// Each tick adds health * step / t, so with 25 health, t = 10 and step = 1 it adds 2.5 per
    /// second for ten ticks, 25 in total; onUpdate is sent before the event is updated, so the
    /// first dispatch reports old = new = max = t.
    /// </summary>
    IEnumerator HealthLoop(IChassis_Mediator chassis, GameObject toDestroy)
    {
        float timeToDie = t;
        FloatEvent fe = new FloatEvent();
        fe.maxValue = t;
        fe.oldValue = t;
        fe.newValue = t;
        while (timeToDie > 0f)
        {
            onUpdate.Dispatch(this, fe);
            fe.maxValue = t;
            fe.oldValue = timeToDie;
            chassis.chassisModel.AddHealth(view.health * step / t, false, true);
            timeToDie -= step;
            fe.newValue = timeToDie;
            yield return new WaitForSeconds(step);
        }
        onExpire.Dispatch(this);
        GameObject.Destroy(toDestroy);
    }
}
