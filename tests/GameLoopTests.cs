using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The game loop as the scenes hold it: the boot scene's main menu, the loading screen, the level scenes (each with its
// GameBootstrap and a camera with its fades), the pause menu's restart and quit, the comfort calibrator.
public class GameLoopTests : GameTest
{
    string level;
    int levelNum = -99, unloaded;

    public GameLoopTests() { SceneManager.sceneUnloaded += s => unloaded++; }

    static T Set<T>(T c, params object[] fieldValues) where T : Component
    {
        for (int i = 0; i < fieldValues.Length; i += 2)
        {
            Type t = c.GetType();
            while (t.GetField((string)fieldValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) == null) t = t.BaseType;
            t.GetField((string)fieldValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).SetValue(c, fieldValues[i + 1]);
        }
        return c;
    }

    static GameObject Obj(string name, UnityEngine.Object parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent is GameObject g ? g.transform : ((Component)parent).transform, false);
        return go;
    }

    // a level scene: its bootstrap with the camera and its fades; LoadLevelSignal is watched
    MainContext Scene()
    {
        GameBootstrap boot = new GameObject("Bootstrap").AddComponent<GameBootstrap>();
        Obj("Cam", boot).AddComponent<Camera>().gameObject.AddComponent<CameraWorldFade>();
        Engine.Run(3);
        MainContext context = (MainContext)boot.context;
        context.injectionBinder.GetInstance<LoadLevelSignal>().AddListener((l, n) => { level = l; levelNum = n; });
        return context;
    }

    // the boot scene: the menu rig below the bootstrap, with the menu camera, the settings and log menus and the main menu
    GuiMainMenu MainMenu(MainContext context)
    {
        Transform boot = ((Component)context.contextView.GetComponent<GameBootstrap>()).transform;
        GameObject rig = new GameObject("MenuRig");
        rig.SetActive(false);
        rig.transform.SetParent(boot, false);
        Obj("Input", rig.transform).AddComponent<Input_View>();
        Obj("MenuCam", rig.transform).AddComponent<CameraController>();
        GuiBase settings = Obj("Settings", rig.transform).AddComponent<GuiBase>();
        GuiBase log = Obj("Log", rig.transform).AddComponent<GuiBase>();
        GameObject btn = Obj("ShipBtn", rig.transform);
        btn.AddComponent<Button>();
        Obj("Label", btn.transform).AddComponent<Text>().gameObject.AddComponent<LangText>();
        GuiMainMenu menu = Obj("MainMenu", rig.transform).AddComponent<GuiMainMenu>();
        GameObject main = Obj("Main", menu), campaign = Obj("Campaign", menu), tut = Obj("TutModal", menu);
        campaign.SetActive(false);
        tut.SetActive(false);
        PlayerSelectView select = Set(campaign.AddComponent<PlayerSelectView>(), "_shipBtnParentRedux", Obj("Ships", campaign).transform,
            "_shipInfoRedux", Obj("Info", campaign).AddComponent<Text>().gameObject.AddComponent<LangText>());
        Set(menu, "settingsMenu", settings, "logMenu", log, "cont", Obj("Continue", main).AddComponent<UIInteractable>(),
            "startCmp", Obj("New", main).AddComponent<UIInteractable>(), "campaign", campaign, "selectPlayerHelper", select,
            "playerSelectBtnPrefab", btn.AddComponent<UIInteractable>(), "playerLockedBtnPrefab", btn.GetComponent<UIInteractable>(),
            "tutModal", tut, "tutContinue", Obj("Go", tut).AddComponent<UIInteractable>(), "underModalGroup", main.AddComponent<CanvasGroup>(),
            "mainGroup", main.GetComponent<CanvasGroup>(), "credits", Obj("Credits", menu), "creditsRedux", Obj("CreditsRedux", menu),
            "notCredits", Obj("NotCredits", menu), "updateNewsPanel", Obj("News", menu));
        rig.SetActive(true);
        Engine.Run(2);
        return menu;
    }

    void Click(GuiMainMenu menu, string ship)
    {
        Transform ships = menu.GetComponentInChildren<PlayerSelectView>(true).shipBtnParent;
        Button btn = ships.GetComponentsInChildren<Button>(true).First(b => b.GetComponentInChildren<Text>(true).text == ship);
        btn.onClick.Invoke();
    }

    static Text Shown(string path) { return GameObject.Find("LoadingScreen(Clone)").transform.Find(path).GetComponent<Text>(); }

    // runs frames until the scene has changed, and returns the loading screen's texts as it showed them
    string[] LoadingAndLoad()
    {
        string[] texts = null;
        for (int i = 0, was = unloaded; i < 400 && unloaded == was; i++)
        {
            Engine.Run(1);
            if (texts == null && GameObject.Find("LoadingScreen(Clone)") != null && Shown("Canvas/Load").text != "")
                texts = new[] { Shown("Canvas/Load").text, Shown("Canvas/Name").text, Shown("Canvas/Tip").text };
        }
        return texts;
    }

    MainContext StartCampaign(string ship)
    {
        Scene().injectionBinder.GetInstance<CampaignStartSignal>().Dispatch(new Dictionary<PlayerID, PlayerSpawnData>
        {
            { PlayerID.ONE, new PlayerSpawnData { name = ship, mode = SaveMode.PREFAB, level = 0 } }
        }, false);
        LoadingAndLoad();
        return Scene();
    }

    // the first level with the ship spawned in it, as its spawner does once the level is generated
    MainContext StartCampaignWithTheShip(string ship)
    {
        MainContext context = StartCampaign(ship);
        new GameObject("Spawn").AddComponent<PlayerSpawner>().playerID = PlayerID.ONE;
        Engine.Run(1);
        SL0Wrapper.OnPostGenerate();
        Engine.Run(200);
        return context;
    }

    [Theory]
    [InlineData("Vanguard")]
    [InlineData("Striker")]
    public void ClickingAShipStartsTheCampaignWithItInTheFirstLevel(string ship)
    {
        MainContext context = Scene();
        context.injectionBinder.GetInstance<IGamePrefsMgr>().tutorial = false;
        GuiMainMenu menu = MainMenu(context);
        Assert.False(menu.transform.Find("Main/Continue").gameObject.activeSelf);
        int fades = 0;
        context.injectionBinder.GetInstance<FadeSignal>().AddListener((s, e, r) => fades++);

        menu.UI_Campaign();
        Engine.Run(1);
        Click(menu, ship);
        string[] shown = LoadingAndLoad();

        Assert.Equal(1, fades);
        Assert.Equal(("Intro", 0), (level, levelNum));
        Assert.Equal("Loading", shown[0]);
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Assert.Null(UnityEngine.Object.FindObjectOfType<GuiMainMenu>());
        Assert.Equal(ship, Scene().injectionBinder.GetInstance<ILevelMgr>().GetPlayerSpawnData(PlayerID.ONE).name);
    }

    // with the tutorial preference on, a ship's button opens the tutorial modal; its button that turns the tutorial off
    // starts the campaign with that ship
    [Fact]
    public void TheTutorialModalsNoTutorialStartsTheCampaignWithTheShipClicked()
    {
        MainContext context = Scene();
        GuiMainMenu menu = MainMenu(context);
        Button noTutorial = Obj("NoTutorial", menu.transform.Find("TutModal")).AddComponent<Button>();
        noTutorial.onClick.AddListener(menu.UI_DisableTutorial);

        menu.UI_Campaign();
        Engine.Run(1);
        Click(menu, "Vanguard");
        Engine.Run(1);
        Assert.True(menu.transform.Find("TutModal").gameObject.activeSelf);
        noTutorial.onClick.Invoke();
        LoadingAndLoad();

        Assert.Equal("Vanguard", Scene().injectionBinder.GetInstance<ILevelMgr>().GetPlayerSpawnData(PlayerID.ONE).name);
    }

    [Fact]
    public void ContinueStartsTheSavedRunAtItsNextMissionWithTheSaveKept()
    {
        MainContext context = Scene();
        ISaveDataService save = context.injectionBinder.GetInstance<ISaveDataService>();
        save.Save("{\"mission\": 1}");
        GuiMainMenu menu = MainMenu(context);

        Assert.True(menu.transform.Find("Main/Continue").gameObject.activeSelf);
        menu.UI_Continue();
        string[] shown = LoadingAndLoad();

        Assert.Equal(("Crystal_A", 2), (level, levelNum));
        Assert.Equal(new[] { "Sublevel 1", "Crystal Caves" }, shown.Take(2));
        Assert.True(save.hasSave);
    }

    // the playlist of Data/Campaigns/CampaignFirst: Intro, Lava_A|Lava_B, Crystal_A, Reactor, then the win level
    [Fact]
    public void NextLevelWalksThePlaylistShowingEachLevelsNameAndATip()
    {
        MainContext context = StartCampaign("Player");
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        string[][] walk = { new[] { "Lava_A", "Lava_B" }, new[] { "Crystal_A" }, new[] { "Reactor" } };
        for (int i = 0; i < walk.Length; i++)
        {
            context.injectionBinder.GetInstance<NextLevelSignal>().Dispatch();
            string[] shown = LoadingAndLoad();

            Assert.Contains(level, walk[i]);
            Assert.Equal((i + 1, level), (levelNum, SceneManager.GetActiveScene().name));
            Assert.Equal("Sublevel " + i, shown[0]);
            Assert.Equal(context.injectionBinder.GetInstance<ILangMgr>().GetString("sublevels", level), shown[1]);
            Assert.DoesNotContain("{", shown[2]);
            context = Scene();
        }
        context.injectionBinder.GetInstance<NextLevelSignal>().Dispatch();
        LoadingAndLoad();
        Assert.Equal("Win", SceneManager.GetActiveScene().name);
    }

    // Escape (the Rewired action Menu) opens the ship's pause menu
    static GuiMenu PauseMenu()
    {
        Rewired.ReInput.SetButton(0, InputReader.INAMES.MENU, true);
        Engine.Run(2);
        Rewired.ReInput.SetButton(0, InputReader.INAMES.MENU, false);
        Engine.Run(2);
        GuiMenu menu = UnityEngine.Object.FindObjectOfType<Player_View>().GetComponentInChildren<GuiMenu>(true);
        Assert.True(menu.isOpen);
        return menu;
    }

    // in a level, Escape opens the ship's pause menu on its option pages: the music volume and the controller layout changed
    // there are kept, and the menu's restart and its confirm start the run again from its first level, with the same ship
    [Fact]
    public void ThePauseMenusOptionsAreKeptAndItsRestartStartsTheRunAgainWithTheSameShip()
    {
        MainContext context = StartCampaignWithTheShip("Striker");
        GuiMenu menu = PauseMenu();
        Transform tabs = menu.transform.Find("TabsParent");
        Assert.Equal(4, tabs.childCount);

        menu.transform.Find("Audio/Prefs").GetChild(2).GetComponentInChildren<Slider>().value = 0.25f;
        for (int i = 1; i < 4; i++)
        {
            tabs.GetChild(i).GetComponent<Button>().onClick.Invoke();
            Engine.Run(2);
        }
        Transform layouts = menu.transform.Find("Controls/Layouts").GetChild(0);
        Click(layouts, "Next");
        Click(layouts, "Apply");
        Assert.All(menu.GetComponentsInChildren<Text>(true), t => Assert.DoesNotContain("{", t.text));
        Assert.Contains("Mouse", menu.transform.Find("Controls/Controllers").GetComponentsInChildren<Text>().Select(t => t.text));
        Click(menu, "Controls/Rebinding");
        TELDANEX.RebindingMenu rebinding = menu.GetComponentInChildren<TELDANEX.RebindingMenu>();
        Assert.NotNull(rebinding);
        rebinding.gameObject.SetActive(false);
        Click(menu, "RestartBtn");
        Engine.Run(2);
        Click(menu, "ConfirmBtn");
        LoadingAndLoad();

        Assert.Equal(1, levelNum);
        Assert.Equal(level, SceneManager.GetActiveScene().name);
        context = Scene();
        Assert.Equal("Striker", context.injectionBinder.GetInstance<ILevelMgr>().GetPlayerSpawnData(PlayerID.ONE).name);
        Assert.Equal(0.25f, context.injectionBinder.GetInstance<ISoundMgr>().volMusic);
        Assert.Equal("Southpaw", context.injectionBinder.GetInstance<IPlayerCtrlMgr>(PlayerID.ONE).ctrlLayoutName);
        Assert.DoesNotContain("Exception", log);
    }

    // the pause menu's Resume closes it; its Quit to menu and the confirm load the menu scene
    [Fact]
    public void ThePauseMenuResumesAndQuitsToTheMenuScene()
    {
        StartCampaignWithTheShip("Player");
        GuiMenu menu = PauseMenu();
        Click(menu, "Resume");
        Engine.Run(30);
        Assert.False(menu.isOpen);

        menu = PauseMenu();
        Click(menu, "QuitToMenu");
        Engine.Run(2);
        Click(menu, "ConfirmBtn");
        string[] shown = LoadingAndLoad();

        Assert.Equal(("", -1), (level, levelNum));
        Assert.Equal("Loading", shown[0]);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    // a scene's LevelMeta (as the level and menu scenes hold it) plays the scene's track, and returns the track that plays
    static FMOD.Studio.EventInstance Music(MainContext context, string track)
    {
        Set(Obj("LevelMeta", context.contextView).AddComponent<LevelMeta>(), "_music", track);
        Engine.Run(2);
        return (FMOD.Studio.EventInstance)typeof(MusicMgr).GetField("_track", BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(context.injectionBinder.GetInstance<IMusicMgr>());
    }

    [Fact]
    public void AfterQuittingToTheMenuOnlyTheMenusTrackPlays()
    {
        MainContext context = StartCampaign("Player");
        FMOD.Studio.EventInstance level = Music(context, "event:/Music/Level");

        context.injectionBinder.GetInstance<QuitToMenuSignal>().Dispatch(true);
        LoadingAndLoad();
        FMOD.Studio.EventInstance menu = Music(Scene(), "event:/Music/Menu");

        FMOD.Studio.PLAYBACK_STATE was, now;
        level.getPlaybackState(out was);
        menu.getPlaybackState(out now);
        Assert.Equal((FMOD.Studio.PLAYBACK_STATE.STOPPED, FMOD.Studio.PLAYBACK_STATE.PLAYING), (was, now));
    }

    // Escape reaches the main menu before any player has spawned: it closes the settings menu opened from the main menu
    [Fact]
    public void EscapeClosesTheMainMenusSettings()
    {
        GuiMainMenu menu = MainMenu(Scene());
        GuiBase settings = menu.transform.parent.Find("Settings").GetComponent<GuiBase>();

        menu.UI_Settings();
        Engine.Run(2);
        Assert.True(settings.isOpen);
        Rewired.ReInput.SetButton(0, InputReader.INAMES.MENU, true);
        Engine.Run(2);
        Rewired.ReInput.SetButton(0, InputReader.INAMES.MENU, false);

        Assert.False(settings.isOpen);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void TheComfortCalibratorStartsFromTheMainMenuWithoutWipingTheSave()
    {
        MainContext context = Scene();
        ISaveDataService save = context.injectionBinder.GetInstance<ISaveDataService>();
        save.Save("{\"mission\": 1}");
        GuiMainMenu menu = MainMenu(context);

        menu.UI_StartComfortCalibrator();
        LoadingAndLoad();

        Assert.Equal("ComfortCalibrator", SceneManager.GetActiveScene().name);
        Assert.True(save.hasSave);
    }

    // the calibrator's scene: its bootstrap (with the input view) and a player spawner, started as SL0Wrapper.PostGenerate
    // starts the spawners and the players; with the tutorial preference on (the default) the ship is still the calibrator's own
    [Fact]
    public void TheCalibratorsBootstrapSpawnsTheCalibratorShipWhichFlies()
    {
        var boot = new GameObject("Bootstrap").AddComponent<TELDANEX.ComfortCalibrator.ComfortCalibratorBootstrap>();
        Obj("Input", boot).AddComponent<Input_View>();
        new GameObject("Spawn").AddComponent<PlayerSpawner>().playerID = PlayerID.ONE;
        Engine.Run(3);
        Coroutiner.StartCoroutine(Spawner.StartSpawn());
        Engine.Run(3);

        Player_View ship = UnityEngine.Object.FindObjectOfType<Player_View>();
        Assert.Equal("ComfortCalibrator", ((Chassis_Model)ship.GetComponent<Player_Mediator>().chassisModel).actorName);
        ship.GetComponent<Player_Mediator>().PostGenerate();
        Engine.Run(120);
        Vector3 start = ship.transform.position;
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 1f);
        Engine.Run(60);
        Rewired.ReInput.SetAxis(0, InputReader.INAMES.MOVE_Z, 0f);
        Assert.True(Vector3.Distance(start, ship.transform.position) > 1f);
    }

    // the project's exit portal placed on the ship: the ship is in it and the level is won once the portal's fade is over
    static Player_Mediator WinThroughTheExitPortal()
    {
        Player_Mediator ship = UnityEngine.Object.FindObjectOfType<Player_Mediator>();
        Portal portal = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Industrial/Portal")).GetComponent<Portal>();
        Engine.Run(2);
        ship.transform.position = portal.transform.position;
        Engine.Run(240);
        return ship;
    }

    // the first level won through its exit portal shows the level's stats; their Save quits to the menu with the run saved
    // at its next mission
    [Fact]
    public void SavingOnTheLevelsStatsQuitsToTheMenuWithTheRunSaved()
    {
        MainContext context = StartCampaignWithTheShip("Striker");
        Player_Mediator ship = WinThroughTheExitPortal();
        Click(ship, "ShipMenu/Stats/ButtonsOnWinLevel/Save");
        LoadingAndLoad();

        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(1, context.injectionBinder.GetInstance<ISaveDataService>().mission);
        Assert.DoesNotContain("Exception", log);
    }

    // the campaign's last level won through its exit portal: the run's stats show "Run Won", and once they are done the
    // unlocks that the run earned are drawn as their tiles
    [Fact]
    public void WinningTheCampaignsLastLevelShowsRunWonAndDrawsItsUnlocks()
    {
        MainContext context = Scene();
        context.injectionBinder.GetInstance<IGamePrefsMgr>().tutorial = false;
        context.injectionBinder.GetInstance<CampaignStartSignal>().Dispatch(new Dictionary<PlayerID, PlayerSpawnData>
        {
            { PlayerID.ONE, new PlayerSpawnData { name = "Striker", mode = SaveMode.PREFAB, level = 3 } }
        }, false);
        LoadingAndLoad();
        Assert.Equal("Reactor", SceneManager.GetActiveScene().name);
        context = Scene();
        new GameObject("Spawn").AddComponent<PlayerSpawner>().playerID = PlayerID.ONE;
        Coroutiner.StartCoroutine(Spawner.StartSpawn());
        Engine.Run(5);
        SL0Wrapper.OnPostGenerate();
        Engine.Run(60);

        Player_Mediator ship = WinThroughTheExitPortal();
        Assert.Equal("Run Won", ship.transform.Find("ShipMenu/Stats/Title").GetComponent<Text>().text);
        Click(ship, "ShipMenu/Stats/ButtonsOnLoseLevel/Done");
        Engine.Run(30);

        Transform tiles = ship.GetComponentInChildren<GuiEndRunScreen>().transform.Find("UnlockTilesList");
        Assert.NotEqual(0, tiles.childCount);
        Assert.All(tiles.GetComponentsInChildren<UnlockTile>(), t => Assert.NotEqual("", t.transform.Find("Info").GetComponent<Text>().text));
        Assert.DoesNotContain("Exception", log);
    }
}
