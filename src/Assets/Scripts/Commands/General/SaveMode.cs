// Where a spawned chassis comes from (and where serialisation writes): the save file, a new game plus, or the prefab JSON.
public enum SaveMode
{
    SAVE, NEWGAMEPLUS, PREFAB
}
