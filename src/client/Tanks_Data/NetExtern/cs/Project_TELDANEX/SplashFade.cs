/*
 * Replaces the splash screen with the main menu behind two fades. Execute fades from clear to
 * white. When that fade finishes, FadeIn hides the splash, shows the menu with active set to
 * false, and fades back to clear. The menu's active flag is set to true only after the second fade
 * completes.
 */
using UnityEngine;
using strange.extensions.command.impl;
using TELDANEX;
using TELDANEX.Map;

//bring up the main menu
public class SplashFadeCmd : Command
{
    #region Injects
    [Inject]
    public IGuiBase _splash { get; set; }
    [Inject]
    public GuiMainMenu _menu { get; set; }
    [Inject]
    public FadeSignal _fade { get; set; }
    #endregion

    public override void Execute()
    {
        FadeStage[] stages = new FadeStage[]
        {
            new FadeStage(Color.clear, Color.white, 1f, false, false, false, true)
        };
        _fade.Dispatch(stages, FadeIn, true);
    }

    private void FadeIn()
    {
        _splash.gameObject.SetActive(false);

        _menu.gameObject.SetActive(true);
        _menu.active = false;
        FadeStage[] stages = new FadeStage[]
        {
            new FadeStage(Color.white, Color.clear, 1f, false, false, false, true)
        };
        _fade.Dispatch(stages, () => { _menu.active = true; }, true);
    }
}

public class SplashFadeSignal : strange.extensions.signal.impl.Signal<IGuiBase, GuiMainMenu>
{

}
