/*
 * Signal carrying a perk ID string and the receiving player mediator.
 */
using UnityEngine;

using strange.extensions.signal.impl;

public class AddPerkSignal : Signal<string, IPlayer_Mediator>
{
}
