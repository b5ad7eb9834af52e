/*
 * Builds one button per unlockable text log except the last, and shows the chosen log in the
 * viewer when a button is clicked; each button is enabled by the next entry's unlock state or by
 * the all-logs-found flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogsMenu : SubmenuBase {
	protected override string kObj { get { return  LangObjs.MENU_LOGS; } }

	[SerializeField]
	Transform _btnsParent;

	[SerializeField]
	TextLogViewer _logViewer;

	ScrollBarMgr _btnScroll;

	protected override Transform[] layoutsToRebuild { get { return new Transform[] { _btnsParent }; } }

	[Inject(UnlockCat.TEXT)]
	public IUnlockablesMgr _txtMgr { get; set; }

	[Inject]
	public IUnlockMgr _uMgr { get; set; }

	protected override void Start() {
		base.Start();

		_btnScroll = _btnsParent.GetComponent<ScrollBarMgr>();

		var allLogs = _txtMgr.unlockables;
		var allLogsFound = ((ITextLogMgr)_txtMgr).allLogsFound;

		var optionStates = new bool[allLogs.Count];
		for (int i = 0; i < optionStates.Length; i++) {
			optionStates[i] = allLogsFound || _uMgr.IsUnlocked(UnlockCat.TEXT, allLogs[i].guid);
		}

		for (int i = 0; i < allLogs.Count - 1; i++) {
			// Copy so each click handler keeps its own index instead of the shared loop variable.
			var index = i;
			var btn = SetupButton(style.btn, () => { ShowLog(index); }, _btnsParent, kObj, "log_button", null, null, new string[]{"" + (i + 1)}, null);
			btn.onSelect.AddListener(() => { _btnScroll.ScrollToChild(btn.transform); });

			// With four entries, three buttons are made and button 2 is enabled by entry 3.
			btn.interactable = allLogsFound || (i < optionStates.Length - 1 && optionStates[i+1]);
		}

		PostLayout();
	}

	void ShowLog(int i) {
		_logViewer.SetLog(((ITextLogMgr)_txtMgr).GetLog(i));
	}
}
