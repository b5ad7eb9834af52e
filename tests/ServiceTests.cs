/*
 * Checks the services reached through the injection binder of a booted context: saved preferences,
 * per-player control settings, world factors per difficulty, stats sent to Steam, performance
 * settings, language lookup and unlocks driven by stats. Values are written through a manager
 * interface and read back through the setting bound under a key. This is often done after Restart
 * has given a fresh context, so the value must have come back from what the earlier session saved.
 */
using System.Collections.Generic;
using Steamworks;
using Xunit;

public class ServiceTests : GameTest
{
    [Fact]
    public void GamePrefsAreSavedAndLoadedBackInTheNextSession()
    {
        MainContext context = Boot();
        // The shake value set on the manager is read later from the setting bound under
        // SGame.eSCREEN_SHAKE, so both reach the same stored value.
        context.injectionBinder.GetInstance<IGamePrefsMgr>().shake = ScreenShakeSetting.HIGH;
        context.injectionBinder.GetInstance<IGamePrefsMgr>().campaignDifficulty = 2;

        context = Restart();

        Assert.Equal(ScreenShakeSetting.HIGH, context.injectionBinder.GetInstance<ISetting<ScreenShakeSetting>>(SGame.eSCREEN_SHAKE).val);
        Assert.Equal(2, context.injectionBinder.GetInstance<IGamePrefsMgr>().campaignDifficulty);
    }

    [Fact]
    public void PlayerControlPrefsAreKeptPerPlayerAcrossSessions()
    {
        MainContext context = Boot();
        // Only player two's sensitivity changes; player one's is checked at the end to stay
        // different.
        context.injectionBinder.GetInstance<IPlayerCtrlMgr>(PlayerID.TWO).mouseSensitivity = 3.5f;

        context = Restart();
        context.injectionBinder.GetInstance<IPlayerCtrlMgr>(PlayerID.TWO);

        // All players' sensitivities are held in one dictionary setting keyed by PlayerID.
        Dictionary<PlayerID, float> sensitivity = context.injectionBinder.GetInstance<ISetting<Dictionary<PlayerID, float>>>(SInput.fMOUSE_SENSITIVITY).val;
        Assert.Equal(3.5f, sensitivity[PlayerID.TWO]);
        Assert.NotEqual(3.5f, context.injectionBinder.GetInstance<IPlayerCtrlMgr>(PlayerID.ONE).mouseSensitivity);
    }

    [Fact]
    public void WorldFactorsComeFromTheDataFilePerDifficultyWithTheModeOverridingTheDefaults()
    {
        MainContext context = Boot();
        IWorldFactorMgr factors = context.injectionBinder.GetInstance<IWorldFactorMgr>();
        ISetting<float> enemyDamage = context.injectionBinder.GetInstance<ISetting<float>>(WorldFactor.ENEMY_DMG);
        ISetting<float> ammoDecay = context.injectionBinder.GetInstance<ISetting<float>>(WorldFactor.AMMO_DECAY);

        // Difficulty 0 in CMP_MAIN gives enemy damage 0.6 and ammo decay 1.5; difficulty 2 in
        // CMP_HARD gives 1.75 and 0.75.
        factors.SetDifficulty(0, GameMode.CMP_MAIN.ToString());
        Assert.Equal(0.6f, enemyDamage.val);
        Assert.Equal(1.5f, ammoDecay.val);

        factors.SetDifficulty(2, GameMode.CMP_HARD.ToString());
        Assert.Equal(1.75f, enemyDamage.val);
        Assert.Equal(0.75f, ammoDecay.val);

        // A factor of 2 scales the current 1.75 to 3.5.
        factors.SetFactor(WorldFactor.ENEMY_DMG, 2f, false);
        Assert.Equal(3.5f, enemyDamage.val);
    }

    [Fact]
    public void StatsReachSteamThroughTheStatsListener()
    {
        MainContext context = Boot();
        IStatsMgr stats = context.injectionBinder.GetInstance<IStatsMgr>();
        int killsBefore = 0, primaryKillsBefore = 0;
        // Steam counters carry over between runs, so the test compares against the values read
        // before adding.
        SteamUserStats.GetStat("kills", out killsBefore);
        SteamUserStats.GetStat("kills_primary", out primaryKillsBefore);

        // One kill is tagged PRIMARY, one SECONDARY and one has no tag.
        stats.AddStat(StatName.KILLS, 1f, PlayerID.ONE, new Dictionary<StatCat, string> { { StatCat.MODULE_TYPE, "PRIMARY" } });
        stats.AddStat(StatName.KILLS, 1f, PlayerID.ONE, new Dictionary<StatCat, string> { { StatCat.MODULE_TYPE, "SECONDARY" } });
        stats.AddStat(StatName.KILLS, 1f, PlayerID.ONE);
        // Two frames let the stats listener pass the additions on to Steam.
        UnityEngine.Engine.Run(2);

        int kills = 0, primaryKills = 0;
        Assert.True(SteamUserStats.GetStat("kills", out kills) && SteamUserStats.GetStat("kills_primary", out primaryKills));
        // a filter drops only a stat whose tag differs: a stat without tags counts for it
        Assert.Equal(3, kills - killsBefore);
        Assert.Equal(2, primaryKills - primaryKillsBefore);
        // The global total counts all three kills whatever their tag.
        Assert.Equal(3f, stats.GetGlobalTotals(StatName.KILLS, PlayerID.ONE).total);
    }
}

public class ServiceStateTests : GameTest
{
    [Fact]
    public void PerformanceSettingsAreSavedAndAppliedInTheNextSession()
    {
        MainContext context = Boot();
        context.injectionBinder.GetInstance<IPerfMgr>().antialiasing = AntialiasingMode.FXAA;
        // The value written through IPerfMgr shows in the setting at once, before any restart.
        Assert.Equal(AntialiasingMode.FXAA, context.injectionBinder.GetInstance<ISetting<AntialiasingMode>>(SPerf.eANTIALIASING).val);

        context = Restart();

        Assert.Equal(AntialiasingMode.FXAA, context.injectionBinder.GetInstance<ISetting<AntialiasingMode>>(SPerf.eANTIALIASING).val);
    }

    [Fact]
    public void TextsComeInTheChosenLanguageWithEnglishAndTheKeyAsFallbacks()
    {
        ILangMgr lang = Boot().injectionBinder.GetInstance<ILangMgr>();

        lang.ChangeLanguage(Language.FR);
        // French has a text for quit. confirm_quit falls back to the English text, and an unknown
        // key comes back as "{section.key}".
        Assert.Equal("Quitter", lang.GetString("menu_main", "quit"));
        Assert.Equal("Quit?", lang.GetString("menu_main", "confirm_quit"));
        Assert.Equal("{menu_main.no_such_text}", lang.GetString("menu_main", "no_such_text"));
    }

    [Fact]
    public void AStatConditionUnlocksItsRewardOnceAndTheUnlockIsKept()
    {
        MainContext context = Boot();
        // One won level is the stat that meets the perk's condition.
        context.injectionBinder.GetInstance<IStatsMgr>().AddStat(StatName.LEVELS_WON, 1f, PlayerID.ONE);
        IUnlockMgr unlocks = context.injectionBinder.GetInstance<IUnlockMgr>();

        // Exactly one returned unlockable must be a perk that now reads as unlocked.
        IUnlockable perk = Assert.Single(unlocks.EvalGlobalUnlocks(), u => unlocks.IsUnlocked(UnlockCat.PERK, u.guid));
        // A second evaluation must not return the perk again.
        Assert.DoesNotContain(unlocks.EvalGlobalUnlocks(), u => u.guid == perk.guid);

        context = Restart();
        // After Restart the perk still reads as unlocked.
        Assert.True(context.injectionBinder.GetInstance<IUnlockMgr>().IsUnlocked(UnlockCat.PERK, perk.guid));
    }
}
