/*
 * Submenu with master, sound effect and music volume sliders. Each slider starts at the sound
 * manager's current value on a 0 to 1 range, and each change is written back to that manager.
 */
using UnityEngine;
using FMODUnity;

public class AudioMenu : SubmenuBase
{

    [SerializeField] private Transform _prefsParent;
    [Inject] public ISoundMgr _mgr { get; set; }

    protected override string kObj
    {
        get
        {
            return LangObjs.MENU_AUDIO;
        }
    }

    /// <summary>
    /// The prefs parent holds the sliders, so it is the layout to rebuild.
    /// </summary>
    protected override Transform[] layoutsToRebuild { get { return new Transform[] { _prefsParent }; } }
    private MenuSliderElement _master, _sound, _music;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        //Setup all the sliders
        SetupSlider(style.slider, UI_ChangeMasterVolume, _prefsParent, _mgr.volMaster, 0, 1, kObj, "master");
        SetupSlider(style.slider, UI_ChangeSoundVolume, _prefsParent, _mgr.volFx, 0, 1, kObj, "sound");
        SetupSlider(style.slider, UI_ChangeMusicVolume, _prefsParent, _mgr.volMusic, 0, 1, kObj, "music");
        // Runs after all three sliders have been added to the prefs parent.
        PostLayout();
    }

    /// <summary>
    /// Raises the slider event.
    /// </summary>
    /// <param name="val">Value.</param>
    private void UI_ChangeMasterVolume(float val)
    {
        // Slider changes that arrive while the menu is not open never reach the sound manager; the
        // two handlers below follow the same rule.
        if (!isOpen)
        {
            return;
        }
        _mgr.volMaster = val;
    }
    private void UI_ChangeSoundVolume(float val)
    {
        if (!isOpen)
        {
            return;
        }
        _mgr.volFx = val;
    }
    private void UI_ChangeMusicVolume(float val)
    {
        if (!isOpen)
        {
            return;
        }
        _mgr.volMusic = val;
    }

}
