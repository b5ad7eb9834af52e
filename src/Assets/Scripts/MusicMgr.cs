using UnityEngine;
using FMODUnity;
using FMOD.Studio;

// Plays the level's FMOD music event and drives its parameters: the biome the player is in, whether they are in a
// corridor and how many enemies are alert (the combat intensity).
public class MusicMgr : IMusicMgr
{
    // one track across scenes: each scene's context makes its own manager
    private static EventInstance _track;
    private static string _trackPath;
    private Biome _biome = Biome.NONE;
    private bool _inCorridor;
    private int _enemiesAlert;

    public Biome biome
    {
        get { return _biome; }
        set { _biome = value; SetParam("Biome", (float)value); }
    }

    public bool inCorridor
    {
        get { return _inCorridor; }
        set { _inCorridor = value; SetParam("Corridor", value ? 1f : 0f); }
    }

    public int enemiesAlert { get { return _enemiesAlert; } }

    public void Play(Biome b)
    {
        biome = b;
        if (_track == null) return;
        PLAYBACK_STATE s;
        _track.getPlaybackState(out s);
        if (s == PLAYBACK_STATE.STOPPED || s == PLAYBACK_STATE.STOPPING) _track.start();
    }

    // A new track replaces the old one (fading it out); the alert count starts again with it.
    public void Play(string track)
    {
        if (string.IsNullOrEmpty(track) || track == _trackPath) return;
        if (_track != null)
        {
            _track.stop(STOP_MODE.ALLOWFADEOUT);
            _track.release();
        }
        _trackPath = track;
        _track = RuntimeManager.CreateInstance(track);
        _enemiesAlert = 0;
        biome = _biome;
        inCorridor = _inCorridor;
        SetParam("Alert", 0f);
        _track.start();
        Debug.Log("Music: " + track);
    }

    public void AddAlertEnemy(int count)
    {
        _enemiesAlert = Mathf.Max(0, _enemiesAlert + count);
        SetParam("Alert", _enemiesAlert);
    }

    private void SetParam(string name, float value)
    {
        ParameterInstance p;
        if (_track != null && _track.getParameter(name, out p) == FMOD.RESULT.OK)
        {
            p.setValue(value);
        }
    }
}
