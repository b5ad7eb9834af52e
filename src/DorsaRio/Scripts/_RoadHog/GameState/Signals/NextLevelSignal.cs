/*
 * Parameterless signal the win-level commands dispatch to move on.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class NextLevelSignal : Signal
{

}
