/*
 * Defines a generic reference-holding wrapper and the player-kill signal, which carries a damage
 * event.
 */
using strange.extensions.signal.impl;

public class NullableCmdWrapper<T> where T : class {
	public T val;
}

public class KillPlayerSignal : Signal<IPlayer_Mediator, DamageEvent> { }
