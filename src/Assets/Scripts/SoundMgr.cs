using UnityEngine;
using FMODUnity;
using FMOD.Studio;

// The game's mix: one FMOD mixer snapshot whose parameters set the bus volumes and the audio state of the game
// (menu, map, inventory, death... each ducks or filters the world). Volumes are kept in the audio preferences.
public class SoundMgr : ISoundMgr
{
    private const string MIXER = "snapshot:/Mixer";

    [Inject]
    public IAudioPrefsService _prefs { get; set; }

    private EventInstance _mixer;
    private bool _enabled = true;
    private AudioState _state = AudioState.NONE;
    private string _driver;

    public bool audioEnabled
    {
        get { return _enabled; }
        set { _enabled = value; Apply(); }
    }

    public float volMaster
    {
        get { return _prefs.prefs.volMaster; }
        set { _prefs.prefs.volMaster = Mathf.Clamp01(value); _prefs.SavePrefs(); Apply(); }
    }

    public float volMusic
    {
        get { return _prefs.prefs.volMusic; }
        set { _prefs.prefs.volMusic = Mathf.Clamp01(value); _prefs.SavePrefs(); Apply(); }
    }

    public float volFx
    {
        get { return _prefs.prefs.volFx; }
        set { _prefs.prefs.volFx = Mathf.Clamp01(value); _prefs.SavePrefs(); Apply(); }
    }

    public AudioState state
    {
        get { return _state; }
        set { _state = value; Apply(); }
    }

    [PostConstruct]
    public void Init()
    {
        if (_mixer == null)
        {
            _mixer = RuntimeManager.CreateInstance(MIXER);
            _mixer.start();
        }
        Apply();
    }

    // With no device list of our own, the wanted driver is remembered for when FMOD next picks its output.
    public void SetOutputDriver(string driverNameContains, bool toLower = true)
    {
        _driver = toLower ? driverNameContains.ToLower() : driverNameContains;
        Debug.Log("Audio output driver: " + _driver);
    }

    // Leaving a level: silence until the next level's player starts.
    public void OnEndLevel()
    {
        _enabled = false;
        _state = AudioState.LEVELOUT;
        Apply();
    }

    private void Apply()
    {
        if (_mixer == null) return;
        SetParam("Master", _enabled ? volMaster : 0f);
        SetParam("Music", volMusic);
        SetParam("Fx", volFx);
        SetParam("State", (float)_state);
    }

    private void SetParam(string name, float value)
    {
        ParameterInstance p;
        if (_mixer.getParameter(name, out p) == FMOD.RESULT.OK)
        {
            p.setValue(value);
        }
    }
}
