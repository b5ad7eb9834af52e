/*
 * Signal with no payload, which MainContext dispatches from Launch.
 */
using strange.extensions.signal.impl;

public class StartSignal : Signal { }
