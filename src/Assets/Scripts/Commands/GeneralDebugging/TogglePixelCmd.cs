/*
 * Flips enabled on the PixelImageEffect of each camera in Camera.allCameras that has one, so
 * repeated calls switch the effect on and off.
 */
using UnityEngine;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

public class TogglePixelSignal : Signal<SignalDummy> { }

public class TogglePixelCmd : Command
{
    public override void Execute()
    {
        foreach (var cam in Camera.allCameras)
        {
            var pie = cam.GetComponent<PixelImageEffect>();
            if (pie != null)
            {
                pie.enabled = !pie.enabled;
            }
        }
    }
}
