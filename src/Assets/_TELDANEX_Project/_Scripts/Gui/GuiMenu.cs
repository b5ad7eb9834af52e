/*
 * Runs a player's pause menu as tabbed submenus plus one shared confirmation modal for quitting,
 * quitting to the main menu and restarting. PostSetupPlayerID finds the usable child submenus,
 * builds a tab for each, records them in _tabs and _tabsList, hides them and switches to the
 * first. Every change of the shown submenu goes through SwitchTo, from a tab click or from the
 * next/previous page inputs that PostOpen subscribes and PostClose removes. Each UI_ method
 * rewrites the modal's text and button listeners before showing it, and the confirm methods
 * dispatch injected signals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using strange.extensions.signal.impl;
using TELDANEX;

public class GuiMenu : GuiBase, IGuiMenu
{
	#region Serialized Members

	[Header("Menu")]
	[SerializeField]
	MenuTabElement _tabPrefab;
	[SerializeField]
	Transform _tabsParent;

	//The menu we're currently looking at
	SubmenuBase _activeMenu;

	[SerializeField]
	GameObject _confirmModal;
	[SerializeField]
	UIInteractable _confirmBtn;
	[SerializeField]
	UIInteractable _confirmNoTutBtn;

	[SerializeField]
	LangText _confirmMsg;
	[SerializeField]
	LangText _confirmBtnLabel;
	[SerializeField]
	LangText _confirmBtnNoTutLabel;

	[SerializeField]
	GameObject _restartBtn;

	[SerializeField]
	bool pauseTime = true;
	#endregion

	#region Private Members


	/// <summary>
	/// Both hold the same submenus: the dictionary finds a submenu's tab, and the list gives the
	/// order for paging.
	/// </summary>
	Dictionary<SubmenuBase, MenuTabElement> _tabs = new Dictionary<SubmenuBase, MenuTabElement>();
	List<SubmenuBase> _tabsList = new List<SubmenuBase>();
	#endregion

	#region Private Properties

	protected override bool _pausesGame { get { return pauseTime; } }

	[Inject]
	public IGamePrefsMgr _gpMgr { get; set; }

	[Inject(SGame.bTUTORIAL)]
	public ISetting<bool> _tutorial { get; set; }

	[Inject(SDifficulty.bALLOW_SAVE_ANYWHERE)]
	public ISetting<bool> _allowSave { get; set; }

	[Inject(SGame.bWARN_BEFORE_QUIT_TO_MENU)]
	public ISetting<bool> _warnBeforeQuitToMenu { get; set; }

	[Inject]
	public QuitToMenuSignal _quitToMenu { get; set; }

	[Inject]
	public QuitSignal _quit { get; set; }

	[Inject]
	public ModeRestartSignal _restart { get; set; }

	string _kMiscObj { get { return LangObjs.MENU_MAIN; } }

	protected override bool _switchAlpha { get { return true; } }


	#endregion

	#region Life

	protected override void PostOpen()
	{
		base.PostOpen();

		_input.onUINextPage.AddListener(OnNextPage);
		_input.onUIPrevPage.AddListener(OnPrevPage);
	
		if (_activeMenu)
		{
			_activeMenu.gameObject.SetActive(true);
			_activeMenu.PostOpen();
		}

		// The restart button is hidden whenever quit warnings are off.
		if (!_warnBeforeQuitToMenu.val)
		{
			_restartBtn.SetActive(false);
		}
	}

	protected override void PostClose()
	{
		base.PostClose();

		_input.onUINextPage.RemoveListener(OnNextPage);
		_input.onUIPrevPage.RemoveListener(OnPrevPage);
	
		if (_activeMenu)
		{
			_activeMenu.PreClose();
			_activeMenu.gameObject.SetActive(false);
		}
	}

	public void SetupRebindingMenu(RebindingMenu rm)
	{
		// Paging between tabs is blocked while the rebinding menu is toggled on.
		rm.onToggle.AddListener(delegate (bool x)
		{
			allowTabbing = !x;
		});
	}

	void OnNextPage(InputEvent evt)
	{
		if (!allowTabbing)
		{
			return;
		}
		// Wraps through TabIndex: with three tabs, next from index 2 gives 3, which becomes 0, and
		// previous from 0 gives -1, which becomes 2.
		var index = _tabsList.IndexOf(_activeMenu);
		index++;
		index = TabIndex(index);

		SwitchTo(_tabsList[index]);
	}

	void OnPrevPage(InputEvent evt)
	{
		if (!allowTabbing)
		{
			return;
		}
		var index = _tabsList.IndexOf(_activeMenu);
		index--;
		index = TabIndex(index);

		SwitchTo(_tabsList[index]);
	}

	int TabIndex(int i)
	{
		if (i >= _tabsList.Count)
		{
			return 0;
		}
		else if (i < 0)
		{
			return _tabsList.Count-1;
		}
		else
		{
			return i;
		}
	}

	#region UI

	public void UI_ToggleVR()
	{
		vrManager.ToggleVR();
	}

	public void UI_Resume()
	{
		Close(true);
	}

	/// <summary>
	/// Unlike UI_Quit, this skips the modal and quits at once when warnings are off.
	/// </summary>
	public void UI_QuitToMenu()
	{
		if (_warnBeforeQuitToMenu.val)
		{
			ActivateModal(true);

			if (_allowSave.val)
			{
				_confirmMsg.Set(_kMiscObj, "confirm_quit_game_save", new string[] { LangText.ToCompKey(_kMiscObj, "cmp_continue") });
			}
			else
			{
				_confirmMsg.Set(_kMiscObj, "confirm_quit_game");
			}

			_confirmBtnLabel.Set(_kMiscObj, "quit_game");
			// Listeners are cleared first because the same confirm button also serves quit and
			// restart, so an old action would otherwise fire as well.
			_confirmBtn.onBtnClick.RemoveAllListeners();
			_confirmBtn.onBtnClick.AddListener(UI_QuitToMenuConfirm);
			_confirmNoTutBtn.gameObject.SetActive(false);
			return;
		}
		else
		{
			UI_QuitToMenuConfirm();
		}
	}

	public void UI_QuitToMenuConfirm()
	{
		if (_warnBeforeQuitToMenu.val)
		{
			ActivateModal(false);
		}

		time.Pause(false);
		_quitToMenu.Dispatch(true);
	}

	public void UI_Quit()
	{
		ActivateModal(true);
		if (_warnBeforeQuitToMenu.val)
		{
			if (_allowSave.val)
			{
				_confirmMsg.Set(_kMiscObj, "confirm_quit_save");
			}
			else
			{
				_confirmMsg.Set(_kMiscObj, "confirm_quit");
			}
		}
		else
		{
			_confirmMsg.Set(_kMiscObj, "confirm_quit_no_warn");
		}
		_confirmBtnLabel.Set(_kMiscObj, "quit");
		_confirmBtn.onBtnClick.RemoveAllListeners();
		_confirmBtn.onBtnClick.AddListener(UI_QuitConfirm);
		_confirmNoTutBtn.gameObject.SetActive(false);
	}

	public void UI_QuitConfirm()
	{
		_quit.Dispatch(true);
	}

	public void UI_Restart()
	{
		ActivateModal(true);

		_confirmMsg.Set(_kMiscObj, "confirm_restart_game");
		_confirmBtnLabel.Set(_kMiscObj, "restart_game");
		_confirmBtn.onBtnClick.RemoveAllListeners();
		_confirmBtn.onBtnClick.AddListener(UI_RestartConfirm);

		// The second button, which restarts with the tutorial off, is offered only while the
		// tutorial setting is on.
		if (_tutorial.val)
		{
			_confirmNoTutBtn.gameObject.SetActive(true);
			_confirmBtnNoTutLabel.Set(_kMiscObj, "restart_game_no_tut");
			_confirmNoTutBtn.onBtnClick.RemoveAllListeners();
			_confirmNoTutBtn.onBtnClick.AddListener(UI_RestartConfirmNoTut);
		}
		else
		{
			_confirmNoTutBtn.gameObject.SetActive(false);
		}
	}

	public void UI_RestartConfirm()
	{
		time.Pause(false);
		_restart.Dispatch(default(SignalDummy));
	}

	public void UI_RestartConfirmNoTut()
	{
		// Turns the tutorial preference off before taking the normal restart path.
		_gpMgr.tutorial = false;
		UI_RestartConfirm();
	}

	public void UI_VrReset()
	{
		vrManager.ResetTracking();
	}
	#endregion

	#endregion

	/// <summary>
	/// Here we can do stuff like set the player ID of the children
	/// </summary>
	/// <param name="pid"></param>
	protected override void PostSetupPlayerID(PlayerID pid)
	{
		base.PostSetupPlayerID(pid);

		SubmenuBase firstMenu = null;

		foreach (SubmenuBase submenu in GetComponentsInChildren<SubmenuBase>(true))
		{
			// Disabled, inactive or non-useMe submenus get no tab and never join the paging order.
			if (!submenu.enabled || !submenu.gameObject.activeSelf || !submenu.useMe)
			{
				continue;
			}

			// set the first menu to gain focus
			if (firstMenu == null)
			{
				firstMenu = submenu;
			}

			submenu.parent = this;
			submenu.SetupPlayerID(pid);

			//When we open a modal, we want to disable all buttons
			submenu.onModal.AddListener((x, y, z) =>
			{
				ToggleInteraction(!y);
				listenToInput = !y;
				listenToCancel = !z;
			});

			submenu.btnClick = PlayClick;
			submenu.btnHover = PlaySelect;

			var tab = Instantiate(_tabPrefab);
			tab.transform.SetParent(_tabsParent, false);
			tab.SetLabel(submenu.menuName.obj, submenu.menuName.key);
			tab.playBtnClick = PlayClick;
			tab.playBtnSelect = PlaySelect;

			// Copied so each tab's listener captures its own submenu.
			var s = submenu;
			tab.onClick.AddListener(() => { SwitchTo(s); });

			_tabs.Add(submenu, tab);
			_tabsList.Add(submenu);

			submenu.gameObject.SetActive(false);
		}

		// If no submenu qualified, firstMenu is null and equals the unset _activeMenu, so nothing
		// is switched.
		SwitchTo(firstMenu);
	}

	void SwitchTo(SubmenuBase menu)
	{
		if (menu != _activeMenu)
		{
			// The old submenu is closed, hidden and its tab deselected before the new one is
			// shown.
			if (_activeMenu)
			{
				_activeMenu.PreClose();
				_activeMenu.gameObject.SetActive(false);
				_tabs[_activeMenu].Select(false);
			}

			_activeMenu = menu;
			_tabs[_activeMenu].Select(true);
			_activeMenu.gameObject.SetActive(true);
			StartCoroutine(SwitchDelayedSelect(_activeMenu));
			menu.PostOpen();
		}
	}

	IEnumerator SwitchDelayedSelect(SubmenuBase menu)
	{
		// Selection waits until the end of the frame, after the submenu was activated and PostOpen
		// has run.
		yield return TELDANEX.Wait.eof;

		var toSel = menu.defaultElement;

		if (toSel != null)
		{
			Select(toSel, false);
		}
	}

	protected override void Cancel(InputEvent evt)
	{
		// Ignored while a submenu modal has turned cancel off. Otherwise it closes the confirm
		// modal if that is shown, or else cancels the menu.
		if (listenToCancel)
		{
			if (_confirmModal != null && _confirmModal.activeSelf)
			{
				UIDismiss();
			}
			else
			{
				base.Cancel(evt);
			}
			ActivateModal(false);
		}
	}

	/// <summary>
	/// We'll manually show the overlay so we set canvasgroup .interactable to false
	/// </summary>
	/// <param name="on"></param>
	protected void ActivateModal(bool on)
	{
		// The main menu takes input only while the modal is off. Focus goes to the confirm button
		// when the modal is shown and to the default element when it is not.
		ToggleInteraction(!on);

		if (_confirmModal != null && _confirmModal.activeSelf != on)
		{
			_confirmModal.SetActive(on);
		}

		if (_confirmModal == null || (!_confirmModal.activeSelf))
		{
			SelectDefault();
		}
		else
		{
			UIWarn();
			Select(_confirmBtn);
		}
	}
}
