/*
 * Reads and writes the player save under one fixed file name, using the base class's folder and
 * its read, write, exists and delete helpers. The mission and difficulty getters check for the
 * save first and return -1 when there is none. They read through a small two-field class, so only
 * those values are taken from the file.
 */
using Newtonsoft.Json;

public class SaveDataService : ServiceSaveBaseExt, ISaveDataService
{
    private const string FILE = "Player";

    public IPlayer_Model player
    {
        get
        {
            return ReadData<Player_Model>(FOLDER, FILE);
        }
    }

    public string playerJson
    {
        get
        {
            // Reads the stored model and reserializes it, giving callers the save as a JSON
            // string.
            return JsonConvert.SerializeObject(ReadData<Player_Model>(FOLDER, FILE));
        }
    }

    public int mission
    {
        get
        {
            if (hasSave)
            {
                return ReadData<PlayerDummy>(FOLDER, FILE).mission;
            }

            return -1;
        }
    }

    public bool hasSave
    {
        get
        {
            return Exists(FOLDER, FILE);
        }
    }

    public int difficulty
    {
        get
        {
            if (hasSave)
            {
                return ReadData<PlayerDummy>(FOLDER, FILE).difficulty;
            }

            return -1;
        }
    }

    public void Save(IPlayer_Model plyr)
    {
        // The as cast gives null for any IPlayer_Model that is not a Player_Model.
        WriteData(plyr as Player_Model, FOLDER, FILE);
    }

    public void Save(string plyrJson)
    {
        // The JSON is parsed into Player_Model before writing, so the file keeps the shape that
        // player reads back.
        WriteData(JsonConvert.DeserializeObject<Player_Model>(plyrJson), FOLDER, FILE);
    }

    public void Wipe()
    {
        Delete(FOLDER, FILE);
    }

    private class PlayerDummy
    {
        public int mission;
        public int difficulty;
    }
}
