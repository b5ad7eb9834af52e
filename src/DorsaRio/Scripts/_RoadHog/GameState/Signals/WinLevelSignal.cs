/*
 * Signal carrying a player mediator; EnterPortalCmd dispatches it after its fade.
 */
using UnityEngine;

using strange.extensions.signal.impl;

public class WinLevelSignal : Signal<IPlayer_Mediator>
{
}
