/*
 * Signal that carries an array of fade stages, an end callback and a flag.
 */
using UnityEngine;
using strange.extensions.command.impl;

using strange.extensions.signal.impl;

public class FadeSignal : Signal<FadeStage[], FadeEndCallback, bool>
{
}
