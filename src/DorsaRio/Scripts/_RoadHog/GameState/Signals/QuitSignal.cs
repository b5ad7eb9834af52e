/*
 * Signal carrying one bool, the same type as QuitCmdBase's forfeit.
 */
using UnityEngine;

using strange.extensions.signal.impl;

public class QuitSignal : Signal<bool>
{

}
