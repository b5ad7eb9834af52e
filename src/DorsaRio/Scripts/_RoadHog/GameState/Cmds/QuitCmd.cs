/*
 * Quits the application after flagging that quitting is under way and running the shared quit
 * bookkeeping.
 */
using UnityEngine;

using strange.extensions.command.impl;
using strange.extensions.context.api;

public class QuitCmd : QuitCmdBase
{
    [Inject(GApp.bQUITTING)]
    public ISettingWriter<bool> _isQuitting { get; set; }

    public override void Execute()
    {
        _isQuitting.val = true;

        // save current state
        base.Execute();

        Application.Quit();
    }
}
