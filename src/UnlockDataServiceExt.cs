/*
 * Stores unlock data in one file and caches it after the first write or successful read, so later
 * reads skip ReadData. A null result is not cached, so the next call reads the file again.
 */
using Newtonsoft.Json;

public class UnlockDataServiceExt : ServiceSaveBaseExt, IUnlockDataService
{
    private const string FILE = "Unlocked";

    private UnlockData _data;

    public void SetUnlocks(UnlockData data)
    {
        _data = data;
        WriteData(_data, FOLDER, FILE);
    }

    public UnlockData GetUnlocks()
    {
        if (_data == null)
        {
            _data = ReadData<UnlockData>(FOLDER, FILE);
        }

        return _data;
    }
}
