// Saved audio preferences (IAudioPrefsService.prefs): the volumes of ISoundMgr.
public class AudioPrefs
{
    public float volMaster = 1f;
    public float volMusic = 1f;
    public float volFx = 1f;
}
