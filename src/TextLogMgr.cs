/*
 * Manages collectible text logs loaded from the "Logs" resources. PostInit instantiates one copy
 * of each prefab under an inactive cache object and indexes the copies by level. GetLog returns a
 * random unlocked log, trying the current level first and then lower ones. OnPickup unlocks the
 * log after the picked one, or the FULCRUM unlock after the last, and sets achievements. Other
 * managers and the level number are fetched lazily and then kept.
 */
using System.Collections.Generic;
using strange.extensions.injector.api;
using UnityEngine;

public class TextLogMgr : ManagerBase, ITextLogMgr, IUnlockablesMgr
{
    private ILevelMgr _levelMgr;
    private IUnlockMgr _unlockMgr;
    private IAchievementMgr _achievementMgr;

    private List<TextLog> _allLogs;
    private Dictionary<int, List<TextLog>> _logsByLevel;

    /// <summary>
    /// -1 means the level hasn't been read yet; it is read once from the level manager and then
    /// kept.
    /// </summary>
    private int _level = -1;

    /// <summary>
    /// Tri-state cache: 0 is unchecked, 1 found, -1 not found; after the first check the unlock
    /// manager isn't asked again.
    /// </summary>
    private int _allLogsFound = 0;

    /// <summary>
    /// Resolved from injectionBinder on first use and kept; the other manager properties follow the
    /// same pattern.
    /// </summary>
    private ILevelMgr levelMgr
    {
        get
        {
            if (_levelMgr == null)
            {
                _levelMgr = injectionBinder.GetInstance<ILevelMgr>();
            }

            return _levelMgr;
        }
    }

    [Inject]
    public IInjectionBinder injectionBinder
    {
        get;
        set;
    }

    private IUnlockMgr unlockMgr
    {
        get
        {
            if (_unlockMgr == null)
            {
                _unlockMgr = injectionBinder.GetInstance<IUnlockMgr>();
            }

            return _unlockMgr;
        }
    }

    private IAchievementMgr achievementMgr
    {
        get
        {
            if (_achievementMgr == null)
            {
                _achievementMgr = injectionBinder.GetInstance<IAchievementMgr>();
            }

            return _achievementMgr;
        }
    }

    protected override string ACTORS_PATH
    {
        get
        {
            return string.Empty;
        }
    }

    protected override string SUB_PATH
    {
        get
        {
            return "Logs";
        }
    }

    protected override UnlockCat _unlockCategory
    {
        get
        {
            return UnlockCat.TEXT;
        }
    }

    private int level
    {
        get
        {
            if (_level == -1)
            {
                _level = levelMgr.currentLevel;
            }

            return _level;
        }
    }

    public bool allLogsFound
    {
        get
        {
            switch (_allLogsFound)
            {
                case 0:
                    // "FULCRUM" is the guid of FulcrumUnlock, which OnPickup unlocks after the
                    // last log.
                    if (unlockMgr.IsUnlocked(UnlockCat.TEXT, "FULCRUM"))
                    {
                        _allLogsFound = 1;
                    }
                    else
                    {
                        _allLogsFound = -1;
                    }
                    return _allLogsFound == 1;

                case 1:
                    return true;

                case -1:
                    return false;
            }

            return false;
        }
    }

    protected override void AddMiscUnlocks(List<IUnlockable> iuls)
    {
        base.AddMiscUnlocks(iuls);

        iuls.Add(new FulcrumUnlock());
    }

    protected override void PostInit()
    {
        base.PostInit();
        _allLogs = new List<TextLog>();
        _logsByLevel = new Dictionary<int, List<TextLog>>();

        // create cache gameobject
        GameObject cache = new GameObject("TextLogCache");
        // While the cache is inactive, every log parented under it is inactive in the hierarchy
        // too; passing false to SetParent keeps each log's local transform values.
        cache.SetActive(false);

        // put 1 of every settings prefab in the cache
        foreach (KeyValuePair<string, ActorMeta> kvp in prefabs)
        {
            TextLog pref = GameObject.Instantiate(
                Resources.Load<TextLog>(kvp.Value.path));
            pref.transform.SetParent(cache.transform, false);
            // GetLog matches this guid against the unlock records.
            pref.guid = kvp.Value.guid;

            _allLogs.Add(pref);

            if (!_logsByLevel.ContainsKey(pref.level))
            {
                _logsByLevel[pref.level] = new List<TextLog>();
            }

            _logsByLevel[pref.level].Add(pref);
        }
    }

    public TextLog GetLog()
    {
        List<int> levelIndecies = new List<int>();

        // Each level from the current one down to 0 is expected to have an entry in _logsByLevel;
        // a missing level throws KeyNotFoundException.
        for (int l = level; l >= 0; l--)
        {
            levelIndecies.Clear();
            List<TextLog> logs = _logsByLevel[l];

            // Tries random indices, skipping repeats, until an unlocked log turns up or every
            // index on the level has been tried.
            while (levelIndecies.Count < logs.Count)
            {
                int i = UnityEngine.Random.Range(0, logs.Count);

                if(levelIndecies.Contains(i))
                {
                    continue;
                }

                if (unlockMgr.IsUnlocked(UnlockCat.TEXT, logs[i].guid))
                {
                    return logs[i];
                }

                levelIndecies.Add(i);
            }
        }

        return null;
    }

    /// <summary>
    /// Indices follow the order in which PostInit enumerated the prefabs.
    /// </summary>
    public TextLog GetLog(int i)
    {
        return _allLogs[i];
    }

    public TextLog DebugGetLog(int i)
    {
        return _allLogs[i];
    }

    public void OnPickup(TextLog log)
    {
        // A log that isn't in the list gives IndexOf -1, so nextLog is 0 and the first prefab is
        // unlocked.
        int nextLog = _allLogs.IndexOf(log) + 1;

        if (nextLog < _allLogs.Count)
        {
            int i = 0;

            // Finds the nextLog-th prefab by counting entries, which relies on prefabs enumerating
            // in the same order PostInit used to fill _allLogs.
            foreach (KeyValuePair<string, ActorMeta> kvp in prefabs)
            {
                if (i == nextLog)
                {
                    unlockMgr.Unlock(kvp.Value);
                }

                i++;
            }
        }
        else if (nextLog == _allLogs.Count)
        {
            unlockMgr.Unlock(new FulcrumUnlock());
        }

        // With 10 logs this is floor(9 / 2) = 4, so picking up the fifth log sets the first
        // achievement. Because of the else-if, when one log is both halfway and last, as with a
        // single log, only the first achievement is set.
        int halfwayPoint = Mathf.FloorToInt((_allLogs.Count - 1) / 2f);

        if (nextLog - 1 == halfwayPoint)
        {
            achievementMgr.SetAchievement("OneSideOfTheStory");
        }
        else if (nextLog == _allLogs.Count)
        {
            achievementMgr.SetAchievement("WrittenByTheLosers");
        }
    }

    /// <summary>
    /// Marks that every log was found. Its fixed guid is what allLogsFound checks, and
    /// AddMiscUnlocks adds it to the unlockables list.
    /// </summary>
    private class FulcrumUnlock : IUnlockable
    {
        public bool SetGuid()
        {
            return true;
        }

        public string name
        {
            get
            {
                return "FULCRUM";
            }
        }

        public string guid
        {
            get
            {
                return "FULCRUM";
            }
        }

        public int tier
        {
            get
            {
                return 999;
            }
        }

        public bool noLock
        {
            get
            {
                return false;
            }
        }

        public bool rex
        {
            get
            {
                return false;
            }
        }

        public UnlockCat unlockCat
        {
            get
            {
                return UnlockCat.TEXT;
            }
        }
    }
}
