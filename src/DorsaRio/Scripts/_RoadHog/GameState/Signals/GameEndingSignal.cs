/*
 * Parameterless signal dispatched by the death, win, portal, restart and menu commands.
 */
using strange.extensions.signal.impl;

public class GameEndingSignal : Signal
{
}
