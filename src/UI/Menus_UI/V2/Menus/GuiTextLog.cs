using strange.extensions.mediation.impl;
using UnityEngine;

/// <summary>
/// Logs stuff that is occurring, useful for recording time and positions for debugging purposes
/// </summary>
public class GuiTextLog : GuiBase, IGuiTextLog
{
    protected override bool _pausesGame
    {
        get { return true; }
    }

    protected override bool _switchable
    {
        get
        {
            return true;
        }
    }

    protected override bool _switchAlpha
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Set us up mediator/platforms
    /// </summary>
    public void Setup(TextLog log)
    {
        GetComponent<TextLogViewer>().SetLog(log);
    }

    /// <summary>
    /// Hook up all content to toggle in the future
    /// </summary>
    /// <param name="pid"></param>
    protected override void PostSetupPlayerID(PlayerID pid)
    {
        base.PostSetupPlayerID(pid);
        //Listen for mouse toggles on any interactables in our children
        UIInteractable[] ints = GetComponentsInChildren<UIInteractable>(true);
        foreach(UIInteractable u in ints)
        {
            ListenToInteractable(u);
        }
    }
}
