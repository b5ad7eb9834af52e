/*
 * Serves the campaign's level sequence and difficulty to the rest of the game. A level list is
 * picked from the unlocked campaign entries on first use and cached. Each playlist slot holds
 * interchangeable level names, one chosen at random. The current slot is found once by searching
 * for the loaded level's name, and the next-level answers build on it. Difficulty lives in static
 * fields until Clear. Perk counts come from cumulative nanite thresholds scaled by a world-factor
 * setting.
 */
using UnityEngine;
using Newtonsoft.Json;
using TELDANEX;

public class CampaignMgr : LevelMgr
{
    private const int MAX_DIFF = 2;
    private const int DEFAULT_DIFF = 1;
    private const string PATH = "Data/Campaigns/Campaign";
    private const int NANO_COST_BASELINE = 800;

    [Inject]
    public IUnlockMgr _uMgr { get; set; }
    [Inject]
    public IGamePrefsMgr _gamePrefsMgr { get; set; }
    [Inject]
    public IWorldFactorMgr _worldFactorMgr { get; set; }
    [Inject]
    public IPlayerManager _playerMgr { get; set; }
    [Inject(SDifficulty.bALLOW_SAVE_ANYWHERE)]
    public ISettingWriter<bool> _allowSave { get; set; }
    [Inject(SGame.bWARN_BEFORE_QUIT_TO_MENU)]
    public ISettingWriter<bool> _warnBeforeQuitToMenu { get; set; }
    [Inject(WorldFactor.NANOCART_COST)]
    public ISetting<float> _nanoCost { get; set; }

    /// <summary>
    /// -999 means the slot hasn't been looked up yet; -1 means the loaded level isn't in the
    /// playlist.
    /// </summary>
    private int _currentLevel = -999;

    private LevelList _ll;
    private LevelList ll
    {
        get
        {
            // The first unlocked entry is always taken. A later one replaces it only if its tier
            // is higher and its minDifficulty is no greater than the current difficulty. Every
            // unlocked file is loaded and parsed on this first access.
            if (_ll == null)
            {
                LevelList highest = null;
                ICampaignUnlock highestUnlock = null;
                foreach (IUnlockable u in _uMgr.GetUnlocked(UnlockCat.CAMPAIGN))
                {
                    ICampaignUnlock cu = u as ICampaignUnlock;
                    LevelList ll = JsonConvert.DeserializeFile<LevelList>(Resources.Load(cu.path) as TextAsset);
                    if (highest == null || highestUnlock == null || (cu.tier > highestUnlock.tier && ll.minDifficulty <= difficulty))
                    {
                        highest = ll;
                        highestUnlock = cu;
                    }
                }
                _ll = highest;
            }
            return _ll;
        }
    }

    public override string GetLevel(int l)
    {
        // Slots 0 to Count-1 yield a random variant and index Count yields the win level; with 4
        // slots, GetLevel(4) is the win level while GetLevel(5) or GetLevel(-1) gives an empty
        // string.
        if (l > -1)
        {
            if (l < ll.playlist.Count) return ll.playlist[l][Random.Range(0, ll.playlist[l].Count)];
            else if (l == ll.playlist.Count) return ll.win;
        }

        return string.Empty;
    }

    public override string introLevel { get { return ll.playlist[0][0]; } }

    public override string firstLevel { get { return ll.playlist[1][Random.Range(0, ll.playlist[1].Count)]; } }

    public override string nextLevel
    {
        get
        {
            int i = currentLevel;
            // An unknown current level stays -1, so the result is an empty string rather than slot
            // 0.
            if (i > -1) i++;
            return GetLevel(i);
        }
    }

    public override int nextLevelNum
    {
        get { return endLevel ? -1 : currentLevel + 1; }
    }

    public override bool endLevel { get { return currentLevel == ll.playlist.Count - 1; } }

    public override int currentLevel
    {
        get
        {
            if (_currentLevel < -1)
            {
                // Set before the search so a failed lookup isn't repeated on every read.
                _currentLevel = -1;
                for (int i = 0; i < ll.playlist.Count; i++)
                {
                    if (ll.playlist[i].Contains(loadedLevelName))
                    {
                        _currentLevel = i;
                        break;
                    }
                }
            }
            return _currentLevel;
        }
    }

    public override GameMode mode { get { return ll.mode; } }

    public override int missions { get { return ll.playlist.Count - 1; } }

    public override int maxDifficulty
    {
        get { return MAX_DIFF; }
    }

    private static int _difficulty;
    private static bool _difficultySet = false;
    public override int difficulty
    {
        get
        {
            // The first read latches the default; Clear resets the flag so the next read
            // recomputes it.
            if (!_difficultySet)
            {
                _difficulty = defaultDifficulty;
                _difficultySet = true;
            }
            return _difficulty;
        }
        protected set { _difficulty = value; }
    }
    public override int defaultDifficulty
    {
        get
        {
            int vpd = _playerMgr.difficulty;
            // A negative player difficulty falls back to the saved preference.
            return vpd < 0 ? _gamePrefsMgr.campaignDifficulty : vpd;
        }
    }

    /// <summary>
    /// Runs after injection, so the injected settings are usable here; saving anywhere is allowed
    /// only below the top difficulty, that is at 0 or 1.
    /// </summary>
    [PostConstruct]
    public void Init()
    {
        _warnBeforeQuitToMenu.val = true;
        _allowSave.val = difficulty < MAX_DIFF;
        _worldFactorMgr.SetDifficulty(difficulty, ll.mode.ToString());
    }

    public override void Clear()
    {
        base.Clear();
        _difficultySet = false;
    }

    private int PerksEarned(int nanites, out int prevBound, out int nextBound)
    {
        int result = 0;
        prevBound = nextBound = 0;
        // Each step adds ceil(Base * (0.66 * (n+1) + 0.34)) to the running threshold. With
        // _nanoCost at 1 the first perk needs about 800 nanites and the second about 1328 more. So
        // 1000 nanites gives 1 perk with bounds near 800 and 2128.
        for (;;)
        {
            float Base = NANO_COST_BASELINE * _nanoCost.val;
            float a = 0.66f;
            nextBound += Mathf.CeilToInt(Base * (a * (result + 1) + (1f - a)));
            if (nanites < nextBound) return result;
            result++;
            prevBound = nextBound;
        }
    }

    public override int PerksEarned(int levelNanites, int totalNanites)
    {
        // Perks earned this level are the perks at the new total minus those at the total before
        // it; total 1000 with 300 this level compares 1000 against 700, giving 1 minus 0.
        int oldNanites = totalNanites - levelNanites;
        int pb, nb;
        return PerksEarned(totalNanites, out pb, out nb) - PerksEarned(oldNanites, out pb, out nb);
    }

    public override void PerkBounds(int totalNanites, out int prevBound, out int nextBound)
    {
        // Only the bounds are wanted; the count is discarded.
        PerksEarned(totalNanites, out prevBound, out nextBound);
    }
}
