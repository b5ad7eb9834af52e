// Keeps the audio preferences in Settings/audio.json.
public class AudioPrefsServiceExt : ServiceSettingsBaseExt, IAudioPrefsService
{
    private const string FILE = "audio";

    private AudioPrefs _prefs;

    public AudioPrefs prefs
    {
        get
        {
            // The file is read only on first access, and later changes to the returned object
            // reach disk only when SavePrefs runs.
            if (_prefs == null)
            {
                _prefs = ReadData<AudioPrefs>(FOLDER, FILE);
            }
            return _prefs;
        }
        set
        {
            _prefs = value;
            SavePrefs();
        }
    }

    public void SavePrefs()
    {
        // This goes through the getter, so if nothing is loaded yet it reads the file before
        // writing it back.
        WriteData(prefs, FOLDER, FILE);
    }
}
