/*
 * Runs a player's inventory screen, which has two pages: the loadout page and the crafting page.
 * The inventory and chassis models push changes through listeners registered in SetupInventory and
 * SetupChassisModel. The handlers keep several views in sync: one grid tile per loose module, six
 * fixed loadout tiles, the ammo bars, the slot counter, the perk list and the craft tiles.
 * Selecting, equipping, dequipping, dropping or crafting opens a small modal tracked by the state
 * property, and Cancel or Complete closes it again. On the crafting page, the equipped modules are
 * also put into the grid so they can serve as parts, and they are taken out again on return to the
 * loadout page. PostSetupPlayerID and SetupInventory must run before Start, because Start reads
 * the inventory's capacity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TELDANEX;
using UnityEngine;
using UnityEngine.UI;

public class GuiInventory : GuiBase, IGuiBase, IGuiInventory, IGuiOpenable {

	/// <summary>
	/// Which modal is open: none, the item action modal, the primary slot picker, the secondary
	/// slot picker, or the craft confirmation.
	/// </summary>
	private enum InvGuiState {
		NONE,
		INV_SUBTILE,
		INV_PRIM,
		INV_SEC,
		CRF_CONFIRM
	}
	/// <summary>
	/// Which page is shown: LOD is the loadout page and CRF is the crafting page. The screen starts
	/// on LOD.
	/// </summary>
	private enum InvMode {
		NONE,
		LOD,
		CRF
	}
	/// <summary>
	/// One craftable option: the blueprint, the tile that shows it, and the exact list of modules
	/// the craft would consume.
	/// </summary>
	public class CraftItem {
		public IBlueprint blueprint;
		public CraftTile tile;
		public List<IModule_Mediator> parts;
	}
	#region Fields
	// Prefabs
	[Header("Element Prefabs")]
	[SerializeField] private ModuleTile _tilePrefab;
	[SerializeField] private CraftTile craftTilePrefab;
	[SerializeField] private ModuleTile _loadoutTilePrefab;
	[SerializeField] private PerkMenuItem _perkTile;
	// Tabs
	[Header("Tabs")]
	[SerializeField] private UIInteractable _invTab;
	[SerializeField] private UIInteractable _crfTab;

	// Inventory
	[Header("Inventory")]
	[SerializeField] private InventoryList _invGrid;
	[SerializeField] private HUDElement _heldItems;
	[SerializeField] private ItemViewer _itemViewer;
	[SerializeField] private HUDElement _slots;
	/// <summary>
	/// Fetched from the slots element on first use through slotsFlash.
	/// </summary>
	private Flasher _slotsFlash;
	[SerializeField] private GameObject[] _inventoryPanels;
	[SerializeField] private Text _repairKitCount;
	[SerializeField] private UIInteractable _dropRepairKit;

	[SerializeField] private Transform _perksList;
	// Loadout
	[Header("Loadout")]
	[SerializeField] private Transform _primsParent;
	[SerializeField] private Transform _secsParent;
	[SerializeField] private Transform _engHullParent;
	private ModuleTile _prim1;
	private ModuleTile _prim2;
	private ModuleTile _sec1;
	private ModuleTile _sec2;
	private ModuleTile _hull;
	private ModuleTile _eng;
	
	// Crafting
	[Header("Crafting")]
	// modal
	[SerializeField] private GameObject _craftModal;
	[SerializeField] private Button _confirmCraftBtn;
	// forge area
	[SerializeField] private GameObject _craftTileList;
	/// <summary>
	/// Looked up on the craft tile list on first use and then cached in the backing field.
	/// </summary>
	private ScrollBarMgr craftListScrollMgr {
		get {
			if (_craftListScrollMgr == null)
				_craftListScrollMgr = _craftTileList.GetComponent<ScrollBarMgr>();
			return _craftListScrollMgr;
		}
	}	private ScrollBarMgr _craftListScrollMgr;
	[SerializeField] private Transform _craftPartsList;
	[SerializeField] private ItemViewer _craftPartTile;
	[SerializeField] private Transform _craftCostList;
	/// <summary>
	/// Cached the same way; it flashes the cost list when the player cannot pay the nanite cost.
	/// </summary>
	private Flasher craftCostFlasher {
		get {
			if (_craftCostFlasher == null) {
				_craftCostFlasher = _craftCostList.GetComponent<Flasher>();
			}
			return _craftCostFlasher;
		}
	}	private Flasher _craftCostFlasher;
	[SerializeField] private HUDElement _craftCostPrefab;
	[SerializeField] private ItemViewer _craftModalResultViewer;
	[SerializeField] private Transform _craftModalPartList;
	[SerializeField] private MenuLabelElement _craftModalPartTile;
	[SerializeField] private GameObject[] _craftPanels;

	// Popup
	[Header("Inventory Modal")]
	[SerializeField] private GameObject _invModal;
	[SerializeField] private UIInteractable _equip;
	[SerializeField] private UIInteractable _dequip;
	[SerializeField] private UIInteractable _drop;

	[Header("Primary Modal")]
	[SerializeField] private GameObject _primModal;
	[SerializeField] private UIInteractable _prim1Sel;
	[SerializeField] private UIInteractable _prim2Sel;
	
	[Header("Secondary Modal")]
	[SerializeField] private GameObject _secModal;
	[SerializeField] private UIInteractable _sec1Sel;
	[SerializeField] private UIInteractable _sec2Sel;

	// stats
	[Header("Stats")]
	[SerializeField] private HUDElement _energy;
	[SerializeField] private HUDElement _plasma;
	[SerializeField] private HUDElement _bullets;
	[SerializeField] private HUDElement _darts;
	[SerializeField] private HUDElement _missiles;
	[SerializeField] private HUDElement _advanced;

	/// <summary>
	/// Built lazily by ammoElements, so the map is created only after the serialized bar fields
	/// have been assigned.
	/// </summary>
	private Dictionary<AmmoType, HUDElement> _ammoElements;

	/// <summary>
	/// Maps each shown ammo type to its bar, keyed through AmmoTypeComparer. Ammo types without an
	/// entry are ignored by the ammo handlers.
	/// </summary>
	private Dictionary<AmmoType, HUDElement> ammoElements {
		get {
			if (_ammoElements == null) {
				_ammoElements = new Dictionary<AmmoType, HUDElement>(new AmmoTypeComparer()) {
					{AmmoType.BULLET, _bullets},
					{AmmoType.ENERGY, _energy},
					{AmmoType.PLASMA, _plasma},
					{AmmoType.DART, _darts},
					{AmmoType.NANITES, _nanites},
					{AmmoType.MISSILE, _missiles},
					{AmmoType.ADVANCED, _advanced}
				};
			}
			return _ammoElements;
		}
	}

	private Dictionary<AmmoType, float> _currentAmmo;

	/// <summary>
	/// Holds one entry per AmmoType value, each starting at 0. This lets the crafting code index
	/// NANITES before any ammo event has arrived; for example, a cost of 30 with no event yet
	/// counts as unaffordable.
	/// </summary>
	private Dictionary<AmmoType, float> currentAmmo {
		get {
			if (_currentAmmo == null) {
				_currentAmmo = new Dictionary<AmmoType, float>(new AmmoTypeComparer());
				foreach(AmmoType ammoType in Enum.GetValues(typeof(AmmoType))) {
					_currentAmmo.Add(ammoType, 0f);
				}
			}
			return _currentAmmo;
		}
	}

	[SerializeField] private HUDElement _nanites;
	[SerializeField] private HUDElement _speed;
	[SerializeField] private HUDElement _ram;

	[Header("Sounds")]
	[SerializeField] [EventRef] private string _equipHullSound;
	[SerializeField] [EventRef] private string _equipEngineSound;
	[SerializeField] [EventRef] private string _equipPrimarySound;
	[SerializeField] [EventRef] private string _equipSecondarySound;
	[SerializeField] [EventRef] private string _equipCoreSound;
	[SerializeField] [EventRef] private string _dropModuleSound;
	[SerializeField] [EventRef] private string _craftSound;

	private IInventory _inv;
	/// <summary>
	/// One grid tile per module. Checking this key in AddModuleTile keeps the same module from
	/// getting a second tile.
	/// </summary>
	private Dictionary<IModule_Mediator, ModuleTile> _items = new Dictionary<IModule_Mediator, ModuleTile>();
	private InvGuiState _state;
	private InvMode _mode = InvMode.LOD;
	/// <summary>
	/// Keyed by blueprint guid. Each list entry is one combination of parts that can build that
	/// blueprint.
	/// </summary>
	private Dictionary<string, List<CraftItem>> _craftItems = new Dictionary<string, List<CraftItem>>();
	private List<ItemViewer> _craftPartTiles = new List<ItemViewer>();
	/// <summary>
	/// Keyed by perkID, so a repeated perk raises the count on its existing tile instead of adding
	/// a new one.
	/// </summary>
	private Dictionary<string, PerkMenuItem> _perks = new Dictionary<string, PerkMenuItem>();
	private IChassis_Model _chassisModel;
	/// <summary>
	/// The tutorial flags record which tip stages have been shown or closed, so each stage is
	/// raised at most once.
	/// </summary>
	private bool _tipsDone;
	private bool _craftTipsDone;
	private bool _closedFirstTime;
	#endregion Fields

	#region Properties

	private string kInvObj { get { return LangObjs.INVENTORY; } }
	private string kIconObj { get { return LangObjs.ICONS_MODULE; } }

	[Inject] public EquipModuleSignal equipModule { get; set; }
	[Inject] public EquipHullSignal equipHull { get; set; }
	[Inject] public CraftSignal _craftModule { get; set; }

	[Inject] public IUnlockMgr _unlockMgr { get; set; }

	[Inject] public ITutorialMgr tutMgr { get; set; }

	[Inject] public IBlueprintManager _bpMgr { get; set; }

	[Inject] public ISetting<GameState> gameState { get; set; }

	/// <summary>
	/// Moving to a different non-NONE state turns interaction off. Any other assignment (NONE, or
	/// the same state again) turns interaction back on and reselects the last element. Callers
	/// select the modal's button first and set the state afterwards.
	/// </summary>
	private InvGuiState state {
		get {
			return _state;
		}
		set {
			if (value != _state && value != InvGuiState.NONE) {
				ToggleInteraction(false);
			}
			else {
				ToggleInteraction(true);
				SelectLast();
			}
			_state = value;
		}
	}

	private Flasher slotsFlash {
		get {
			if (_slotsFlash == null) {
				_slotsFlash = _slots.GetComponent<Flasher>();
			}
			return _slotsFlash;
		}
	}
	#endregion Properties

	protected override bool _switchAlpha { get { return true; } }

	/// <summary>
	/// Creates the six loadout tiles. Primary and secondary tiles pass their slot number (1 or 2)
	/// into the label, while engine and hull get no number. The craft tab starts clickable and the
	/// inventory tab does not, because the screen opens on the loadout page.
	/// </summary>
	protected override void PostSetupPlayerID(PlayerID pid) {
		base.PostSetupPlayerID(pid);
		// setup loadout config
		_prim1 = SetupModuleTile(_loadoutTilePrefab, _primsParent, ModuleType.PRIMARY, 1);
		_prim2 = SetupModuleTile(_loadoutTilePrefab, _primsParent, ModuleType.PRIMARY, 2);
		_sec1 = SetupModuleTile(_loadoutTilePrefab, _secsParent, ModuleType.SECONDARY, 1);
		_sec2 = SetupModuleTile(_loadoutTilePrefab, _secsParent, ModuleType.SECONDARY, 2);
		_eng = SetupModuleTile(_loadoutTilePrefab, _engHullParent, ModuleType.ENGINE);
		_hull = SetupModuleTile(_loadoutTilePrefab, _engHullParent, ModuleType.HULL);

		ListenToInteractable(_dropRepairKit);
		ListenToInteractable(_invTab);
		ListenToInteractable(_crfTab);
		_invTab.interactable = false;
		_crfTab.interactable = true;
	}

	/// <summary>
	/// A slot of -1 means the label gets no slot-number argument. Every tile reports hovers to
	/// ItemHover, so hovering it fills the item viewer.
	/// </summary>
	private ModuleTile SetupModuleTile(ModuleTile prefab, Transform parent, ModuleType mt, int slot = -1) {
		ModuleTile moduleTile = Instantiate(prefab);
		moduleTile.transform.SetParent(parent, false);
		string[] keyargs = null;
		if (slot > -1) {
			keyargs = new string[] { slot.ToString() };
		}
		moduleTile.SetLabelDefault(kInvObj, Tools.ToString(mt), keyargs);
		moduleTile.SetIconDefault(kIconObj, Tools.ToString(mt));
		ListenToInteractable(moduleTile);
		moduleTile.onHover.AddListener(ItemHover);
		return moduleTile;
	}

	/// <summary>
	/// Only stores the inventory and subscribes to its events. Start later reads capacity and
	/// occupied from it, so this must be called first.
	/// </summary>
	public void SetupInventory(IInventory inventory) {
		_inv = inventory;
		inventory.onUpdateModule.AddListener(OnUpdateModule);
		inventory.onUpdateItems.AddListener(OnUpdateItems);
		inventory.postEquipHull.AddListener(OnEquipHull);
		inventory.postEquipEngine.AddListener(OnEquipEngine);
		inventory.postEquipSecondary.AddListener(OnEquipSec);
		inventory.postEquipPrimary.AddListener(OnEquipPrimary);
		inventory.postDequipHull.AddListener(OnDequipHull);
		inventory.postDequipEngine.AddListener(OnDequipEngine);
		inventory.postDequipSecondary.AddListener(OnDequipSec);
		inventory.postDequipPrimary.AddListener(OnDequipPrimary);
		inventory.onUpdateCraftables.AddListener(OnUpdateCraftables);
		inventory.onUpdateSlots.AddListener(OnUpdateSlots);
	}
	/// <summary>
	/// The listeners are attached before the existing perks are replayed and before RefreshAmmo and
	/// RefreshHealth are called, so any events those calls raise reach this screen.
	/// </summary>
	public void SetupChassisModel(IChassis_Model chassis) {
		_chassisModel = chassis;
		chassis.onUpdateAmmo.AddListener(OnUpdateAmmo);
		chassis.onUpdateHealth.AddListener(OnUpdateHealth);
		chassis.onUpdateMaxAmmo.AddListener(OnUpdateMaxAmmo);
		chassis.onPerkAdded.AddListener(OnPerkAdded);
		var _perks = chassis.perks;
		if (_perks != null)
		foreach (var perk in _perks) {
			OnPerkAdded(perk);
		}
		chassis.RefreshAmmo();
		chassis.RefreshHealth();
		_itemViewer.chassisModel = chassis;
		_craftModalResultViewer.chassisModel = chassis;
	}

	/// <summary>
	/// Perks that are not visible are skipped. The first perk with a given ID creates a tile with
	/// count 1; each later one calls UpdateCount(1) on that tile.
	/// </summary>
	private void OnPerkAdded(IPerk perk) {
		if (perk.visible) {
			if (!_perks.ContainsKey(perk.perkID)) {
				PerkMenuItem tile = Instantiate(_perkTile);
				tile.transform.SetParent(_perksList, false);
				tile.SetPerk(perk, null, 1);
				_perks.Add(perk.perkID, tile);
			}
			else {
				_perks[perk.perkID].UpdateCount(1);
			}
		}
	}

	/// <summary>
	/// Seeds the slot counter from the inventory's current numbers. Passing an empty item list
	/// shows a repair kit count of 0 and disables the drop-kit button until real items arrive.
	/// </summary>
	protected override void Start() {
		base.Start();
		IntEvent ievt = new IntEvent();
		ievt.maxValue = _inv.capacity;
		ievt.newValue = _inv.occupied;
		OnUpdateSlots(ievt);
		OnUpdateItems(new List<IModuleItem_Mediator>(), -1, UpdateItemMode.NONE); // default is no items
	}

	/// <summary>
	/// Each opening hides every modal and resets the state to NONE. It subscribes to the drop and
	/// page inputs, and always lands on the loadout page. The inventory tips appear only during a
	/// running tutorial and only until the tips are done.
	/// </summary>
	protected override void PostOpen() {
		base.PostOpen();
		SwitchInvModal(false);
		_primModal.SetActive(false);
		_secModal.SetActive(false);
		_craftModal.SetActive(false);
		state = InvGuiState.NONE;
		_input.onDrop.AddListener(OnInputDrop);
		_input.onUINextPage.AddListener(OnNextPage);
		_input.onUIPrevPage.AddListener(OnPrevPage);

		if (gameState.val == GameState.RUNNING && tutMgr.tutorial && !_tipsDone) {
			tutMgr.ActivateStage(false, TutorialStage.MINVENTORY);
			tutMgr.ActivateStage(true, TutorialStage.INVTIPS);
		}

		UI_PageLoadout();
	}

	/// <summary>
	/// Mirrors PostOpen and removes the same three input handlers, so a closed screen ignores drop
	/// and page input. The first close during a running tutorial starts the weapons stage once.
	/// </summary>
	protected override void PostClose() {
		base.PostClose();
		SwitchInvModal(false);
		_primModal.SetActive(false);
		_secModal.SetActive(false);
		_craftModal.SetActive(false);
		state = InvGuiState.NONE;
		_input.onDrop.RemoveListener(OnInputDrop);
		_input.onUINextPage.RemoveListener(OnNextPage);
		_input.onUIPrevPage.RemoveListener(OnPrevPage);
		if (gameState.val == GameState.RUNNING && tutMgr.tutorial) {
			if (_tipsDone) {
				tutMgr.ActivateStage(false, TutorialStage.INVTIPS);
			}
			if (_craftTipsDone) {
				tutMgr.ActivateStage(false, TutorialStage.CRAFTTIPS);
			}
			if (!_closedFirstTime) {
				tutMgr.ActivateStage(true, TutorialStage.MWEAPONS);
				_closedFirstTime = true;
			}
		}
	}

	/// <summary>
	/// Closes whichever modal is open and sets the state to NONE. The slot pickers and the item
	/// modal also play the dismiss cue, but the craft confirmation does not. With no modal open,
	/// the cancel goes to the base class.
	/// </summary>
	protected override void Cancel(InputEvent evt) {
		if (state == InvGuiState.INV_PRIM) {
			_primModal.SetActive(false);
			UIDismiss();
			state = InvGuiState.NONE;
		}
		else if (state == InvGuiState.INV_SEC) {
			_secModal.SetActive(false);
			UIDismiss();
			state = InvGuiState.NONE;
		}
		else if (state == InvGuiState.INV_SUBTILE) {
			SwitchInvModal(false);
			UIDismiss();
			state = InvGuiState.NONE;
		}
		else if (state == InvGuiState.CRF_CONFIRM) {
			_craftModal.SetActive(false);
			state = InvGuiState.NONE;
		}
		else {
			base.Cancel(evt);
		}
	}

	/// <summary>
	/// Like Cancel, but with no sound and no fallback. After a confirmed craft it switches to the
	/// loadout page. The state is already NONE by then, so the Complete call inside UI_PageLoadout
	/// does nothing.
	/// </summary>
	protected void Complete() {
		if (state == InvGuiState.INV_PRIM) {
			_primModal.SetActive(false);
			state = InvGuiState.NONE;
		}
		else if (state == InvGuiState.INV_SEC) {
			_secModal.SetActive(false);
			state = InvGuiState.NONE;
		}
		else if (state == InvGuiState.INV_SUBTILE) {
			SwitchInvModal(false);
			state = InvGuiState.NONE;
		}
		else if (state == InvGuiState.CRF_CONFIRM) {
			_craftModal.SetActive(false);
			state = InvGuiState.NONE;
			UI_PageLoadout();
		}
	}

	/// <summary>
	/// Does nothing if the module already has a tile. In crafting mode the new tile is not
	/// clickable.
	/// </summary>
	private void AddModuleTile(IModule_Mediator mod, bool interact = true) {
		if (!_items.ContainsKey(mod)) {
			ModuleTile mTile = Instantiate(_tilePrefab);
			mTile.SetModule(mod, interact);
			_items.Add(mod, mTile);
			_invGrid.AddItems(new ModuleTile[] { mTile });
			ListenToInteractable(mTile);
			if (_mode == InvMode.CRF) {
				mTile.interactable = false;
			}
		}
	}

	/// <summary>
	/// Takes the tile out of the grid and stops listening to it before destroying it, so no handler
	/// fires on a destroyed tile.
	/// </summary>
	private void RemoveModuleTile(IModule_Mediator mod) {
		if (_items.ContainsKey(mod)) {
			_invGrid.RemoveItems(new ModuleTile[] { _items[mod] });
			_items[mod].interactable = false;
			UnlistenToInteractable(_items[mod].gameObject.GetComponent<UIInteractable>());
			Destroy(_items[mod].gameObject);
			_items.Remove(mod);
		}
	}

	/// <summary>
	/// ITEM modules are skipped; repair kits are counted in OnUpdateItems. An equipped module
	/// (currentSlot &gt; -1) fills its loadout tile: slot 0 uses the first tile and any other slot
	/// uses the second. Hull and engine tiles are set as not clickable. A grid tile is added or
	/// removed only for an unequipped module, or for any module on the crafting page. Removing an
	/// equipped hull or engine throws.
	/// </summary>
	private void OnUpdateModule(IModule_Mediator mod, bool add) {
		if (mod.moduleType == ModuleType.ITEM) {
			return;
		}
		if (add) {
			if (mod.currentSlot > -1) {
				switch (mod.moduleType) {
				case ModuleType.HULL:
					_hull.SetModule(mod, false);
					break;
				case ModuleType.ENGINE:
					_eng.SetModule(mod, false);
					break;
				case ModuleType.SECONDARY:
					if (mod.currentSlot == 0) {
						_sec1.SetModule(mod, true);
					}
					else {
						_sec2.SetModule(mod, true);
					}
					break;
				case ModuleType.PRIMARY:
					if (mod.currentSlot == 0) {
						_prim1.SetModule(mod, true);
					}
					else {
						_prim2.SetModule(mod, true);
					}
					break;
				}
			}
			if (mod.currentSlot < 0 || _mode == InvMode.CRF) { // if it's an inventory item (or we are crafting) add the tile
				AddModuleTile(mod);
			}
		}
		else {
			if (mod.currentSlot > -1) {
				switch (mod.moduleType) {
				case ModuleType.HULL:
					throw new Exception("Current hull cannot be removed");
				case ModuleType.ENGINE:
					throw new Exception("Current engine cannot be removed");
				case ModuleType.SECONDARY:
					if (mod.currentSlot == 0) {
						_sec1.SetModule(null, true);
					}
					else {
						_sec2.SetModule(null, true);
					}
					break;
				case ModuleType.PRIMARY:
					if (mod.currentSlot == 0) {
						_prim1.SetModule(null, true);
					}
					else {
						_prim2.SetModule(null, true);
					}
					break;
				}
			}
			if (mod.currentSlot < 0 || _mode == InvMode.CRF) {
				RemoveModuleTile(mod);
			}
		}
		SelectPriority();
	}

	/// <summary>
	/// Only health items are counted. The drop-kit button is clickable exactly when that count is
	/// above zero.
	/// </summary>
	private void OnUpdateItems(List<IModuleItem_Mediator> items, int current, UpdateItemMode mode) {
		int n = 0;
		foreach (IModuleItem_Mediator item in items) {
			if (item.isHealth) {
				n++;
			}
		}
		_repairKitCount.text = n.ToString();
		_dropRepairKit.interactable = (n > 0);
	}

	/// <summary>
	/// Every ammo type is recorded in currentAmmo, even one without a bar, because the crafting
	/// code reads nanites from there.
	/// </summary>
	private void OnUpdateAmmo(AmmoEvent ammo, PlayerID pid, IModule_Mediator expender) {
		currentAmmo[ammo.ammoType] = ammo.newAmmo;
		if (ammoElements.ContainsKey(ammo.ammoType)) {
			ammoElements[ammo.ammoType].val = ammo.newAmmo;
		}
	}

	private void OnUpdateMaxAmmo(AmmoEvent ammo, PlayerID pid, IModule_Mediator expender) {
		if (ammoElements.ContainsKey(ammo.ammoType)) {
			ammoElements[ammo.ammoType].max = ammo.maxAmmo;
		}
	}

	private void OnUpdateHealth(FloatEvent health, PlayerID pid) {
	}

	/// <summary>
	/// The bar's maximum is the total capacity and its value is the number of slots in use.
	/// </summary>
	private void OnUpdateSlots(IntEvent evt) {
		_slots.max = evt.maxValue;
		_slots.val = evt.newValue;
	}

	/// <summary>
	/// Rebuilds every craft tile from scratch, whatever delta says. Old tiles are unlistened and
	/// destroyed first. Each parts list of a blueprint becomes its own CraftItem; for example, a
	/// blueprint with two possible part lists gives two entries under its guid. A default selection
	/// is made only while the screen is open.
	/// </summary>
	private void OnUpdateCraftables(Dictionary<IBlueprint, List<List<IModule_Mediator>>> data, bool delta) {
		foreach (var kvp in _craftItems) {
			foreach (CraftItem item in kvp.Value) {
				UnlistenToInteractable(item.tile);
				Destroy(item.tile.gameObject);
			}
		}
		// construct
		Dictionary<string, List<CraftItem>> craftItems = new Dictionary<string, List<CraftItem>>();
		foreach (KeyValuePair<IBlueprint, List<List<IModule_Mediator>>> kvp in data) {
			if (!craftItems.ContainsKey(kvp.Key.guid)) {
				List<CraftItem> l = new List<CraftItem>();
				craftItems.Add(kvp.Key.guid, l);
			}
			foreach (List<IModule_Mediator> mList in kvp.Value) {
				craftItems[kvp.Key.guid].Add(
					new CraftItem() { blueprint = kvp.Key, tile = CreateCraftingTile(kvp.Key, mList), parts = mList }
				);
			}
		}
		_craftItems.Clear();
		_craftItems = craftItems;
		// update UI
		if (isOpen) {
			SelectDefault();
		}
	}

	/// <summary>
	/// The tile is parented under the craft list, so SelectPriority can find it there. Clicking and
	/// selecting it are routed to OnCraftClick and OnCraftSelect.
	/// </summary>
	private CraftTile CreateCraftingTile(IBlueprint bp, List<IModule_Mediator> parts) {
		// instantiate
		CraftTile tile = Instantiate(craftTilePrefab);
		tile.transform.SetParent(_craftTileList.transform, false);
		tile.Init(bp, parts);
		// add listeners
		ListenToInteractable(tile);
		tile.onCraftClick.AddListener(OnCraftClick);
		tile.onCraftSelect.AddListener(OnCraftSelect);
		return tile;
	}

	/// <summary>
	/// Highlights the parts in the grid and scrolls the list to the tile. It then rebuilds the
	/// single nanite cost entry, with value set to the cost and max set to the nanites held, both
	/// marked bad when the player is short.
	/// </summary>
	private void OnCraftSelect(UIInteractable uii, IBlueprint bp, List<IModule_Mediator> parts) {
		_invGrid.Highlight(parts);
		// animate the forge
		craftListScrollMgr.ScrollToChild(uii.transform);

		// update costs
		foreach (Transform tr in _craftCostList.transform) {
			Destroy(tr.gameObject);
		}
		float bpcost = _bpMgr.GetCraftCost(bp.resultType, bp.tier);
		HUDElement costTile = Instantiate(_craftCostPrefab);
		costTile.transform.SetParent(_craftCostList, false);
		costTile.SetLabel(LangObjs.ICONS_AMMO, Tools.ToString(AmmoType.NANITES));
		costTile.val = bpcost;
		costTile.max = currentAmmo[AmmoType.NANITES];
		if (currentAmmo[AmmoType.NANITES] < bpcost) {
			costTile.SetMaxBad();
			costTile.SetValBad();
		}
		// parts
		for (int i = _craftPartTiles.Count - 1; i >= parts.Count; i--) {
			_craftPartTiles[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < parts.Count; i++) {
			// The pool grows one viewer at a time, only when the index reaches its current size.
			if (i == _craftPartTiles.Count) {
				_craftPartTiles.Add(Instantiate<ItemViewer>(_craftPartTile
				));
				_craftPartTiles[i].transform.SetParent(_craftPartsList, false);
			}
			
			_craftPartTiles[i].gameObject.SetActive(true);
			_craftPartTiles[i].chassisModel = _chassisModel;
			_craftPartTiles[i].module = parts[i];
		}
	}

	/// <summary>
	/// Crafting needs enough nanites and room in the inventory for the module shown in the item
	/// viewer once the parts are used. Each failed check flashes its own element. When both pass,
	/// the confirmation modal lists each part and the cost.
	/// </summary>
	private void OnCraftClick(UIInteractable uii, IBlueprint bp, List<IModule_Mediator> parts) {
		bool canCraft = true;
		// crafting cost
		float bpcost = _bpMgr.GetCraftCost(bp.resultType, bp.tier);
		if (currentAmmo[AmmoType.NANITES] < bpcost) {
			canCraft = false;
		}
		// notify if can't craft
		bool canConfirm = true;
		if (!canCraft) {
			craftCostFlasher.Flash(1f, 6f, true, false);
			canConfirm = false;
		}
		if (!_inv.CanAddModule(_itemViewer.module, parts)) {
			slotsFlash.Flash(1f, 6f, true, false);
			canConfirm = false;
		}
		if (!canConfirm) {
			UIWarn();
		}
		// do stuff
		else {
			UIWarn();
			_craftModal.SetActive(true);
			_craftModalResultViewer.module = _itemViewer.module;
			// clear old modal part list
			foreach (Transform tr in _craftModalPartList) {
				Destroy(tr.gameObject);
			}
			// parts
			foreach (IModule_Mediator mod in parts) {
				MenuLabelElement partBadge = Instantiate(_craftModalPartTile);
				partBadge.transform.SetParent(_craftModalPartList, false);
				partBadge.SetLabel(LangObjs.COMP_MODULENAMEFULL.obj, LangObjs.COMP_MODULENAMEFULL.key, new string[] { mod.moduleName.ToString(), mod.moduleNameModifier.ToString() });
			}
			// cost
			MenuLabelElement costBadge = Instantiate(_craftModalPartTile);
			costBadge.transform.SetParent(_craftModalPartList, false);
			costBadge.SetLabel(LangObjs.INVENTORY, "cost",
				new string[] {
					LangText.ToCompKey(LangObjs.ICONS_AMMO, Tools.ToString(AmmoType.NANITES)),
					bpcost.ToString()
				}
			);
			// listener
			_confirmCraftBtn.onClick.RemoveAllListeners();
			_confirmCraftBtn.onClick.AddListener(() => {
				_craftModule.Dispatch(_inv, parts, bp);
				Play(_craftSound);
				Complete();
			});
			Select(_confirmCraftBtn.gameObject);
			state = InvGuiState.CRF_CONFIRM;
		}
	}

	private void OnDummyModuleRegistered(IModule_Mediator mod) {
		_itemViewer.module = mod;
	}

	/// <summary>
	/// The hull's capacity becomes the slot bar's maximum. On the loadout page the equipped module
	/// leaves the grid; on the crafting page it stays, because equipped modules are listed there as
	/// parts.
	/// </summary>
	private void OnEquipHull(IModule_Mediator mod, int slot, bool hullActivating) {
		_slots.max = (mod as IModuleHull_Mediator).capacity;
		if (_mode != InvMode.CRF)
		{
			RemoveModuleTile(mod);
		}
		_hull.SetModule(mod, false);
		Play(_equipHullSound);
	}

	/// <summary>
	/// Also shows the new engine's speed and ram values.
	/// </summary>
	private void OnEquipEngine(IModule_Mediator mod, int slot, bool hullActivating) {
		IModuleEngine_Mediator me = mod as IModuleEngine_Mediator;
		_speed.val = me.speed;
		_ram.val = me.ram;
		if (_mode != InvMode.CRF) {
			RemoveModuleTile(mod);
		}
		_eng.SetModule(mod, false);
		Play(_equipEngineSound);
	}

	private void OnEquipSec(IModule_Mediator mod, int slot, bool hullActivating) {
		if (_mode != InvMode.CRF) {
			RemoveModuleTile(mod);
		}
		if (slot == 0) {
			_sec1.SetModule(mod, true);
		} else {
			_sec2.SetModule(mod, true);
		}
		Play(_equipSecondarySound);
		// tutpeepz
		if (!_tipsDone && tutMgr.tutorial) {
			tutMgr.ActivateStage(false, TutorialStage.INVTIPS);
			_tipsDone = true;
		}
	}

	private void OnEquipPrimary(IModule_Mediator mod, int slot, bool hullActivating) {
		if (_mode != InvMode.CRF) {
			RemoveModuleTile(mod);
		}
		if (slot == 0) {
			_prim1.SetModule(mod, true);
		}
		else {
			_prim2.SetModule(mod, true);
		}
		Play(_equipPrimarySound);
	}

	/// <summary>
	/// The dequipped module returns to the grid, unless the crafting page already lists it.
	/// </summary>
	private void OnDequipHull(IModule_Mediator mod, int slot, bool hullDeactivating) {
		if (_mode != InvMode.CRF) {
			AddModuleTile(mod);
		}
		_hull.SetModule(null, true);
	}

	private void OnDequipEngine(IModule_Mediator mod, int slot, bool hullDeactivating) {
		if (_mode != InvMode.CRF) {
			AddModuleTile(mod);
		}
		_eng.SetModule(null, true);
	}

	private void OnDequipSec(IModule_Mediator mod, int slot, bool hullDeactivating) {
		if (slot == 0) {
			_sec1.SetModule(null, true);
			if (_mode != InvMode.CRF) {
				AddModuleTile(mod);
			}
		}
		else {
			_sec2.SetModule(null, true);
			if (_mode != InvMode.CRF) {
				AddModuleTile(mod);
			}
		}
	}

	private void OnDequipPrimary(IModule_Mediator mod, int slot, bool hullDeactivating) {
		if (slot == 0) {
			_prim1.SetModule(null, true);
			if (_mode != InvMode.CRF) {
				AddModuleTile(mod);
			}
		}
		else {
			_prim2.SetModule(null, true);
			if (_mode != InvMode.CRF) {
				AddModuleTile(mod);
			}
		}
	}

	/// <summary>
	/// Drops the module of the selected element, but only if that element holds one.
	/// </summary>
	private void OnInputDrop(InputEvent evt) {
		if (_selectedElement && _selectedElement.hasModule) {
			Drop(((_selectedElement as ModuleTile).module));
		}
	}

	/// <summary>
	/// Primary and secondary modules open a slot picker, and its two buttons dispatch slot 0 or 1.
	/// A hull goes through equipHull with slot -1; any other module goes through equipModule with
	/// slot -1 and no picker.
	/// </summary>
	public void Equip(IModule_Mediator mod) {
		SwitchInvModal(false);
		if (mod.moduleType == ModuleType.PRIMARY) {
			_primModal.SetActive(true);
			UINotify();
			// listeners
			_prim1Sel.onBtnClick.RemoveAllListeners();
			_prim2Sel.onBtnClick.RemoveAllListeners();
			_prim1Sel.onBtnClick.AddListener(() => {
				equipModule.Dispatch(mod, 0, false);
				Complete();
			});
			_prim2Sel.onBtnClick.AddListener(() => {
				equipModule.Dispatch(mod, 1, false);
				Complete();
			});
			// change state + select
			Select(_prim1Sel.gameObject);
			state = InvGuiState.INV_PRIM;
		}
		else if (mod.moduleType == ModuleType.SECONDARY) {
			_secModal.SetActive(true);
			UINotify();
			// listeners
			_sec1Sel.onBtnClick.RemoveAllListeners();
			_sec2Sel.onBtnClick.RemoveAllListeners();
			_sec1Sel.onBtnClick.AddListener(() => {
				equipModule.Dispatch(mod, 0, false);
				Complete();
			});
			_sec2Sel.onBtnClick.AddListener(() => {
				equipModule.Dispatch(mod, 1, false);
				Complete();
			});
			// change state + select
			Select(_sec1Sel.gameObject);
			state = InvGuiState.INV_SEC;
		}
		else if (mod.moduleType == ModuleType.HULL) {
			equipHull.Dispatch(mod, -1, false);
			state = InvGuiState.NONE;
		}
		else {
			equipModule.Dispatch(mod, -1, false);
			state = InvGuiState.NONE;
		}
	}

	/// <summary>
	/// Dequips only when the inventory allows it. Otherwise the slot bar flashes with a warning
	/// cue. Only primaries and secondaries play a sound here.
	/// </summary>
	public void Dequip(IModule_Mediator mod) {
		SwitchInvModal(false);
		if (_inv.CanDequipModule(mod)) {
			_inv.DequipModule(mod.moduleType, mod.id);
			switch (mod.moduleType) {
				case ModuleType.PRIMARY:
					Play(_equipPrimarySound);
					break;
				case ModuleType.SECONDARY:
					Play(_equipSecondarySound);
					break;
			}
		}
		else {
			slotsFlash.Flash(1f, 6f, true, false);
			UIWarn();
		}
		state = InvGuiState.NONE;
	}

	/// <summary>
	/// Drops the module through the inventory, then closes the modal and reselects.
	/// </summary>
	public void Drop(IModule_Mediator mod) {
		SwitchInvModal(false);
		_inv.DropModule(mod.moduleType, mod.id);
		Play(_dropModuleSound);
		state = InvGuiState.NONE;
		SelectLast();
	}

	/// <summary>
	/// Clears any parts highlight left by crafting, and shows the selected element's module in the
	/// viewer.
	/// </summary>
	protected override void PostUISelect(UIInteractable element) {
		base.PostUISelect(element);
		_invGrid.Highlight(null);
		if (element.hasModule) {
			ItemHover((element as ModuleTile).module);
		}
	}

	/// <summary>
	/// An equipped hull or engine opens nothing. Another equipped module gets the dequip and drop
	/// buttons, and an unequipped module gets equip and drop. A null module closes the modal.
	/// </summary>
	public void ItemSelect(IModule_Mediator mod, Transform tile) {
		if (mod != null) {
			if (mod.currentSlot > -1) {
				_equip.gameObject.SetActive(false);
				if (mod.moduleType != ModuleType.HULL && mod.moduleType != ModuleType.ENGINE) {
					_dequip.onBtnClick.RemoveAllListeners();
					_dequip.onBtnClick.AddListener(() => {
						Dequip(mod);
					});
					_drop.onBtnClick.RemoveAllListeners();
					_drop.onBtnClick.AddListener(() => {
						Drop(mod);
					});
					SwitchInvModal(true);
					_drop.gameObject.SetActive(true);
					_dequip.gameObject.SetActive(true);
					Select(_dequip.gameObject);
					state = InvGuiState.INV_SUBTILE;
				}
			}
			else {
				_equip.onBtnClick.RemoveAllListeners();
				_equip.onBtnClick.AddListener(() => {
					Equip(mod);
				});
				_drop.onBtnClick.RemoveAllListeners();
				_drop.onBtnClick.AddListener(() => {
					Drop(mod);
				});
				SwitchInvModal(true);
				_equip.gameObject.SetActive(true);
				_drop.gameObject.SetActive(true);
				_dequip.gameObject.SetActive(false);
				Select(_equip.gameObject);
				state = InvGuiState.INV_SUBTILE;
			}
		} else {
			SwitchInvModal(false);
			state = InvGuiState.NONE;
		}
	}

	private void SwitchInvModal(bool on) {
		_invModal.SetActive(on);
	}

	/// <summary>
	/// Tries the candidates in order and stops at the first interactable one: the base selection
	/// under top, then the grid tiles in dictionary order, then the craft tiles, then the loadout
	/// tiles in a fixed order, and finally any interactable child. Returns whether any element was
	/// selected.
	/// </summary>
	protected override bool SelectPriority(GameObject top = null) {

		bool selected = false;
		if (top != null) {
			selected = base.SelectPriority(top);
		}

		if (!selected) {
			foreach (KeyValuePair<IModule_Mediator, ModuleTile> kvp in _items) {
				if (kvp.Value.interactable) {
					Select(kvp.Value);
					selected = true;
					break;
				}
			}
		}

		if (!selected) {
			// GetComponentsInChildren skips inactive objects by default, so hidden craft tiles are
			// never chosen.
			UIInteractable[] uiis = _craftTileList.GetComponentsInChildren<UIInteractable>() as UIInteractable[];
			foreach (UIInteractable uii in uiis) {
				if (uii.interactable) {
					Select(uii);
					selected = true;
					break;
				}
			}
		}

		if (!selected) {
			if (_prim1.interactable) {
				Select(_prim1);
				selected = true;
			}
			else if (_prim2.interactable) {
				Select(_prim2);
				selected = true;
			}
			else if (_sec1.interactable) {
				Select(_sec1);
				selected = true;
			}
			else if (_sec2.interactable) {
				Select(_sec2);
				selected = true;
			}
			else if (_eng.interactable) {
				Select(_eng);
				selected = true;
			}
			else if (_hull.interactable) {
				Select(_hull);
				selected = true;
			}
		}

		if (!selected) {
			UIInteractable[] uiis = GetComponentsInChildren<UIInteractable>() as UIInteractable[];
			foreach (UIInteractable uii in uiis) {
				if (uii.interactable) {
					Select(uii);
					selected = true;
					break;
				}
			}
		}
		return selected;
	}

	public void ItemHover(IModule_Mediator mod) {
		_itemViewer.module = mod;
	}

	/// <summary>
	/// Moving to the crafting page shows the craft tips the first time, closes any modal and swaps
	/// the panels. It copies each equipped module into the grid so it can act as a part, then
	/// disables the grid. If the crafting page is already shown, it only reselects.
	/// </summary>
	public void UI_PageCrafting() {
		if (_mode != InvMode.CRF) {
			if (!_craftTipsDone) {
				if (tutMgr.tutorial) {
					tutMgr.ActivateStage(true, TutorialStage.CRAFTTIPS);
				}
				_craftTipsDone = true;
			}
			// dismiss
			Complete();
			// update layout
			foreach (GameObject ff in _inventoryPanels) {
				ff.SetActive(false);
			}
			foreach (GameObject tf in _craftPanels) {
				tf.SetActive(true);
			}
			_mode = InvMode.CRF;

			// copy data
			if (_prim1.hasModule) {
				AddModuleTile(_prim1.module);
			}
			if (_prim2.hasModule) {
				AddModuleTile(_prim2.module);
			}
			if (_sec1.hasModule) {
				AddModuleTile(_sec1.module);
			}
			if (_sec2.hasModule) {
				AddModuleTile(_sec2.module);
			}
			if (_eng.hasModule) {
				AddModuleTile(_eng.module);
			}
			if (_hull.hasModule) {
				AddModuleTile(_hull.module);
			}

			_invGrid.Disable();
			_crfTab.interactable = false;
			// select
			SelectCraftDefault();
			_invTab.interactable = true;
		}
		else {
			SelectCraftDefault();
		}
	}

	/// <summary>
	/// Reverses UI_PageCrafting: it removes the tiles that were copied from the loadout, re-enables
	/// the grid and swaps the tabs back.
	/// </summary>
	public void UI_PageLoadout() {
		if (_mode != InvMode.LOD) {
			// dismiss
			Complete();
			// update layout
			foreach (GameObject tf in _craftPanels) {
				tf.SetActive(false);
			}
			foreach (GameObject ff in _inventoryPanels) {
				ff.SetActive(true);
			}
			_mode = InvMode.LOD;

			// copy inventory or delete crafting items
			if (_prim1.hasModule) {
				RemoveModuleTile(_prim1.module);
			}
			if (_prim2.hasModule) {
				RemoveModuleTile(_prim2.module);
			}
			if (_sec1.hasModule) {
				RemoveModuleTile(_sec1.module);
			}
			if (_sec2.hasModule) {
				RemoveModuleTile(_sec2.module);
			}
			if (_eng.hasModule) {
				RemoveModuleTile(_eng.module);
			}
			if (_hull.hasModule) {
				RemoveModuleTile(_hull.module);
			}

			_invGrid.Enable();
			_invTab.interactable = false;
			SelectLoadoutDefault();
			_crfTab.interactable = true;
		} else {
			SelectLoadoutDefault();
		}
	}

	/// <summary>
	/// Prefers an element inside the inventory grid, then falls back to any element, and finally to
	/// the last one selected.
	/// </summary>
	private void SelectLoadoutDefault() {
		if (!SelectPriority(_invGrid.gameObject)) {
			if (!SelectPriority()) {
				SelectLast();
			}
		}
	}

	private void SelectCraftDefault() {
		StartCoroutine(SelectCraftDefaultDelayed());
	}

	/// <summary>
	/// Waits until the end of the frame, so the selection runs after the frame in which the craft
	/// panels were switched on.
	/// </summary>
	private IEnumerator SelectCraftDefaultDelayed() {
		yield return TELDANEX.Wait.eof;
		if (!SelectPriority(_craftTileList)) {
			if (!SelectPriority()) {
				SelectLast();
			}
		}
	}

	/// <summary>
	/// Drops one health item from the inventory; the count then updates through OnUpdateItems.
	/// </summary>
	public void UI_DropKit() {
		_inv.DropHealth();
	}

	/// <summary>
	/// With only two pages, any page input toggles between them, so the previous-page handler does
	/// the same thing.
	/// </summary>
	private void OnNextPage(InputEvent evt) {
		if (_mode != InvMode.LOD) {
			UI_PageLoadout();
		}
		else {
			UI_PageCrafting();
		}
	}

	private void OnPrevPage(InputEvent evt) {
		OnNextPage(evt);
	}

}
