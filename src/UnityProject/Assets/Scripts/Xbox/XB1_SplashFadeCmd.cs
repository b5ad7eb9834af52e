/*
 * Replaces the splash screen with the main menu. When the static immediate flag is set, the swap
 * happens at once. Otherwise a fade goes from clear to white, the screens swap, and a second fade
 * goes from white back to clear.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using strange.extensions.signal.impl;

public class XB1_SplashFadeCmd : strange.extensions.command.impl.Command
{
    public static bool immediate = false;

    [Inject]
    public IGuiBase _splash {get;set;}
    
    [Inject]
    public GuiMainMenu _menu {get;set;}
    
    [Inject]
    public FadeSignal _fade {get;set;}

    public override void Execute()
    {
        if(immediate)
        {
            _splash.gameObject.SetActive(false);
            _menu.gameObject.SetActive(true);
            _menu.active = true;
            // Reset after use, so only the next run of the command skips the fade.
            immediate = false;
        }
        else
        {
            _fade.Dispatch(new FadeStage[]{ new FadeStage(Color.clear, Color.white, 1) }, FadeIn, true);
        }
    }


    private void FadeIn()
    {
        _splash.gameObject.SetActive(false);
        _menu.gameObject.SetActive(true);
        // Kept false during the second fade; its completion callback sets it true.
        _menu.active = false;
        
        _fade.Dispatch(new FadeStage[]{ new FadeStage(Color.white, Color.clear, 1) }, () => _menu.active = true, true);
    }
}
