/*
 * Drives the main menu. A single state property opens one of settings, log, campaign player-select
 * or credits and closes whichever of the others is showing. Start builds one button per player
 * actor (a locked or an unlocked prefab) and one per difficulty level, and wires their clicks
 * either to the tutorial modal or straight to the campaign start signal with a player-one spawn
 * dictionary. Player one's cancel and menu input return the state to NONE. Starting a campaign
 * makes the menu inactive, which stops raycasts and navigation events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;
using TELDANEX;
using TELDANEX.ComfortCalibrator;
using System.Collections.ObjectModel;

[RequireComponent(typeof(CanvasGroup))]
public class GuiMainMenu : GuiBase, IGuiMainMenu
{
	ReadOnlyCollection<ActorMeta> _playerActors;
	IPlayerManager _playerMgr;

	#region Injected Dependencies
	[Inject]
	public CampaignStartSignal start { get; set; }

	[Inject]
	public ComfortCalibratorStartSignal startComfort { get; set; }

	[Inject]
	public IPlayerManager playerMgr
	{
		get { return _playerMgr; }
		// Caches the actor list on injection because Start iterates `_playerActors`, so this must
		// be set before Start runs.
		set { _playerMgr = value; _playerActors = value.actors; }
	}
	#endregion

	#region Private Members

	private enum MainMenuState
	{
		NONE,
		SETTINGS,
		SELECTPLAYER,
		CREDITS,
		LOG,
	}

	Rewired.Controller[] _ctrls;

	MainMenuState _state;

	/// <summary>
	/// Spawn data held while the tutorial modal is shown, so UI_StartCmp can start the run the
	/// player originally picked.
	/// </summary>
	PlayerSpawnData _modalPsd;
	#endregion

	#region Serialized Members
	[UnityEngine.SerializeField]
	GuiBase settingsMenu, logMenu;

	[Header("Campaign")]
	[UnityEngine.SerializeField]
	UIInteractable cont;
	[UnityEngine.SerializeField]
	UIInteractable startCmp;
	[UnityEngine.SerializeField]
	GameObject campaign;
	[UnityEngine.SerializeField]
	PlayerSelectView selectPlayerHelper;
	[UnityEngine.SerializeField]
	UIInteractable playerSelectBtnPrefab;
	[UnityEngine.SerializeField]
	UIInteractable playerLockedBtnPrefab;

	[Header("Tutorial")]
	[UnityEngine.SerializeField]
	GameObject tutModal;
	[UnityEngine.SerializeField]
	UIInteractable tutContinue;
	[UnityEngine.SerializeField]
	CanvasGroup underModalGroup;
	[UnityEngine.SerializeField]
	CanvasGroup mainGroup;

	[UnityEngine.SerializeField]
	[Header("Credits")]
	GameObject credits;
	[UnityEngine.SerializeField]
	GameObject creditsRedux;
	[UnityEngine.SerializeField]
	GameObject notCredits;

	[Header("Update News")]
	[UnityEngine.SerializeField]
	GameObject updateNewsPanel;
	[UnityEngine.SerializeField]
	LangText updateNewsMessage;
	#endregion

	bool _active = true;

	#region Private Properties

	protected override bool _switchable { get { return false; } }

	public bool active
	{
		get { return _active; }
		// Navigation is switched off on the global EventSystem, not only on this canvas, so while
		// inactive no UI in the scene receives navigation events.
		set { _active = value; GetComponent<CanvasGroup>().blocksRaycasts = value; EventSystem.current.sendNavigationEvents = value; }
	}

	MainMenuState state
	{
		get { return _state; }
		// Every assignment, even to the current state, re-enables the group under the modal and
		// hides the tutorial modal, so any state change also dismisses the modal.
		set {
			_state = value;

			//Make sure we aren't unresponsive
			underModalGroup.interactable = true;

			if (tutModal.activeSelf)
			{
				tutModal.SetActive(false);
			}

			notCredits.SetActive(value != MainMenuState.CREDITS);
			creditsRedux.SetActive(value == MainMenuState.CREDITS);

			switch (value)
			{
				case MainMenuState.NONE:
					if (settingsMenu.isOpen)
					{
						settingsMenu.Close(false);
					}
					if (logMenu.isOpen)
					{
						logMenu.Close(false);
					}
					if (campaign.activeSelf)
					{
						campaign.SetActive(false);
					}

					SelectLast(mainGroup.gameObject);
					break;

				case MainMenuState.SETTINGS:
					if (logMenu.isOpen)
					{
						logMenu.Close(false);
					}
					if (!settingsMenu.isOpen)
					{
						settingsMenu.Open();
					}
					if (campaign.activeSelf)
					{
						campaign.SetActive(false);
					}

					break;

				case MainMenuState.LOG:
					if (settingsMenu.isOpen)
					{
						settingsMenu.Close(false);
					}
					if (!logMenu.isOpen)
					{
						logMenu.Open();
					}
					if (campaign.activeSelf)
					{
						campaign.SetActive(false);
					}

					break;

				case MainMenuState.SELECTPLAYER:
					if (settingsMenu.isOpen)
					{
						settingsMenu.Close(false);
					}
					if (logMenu.isOpen)
					{
						logMenu.Close(false);
					}
					if (!campaign.activeSelf)
					{
						campaign.SetActive(true);
						// Selection is forced only when the panel was just opened, so re-entering
						// SELECTPLAYER while it is open keeps the current selection.
						SelectPriority(campaign);
					}
					break;

				case MainMenuState.CREDITS:
					if (campaign.activeSelf)
					{
						campaign.SetActive(false);
					}
					// Credits clear the selection, so no button stays highlighted behind the
					// credits.
					Select((GameObject)null, false);
					break;
			}
		}
	}

	[Inject]
	public ICtrlMgr _ctrlMgr { get; set; }

	[Inject(PlayerID.ONE)]
	public IPlayerCtrlMgr _p1CtrlMgr { get; set; }
	[Inject(PlayerID.TWO)]
	public IPlayerCtrlMgr _p2CtrlMgr { get; set; }
	[Inject(PlayerID.THREE)]
	public IPlayerCtrlMgr _p3CtrlMgr { get; set; }
	[Inject(PlayerID.FOUR)]
	public IPlayerCtrlMgr _p4CtrlMgr { get; set; }

	IInputReader _hardInput;

	[Inject(PlayerID.ONE)]
	public IInputReader input
	{
		get { return _hardInput; }
		// Both the UI-cancel and the menu events route to Cancel.
		set { _hardInput = value;
			_hardInput.onUICancel.AddListener(Cancel);
			_hardInput.onMenu.AddListener(Cancel); }
	}

	[Inject]
	public IUnlockMgr _unlocksMgr { get; set; }

	[Inject]
	public IGamePrefsMgr _gamePrefsMgr { get; set; }

	[Inject]
	public ILangMgr _langMgr { get; set; }

	string _updateNewsGuid = null;

	private string updateNewsGuid
	{
		get
		{
			// Computed once; string.Empty is stored before the search, so later calls skip the
			// lookup even when no key qualifies.
			if (_updateNewsGuid == null)
			{
				_updateNewsGuid = string.Empty;
				var ks = _langMgr.GetKeys(LangObjs.UPDATE_NEWS);
				if (ks != null && ks.Count > 0)
				{
					// Scans from the end and takes the last key that is not the title key; for
					// keys [title, a, b] the result is "b".
					for (int i = ks.Count - 1; i >= 0; i--)
					{
						if (ks[i] != LangObjs.KEY_TITLE)
						{
							_updateNewsGuid = ks[i];
							break;
						}
					}
				}
			}

			return _updateNewsGuid;
		}
	}

	[Inject]
	public ILevelMgr _levelMgr { get; set; }
	#endregion

	#region Unity Lifecycle

	protected override void Awake()
	{
		base.Awake();
		// Both sub-menus take input from player one only.
		settingsMenu.SetupPlayerID(PlayerID.ONE);
		logMenu.SetupPlayerID(PlayerID.ONE);
	}

	protected override void Start()
	{
		base.Start();
		
		// The GUI cameras come from the first camera controller found under this object's parent.
		var camCtrl = Ext_MB_GetInterface.GetInterfaceInChildren<ICameraController>(transform.parent.gameObject, false);
		SetupCamera(camCtrl.camGuiMono, camCtrl.camGuiStereo);

		foreach (var p in _playerActors)
		{
			var unlocked = _unlocksMgr.IsUnlocked(UnlockCat.CLASS, p.guid);
			// Copied to a local so each delegate captures this actor's name rather than the loop
			// variable.
			string playerName = p.name;
			var npBtn = Instantiate<UIInteractable>(unlocked ? playerSelectBtnPrefab : playerLockedBtnPrefab);
			npBtn.transform.SetParent(selectPlayerHelper.shipBtnParent, false);
			// Only the first LangText in the button, inactive ones included, receives the name.
			npBtn.gameObject.GetComponentsInChildren<LangText>(true)[0].Set(playerName, LangObjs.KEY_NAME);

			ListenToInteractable(npBtn);

			if (unlocked)
			{
				// Tier-0 actors go through NewCmpModal, which may show the tutorial; other tiers
				// turn the tutorial pref off and start directly.
				if (p.tier == 0)
				{
					npBtn.onClick.AddListener(delegate (UIInteractable x) {
						var data = new PlayerSpawnData();
						data.name = playerName;
						data.mode = SaveMode.PREFAB;
						data.level = 0;
						NewCmpModal(data);
					});
				}
				else
				{
					npBtn.onClick.AddListener(delegate (UIInteractable x)
					{
						_gamePrefsMgr.tutorial = false;
						var data = new PlayerSpawnData();
						data.name = playerName;
						data.mode = SaveMode.PREFAB;
						data.level = 0;
						StartCmp(data);
					});
				}

				npBtn.onSelect.AddListener(delegate (UIInteractable x) {
					selectPlayerHelper.shipInfo.Set(playerName, LangObjs.KEY_SHORTINFO);
				});
			}
			else
			{
				// Locked buttons get no click handler; selecting one only shows how to unlock it.
				npBtn.onSelect.AddListener(delegate (UIInteractable x) {
					selectPlayerHelper.shipInfo.Set(playerName, LangObjs.KEY_UNLOCKMETHOD);
				});
			}
		}

		// Difficulty buttons are built only when all three helper references are assigned.
		if (selectPlayerHelper.difficultyBtnParent != null && selectPlayerHelper.difficultyHeader != null && selectPlayerHelper.difficultyInfo != null)
		{
			// The bound is inclusive: maxDifficulty 2 gives buttons 0, 1 and 2.
			for (int d = 0; d <= _levelMgr.maxDifficulty; d++)
			{
				var diffBtn = Instantiate<UIInteractable>(playerSelectBtnPrefab);
				diffBtn.transform.SetParent(selectPlayerHelper.difficultyBtnParent, false);
				diffBtn.gameObject.GetComponentInChildren<LangText>(true).Set(LangObjs.DIFFICULTY, d.ToString());

				ListenToInteractable(diffBtn);

				// Each closure needs its own copy, since `d` is a single variable shared by every
				// iteration.
				int val = d;
				diffBtn.onClick.AddListener(delegate (UIInteractable x)
				{
					_gamePrefsMgr.campaignDifficulty = val;
					selectPlayerHelper.difficultyHeader.Set(LangObjs.DIFFICULTY, val.ToString());
					// The info key is built with SUBKEY_FMT from the difficulty number and
					// KEY_SHORTINFO.
					selectPlayerHelper.difficultyInfo.Set(LangObjs.DIFFICULTY, string.Format(LangObjs.SUBKEY_FMT, val.ToString(), LangObjs.KEY_SHORTINFO));
				});

				// The header and info are initialised to the difficulty already current in the
				// level manager.
				if (d == _levelMgr.difficulty)
				{
					selectPlayerHelper.difficultyHeader.Set(LangObjs.DIFFICULTY, d.ToString());
					selectPlayerHelper.difficultyInfo.Set(LangObjs.DIFFICULTY, string.Format(LangObjs.SUBKEY_FMT, d.ToString(), LangObjs.KEY_SHORTINFO));
				}
			}
		}

		_ctrlMgr.onControllersUpdated.AddListener(OnControllersUpdated);
		// Called once right away with the current controllers, because the event only fires on
		// later changes; PreDestroy removes the listener.
		OnControllersUpdated(_ctrlMgr.controllers);

		updateNewsPanel.SetActive(false);

		// A negative level to load means there is no save to continue, so Continue is hidden and
		// focus moves to the start-campaign button.
		if (playerMgr.levelToLoad < 0)
		{
			cont.gameObject.SetActive(false);
			Select(startCmp, false);
		}
	}

	public void SetupRebindingMenu(RebindingMenu rm)
	{
		// While the rebinding menu is open, button sounds, the group under the modal, cancel
		// handling and tabbing are suspended; closing it restores them.
		rm.onToggle.AddListener(delegate (bool x)
		{
			btnSoundsPaused = x;
			underModalGroup.interactable = !x;
			listenToCancel = !x;
			allowTabbing = !x;
		});
	}

	/// <summary>
	/// Called when active controllers are changed
	/// </summary>
	void OnControllersUpdated(Rewired.Controller[] ctrls)
	{
	}

	public void UI_Campaign()
	{
		state = MainMenuState.SELECTPLAYER;
	}

	public void UI_Settings()
	{
		// Pressing Settings a second time returns to NONE; UI_Log toggles the same way.
		if (state != MainMenuState.SETTINGS)
		{
			state = MainMenuState.SETTINGS;
		}
		else
		{
			state = MainMenuState.NONE;
		}
	}

	public void UI_Log()
	{
		if (state != MainMenuState.LOG)
		{
			state = MainMenuState.LOG;
		}
		else
		{
			state = MainMenuState.NONE;
		}
	}

	public void UI_Quit()
	{
		Application.Quit();
	}
	#endregion

	protected override void PreDestroy()
	{
		base.PreDestroy();

		if (_ctrlMgr != null)
		{
			_ctrlMgr.onControllersUpdated.RemoveListener(OnControllersUpdated);
		}
	}

	#region Continue Buttons

	public void UI_NewCmpModal()
	{
		var data = new PlayerSpawnData();
		data.name = "Player";
		data.mode = SaveMode.PREFAB;
		data.level = 0;
		NewCmpModal(data);
	}

	void NewCmpModal(PlayerSpawnData psd)
	{
		// With the tutorial pref on, the choice is stored, the group behind the modal is locked,
		// and focus moves to the modal's continue button.
		if (_gamePrefsMgr.tutorial)
		{
			_modalPsd = psd;
			underModalGroup.interactable = false;
			tutModal.SetActive(true);
			UIWarn();
			Select(tutContinue, false);
		}
		else
		{
			StartCmp(psd);
		}
	}
	public void UI_StartCmp()
	{
		// When the modal is showing, this starts the run stored by NewCmpModal instead of the
		// default player.
		if (tutModal.activeSelf)
		{
			StartCmp(_modalPsd);
			return;
		}
		var psd = new PlayerSpawnData();
		psd.name = "Player";
		psd.mode = SaveMode.PREFAB;
		psd.level = 0;
		StartCmp(psd);
	}

	void StartCmp(PlayerSpawnData psd)
	{
		// Deactivating before dispatch stops this menu from reacting to further input while the
		// campaign loads.
		active = false;
		var pslist = new System.Collections.Generic.Dictionary<PlayerID, PlayerSpawnData>
		{
			{ PlayerID.ONE, psd }
		};
		start.Dispatch(pslist, false);
	}

	public void UI_StartComfortCalibrator()
	{
		// Unlike StartCmp, this leaves the menu active and passes empty spawn data for player one.
		startComfort.Dispatch(new System.Collections.Generic.Dictionary<PlayerID, PlayerSpawnData>
		{
			{ PlayerID.ONE, new PlayerSpawnData() }
		}, false);
	}

	public void UI_Continue()
	{
		// Continue loads from the save at the stored level instead of from the prefab at level 0.
		StartCmp(new PlayerSpawnData() { name = "Player", mode = SaveMode.SAVE, level = playerMgr.levelToLoad });
	}

	public void UI_DisableTutorial()
	{
		// The tutorial modal is still active here, so UI_StartCmp starts the stored `_modalPsd`.
		_gamePrefsMgr.tutorial = false;
		UI_StartCmp();
	}

	protected override void Cancel(InputEvent evt)
	{
		// Ignored while the menu is inactive or while the rebinding menu has turned off cancel
		// handling.
		if (active && listenToCancel)
		{
			state = MainMenuState.NONE;
			UIDismiss();
		}
	}
	#endregion

	#region Credits

	public void UI_Credits()
	{
		state = MainMenuState.CREDITS;
	}

	#endregion

	#region Update News

	public void UI_DismissUpdateNews()
	{
		updateNewsPanel.SetActive(false);
		// Records the current update-news key as seen.
		_gamePrefsMgr.lastUpdateNews = updateNewsGuid;
		SelectLast(null);
	}
	#endregion
}
