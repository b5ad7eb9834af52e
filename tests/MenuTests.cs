/*
 * Builds the options menu, dev menu and their pages by hand from bare GameObjects on a booted
 * context, then drives them through button callbacks and checks what reaches the managers, the
 * settings, Steam stats and the sound mixer. Private serialized fields are filled through Set
 * chains, or through SetBase when a base class declares the field. Each page is built inactive,
 * then handed to PlaceOptions, which parents it under the menu and activates everything together.
 * The last test reads the injection binder's private binding table to see whether a sound manager
 * instance already exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using strange.extensions.injector.impl;

public class MenuTests : GameTest
{
    /// <summary>
    /// Looked up again on every use, so it follows the bootstrap of whichever context is currently
    /// running.
    /// </summary>
    static Transform Scene { get { return Object.FindObjectOfType<GameBootstrap>().transform; } }

    /// <summary>
    /// A null parent leaves the object at the scene root. SetParent with false keeps its local
    /// values rather than its world position.
    /// </summary>
    static GameObject UI(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go;
    }

    static LangText Label(string name, Transform parent)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Text>();
        return go.AddComponent<LangText>();
    }

    static T Element<T>(string name, Transform parent) where T : Component
    {
        return UI(name, parent).AddComponent<T>();
    }

    // The project's menu style, as the scene's menus point at it.
    static MenuStyle Style()
    {
        return Resources.Load<MenuStyle>("GUI/MenuStyle");
    }

    /// <summary>
    /// Reflection on a derived type does not return private fields declared in a base class, so the
    /// declaring type is named explicitly.
    /// </summary>
    static void SetBase<T>(object target, string field, object value)
    {
        typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    // The options menu as the boot scene holds it (its tabs and one interaction group) with the given pages, set up for the player.
    static GuiMenu PlaceOptions(PlayerID pid, params SubmenuBase[] pages)
    {
        // The menu stays inactive while its fields are filled, so its components do not start
        // until the setup is complete.
        GameObject go = UI("OptionsMenu", Scene);
        go.SetActive(false);
        GuiMenu menu = go.AddComponent<GuiMenu>();
        // Set returns the component it was called on, which is what lets the calls chain.
        menu.Set("_tabPrefab", Resources.Load<MenuTabElement>("GUI/MenuTab")).Set("_tabsParent", UI("Tabs", go.transform).transform).Set("_restartBtn", UI("Restart", go.transform));
        SetBase<GuiBase>(menu, "_rootGroups", new CanvasGroup[0]);
        SetBase<GuiBase>(menu, "_toDeactivate", new GameObject[0]);
        // This one CanvasGroup is the group the controls test reads back to see whether the menu
        // still has focus.
        SetBase<GuiBase>(menu, "_interactionGroups", new[] { go.AddComponent<CanvasGroup>() });
        foreach (SubmenuBase page in pages)
        {
            // Pages are reparented and activated while the menu is still inactive, so they start
            // together with it when the menu is activated.
            page.transform.SetParent(go.transform, false);
            page.gameObject.SetActive(true);
        }
        go.SetActive(true);
        // The player id is set before the two frames that let the menu build itself, and Open
        // follows after those frames.
        menu.SetupPlayerID(pid);
        Engine.Run(2);
        menu.Open();
        Engine.Run(1);
        return menu;
    }

    // The controls page: its parents for settings, layouts and controllers, the rebinding button and the rebinding menu's place.
    static ControlMenu ControlsPage(MenuStyle style)
    {
        GameObject go = UI("Controls", null);
        go.SetActive(false);
        ControlMenu page = go.AddComponent<ControlMenu>().Set("style", style).Set("_prefsParent", UI("Prefs", go.transform).transform)
            .Set("_layoutsParent", UI("Layouts", go.transform).transform).Set("_layoutsLabel", UI("LayoutsLabel", go.transform))
            .Set("_controllersParent", UI("Controllers", go.transform).transform).Set("_rebindingBtn", UI("Rebinding", go.transform))
            .Set("_applyWarning", UI("ApplyWarning", go.transform));
        // The rebinding menu is later found among the page's children, placed under this parent.
        Element<RebindingMenuParent>("RebindingParent", go.transform);
        return page;
    }

    // Player one plays on the keyboard, so the joystick layout row is hidden; its buttons still switch the layout.
    [Fact]
    public void ControlsMenuSwitchesFromTheDefaultLayoutAndGivesUpFocusWhileTheRebindingMenuIsOpen()
    {
        MainContext context = Boot();
        ControlMenu controls = ControlsPage(Style());
        CanvasGroup focus = PlaceOptions(PlayerID.ONE, controls).GetComponent<CanvasGroup>();
        IPlayerCtrlMgr one = context.injectionBinder.GetInstance<IPlayerCtrlMgr>(PlayerID.ONE);
        // Both players start on the Standard layout, so the single Next step below must land on
        // Southpaw.
        Assert.Equal(("Standard", "Standard"), (one.ctrlLayoutName, context.injectionBinder.GetInstance<IPlayerCtrlMgr>(PlayerID.TWO).ctrlLayoutName));

        Transform layouts = controls.GetComponentInChildren<MenuBidirectionalApplyElement>(true).transform;
        layouts.Find("Next").GetComponent<UIInteractable>().onBtnClick.Invoke();
        layouts.Find("Apply").GetComponent<UIInteractable>().onBtnClick.Invoke();
        Assert.Equal("Southpaw", one.ctrlLayoutName);
        // Applying writes the layout both to player one's control manager and to the saved setting
        // keyed by player.
        Assert.Equal("Southpaw", context.injectionBinder.GetInstance<ISetting<Dictionary<PlayerID, string>>>(SInput.sCTRL_LAYOUT).val[PlayerID.ONE]);

        controls.UI_LaunchRebindingMenu();
        TELDANEX.RebindingMenu rebinding = controls.GetComponentInChildren<TELDANEX.RebindingMenu>();
        // Passes only if the rebinding menu exists and the options menu's group has stopped being
        // interactable.
        Assert.False(rebinding == null || focus.interactable);
        // Deactivating the rebinding menu is enough to hand focus back to the options menu.
        rebinding.gameObject.SetActive(false);
        Assert.True(focus.interactable);
        Assert.DoesNotContain("Exception", log);
    }

    // The codex page: the mob list (with its scroll bar) and the stand where a chosen mob is shown.
    static CodexMenu CodexPage(MenuStyle style)
    {
        GameObject go = UI("Codex", null);
        go.SetActive(false);
        GameObject list = UI("Mobs", go.transform);
        // The scroll bar manager gets the list's own RectTransform as its scroll area.
        list.AddComponent<ScrollBarMgr>().Set("_bar", UI("Bar", go.transform).AddComponent<Scrollbar>()).Set("_scrollRect", list.GetComponent<RectTransform>());
        return go.AddComponent<CodexMenu>().Set("style", style).Set("_mobBtnList", list.transform).Set("_meshParent", UI("Stand", go.transform).transform)
            .Set("_meshBase", UI("Base", go.transform)).Set("_meshLayer", "UI").Set("_shortName", Label("Name", go.transform))
            .Set("_longName", Label("Short", go.transform)).Set("_info", Label("Info", go.transform));
    }

    // The codex lists the ship, ground and turret mobs of Data/Codex; each unlocked one shows its model and its texts.
    [Fact]
    public void CodexListsTheMobsWithTheirKillProgressAndTheUnlockedOnesToChoose()
    {
        MainContext context = Boot();
        ILangMgr lang = context.injectionBinder.GetInstance<ILangMgr>();
        IStatsMgr stats = context.injectionBinder.GetInstance<IStatsMgr>();
        string[] unlocked = { "Hunter", "Crawler", "Turret" };
        // Drone stays at 3 kills while the other three mobs reach 10, so only those three should
        // unlock.
        stats.AddStat(StatName.KILLS, 3f, PlayerID.ONE, new Dictionary<StatCat, string> { { StatCat.ENEMY, LangText.ToCompKey("Drone", LangObjs.KEY_NAME) } });
        foreach (string mob in unlocked)
            stats.AddStat(StatName.KILLS, 10f, PlayerID.ONE, new Dictionary<StatCat, string> { { StatCat.ENEMY, LangText.ToCompKey(mob, LangObjs.KEY_NAME) } });
        // Unlocks are evaluated from the stats before the page exists, so the page sees the result
        // when it is built.
        context.injectionBinder.GetInstance<IUnlockMgr>().EvalGlobalUnlocks();

        CodexMenu codex = CodexPage(Style());
        PlaceOptions(PlayerID.ONE, codex);

        MenuButtonElement[] mobs = codex.transform.Find("Mobs").GetComponentsInChildren<MenuButtonElement>(true);
        Assert.Equal(5, mobs.Length);
        HUDElement drone = mobs.Select(m => m.GetComponentInChildren<HUDElement>()).Single(h => h != null && h.transform.Find("Name").GetComponent<Text>().text == lang.GetString("Drone", LangObjs.KEY_NAME));
        // The Drone row shows its 3 kills against a target of 10, the count the unlocked mobs
        // reached.
        Assert.Equal((3f, 10f), (drone.val, drone.max));
        // Five mobs are listed, but only the three unlocked ones can be chosen.
        Assert.Equal(3, mobs.Count(m => m.interactable));
        foreach (string mob in unlocked)
        {
            string name = lang.GetString(mob, LangObjs.KEY_NAME);
            mobs.Single(m => m.interactable && m.GetComponentInChildren<Text>().text == name).GetComponentInChildren<Button>().onClick.Invoke();
            Engine.Run(3);
            // Choosing a mob places its model under the stand and puts its name in the Name label.
            Assert.NotNull(codex.transform.Find("Stand").GetComponentInChildren<ModuleMesh>());
            Assert.Equal(name, codex.transform.Find("Name").GetComponent<Text>().text);
        }
        // No label may still contain a brace, which a format key left unfilled would show.
        Assert.All(codex.GetComponentsInChildren<Text>(true), t => Assert.DoesNotContain("{", t.text));
        Assert.DoesNotContain("Exception", log);
    }

    // The stats page: its tabs, its screens with their filter menus, and the overview's rows (the project's stat element).
    static StatsMenu StatsPage(MenuStyle style)
    {
        GameObject go = UI("Stats", null);
        go.SetActive(false);
        StatsMenu page = go.AddComponent<StatsMenu>().Set("style", style).Set("_tabsParent", UI("Tabs", go.transform).transform)
            .Set("_noDataMessage", UI("NoData", go.transform));
        foreach (string screen in new[] { "Overview", "Weapons", "Enemies", "Modules", "Ammo" })
        {
            GameObject s = UI(screen, go.transform);
            page.Set("_screen" + screen, s);
            // Overview and Ammo get no filter menu; the other three screens each get a Menu child.
            if (screen != "Overview" && screen != "Ammo") page.Set("_menu" + screen, UI("Menu", s.transform).transform);
        }
        foreach (string row in new[] { "Runs", "KD", "Dmg", "Acc", "Nanites", "Crafting" })
        {
            HUDElement stat = Object.Instantiate(Resources.Load<HUDElement>("GUI/StatElement"));
            stat.name = row;
            // Rows are named and parented under Overview so the test can reach them by paths such
            // as Overview/KD/Note.
            stat.transform.SetParent(go.transform.Find("Overview"), false);
            page.Set("_ov" + row, stat);
        }
        return page;
    }

    [Fact]
    public void StatsPageShowsTheOverviewWithItsRatioNotesAndItsTabsAndFilters()
    {
        MainContext context = Boot();
        IStatsMgr stats = context.injectionBinder.GetInstance<IStatsMgr>();
        var drone = new Dictionary<StatCat, string> { { StatCat.ENEMY, LangText.ToCompKey("Drone", LangObjs.KEY_NAME) } };
        // With 30 kills against 10 deaths, the KD note reads 3 : 1.
        stats.AddStat(StatName.KILLS, 30f, PlayerID.ONE, drone);
        stats.AddStat(StatName.DEATHS, 10f, PlayerID.ONE, drone);

        StatsMenu page = StatsPage(Style());
        PlaceOptions(PlayerID.ONE, page);

        Assert.Equal("3 : 1", page.transform.Find("Overview/KD/Note").GetComponent<Text>().text);
        Transform tabs = page.transform.Find("Tabs");
        // Five screens are built, but only four tabs appear.
        Assert.Equal(4, tabs.childCount);
        foreach (Transform tab in tabs)
        {
            tab.GetComponentInChildren<Button>().onClick.Invoke();
            Engine.Run(1);
        }
        // After every tab has been clicked in turn, the Modules screen is the one left showing.
        Assert.True(page.transform.Find("Modules").gameObject.activeSelf);
        Assert.All(page.GetComponentsInChildren<Text>(true), t => Assert.DoesNotContain("{", t.text));
        Assert.DoesNotContain("Exception", log);
    }

    // The dev menu as the level scene holds it: its log button template and the grid the log buttons go in.
    internal static DevMenu PlaceDevMenu()
    {
        GameObject go = new GameObject("DevMenu");
        go.SetActive(false);
        // The scene's bootstrap is looked up here, so a context must already be running.
        go.transform.SetParent(Scene);
        Button logBtn = new GameObject("LogBtn").AddComponent<Button>();
        new GameObject("Text").AddComponent<Text>().transform.SetParent(logBtn.transform);
        DevMenu menu = go.AddComponent<DevMenu>().Set("_playerID", PlayerID.ONE).Set("_invBtn", logBtn)
            .Set("_logs", new GameObject("Logs").AddComponent<GridLayoutGroup>());
        go.SetActive(true);
        Engine.Run(1);
        return menu;
    }

    [Fact]
    public void EachDevMenuButtonDoesWhatItsNameSays()
    {
        MainContext context = Boot();
        DevMenu dev = PlaceDevMenu();
        IUnlockMgr unlocks = context.injectionBinder.GetInstance<IUnlockMgr>();
        var buttons = new Dictionary<string, UnlockCat> { { "BP", UnlockCat.BLUEPRINT }, { "CP", UnlockCat.CAMPAIGN }, { "CL", UnlockCat.CLASS },
            { "DT", UnlockCat.DATA }, { "MB", UnlockCat.MOB }, { "PK", UnlockCat.PERK }, { "TX", UnlockCat.TEXT }, { "MD", UnlockCat.MODULE } };
        foreach (var b in buttons)
        {
            // Module unlockables are spread over a list of managers bound under MODULE; every
            // other category has a single manager.
            var all = b.Value == UnlockCat.MODULE ? context.injectionBinder.GetInstance<List<IUnlockablesMgr>>(UnlockCat.MODULE).SelectMany(m => m.unlockables)
                : context.injectionBinder.GetInstance<IUnlockablesMgr>(b.Value).unlockables;
            // At least one item must still be locked first; otherwise the check after the button
            // click would prove nothing.
            Assert.Contains(all, u => !unlocks.IsUnlocked(b.Value, u.guid));
            // Each button method is found by name from its two-letter key, for example UI_UnlockBP
            // for blueprints.
            typeof(DevMenu).GetMethod("UI_Unlock" + b.Key).Invoke(dev, null);
            Assert.All(all, u => Assert.True(unlocks.IsUnlocked(b.Value, u.guid), b.Key + " " + u.name));
        }

        int before, kills;
        bool ace, story;
        SteamUserStats.GetStat("kills", out before);
        dev.UI_AddKills();
        Engine.Run(1);
        Assert.True(SteamUserStats.GetStat("kills", out kills));
        // One click adds 100 to the Steam kills stat and to player one's global kill total.
        Assert.Equal((100, 100f), (kills - before, context.injectionBinder.GetInstance<IStatsMgr>().GetGlobalTotals(StatName.KILLS, PlayerID.ONE).total));
        dev.UI_Achieve();
        Assert.True(SteamUserStats.GetAchievement("Ace", out ace) && ace);
        // The wipe comes before the logs are unlocked, so only the story achievement survives. The
        // expected end state is zero kills, no Ace and the story achievement set.
        dev.UI_WipeSteam();
        dev.UI_UnlockLogs();
        SteamUserStats.GetStat("kills", out kills);
        SteamUserStats.GetAchievement("Ace", out ace);
        SteamUserStats.GetAchievement("WrittenByTheLosers", out story);
        Assert.Equal((0, false, true), (kills, ace, story));
    }

    // The mixer snapshot of the sound manager that the start made, if it made one.
    static float? MixerAtStart(MainContext context, string param)
    {
        IDictionary bindings = (IDictionary)typeof(InjectionBinder).GetField("bindings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(context.injectionBinder);
        // The binding table is keyed by type and name, and the last binding registered for the
        // unnamed ISoundMgr is the one read.
        InjectionBinding b = ((IList<InjectionBinding>)bindings[(typeof(ISoundMgr), (object)null)]).Last();
        // If no instance has been made yet, null is returned, because calling GetInstance would
        // create one and hide whether the start did.
        if (!(bool)typeof(InjectionBinding).GetField("hasValue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(b)) return null;
        object mixer = typeof(SoundMgr).GetField("_mixer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(context.injectionBinder.GetInstance<ISoundMgr>());
        FMOD.Studio.ParameterInstance p;
        float v;
        ((FMOD.Studio.EventInstance)mixer).getParameter(param, out p);
        p.getValue(out v);
        return v;
    }

    [Fact]
    public void SavedVolumesReachTheMixerAtTheStartOfTheNextSession()
    {
        MainContext context = Boot();
        context.injectionBinder.GetInstance<ISoundMgr>().volMusic = 0.25f;

        context = Restart();

        // The 0.25 music volume set before the restart must already be on the new session's mixer.
        // A null result, meaning no sound manager was made, fails this check.
        Assert.Equal(0.25f, MixerAtStart(context, "Music"));
    }
}
