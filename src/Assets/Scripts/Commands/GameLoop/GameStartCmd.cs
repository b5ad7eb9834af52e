/*
 * Writes "Bootstrapped" to the Unity log when executed and does nothing else, marking that startup
 * reached this command.
 */
using UnityEngine;

using strange.extensions.command.api;
using strange.extensions.command.impl;
using strange.extensions.mediation.api;
using strange.extensions.mediation.impl;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.dispatcher.eventdispatcher.api;
using strange.extensions.dispatcher.eventdispatcher.impl;
using strange.extensions.signal.impl;

using strange.extensions.injector.api;

public class GameStartCmd : Command
{
    public override void Execute()
    {
        Debug.Log("Bootstrapped");
    }
}
