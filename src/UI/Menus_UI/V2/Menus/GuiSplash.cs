/*
 * Keeps the splash button selected every frame and, on the first start input, dispatches a fade
 * signal that carries this splash and the main menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Gui splash.
/// </summary>
public class GuiSplash : GuiBase
{
    [SerializeField] private GuiMainMenu _menu;
    [SerializeField] private GameObject _btn;
    private bool _activated;

    protected override bool _switchable { get { return false; } }

    #region Injections
    [Inject] public SplashFadeSignal _fade { get; set; }
    #endregion

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Focus goes back to the button whenever anything else becomes selected.
        if (EventSystem.current.currentSelectedGameObject != _btn)
        {
            Select(_btn);
        }
    }

    /// <summary>
    /// Start input
    /// </summary>
    public void UI_Start()
    {
        // Later start inputs do nothing, so the fade is dispatched only once.
        if (!_activated)
        {
            _activated = true;
            _fade.Dispatch(this, _menu);
        }
    }
}
