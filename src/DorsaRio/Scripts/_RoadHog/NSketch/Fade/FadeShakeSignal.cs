/*
 * Signal that carries a player mediator and a float, the same types FadeShakeCmd injects.
 */
using UnityEngine;

using strange.extensions.signal.impl;

public class FadeShakeSignal : Signal<IPlayer_Mediator, float>
{

}
