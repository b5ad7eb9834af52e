// Keeps the game preferences in Settings/prefs.json; the first time, the language is chosen by SetDefaultLanguage.
public class GamePrefsDataServiceExt : ServiceSettingsBaseExt, IGamePrefsDataService
{
    private const string FILE = "prefs";

    private GamePrefs _prefs;

    /// <summary>
    /// Replaces the cached prefs and writes them at once; later GetPrefs calls return this object
    /// without reading the file.
    /// </summary>
    public void SetPrefs(GamePrefs prefs)
    {
        _prefs = prefs;
        WriteData(_prefs, FOLDER, FILE);
    }

    public GamePrefs GetPrefs()
    {
        if (_prefs == null)
        {
            _prefs = ReadData<GamePrefs>(FOLDER, FILE);
            if (_prefs.language == Language.NONE)
            {
                SetDefaultLanguage(_prefs);
                // Falls back to EN when an override of SetDefaultLanguage leaves NONE, and the
                // write below stores the choice so it is made only once.
                if (_prefs.language == Language.NONE) _prefs.language = Language.EN;
                WriteData(_prefs, FOLDER, FILE);
            }
        }
        return _prefs;
    }

    protected virtual void SetDefaultLanguage(GamePrefs prefs)
    {
        prefs.language = Language.EN;
    }
}
