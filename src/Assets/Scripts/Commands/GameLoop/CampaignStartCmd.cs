/*
 * Starts campaign mode. It supplies GameMode.CMP so the base command resolves the campaign level
 * manager, and on a restart it shifts the level to load by one.
 */
using System.Linq;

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

public class CampaignStartSignal : ModeStartSignal { }

public class CampaignStartCmd : ModeStartCmd
{
    protected override GameMode mode { get { return GameMode.CMP; } }

    protected override void PreLoad(ref int level)
    {
        base.PreLoad(ref level);

        if (restart)
        {
            // For example, a stored level 3 with restart true loads level 4. The base PreLoad runs
            // first.
            level += 1; // restart from next level
        }
    }
}
