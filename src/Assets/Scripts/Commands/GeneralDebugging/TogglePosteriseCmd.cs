/*
 * Flips enabled on the posterize filter of each camera in Camera.allCameras that has one, so
 * repeated calls switch the effect on and off.
 */
using UnityEngine;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

public class TogglePosteriseSignal : Signal<SignalDummy> { }

public class TogglePosteriseCmd : Command
{
    public override void Execute()
    {
        foreach (var cam in Camera.allCameras)
        {
            var pz = cam.GetComponent<CameraFilterPack_TV_Posterize>();
            if (pz != null)
            {
                pz.enabled = !pz.enabled;
            }
        }
    }
}
