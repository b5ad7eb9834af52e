/*
 * Developer menu canvas for one player, opened and closed by that player's dev-menu input. Opening
 * shows the cursor and pauses time. The first open also moves the canvas in front of the player's
 * camera and builds module and perk buttons, once each. Button handlers dispatch injected signals
 * or change the player mediator, managers and scene objects directly. The static instance lets
 * SetRoomName reach the live menu, and a newer menu destroys the older one in Awake.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;
using System.Collections.ObjectModel;
using System.Collections.Generic;

[RequireComponent(typeof(Canvas))]
public class DevMenu : View
{
	/// <summary>
	/// The one live menu. SetRoomName reads it, and Awake replaces it.
	/// </summary>
	private static DevMenu _instance = null;

	/// <summary>
	/// The getter adopts this menu when none is stored. The setter destroys any stored menu's
	/// GameObject before storing the new value.
	/// </summary>
	private DevMenu instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = this;
			}

			return _instance;
		}
		set
		{
			if (_instance != null)
			{
				Debug.Log("Destroying previous DevMenu instance!");
				Destroy(_instance.gameObject);
			}

			_instance = value;
		}
	}

	/// <summary>
	/// Key into playerMediators and camCtrls, and the name used to fetch this player's input
	/// reader.
	/// </summary>
	[SerializeField]
	private PlayerID _playerID;

	/// <summary>
	/// Template cloned for every generated log, module and perk button.
	/// </summary>
	[SerializeField]
	private Button _invBtn;

	// Sounds

	[SerializeField, FMODUnity.EventRef]
	private string _openSound;

	[SerializeField, FMODUnity.EventRef]
	private string _closeSound;

	[SerializeField, FMODUnity.EventRef]
	private string _clickSound;

	// Panels

	[SerializeField]
	private GridLayoutGroup _available;

	[SerializeField]
	private GridLayoutGroup _perks;

	[SerializeField]
	private InputField _seed;

	[SerializeField]
	private InputField _roomName;

	[SerializeField]
	private GridLayoutGroup _logs;

	protected IInputReader _input;
	/// <summary>
	/// Set on each Open. Module and perk click handlers read it at click time, so they act on the
	/// current player chassis.
	/// </summary>
	protected IPlayer_Mediator _chassis;
	protected bool _isOpen = false;
	protected Canvas canvas = null;
	/// <summary>
	/// These flags keep the module and perk buttons from being built again on later opens.
	/// </summary>
	protected bool _modsPolled = false;
	protected bool _perksPolled = false;
	private bool _mobsInvuln;

	[Inject]
	public ITextLogMgr _logMgr { get; set; }

	/// <summary>
	/// The cast exposes DebugGetLog and OnPickup. "as" yields null if the injected manager is
	/// another type.
	/// </summary>
	private TextLogMgr logMgr { get { return _logMgr as TextLogMgr; } }

	[Inject]
	public IUnlockMgr _unlockMgr { get; set; }

	[Inject]
	public IStatsMgr _statsMgr { get; set; }

	[Inject]
	public strange.extensions.injector.api.IInjectionBinder injectionBinder { get; set; }

	[Inject]
	public ITime time { get; set; }

	[Inject]
	public ISetting<Dictionary<PlayerID, IPlayer_Mediator>> playerMediators { get; set; }

	[Inject]
	public IVRManager _vrMgr { get; set; }

	[Inject]
	public ISetting<Dictionary<PlayerID, ICameraController>> camCtrls { get; set; }

	[Inject(ModuleType.HULL)]
	public IModuleManager hullMgr { get; set; }

	[Inject(ModuleType.ENGINE)]
	public IModuleManager engMgr { get; set; }

	[Inject(ModuleType.PRIMARY)]
	public IModuleManager primMgr { get; set; }

	[Inject(ModuleType.SECONDARY)]
	public IModuleManager secMgr { get; set; }

	[Inject(ModuleType.ITEM)]
	public IModuleManager itemMgr { get; set; }

	[Inject]
	public IPerkMgr perkMgr { get; set; }

	[Inject]
	public ILangMgr langMgr { get; set; }

	[Inject]
	public AddModuleSignal addModule { get; set; }

	[Inject]
	public AddPerkSignal addPerk { get; set; }

	[Inject]
	public SavePlayerSignal savePlayer { get; set; }
	
	[Inject]
	public NextLevelSignal nextLevel { get; set; }

	[Inject]
	public EnterPortalSignal enterPortal { get; set; }

	[Inject]
	public TogglePixelSignal togglePixelFX { get; set; }

	[Inject]
	public TogglePosteriseSignal togglePosteriseFX { get; set; }

	[Inject]
	public ISettingWriter<Dictionary<DoorKeyColour, bool>> unlockedDoors { get; set; }

	protected override void Awake()
	{
		base.Awake();
		// Assigning through the setter destroys any menu that was already registered.
		instance = this;

		// Only buttons present at Awake get this listener. Buttons generated later call
		// PlayClickSound inside their own handlers.
		foreach (var btn in GetComponentsInChildren<Button>())
		{
			btn.onClick.AddListener(delegate { PlayClickSound(); });
		}
	}

	protected override void Start()
	{
		base.Start();

		_input = injectionBinder.GetInstance<IInputReader>(_playerID);
		// The listener lives on the input reader, so it keeps working after the GameObject is
		// hidden below.
		_input.onDevMenu.AddListener(ToggleOpen);
		
		canvas = GetComponent<Canvas>();

		gameObject.SetActive(false);

		// Builds 20 debug log buttons. ii holds each iteration's value for its closure, so button
		// 3 opens log 3 rather than the loop's final value.
		for (int i = 0; i < 20; i++)
		{
			int ii = i;
			var btn = Instantiate(_invBtn);
			btn.GetComponentInChildren<Text>().text = "Log " + ii;
			btn.onClick.AddListener(delegate
			{
				PlayClickSound();
				// The menu closes first, which unpauses time, before the log opens in the player's
				// ship menu and counts as picked up.
				Close();
				playerMediators.val[_playerID].gameObject.GetComponentInChildren<ShipMenuMgr>().OpenLog(logMgr.DebugGetLog(ii));
				logMgr.OnPickup(logMgr.DebugGetLog(ii));
			});
			btn.transform.SetParent(_logs.transform, false);
		}
	}

	public void PlayClickSound()
	{
		Sound.PlayOneShot(_clickSound, camCtrls.val[_playerID].pos);
	}

	protected void ToggleOpen(InputEvent evt)
	{
		if (_isOpen)
		{
			Close();
		}
		else
		{
			Open();
		}
	}

	public void Close()
	{
		// Each UI sound plays at this player's camera position.
		Sound.PlayOneShot(_closeSound, camCtrls.val[_playerID].pos);
		CursorManager.SetActive(false);

		_isOpen = false;
		time.Pause(false);
		gameObject.SetActive(false);
	}

	public void Open()
	{
		Sound.PlayOneShot(_openSound, camCtrls.val[_playerID].pos);
		CursorManager.SetActive(true);

		gameObject.SetActive(true);
		_isOpen = true;
		time.Pause(true);

		// Setup our available module buttons
		if (!_modsPolled)
		{
			// worldPositionStays false keeps the local transform under the camera. The += then
			// shifts it 0.55 units forward once, since the _modsPolled guard stops it
			// accumulating.
			transform.SetParent(camCtrls.val[_playerID].gameObject.transform, false);
			transform.localPosition += Vector3.forward * 0.55f;

			// Each module type gets its own button and text colours, e.g. engines are blue with
			// white text.
			SetupAvailableModuleBtns(itemMgr.actors,	ModuleType.ITEM,		Color.green,	Color.black);
			SetupAvailableModuleBtns(hullMgr.actors,	ModuleType.HULL,		Color.white,	Color.black);
			SetupAvailableModuleBtns(engMgr.actors,		ModuleType.ENGINE,		Color.blue,		Color.white);
			SetupAvailableModuleBtns(primMgr.actors,	ModuleType.PRIMARY,		Color.red,		Color.black);
			SetupAvailableModuleBtns(secMgr.actors,		ModuleType.SECONDARY,	Color.yellow,	Color.black);

			_modsPolled = true;
		}

		// Setup our perks if required
		if (!_perksPolled)
		{
			// perkName is copied per perk, so each button dispatches its own perk ID together with
			// _chassis as set at click time.
			foreach (var perk in perkMgr.GetPerks())
			{
				var perkName = perk.perkID;
				var btn = Instantiate(_invBtn);
				btn.GetComponentInChildren<Text>().text = perkName;

				// Parent
				btn.gameObject.transform.SetParent(_perks.transform, false);

				// Setup listener
				btn.onClick.AddListener(delegate {
					PlayClickSound();
					addPerk.Dispatch(perkName, _chassis); 
				});
			}

			_perksPolled = true;
		}

		// This runs on every open, so the handlers target the player mediator that was current
		// when the menu opened.
		_chassis = playerMediators.val[_playerID];

		// Set selection to first up top
		UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(GetComponentInChildren<Button>().gameObject);

		// Pick the GUI camera for VR or mono
		if (_vrMgr.vrActive)
		{
			GetComponent<Canvas>().worldCamera = camCtrls.val[_playerID].camGuiStereo;
		}
		else
		{
			GetComponent<Canvas>().worldCamera = camCtrls.val[_playerID].camGuiMono;
		}
		
		// The seed is read again on every open from the object named "SUBGEN".
		_seed.text = "Seed: " + GameObject.Find("SUBGEN").GetComponent<SUBGEN2>().config.seed;
	}

	protected void SetupAvailableModuleBtns(ReadOnlyCollection<ActorMeta> actors, ModuleType mt, Color btn, Color txt)
	{
		foreach (var actor in actors)
		{
			// Skips actors whose names start with lowercase "e" or contain "Blank". Both checks
			// are case-sensitive, so "eBomb" is skipped and "EBomb" is kept.
			if (!actor.name.StartsWith("e") && !actor.name.Contains("Blank"))
			{
				var name = actor.name;
				var go = Instantiate(_invBtn);

				// Colours
				var colours = go.colors;
				colours.normalColor = btn;
				go.colors = colours;
				go.GetComponentInChildren<Text>().text = name;
				go.GetComponentInChildren<Text>().color = txt;

				// Parent
				go.gameObject.transform.SetParent(_available.transform, false);

				// Setup listener
				go.onClick.AddListener(delegate {
					PlayClickSound();
					// The module is added with equip set to false.
					addModule.Dispatch(_chassis, new ModuleData() { name = name, mT = mt, equip = false });
				});
			}
		}
	}

	public void UI_SavePlayer()
	{
		savePlayer.Dispatch(playerMediators.val[_playerID]);
	}

	public void UI_LoadPlayer()
	{
		var pm = injectionBinder.GetInstance<IPlayerManager>();
		pm.Load(playerMediators.val[_playerID]);
	}

	public void UI_SkipLevel()
	{
		Close();
		enterPortal.Dispatch(playerMediators.val[_playerID].gameObject);
	}

	public void UI_SwitchLanguage()
	{
		// Switch languages
		if (langMgr.language == Language.EN)
		{
			langMgr.ChangeLanguage(Language.FR);
		}
		else
		{
			langMgr.ChangeLanguage(Language.EN);
		}
	}

	public void UI_ToggleGodMode()
	{
		playerMediators.val[_playerID].invulnerable = !playerMediators.val[_playerID].invulnerable;
	}

	public void UI_ToggleMobGodMode()
	{
		// Every AI found under Bootstrap gets the same flag rather than its own toggle, so they
		// stay in sync. Only AIs present at call time are affected.
		_mobsInvuln = !_mobsInvuln;

		foreach (var ai in GameObject.Find("Bootstrap").GetComponentsInChildren<AIChassis_Mediator>())
		{
			ai.invulnerable = _mobsInvuln;
		}
	}

	public void UI_ToggleInfAmmo()
	{
		playerMediators.val[_playerID].infAmmo = !playerMediators.val[_playerID].infAmmo;
	}

	public void UI_TogglePosterise()
	{		
		togglePosteriseFX.Dispatch(default(SignalDummy));
	}
	
	public void UI_TogglePixel()
	{
		togglePixelFX.Dispatch(default(SignalDummy));
	}

	public void UI_ToggleBloom()
	{
		// The player is found by its instantiated name. The true argument includes inactive
		// components, and each one's enabled state is flipped on its own.
		foreach (var so in GameObject.Find("Player(Clone)").GetComponentsInChildren<SENaturalBloomAndDirtyLens>(true))
		{
			so.enabled = !so.enabled;
		}
	}

	public void UI_ToggleGrade()
	{
		foreach (var so in GameObject.Find("Player(Clone)").GetComponentsInChildren<MoodMachine>(true))
		{
			so.enabled = !so.enabled;
		}
	}

	public void UI_ToggleFPS()
	{
		var fs = playerMediators.val[_playerID].gameObject.GetComponentsInChildren<HUDFPS>(true);

		if (fs != null && fs.Length > 0)
		{
			// Only the first HUDFPS found is toggled.
			fs[0].gameObject.SetActive(!fs[0].gameObject.activeSelf);
		}
	}

	public void UI_PerkMenu()
	{
		Close();
		playerMediators.val[_playerID].SelectPerks(false, null, true);
	}

	public void UI_TogglePath()
	{
		// NameToLayer gives a layer index and the shift makes its bit. Layer 9, for example, gives
		// mask 512.
		int pathMask  = 1 << LayerMask.NameToLayer("Pathnode");
		int uiMask = 1 << LayerMask.NameToLayer("UI");

		foreach (var cam in Camera.allCameras)
		{
			// Cameras that draw the UI layer are skipped. Every other camera has its Pathnode bit
			// flipped, cleared if set and set if clear.
			if ((cam.cullingMask & uiMask) != uiMask)
			{
				if ((pathMask & cam.cullingMask) == pathMask)
				{
					cam.cullingMask &= ~pathMask;
				}
				else
				{
					cam.cullingMask |= pathMask;
				}
			}
		}
	}

	public void UI_UnlockDoors()
	{
		foreach (var key in (DoorKeyColour[])System.Enum.GetValues(typeof(DoorKeyColour)))
		{
			// Only colours already in the dictionary are set to true; no new keys are added.
			if (unlockedDoors.val.ContainsKey(key))
			{
				unlockedDoors.val[key] = true;
			}
		}
	}

	public void UI_UncoverMap()
	{
		// Visit proxy means uncover
		foreach (var vn in GameObject.Find("Bootstrap/World").GetComponentsInChildren<Visnode>())
		{
			// This uses player ONE, not the menu's own player ID.
			vn.OnSeen(playerMediators.val[PlayerID.ONE]);
		}

		// Visit all rooms
		foreach (var room in SUBGEN2.GET.rooms)
		{
			// Entering and then exiting each room with a null argument marks every room visited.
			room.RoomEntered(null);
			room.RoomExited(null);
		}
	}

	bool screenshotMode = false;

	public void UI_ToggleScreenshotMode()
	{
		screenshotMode = !screenshotMode;

		var _player = playerMediators.val[_playerID].gameObject;

		// Cockpit
		var cp = _player.transform.FindChild("Cockpit");

		foreach (var cockCanvas in _player.GetComponentsInChildren<VRCameraRig>(true))
		{
			// Only rigs named "GUI" are hidden or shown.
			if (cockCanvas.name == "GUI")
			{
				cockCanvas.gameObject.SetActive(!screenshotMode);
			}
		}

		cp.FindChild("CameraCtrl/GuiInventory/ItemViewerBkg").gameObject.SetActive(!screenshotMode);
		cp.FindChild("CameraCtrl/Sensor/SensorSphere").gameObject.SetActive(!screenshotMode);

		// Hide chassis body if hull is attached
		foreach(var hull in _player.GetComponentsInChildren<ModuleHull_Mediator>(true))
		{
			// Only the hull in slot 0 has its Mesh child toggled.
			if (hull.currentSlot != 0) continue;
			hull.transform.Find("Mesh").gameObject.SetActive(!screenshotMode);
		}

		cp.FindChild("Mesh").gameObject.SetActive(!screenshotMode);

		// Hide rover mesh
		foreach (var mesh in _player.GetComponentsInChildren<Transform>(true))
		{
			if (mesh.name == "Mesh(Clone)")
			{
				mesh.gameObject.SetActive(!screenshotMode);
			}
		}

		// Only this root object's layer changes; its children keep their own layers.
		this.gameObject.layer = screenshotMode ? LayerMask.NameToLayer("Default") : LayerMask.NameToLayer("UI");
	}

	public void UI_ToggleHullMesh()
	{
		var player = playerMediators.val[_playerID];
		var hullView = player.gameObject.GetComponentInChildren<ModuleHull_View>();
		var hull = hullView.transform.Find("Mesh");
		// This always hides the mesh, so calling it again does not show it.
		hull.gameObject.SetActive(false);
	}

	public void UI_AddNanites()
	{
		AddAmmo(AmmoType.NANITES, 1000);
	}

	public void UI_AddEnergy()
	{
		AddAmmo(AmmoType.ENERGY, 20);
	}

	public void UI_AddBullets()
	{
		AddAmmo(AmmoType.BULLET, 150);
	}

	public void UI_AddPlasma()
	{
		AddAmmo(AmmoType.PLASMA, 15);
	}

	public void UI_AddDarts()
	{
		AddAmmo(AmmoType.DART, 10);
	}

	public void UI_AddMissiles()
	{
		AddAmmo(AmmoType.MISSILE, 4);
	}

	public void UI_AddAdvanced()
	{
		AddAmmo(AmmoType.ADVANCED, 2);
	}

	/// <summary>
	/// Each UI_Add button adds a fixed amount, e.g. 1000 nanites or 4 missiles, to this player's
	/// chassis model.
	/// </summary>
	private void AddAmmo(AmmoType at, float ammo)
	{
		playerMediators.val[_playerID].chassisModel.AddAmmo(at, ammo);
	}

	public void UI_WipeAmmo()
	{
		var ammoTypes = new Dictionary<AmmoType, float>();
		// Every ammo type except NONE and NANITES first gets 1 added. A single expense of
		// 1,000,000 per type is then requested.
		foreach (AmmoType val in System.Enum.GetValues(typeof(AmmoType)))
		{
			if (val != AmmoType.NONE && val != AmmoType.NANITES)
			{
				AddAmmo(val, 1);
				ammoTypes.Add(val, 1000000);
			}
		}
		var ammoData = new AmmoData(ammoTypes, 1, 1, 0, false);

		playerMediators.val[_playerID].chassisModel.ExpendAmmo(ammoData, null);
	}

	public void UI_AddKills()
	{
		// Kill stats always go to player ONE, whatever this menu's player is.
		_statsMgr.AddStat(StatName.KILLS, 100, PlayerID.ONE);
	}

	public void UI_AddMainKills()
	{
		// These kills also carry a MODE category with the main campaign mode's name.
		_statsMgr.AddStat(StatName.KILLS, 200, PlayerID.ONE, new Dictionary<StatCat, string>()
		{
			{ StatCat.MODE, GameMode.CMP_MAIN.ToString() }
		});
	}

	public void UI_UnlockBP()
	{
		UnlockCategory(UnlockCat.BLUEPRINT);
	}

	public void UI_UnlockCP()
	{
		UnlockCategory(UnlockCat.CAMPAIGN);
	}

	public void UI_UnlockCL()
	{
		UnlockCategory(UnlockCat.CLASS);
	}

	public void UI_UnlockDT()
	{
		UnlockCategory(UnlockCat.DATA);
	}

	public void UI_UnlockMB()
	{
		UnlockCategory(UnlockCat.MOB);
	}

	public void UI_UnlockMD()
	{
		UnlockCategory(UnlockCat.MODULE);
	}

	public void UI_UnlockPK()
	{
		UnlockCategory(UnlockCat.PERK);
	}

	public void UI_UnlockTX()
	{
		UnlockCategory(UnlockCat.TEXT);
	}

	public void UI_UnlockAll()
	{
		// Unlocks every category in enum order. MODULE takes the list path in UnlockCategory.
		foreach (UnlockCat cat in System.Enum.GetValues(typeof(UnlockCat)))
		{
			UnlockCategory(cat);
		}
	}

	private void UnlockCategory(UnlockCat cat)
	{
		// MODULE is bound to a list of unlockables managers. Every other category resolves one
		// manager keyed by the category, wrapped in a single-item list so one loop covers both.
		var mgrs = cat == UnlockCat.MODULE ? injectionBinder.GetInstance<List<IUnlockablesMgr>>(UnlockCat.MODULE)
			: new List<IUnlockablesMgr> { injectionBinder.GetInstance<IUnlockablesMgr>(cat) };
		foreach (var mgr in mgrs)
		{
			foreach (var iul in mgr.unlockables)
			{
				_unlockMgr.Unlock(iul);
			}
		}
	}

	public void UI_UnlockLogs()
	{
		// every log picked up in turn, as the log buttons do (the last unlockable is FULCRUM, which the last log unlocks)
		for (int i = 0; i < _logMgr.unlockables.Count - 1; i++)
		{
			logMgr.OnPickup(logMgr.DebugGetLog(i));
		}
	}

	public void UI_WipeSteam()
	{
		// The true argument also clears achievements, and StoreStats then commits the reset.
		Steamworks.SteamUserStats.ResetAllStats(true);
		Steamworks.SteamUserStats.StoreStats();
	}

	public void UI_Achieve()
	{
		// Sets every achievement by index, then commits them all in one StoreStats call.
		for (uint i = 0; i < Steamworks.SteamUserStats.GetNumAchievements(); i++)
		{
			Steamworks.SteamUserStats.SetAchievement(Steamworks.SteamUserStats.GetAchievementName(i));
		}
		Steamworks.SteamUserStats.StoreStats();
	}

	public void UI_ResetCam()
	{
		Coroutiner.StartCoroutine(ResetCam());
	}

	System.Collections.IEnumerator ResetCam()
	{
		// Waits one frame, disables the first object named "CameraCtrl", waits two frames, then
		// re-enables it.
		yield return null;

		var cam = GameObject.Find("CameraCtrl");
		cam.SetActive(false);

		yield return null;
		yield return null;

		cam.SetActive(true);
	}

	public static void SetRoomName(string roomName)
	{
		// Does nothing when no menu exists.
		if (_instance != null)
		{
			_instance._roomName.text = "Room: " + roomName;
		}
	}
}
