/*
 * Strange signal whose single payload is a GameObject.
 */
using UnityEngine;

using strange.extensions.signal.impl;

public class EnterPortalSignal : Signal<GameObject>
{
}
