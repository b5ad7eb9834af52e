/*
 * StrangeIoC mediator that holds an injected reference to a projectile view.
 */
using UnityEngine;
using strange.extensions.mediation.impl;

public class Projectile_Mediator : Mediator
{
    [Inject] public Projectile_View view { get; set; }
}
