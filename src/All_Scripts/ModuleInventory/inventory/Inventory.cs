/*
 * Keeps a chassis's modules (hulls, engines, primary and secondary weapons, and consumable items)
 * in per-type dictionaries keyed by module id, plus one list of all held modules, and reports each
 * change through Strange signals. RegisterModule admits a module when a hardpoint is free or
 * storage capacity allows, may auto-equip it, records a gain stat and recomputes which unlocked
 * blueprints can be crafted from the held parts. Drop, DropModule, DropModules, RemovePostCraft
 * and ClearModules all end in RemoveModule, which undoes that bookkeeping. EquipModule and
 * DequipModule send the on* signals before a part moves, and ModuleEquipped and ModuleDequipped
 * send the post* signals and set the active weapons afterwards. Inject must run before Start,
 * which throws otherwise, and before auto-equip or the crafting check can work.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using Debug = UnityEngine.Debug;

/** Linked to Chassis, holds all equipped, and other held, Module data */
public class Inventory : MonoBehaviour, IInventory
{
  private InventorySignal _onUpdateModule = new InventorySignal(); //Signal used to tell hardpoints about a module having been removed
  public InventorySignal onUpdateModule { get { return _onUpdateModule; } } private EquipModuleSignal equipModule;
  /// <summary>
  /// equipModule and equipHull are shared signals fetched in Inject and stay null until then;
  /// Start, AutoEquipModule and Reactivate equip through them rather than through this class's own
  /// on* signals.
  /// </summary>
  private EquipHullSignal equipHull;

  //similar sigs as above, for crafting parts filter.
  private UpdateCraftablesSignal _onUpdateCraftables = new UpdateCraftablesSignal();
  /// <summary>
  /// Dispatched by SetupCraftables with the blueprint-to-combinations map and a flag that is true
  /// only when the new map is non-empty and has no fewer blueprints than the one it replaces;
  /// PollInventory resends the stored map with false.
  /// </summary>
  public UpdateCraftablesSignal onUpdateCraftables { get { return _onUpdateCraftables; } }
  private Signal<List<IModuleItem_Mediator>, int, UpdateItemMode> _onUpdateItems = new Signal<List<IModuleItem_Mediator>, int, UpdateItemMode>(); //Signal used to tell the UI there has been a change to the item collection, or to an individual items count
  public Signal<List<IModuleItem_Mediator>, int, UpdateItemMode> onUpdateItems { get { return _onUpdateItems; } }
  private Signal<IModuleItem_Mediator> _onUseItem = new Signal<IModuleItem_Mediator>(); //Signal to tell anyone about an item, if they care, that item has been used
  public Signal<IModuleItem_Mediator> onUseItem { get { return _onUseItem; } }
  private Signal<IModuleItem_Mediator> _onItemUseFail = new Signal<IModuleItem_Mediator>(); //Signal to tell anyone about an item, if they care, that item has failed to be used
  public Signal<IModuleItem_Mediator> onItemUseFail { get { return _onItemUseFail; } }
  /// <summary>
  /// Carries occupied as newValue and capacity as maxValue; UpdateCapacity is its only sender.
  /// </summary>
  private Signal<IntEvent> _onUpdateSlots = new Signal<IntEvent>();
  public Signal<IntEvent> onUpdateSlots { get { return _onUpdateSlots; } }
  /// <summary>
  /// The on* signals below go out before a part is in or out of its slot, with the module, the slot
  /// and whether a hull swap caused the call.
  /// </summary>
  private EquipModuleSignal _onEquipEngine = new EquipModuleSignal(); //Signal to tell the Chassis to update engines.
  public EquipModuleSignal onEquipEngine { get { return _onEquipEngine; } }
  private EquipModuleSignal _onEquipHull = new EquipModuleSignal(); //Signal to tell the Chassis to update hulls.
  public EquipModuleSignal onEquipHull { get { return _onEquipHull; } }
  private EquipModuleSignal _onEquipPrimary = new EquipModuleSignal(); //Signal to tell the Primary hardpoints to update.
  public EquipModuleSignal onEquipPrimary { get { return _onEquipPrimary; } }
  private EquipModuleSignal _onEquipSecondary = new EquipModuleSignal(); //Signal to tell the Secondary hardpoints to update.
  public EquipModuleSignal onEquipSecondary { get { return _onEquipSecondary; } }
  private EquipModuleSignal _onDequipEngine = new EquipModuleSignal(); //Signal to tell the Chassis to update engines.
  public EquipModuleSignal onDequipEngine { get { return _onDequipEngine; } }
  private EquipModuleSignal _onDequipHull = new EquipModuleSignal(); //Signal to tell the Chassis to update hulls.
  public EquipModuleSignal onDequipHull { get { return _onDequipHull; } }
  private EquipModuleSignal _onDequipPrimary = new EquipModuleSignal(); //Signal to tell the Primary hardpoints to update.
  public EquipModuleSignal onDequipPrimary { get { return _onDequipPrimary; } }
  private EquipModuleSignal _onDequipSecondary = new EquipModuleSignal(); //Signal to tell the Secondary hardpoints to update.
  public EquipModuleSignal onDequipSecondary { get { return _onDequipSecondary; } }
  /// <summary>
  /// Each post* field is created as an EquipHullSignal but exposed as an EquipModuleSignal.
  /// ModuleEquipped and ModuleDequipped send the engine and weapon ones, and EquipHull sends the
  /// two hull ones around a hull swap.
  /// </summary>
  private EquipHullSignal _postEquipEngine = new EquipHullSignal(); //Signal to tell Cooldown lists to update.
  public EquipModuleSignal postEquipEngine { get { return _postEquipEngine; } }
  private EquipHullSignal _postEquipHull = new EquipHullSignal(); //Signal to tell Cooldown lists to update.
  public EquipModuleSignal postEquipHull { get { return _postEquipHull; } }
  private EquipHullSignal _postEquipPrimary = new EquipHullSignal(); //Signal to tell Cooldown lists to update.
  public EquipModuleSignal postEquipPrimary { get { return _postEquipPrimary; } }
  private EquipHullSignal _postEquipSecondary = new EquipHullSignal(); //Signal to tell Cooldown lists to update.
  public EquipModuleSignal postEquipSecondary { get { return _postEquipSecondary; } }
  private EquipHullSignal _postDequipEngine = new EquipHullSignal(); //Signal to tell Cooldown lists to update.
  public EquipModuleSignal postDequipEngine { get { return _postDequipEngine; } }
  private EquipHullSignal _postDequipHull = new EquipHullSignal(); //Signal to tell Cooldown lists to update.
  public EquipModuleSignal postDequipHull { get { return _postDequipHull; } }
  private EquipHullSignal _postDequipPrimary = new EquipHullSignal(); //Signal to tell Cooldown lists to update.
  public EquipModuleSignal postDequipPrimary { get { return _postDequipPrimary; } }
  private EquipHullSignal _postDequipSecondary = new EquipHullSignal(); //Signal to tell Cooldown lists to update.
  public EquipModuleSignal postDequipSecondary { get { return _postDequipSecondary; } }

  /// <summary>
  /// A module stays in its type's dictionary whether it is equipped or in storage; currentSlot &gt;
  /// -1 is what marks it as equipped. Dictionary.Add in RegisterModule throws if the same id is
  /// registered twice.
  /// </summary>
  protected Dictionary<int, IModule_Mediator> hulls = new Dictionary<int, IModule_Mediator>();
  protected Dictionary<int, IModule_Mediator> engines = new Dictionary<int, IModule_Mediator>(); //Dictionary of all Engine modules gained
  protected Dictionary<int, IModule_Mediator> primaries = new Dictionary<int, IModule_Mediator>(); //Dictionary of all Primary modules gained
  protected Dictionary<int, IModule_Mediator> secondaries = new Dictionary<int, IModule_Mediator>(); //Dictionary of all Secondary modules gained
  protected Dictionary<int, IModule_Mediator> items = new Dictionary<int, IModule_Mediator>(); //Dictionary of all Items gained
  /// <summary>
  /// Ordered copy of the held items, indexed by currentItem for cycling and use; RegisterModule and
  /// RemoveModule keep it in step with the items dictionary.
  /// </summary>
  protected List<IModuleItem_Mediator> itemsList = new List<IModuleItem_Mediator>();
  /// <summary>
  /// Items that have been used and have not yet raised onExpire; OnItemExpire takes them out.
  /// </summary>
  protected List<IModuleItem_Mediator> activeItems = new List<IModuleItem_Mediator>();
  /// <summary>
  /// Hardpoint counts copied from the hull by SetupHardpoints; while they are 0, no primary or
  /// secondary hardpoint counts as free.
  /// </summary>
  protected int primSlots;
  protected int secSlots;
  /// <summary>
  /// Set only by SetupCapacity with a positive value. While it is zero, CanDequipModule applies no
  /// storage limit, and neither does CanAddModule unless unequipped craft parts are passed.
  /// </summary>
  public int capacity { get; private set; }
  /// <summary>
  /// Only unequipped modules take up storage. Example: held sizes 2, 3 and 1 with the size-3 part
  /// equipped give 2 + 1 = 3.
  /// </summary>
  public int occupied { get
    {
      int temp = 0;
      foreach (IModule_Mediator mod in modules)
      {
        if (mod.currentSlot < 0)
        {
          temp += mod.size;
        }
      }

      return temp;
    } }

  /// <summary>
  /// Ids already counted by AddModuleStat, one list per type; nothing removes from them, so a
  /// dropped and regained module is not counted twice.
  /// </summary>
  protected List<int> allHulls = new List<int>();
  protected List<int> allEngines = new List<int>();
  protected List<int> allPrims = new List<int>();
  protected List<int> allSecs = new List<int>();
  protected List<int> allItems = new List<int>();

  /// <summary>
  /// Every held module except items used on pickup. Order matters: SetupCapacity scans it from the
  /// end, newest first, and SetupCraftables takes matches in list order.
  /// </summary>
  private List<IModule_Mediator> _modules = new List<IModule_Mediator>(); //List of all gained modules
  public List<IModule_Mediator> modules { get { return _modules; } }

  /// <summary>
  /// Explicit interface member that hands back the MonoBehaviour's own GameObject.
  /// </summary>
  GameObject IInventory.gameObject { get { return base.gameObject; } }

  /**Remove the selected module
   * INPUT module - module to remove
   * INPUT destroy - should the module be destroyed or recycled? */
  private void RemoveModule(IModule_Mediator module, bool destroy = false)
  {
    module.MakeInactive(); //Make sure module is inactive
    switch (module.moduleType) //Remove module from list of its type
    {
      case ModuleType.ENGINE:
        engines.Remove(module.id);
        break;
      case ModuleType.HULL:
        hulls.Remove(module.id);
        break;
      case ModuleType.PRIMARY:
        primaries.Remove(module.id);
        break;
      case ModuleType.SECONDARY:
        secondaries.Remove(module.id);
        break;
      case ModuleType.ITEM:
        items.Remove(module.id);
        itemsList.Remove(module as IModuleItem_Mediator);
        // Keeps the selected index inside the shrunk list. Example: with 3 items and currentItem
        // 2, removing one gives 2 >= 2, so the index becomes 1; removing the last item gives -1,
        // which is raised to 0.
        if (currentItem >= itemsList.Count)
        {
          currentItem = itemsList.Count - 1;
          if (currentItem < 0)
          {
            currentItem = 0;
          }
        }
        onUpdateItems.Dispatch(itemsList, currentItem, UpdateItemMode.REMOVE);
        break;
      default:
        break;
    }
    // The module leaves the list before SetupCraftables rebuilds, so its blueprints and
    // combinations drop out; passing it as the removed part forces an update if it sat in any
    // stored combination.
    modules.Remove(module); //Remove module from module list in general
    SetupCraftables(module);
    onUpdateModule.Dispatch(module, false);
    UpdateCapacity();
    if (destroy)
    {
      // Unity's Destroy takes effect at the end of the frame, so a caller such as UseItem can
      // still call the module after this returns.
      Destroy(module.gameObject); //Destroy module if we said to.
    }
  }

  /** drop the module specified by it's type and ID. Ignore currently equipped modules */
  public void DropModule(ModuleType mt, int id)
  {
    // Equipped engines and hulls are left alone, items are always dropped, and equipped weapons
    // are dequipped first, so DequipModule's not-equipped exception cannot fire here. An unknown
    // id throws KeyNotFoundException from the dictionary indexer.
    switch (mt)
    {
      case ModuleType.ENGINE:
        if (engines[id].currentSlot < 0)
        {
          Drop(engines[id]);
        }
        break;
      case ModuleType.HULL:
        if (hulls[id].currentSlot < 0)
        {
          Drop(hulls[id]);
        }
        break;
      case ModuleType.ITEM:
        Drop(items[id]);
        break;
      case ModuleType.PRIMARY:
        if (primaries[id].currentSlot > -1)
        {
          DequipModule(mt, id);
        }
        Drop(primaries[id]);
        break;
      case ModuleType.SECONDARY:
        if (secondaries[id].currentSlot > -1)
        {
          DequipModule(mt, id);
        }
        Drop(secondaries[id]);
        break;
      default:
        break;
    }
  }

  /** drop the specified modules, remove from Inventory */
  public void DropModules(List<IModule_Mediator> modules)
  {
    List<ModuleType> mtList = new List<ModuleType>();
    // The parameter shadows the modules property, so the loop walks the caller's list; each
    // equipped part is dequipped before Drop removes it from the inventory.
    foreach (IModule_Mediator mod in modules)
    {
      if (!mtList.Contains(mod.moduleType))
      {
        mtList.Add(mod.moduleType);
      }
      if (mod.currentSlot > -1)
      {
        DequipModule(mod.moduleType, mod.id);
      }
      Drop(mod);
    }
  }

  /// <summary>
  /// Same rule as the IModule_Mediator overload below, taking a module view.
  /// </summary>
  public bool CanAddModule(IModule_View module, List<IModule_Mediator> craftParts = null)
  {
    if (AvailableHardpoints(module.moduleType) > 0)
    {
      return true; //if empty hardpoints of same type, return true, we can equip more!
    }
    int craftAdd = 0;
    // Parts about to be used up by crafting make room. Each unequipped one adds its size to the
    // allowance, and an equipped one of the same type will free a hardpoint, which alone admits
    // the module.
    if (craftParts != null)
    {
      foreach (IModule_Mediator mod in craftParts)
      {
        if (mod.currentSlot < 0)
        {
          craftAdd += mod.size;
        }
        else if (mod.moduleType == module.moduleType)
        {
          return true;
        }
      }
    }
    // Example: capacity 10, occupied 8 and a size-3 module give 11 > 10, so it is refused; with an
    // unequipped craft part of size 2, the limit is 12 and it is accepted. A total limit of 0 or
    // less skips the check.
    if (capacity + craftAdd > 0 && occupied + module.size > capacity + craftAdd)
    {
      return false;
    }
    return true;
  }
  /// <summary>
  /// RegisterModule calls this without craft parts before adding the module, so occupied does not
  /// yet include it.
  /// </summary>
  public bool CanAddModule(IModule_Mediator module, List<IModule_Mediator> craftParts = null)
  {
    if (AvailableHardpoints(module.moduleType) > 0)
    {
      return true; //if empty hardpoints of same type, return true, we can equip more!
    }
    int craftAdd = 0;
    if (craftParts != null)
    {
      foreach (IModule_Mediator mod in craftParts)
      {
        if (mod.currentSlot < 0)
        {
          craftAdd += mod.size;
        }
        else if (mod.moduleType == module.moduleType)
        {
          return true;
        }
      }
    }
    if (capacity + craftAdd > 0 && occupied + module.size > capacity + craftAdd)
    {
      return false;
    }
    return true;
  }
  /// <summary>
  /// Dequipping moves the module into storage, so its size must still fit within capacity; with
  /// capacity 0 it always passes.
  /// </summary>
  public bool CanDequipModule(IModule_Mediator module)
  {
    if (capacity > 0 && occupied + module.size > capacity)
    {
      return false;
    }
    return true;
  }
  /// <summary>
  /// Returns the free hardpoints for a type: 1 for engines, primSlots or secSlots for weapons,
  /// minus the equipped ones. Example: primSlots 2 with one equipped primary gives 1. Hulls and
  /// other types always give 0.
  /// </summary>
  private int AvailableHardpoints(ModuleType mt)
  {
    Dictionary<int, IModule_Mediator> modDic = null;
    int numSlots = 0;

    switch (mt)
    {
      case ModuleType.ENGINE:
        modDic = engines;
        numSlots = 1;
        break;
      case ModuleType.PRIMARY:
        modDic = primaries;
        numSlots = primSlots;
        break;
      case ModuleType.SECONDARY:
        modDic = secondaries;
        numSlots = secSlots;
        break;
      case ModuleType.HULL:
        return 0;
      default:
        return 0;
    }
    foreach (KeyValuePair<int, IModule_Mediator> item in modDic)
    {
      if (item.Value.currentSlot > -1) //already equipped, found an equipped module, decrease slots remaining
      {
        numSlots--;
      }
      // Stops as soon as every slot is taken, so the result is never negative.
      if (numSlots <= 0) //no empty slots, exit!
      {
        return 0;
      }
    }
    return numSlots;
  }
  public void SetupHardpoints(IModuleHull_Mediator h) //for variable hardpoints we need to set the count
  {
    // Until this runs with a hull, primSlots and secSlots stay 0 and AvailableHardpoints and
    // AutoEquipModule see no free weapon slots.
    primSlots = h.hardpoints.primaries.numSlots;
    secSlots = h.hardpoints.secondaries.numSlots;
  }
  public void SetupCapacity(int cap)
  {
    // A cap of 0 or less leaves capacity unchanged and only rebroadcasts the slot counts.
    if (cap > 0)
    {
      //For any craft part that is over-capacity, try to unequip first.
      int oc = (occupied - cap);
      capacity = cap;
      if (oc > 0)
      {
        int combinedSize = 0;
        IModule_Mediator smallestPartOverCap = null;
        List<IModule_Mediator> removeList = new List<IModule_Mediator>();
        // Walks from the newest module, skipping equipped and zero-size ones. It takes each part
        // that keeps the total at or below the overflow and remembers the smallest one that would
        // overshoot. Example: overflow 3 and sizes 2, 4, 1 in that order take 2, remember 4, take
        // 1 to reach 3, and stop.
        for (int i = modules.Count - 1; i >= 0; i--)
        {
          if (combinedSize >= oc)
          {
            break;
          }
          if (modules[i].currentSlot > -1)
          {
            continue;
          }
          if (modules[i].size > 0)
          {
            if (combinedSize + modules[i].size > oc)
            {
              if (smallestPartOverCap == null)
              {
                smallestPartOverCap = modules[i];
                continue;
              }
              if (modules[i].size < smallestPartOverCap.size)
              {
                smallestPartOverCap = modules[i];
              }
            }
            else
            {
              removeList.Add(modules[i]);
              combinedSize += modules[i].size;
            }
          }
        } //find modules to remove
        // If the parts that fit could not cover the overflow, the smallest overshooting part is
        // dropped as well, along with everything in removeList.
        if (smallestPartOverCap != null && combinedSize < oc) //means we couldn't add all the overcap up to capacity
        {
          Drop(smallestPartOverCap);
        }
        foreach (IModule_Mediator mod in removeList)
        {
          Drop(mod);
        } //remove modules
        List<ModuleType> mods = new List<ModuleType>();
        foreach (IModule_Mediator mod in removeList)
        {
          if (!mods.Contains(mod.moduleType))
          {
            mods.Add(mod.moduleType);
          }
        }
      }
    }
    UpdateCapacity();
  }
  private void UpdateCapacity()
  {
    onUpdateSlots.Dispatch(new IntEvent() {newValue = this.occupied, maxValue = this.capacity});
  }

  private void Start()
  {
    // Inject must have run, since the equip signals below come from it.
    if (!isInjected)
    {
      throw new MissingReferenceException("Inventory must have signals injected before Start");
    }
    // Parts held by AI or unowned chassis are equipped at start: the first hull the dictionary
    // enumerates goes to slot 0 with hullActivating true, then each engine, primary and secondary
    // goes to slot -1.
    if (chassis.playerID == PlayerID.AI || chassis.playerID == PlayerID.NONE)
    {
      if (hulls.Count > 0)
      {
        int firstHull = hulls.Keys.FirstOrDefault();
        equipHull.Dispatch(hulls[firstHull], 0, true);
      }
      foreach (KeyValuePair<int, IModule_Mediator> engine in engines)
      {
        equipModule.Dispatch(engine.Value, -1, true);
      }
      foreach (KeyValuePair<int, IModule_Mediator> prim in primaries)
      {
        equipModule.Dispatch(prim.Value, -1, true);
      }
      foreach (KeyValuePair<int, IModule_Mediator> sec in secondaries)
      {
        equipModule.Dispatch(sec.Value, -1, true);
      }
    }
    UpdateCapacity();
  }

  /** Registers a module, updated the list of gained modules and their type */
  public bool RegisterModule(IModule_Mediator module)
  {
    // A module that fails the space check is still taken if equipImmediately is set; that forced
    // case later drops the part it replaces.
    bool canAdd = CanAddModule(module);
    bool ignoreCapacity = !canAdd && module.equipImmediately;
    if (canAdd || ignoreCapacity)
    {
      bool addToModuleList = true;
      switch (module.moduleType)
      {
        case ModuleType.ENGINE: //if it is an engine
          // The previous active part is read before AutoEquipModule, because the equip it
          // dispatches may change which part is active.
          IModuleEngine_Mediator prevEngine = activeEngine;
          engines.Add(module.id, module); //add it to engine dict
          AutoEquipModule(engines, module);
          if (ignoreCapacity && prevEngine != null) //Unequip immediately is INTENDED to be for physical part to physical part changes(such as Hold Shift in KHan to Craft), so if forced, drop previous part. 
          {
            Drop(prevEngine);
          }
          break;
        case ModuleType.HULL:
          IModuleHull_Mediator prevHull = activeHull;
          hulls.Add(module.id, module); //add it to hull dict
          AutoEquipModule(hulls, module);
          if (ignoreCapacity) //Unequip immediately is INTENDED to be for physical part to physical part changes(such as Hold Shift in KHan to Craft), so if forced, drop previous part. 
           {
            Drop(prevHull);
          }
          break;
        case ModuleType.PRIMARY:
          IModuleWeapon_Mediator prevPrim = activePrimary;
          primaries.Add(module.id, module); //add it to primary dict
          AutoEquipModule(primaries, module);
          if (ignoreCapacity && prevPrim != null) //Unequip immediately is INTENDED to be for physical part to physical part changes(such as Hold Shift in KHan to Craft), so if forced, drop previous part. 
          {
            Drop(prevPrim);
          }
          break;
        case ModuleType.SECONDARY:
          IModuleWeapon_Mediator prevSec = activeSecondary;
          secondaries.Add(module.id, module); //add it to secondary dict
          AutoEquipModule(secondaries, module);
          if (ignoreCapacity && prevSec != null) //Unequip immediately is INTENDED to be for physical part to physical part changes(such as Hold Shift in KHan to Craft), so if forced, drop previous part. 
          {
            Drop(prevSec);
          }
          break;
        case ModuleType.ITEM:
          IModuleItem_Mediator item = module as IModuleItem_Mediator;
          // Items marked equipImmediately are used at once and never enter the dictionaries or the
          // module list; the flag is cleared on the item afterwards.
          if (item.equipImmediately)
          {
            addToModuleList = false;
            UseItem(item);
            item.equipImmediately = false; //reset equipImmediately on items.
          }
          else
          {
            items.Add(module.id, module); //add to item dict
            itemsList.Add(item);
            onUpdateItems.Dispatch(itemsList, currentItem, UpdateItemMode.ADD);
          }
          break;
        default:
          break;
      }
      // AddModuleStat runs for every admitted module, items used on pickup included.
      AddModuleStat(module);
      if (addToModuleList)
      {
        modules.Add(module); //add it to list of all modules.
        // Runs after the module joins the list, so its blueprints and its part can count toward
        // crafting.
        SetupCraftables();
        onUpdateModule.Dispatch(module, true);
      }
      UpdateCapacity();
      return true;
    }
    return false;
  }
  /** Drop the specified module on the ground */
  private void Drop(IModule_Mediator module)
  {
    // The pickup object comes from ItemPickup.Drop and is pushed by the chassis's dropForce before
    // the module is removed from the inventory without being destroyed.
    GameObject drop = ItemPickup.Drop(module.gameObject);
    drop.GetComponent<Rigidbody>().AddForce(chassis.dropForce);
    RemoveModule(module, false);
    onUpdateModule.Dispatch(module, false);
  }
  /** Destroy all modules on the ship */
  public void ClearModules()
  {
    // Modules are copied first because RemoveModule changes the list, which would break a foreach
    // over it. The array is sized for all modules, so unused trailing entries stay null and are
    // skipped. Nothing is destroyed.
    IModule_Mediator[] mods = new IModule_Mediator[modules.Count];
    int i = 0;
    foreach (IModule_Mediator mod in modules)
    {
      if (activeHull == null || mod != activeHull)
      {
        mods[i] = mod;
        i++;
      }
    }
    for (i = 0; i < mods.Length; i++)
    {
      if (mods[i] != null)
      {
        RemoveModule(mods[i], false);
      }
    }
    // The active hull is removed last, after every other part.
    if (activeHull != null)
    {
      RemoveModule(activeHull, false);
    }
  }

  /*AddModuleStat by modul type individual*/
  IStatsMgr _statsMgr;
  private void AddModuleStat(IModule_Mediator mod)
  {
    // Gains are not counted until a chassis is found and ready.
    if(chassis == null || !chassis.isReady)
    {
	  return;
    }
    StatName stat = StatName.NONE;
    List<int> compareList = null;
    switch (mod.moduleType)
    {
      case ModuleType.ENGINE:
        stat = StatName.ENGINES_GAINED;
        compareList = allEngines;
        break;
      case ModuleType.HULL:
        stat = StatName.HULLS_GAINED;
        compareList = allHulls;
        break;
      case ModuleType.ITEM:
        stat = StatName.ITEMS_GAINED;
        compareList = allItems;
        break;
      case ModuleType.PRIMARY:
        stat = StatName.PRIMARIES_GAINED;
        compareList = allPrims;
        break;
      case ModuleType.SECONDARY:
        stat = StatName.SECONDARIES_GAINED;
        compareList = allSecs;
        break;
      default:
        break;
    }

    // Counts an id only the first time it is seen for its type, and only when a stats manager was
    // injected.
    if (!compareList.Contains(mod.id)) {
      compareList.Add(mod.id);
      if (_statsMgr != null) {
        _statsMgr.AddStat(stat, 1f, chassis.playerID, new Dictionary<StatCat, string>() {{StatCat.MODULE, mod.moduleName.ToString()}});
      }
	  }
  }

  IUnlockMgr _unlockMgr;
  private IChassis_Mediator _chassis;
  public IChassis_Mediator chassis {
    get {
      // The chassis is searched for in the parents on first use and cached once found; until one
      // exists, each access searches again.
      if (_chassis == null) {
        _chassis = Ext_MB_GetInterface.GetInterfaceInParent<IChassis_Mediator>(gameObject);
      }
      return _chassis;
    }
  }

  private bool isInjected = false;
  /// <summary>
  /// Must run before Start and before RegisterModule can auto-equip anything; SetupCraftables also
  /// relies on the unlock manager fetched here.
  /// </summary>
  public void Inject(IInjectionBinder ib)
  {
    equipModule = ib.GetInstance<EquipModuleSignal>();
    equipHull = ib.GetInstance<EquipHullSignal>();
    _statsMgr = ib.GetInstance<IStatsMgr>();
    _unlockMgr = ib.GetInstance<IUnlockMgr>();
    isInjected = true;
  }

  /// <summary>
  /// Does nothing until Inject has run. A module flagged equipImmediately goes to its stored
  /// equipSlot. Any other module is equipped to slot -1 only when the chassis is ready and a slot
  /// of its kind is free.
  /// </summary>
  protected void AutoEquipModule(Dictionary<int, IModule_Mediator> modules, IModule_Mediator module)
  {
    if (isInjected)
    {
      if (module.equipImmediately)
      {
        if (module.moduleType == ModuleType.HULL)
        {
          equipHull.Dispatch(module, module.equipSlot, false);
          // A hull that crafting used up while it was equipped is removed here, once the
          // replacement hull has been dispatched, and then the marker is cleared.
          if (removeHullOnNextEquipped > -1) {
            RemoveModule(hulls[removeHullOnNextEquipped], destroyHullOnNextEquipped);
            Debug.Log("Removed hull, updating inventory");
            removeHullOnNextEquipped = -1;
          }
        }
        else
        {
          equipModule.Dispatch(module, module.equipSlot, false);
        }
      }
      else
      {
        if (chassis.isReady)
        {
          //Module is not set to auto-load. Check if we have any empty slots and just put it in an open slot automatically.
          int numSlots = 1;
          if (module.moduleType == ModuleType.PRIMARY)
          {
            numSlots = primSlots;
          }
          if (module.moduleType == ModuleType.SECONDARY)
          {
            numSlots = secSlots;
          }
          foreach (KeyValuePair<int, IModule_Mediator> item in modules)
          {
            if (item.Value.currentSlot >= 0) //already equipped, found an equipped module, decrease slots remaining
            {
              numSlots--;
            }
          }
          if (numSlots > 0)
          {
            equipModule.Dispatch(module, -1, false); //hullActivating isn't relavent here, because a hull is NEVER not auto-loaded.
            if (module.moduleType == ModuleType.HULL && removeHullOnNextEquipped > -1) {
              RemoveModule(hulls[removeHullOnNextEquipped], destroyHullOnNextEquipped);
              Debug.Log("Removed hull, updating inventory");
              removeHullOnNextEquipped = -1;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Looks the module up by type and id; an unknown id throws KeyNotFoundException. Engines become
  /// activeEngine right after their signal. Weapons are registered with the active hull before the
  /// hardpoints are told.
  /// </summary>
  public void EquipModule(ModuleType mt, int id, int slot = -1, bool hullActivating = false)
  {
    IModule_Mediator mod = null;
    switch (mt)
    {
      case ModuleType.HULL:
        mod = hulls[id];
        EquipHull(id); //using special signal for this since Inventory must be equipped before the chassis part equips.
        break;
      case ModuleType.ENGINE:
        mod = engines[id];
        onEquipEngine.Dispatch(mod, slot, hullActivating);
        activeEngine = engines[id] as IModuleEngine_Mediator;
        break;
      case ModuleType.PRIMARY:
        mod = primaries[id];
        if (activeHull != null)
        {
          activeHull.AddWeapon(mod as IModuleWeapon_Mediator);
        }
        onEquipPrimary.Dispatch(mod, slot, hullActivating);
        break;
      case ModuleType.SECONDARY:
        mod = secondaries[id];
        if (activeHull != null)
        {
          activeHull.AddWeapon(mod as IModuleWeapon_Mediator);
        }
        onEquipSecondary.Dispatch(mod, slot, hullActivating);
        break;
      default:
        break;
    }
    // Once the module is in a slot, the slot remembered for a hull swap has been used and is
    // cleared.
    if (mod.currentSlot > -1)
    {
      mod.equipSlot = -1;
    }
    UpdateCapacity();
  }
  private void EquipHull(int id)
  {
    // Every equipped non-hull part records its slot in equipSlot for Reactivate. DequipModule only
    // acts on primaries and secondaries, so equipped engines keep their slot and only get the
    // record.
    foreach (IModule_Mediator mod in modules)
    {
      if (mod.moduleType != ModuleType.ANY && mod.moduleType != ModuleType.HULL && mod.currentSlot > -1)
      {
        mod.equipSlot = mod.currentSlot; //Store information about the hardpoint the module was in (even if it was empty at the time).
        DequipModule(mod.moduleType, mod.id, true);
      }
    }
    // The old hull stops feeding weapon switches into this inventory before postDequipHull
    // announces that it is gone.
    if (activeHull != null) {
      activeHull.hardpoints.primaries.onSwitch.RemoveListener(OnSwitchPrim);
      activeHull.hardpoints.secondaries.onSwitch.RemoveListener(OnSwitchSec);
      postDequipHull.Dispatch(activeHull, activeHull.currentSlot, false);
    }
    activePrimary = null;
    activeSecondary = null;
    // The new hull is announced at slot 0 before it becomes activeHull and before its switch
    // events are subscribed.
    onEquipHull.Dispatch(hulls[id], 0, false);
    postEquipHull.Dispatch(hulls[id], 0, false);
    activeHull = hulls[id] as IModuleHull_Mediator;
    activeHull.hardpoints.primaries.onSwitch.AddListener(OnSwitchPrim);
    activeHull.hardpoints.secondaries.onSwitch.AddListener(OnSwitchSec);
    // Weapons still marked as equipped are registered with the new hull.
    foreach (KeyValuePair<int, IModule_Mediator> primSet in primaries)
    {
      if (primSet.Value.currentSlot > -1)
      {
        activeHull.AddWeapon(primSet.Value as IModuleWeapon_Mediator);
      }
    }
    foreach (KeyValuePair<int, IModule_Mediator> secSet in secondaries)
    {
      if (secSet.Value.currentSlot > -1)
      {
        activeHull.AddWeapon(secSet.Value as IModuleWeapon_Mediator);
      }
    }
  }

  /// <summary>
  /// Only primaries and secondaries can be dequipped; asking for one that is not equipped throws
  /// MissingReferenceException. For any other type, this only rebroadcasts the slot counts.
  /// </summary>
  public void DequipModule(ModuleType mt, int id, bool hullActivating = false)
  {
    switch (mt)
    {
      case ModuleType.PRIMARY:
        if (primaries[id].currentSlot > -1)
        {
          if (activePrimary == primaries[id]) {
            activePrimary = null;
          }
          onDequipPrimary.Dispatch(primaries[id], primaries[id].currentSlot, hullActivating);
        }
        else {
          throw new MissingReferenceException("Trying to dequip non-equipped "+mt +" "+id);
        }
        break;
      case ModuleType.SECONDARY:
        if (secondaries[id].currentSlot > -1)
        {
          if (activeSecondary == secondaries[id]) {
            activeSecondary = null;
          }
          onDequipSecondary.Dispatch(secondaries[id], secondaries[id].currentSlot, hullActivating);
        }
        else {
          throw new MissingReferenceException("Trying to dequip non-equipped "+mt +" "+id);
        }
        break;
      default://No Default Case (also cannot Dequip Hulls, Engines.)
        break;
    }
    UpdateCapacity();
  }

  /// <summary>
  /// A weapon becomes the active one only if its slot is the hardpoint group's activeChild; hulls
  /// are ignored here.
  /// </summary>
  public void ModuleEquipped(IModule_Mediator mod, int slot, bool hullActivating)
  {
    switch (mod.moduleType)
    {
      case ModuleType.ENGINE:
        postEquipEngine.Dispatch(mod, slot, hullActivating);
        break;
      case ModuleType.PRIMARY:
        if (activeHull != null && activeHull.hardpoints.primaries.activeChild == slot) {
          activePrimary = mod as IModuleWeapon_Mediator;
        }
        postEquipPrimary.Dispatch(mod, slot, hullActivating);
        break;
      case ModuleType.SECONDARY:
        if (activeHull != null && activeHull.hardpoints.secondaries.activeChild == slot) {
          activeSecondary = mod as IModuleWeapon_Mediator;
        }
        postEquipSecondary.Dispatch(mod, slot, hullActivating);
        break;
    }
  }
  public void ModuleDequipped(IModule_Mediator mod, int slot, bool hullDeactivating)
  {
    switch (mod.moduleType)
    {
      case ModuleType.ENGINE:
        postDequipEngine.Dispatch(mod, slot, hullDeactivating);
        break;
      case ModuleType.PRIMARY:
        postDequipPrimary.Dispatch(mod, slot, hullDeactivating);
        break;
      case ModuleType.SECONDARY:
        postDequipSecondary.Dispatch(mod, slot, hullDeactivating);
        break;
    }
  }

  /// <summary>
  /// Re-equips each non-hull part that EquipHull recorded, with hullActivating true; EquipModule
  /// clears each record once the part is back in a slot.
  /// </summary>
  public void Reactivate()
  {
    foreach (IModule_Mediator mod in modules)
    {
      if (mod.moduleType != ModuleType.HULL && mod.equipSlot > -1)
      {
        equipModule.Dispatch(mod, mod.equipSlot, true);
      }
    }
  }

  /// <summary>
  /// activePrimary and activeSecondary follow hardpoint switches through OnSwitchPrim and
  /// OnSwitchSec, and are cleared on a hull change or when the active weapon is dequipped.
  /// </summary>
  public IModuleHull_Mediator activeHull {get; private set;}
  public IModuleEngine_Mediator activeEngine {get; private set;}
  public IModuleWeapon_Mediator activePrimary {get; private set;}
  public IModuleWeapon_Mediator activeSecondary {get; private set;}

  private void OnSwitchPrim(IModule_Mediator mod)
  {
    activePrimary = mod as IModuleWeapon_Mediator;
  }
  private void OnSwitchSec(IModule_Mediator mod)
  {
    activeSecondary = mod as IModuleWeapon_Mediator;
  }

  protected int currentItem;
  public void NextItem()
  {
    // Wraps to the first item. Example: with 3 items, index 2 becomes 0; with none, it stays 0.
    currentItem++;
    if (currentItem >= itemsList.Count) {
      currentItem = 0;
    }
    _onUpdateItems.Dispatch(itemsList, currentItem, UpdateItemMode.NEXT);
  }

  public void PrevItem()
  {
    // Wraps to the last item. Example: with 3 items, index 0 becomes 2; with none, it stays 0.
    currentItem--;
    if (currentItem < 0) {
      currentItem = itemsList.Count - 1;
      if (currentItem < 0) {
        currentItem = 0;
      }
    }
    _onUpdateItems.Dispatch(itemsList, currentItem, UpdateItemMode.PREV);
  }

  public void UseItem()
  {
    // Ignores the call when there are no items or the index is out of range.
    if (itemsList.Count > 0 && currentItem < itemsList.Count)
    {
      UseItem(itemsList[currentItem]);
    }
  }

  public void UseItem(IModuleItem_Mediator item)
  {
    if (item != null)
    {
      // The item is tracked until it expires and announced through onUseItem before it is used.
      item.onExpire.AddListener(this.OnItemExpire);
      activeItems.Add(item);
      _onUseItem.Dispatch(item);
      // Only a held item is removed and destroyed; an item used on pickup was never stored.
      if (items.ContainsValue(item))
      {
        this.RemoveModule(item, true);
        _onUpdateItems.Dispatch(itemsList, currentItem, UpdateItemMode.USE);
      }
      // The stats manager is not checked for null here, unlike in AddModuleStat.
      item.Use(chassis);
      _statsMgr.AddStat(StatName.ITEMS_USED, 1f, chassis.playerID, new Dictionary<StatCat, string>() {{StatCat.MODULE, item.moduleName.ToString()}});
    }
  }

  public void UseHealth()
  {
    // Picks the health item with the lowest health value; the strict comparison keeps the first
    // one on ties. Example: healths 50, 20, 20 pick the first 20.
    IItemHealth_Mediator lowestHealth = null;
    foreach (IModuleItem_Mediator item in itemsList)
    {
      if (item.isHealth)
      {
        if (lowestHealth == null || (item as IItemHealth_Mediator).health < lowestHealth.health)
        {
          lowestHealth = item as IItemHealth_Mediator;
        }
      }
    }
    if(lowestHealth != null)
    {
      UseItem(lowestHealth);
    }
  }

  public void DropHealth()
  {
    // Same choice as UseHealth, but the item is dropped instead of used.
    IItemHealth_Mediator running = null;
    foreach (IModuleItem_Mediator item in itemsList)
    {
      if (item.isHealth)
      {
        if (running == null || (item as IItemHealth_Mediator).health < running.health)
        {
          running = item as IItemHealth_Mediator;
        }
      }
    }
    if(running != null)
    {
      this.Drop(running);
    }
  }

  private void OnItemExpire(IModuleItem_Mediator item)
  {
    if (activeItems.Contains(item))
    {
      item.onExpire.RemoveListener(OnItemExpire);
      activeItems.Remove(item);
    }
  }

  public void PollInventory()
  {
    // Resends every held module as added, then the stored craftable map with a false flag, so a
    // listener can catch up on the current state.
    foreach (IModule_Mediator mod in modules)
    {
      onUpdateModule.Dispatch(mod, true);
    }
    _onUpdateCraftables.Dispatch(_validBlueprints, false);
  }


  /// <summary>
  /// ANY returns an entry for each of the five types; a single type returns just its entry.
  /// </summary>
  public Dictionary<ModuleType, System.Collections.ObjectModel.ReadOnlyCollection<IModule_Mediator>> GetModules(ModuleType moduleType = ModuleType.ANY)
  {
    Dictionary<ModuleType, System.Collections.ObjectModel.ReadOnlyCollection<IModule_Mediator>> vals = new Dictionary<ModuleType, System.Collections.ObjectModel.ReadOnlyCollection<IModule_Mediator>>();
    if (moduleType == ModuleType.ENGINE || moduleType == ModuleType.ANY)
    {
      vals.Add(ModuleType.ENGINE, this.ModulesAsReadOnly(engines));
    }
    if (moduleType == ModuleType.PRIMARY || moduleType == ModuleType.ANY)
    {
      vals.Add(ModuleType.PRIMARY, this.ModulesAsReadOnly(primaries));
    }
    if (moduleType == ModuleType.SECONDARY || moduleType == ModuleType.ANY)
    {
      vals.Add(ModuleType.SECONDARY, this.ModulesAsReadOnly(secondaries));
    }
    if (moduleType == ModuleType.ITEM || moduleType == ModuleType.ANY)
    {
      vals.Add(ModuleType.ITEM, this.ModulesAsReadOnly(items));
    }
    if (moduleType == ModuleType.HULL || moduleType == ModuleType.ANY)
    {
      vals.Add(ModuleType.HULL, this.ModulesAsReadOnly(hulls));
    }
    return vals;
  }
  /// <summary>
  /// Copies the values into a new list, so the snapshot does not follow later inventory changes,
  /// though the modules in it are shared.
  /// </summary>
  protected System.Collections.ObjectModel.ReadOnlyCollection<IModule_Mediator> ModulesAsReadOnly(Dictionary<int, IModule_Mediator> modules)
  {
    List<IModule_Mediator> vals = new List<IModule_Mediator>();
    foreach (KeyValuePair<int, IModule_Mediator> kvp in modules)
    {
      vals.Add(kvp.Value);
    }
    return vals.AsReadOnly();
  }

  /// <summary>
  /// Id of an equipped hull that crafting used up, kept until the next hull is equipped through
  /// AutoEquipModule; -1 means none. Only one id is held.
  /// </summary>
  private int removeHullOnNextEquipped = -1;
  private bool destroyHullOnNextEquipped;

  /// <summary>
  /// Removes and destroys each part used up by crafting, sending the matching dequip signal first
  /// for an equipped engine or weapon. An equipped hull is instead marked for removal after the
  /// next hull equip.
  /// </summary>
  public void RemovePostCraft(List<IModule_Mediator> parts)
  {
    foreach (IModule_Mediator mod in parts)
    {
      switch (mod.moduleType)
      {
        case ModuleType.ENGINE:
          if (mod.currentSlot >= 0)
          {
            onDequipEngine.Dispatch(mod, mod.currentSlot, false);
          }
          RemoveModule(mod, true);
          break;
        case ModuleType.PRIMARY:
          if (mod.currentSlot >= 0)
          {
            onDequipPrimary.Dispatch(mod, mod.currentSlot, false);
          }
          RemoveModule(mod, true);
          break;
        case ModuleType.SECONDARY:
          if (mod.currentSlot >= 0)
          {
            onDequipSecondary.Dispatch(mod, mod.currentSlot, false);
          }
          RemoveModule(mod, true);
          break;
        case ModuleType.ITEM:
          RemoveModule(mod, true);
          break;
        case ModuleType.HULL:
          if (mod.currentSlot < 0)
          {
            RemoveModule(mod, true);
          }
          else
          {
            removeHullOnNextEquipped = mod.id;
            destroyHullOnNextEquipped = true;
          }
          break;
      }
    }
  }

  private Dictionary<string, IBlueprint> _blueprints = new Dictionary<string, IBlueprint>(); //a list of blueprints gained by the active player module combinations
  /// <summary>
  /// The stored result of the last update, which later rebuilds are compared with. Each combination
  /// holds one module per blueprint part.
  /// </summary>
  private Dictionary<IBlueprint, List<List<IModule_Mediator>>> _validBlueprints = new Dictionary<IBlueprint, List<List<IModule_Mediator>>>(); //a list of valid blueprint + module combos... NOTE: structure = KEY := blueprint, VALUE := List combinations of IModuleBase. 
  private void SetupCraftables(IModule_Mediator removed = null)
  {
    Stopwatch threadTime = new Stopwatch();
    threadTime.Start();
    // The blueprint set is rebuilt from every held module's blueprints that the unlock manager
    // reports as unlocked, keeping one blueprint per guid.
    _blueprints.Clear();
    foreach (IModule_Mediator mod in modules)
    {
      if(mod.blueprints != null)
      {
        foreach(IBlueprint bp in mod.blueprints)
        {
          if(_unlockMgr.IsUnlocked(UnlockCat.BLUEPRINT, bp.guid) && !_blueprints.ContainsKey(bp.guid))
          {
            _blueprints.Add(bp.guid, bp);
          }
        }
      }
    }
    Dictionary<IBlueprint, List<List<IModule_Mediator>>> vals = new Dictionary<IBlueprint, List<List<IModule_Mediator>>>();
    foreach(KeyValuePair<string, IBlueprint> bp in _blueprints)
    {
      List<List<IModule_Mediator>> possibilitiesProcessed = new List<List<IModule_Mediator>>();
      bool isValid = true;
      // A blueprint is valid only if every part name matches the actorName of at least one held
      // module.
      foreach(string part in bp.Value.parts)
      {
        List<IModule_Mediator> possibilities = new List<IModule_Mediator>();
        foreach(IModule_Mediator mod in modules)
        {
          if(mod.actorName == part)
          {
            possibilities.Add(mod);
            // Matching stops at the first module that is not variable, so a part has several
            // candidates only while variable modules come first in the list.
            if (!mod.isVariable) {
              break;
            }
          }
        }
        if(possibilities.Count == 0)
        {
          isValid = false;
          break;
        }
        possibilitiesProcessed.Add(possibilities);
      }
      if (isValid)
      {
        vals.Add(bp.Value, SetupCraftableCombos(possibilitiesProcessed));
      }
    }
    threadTime.Stop();
    bool sendUpdate = false;
    // If the removed module appears in any stored combination of a blueprint that names its
    // actorName, an update is forced.
    if (removed != null) {
      foreach (KeyValuePair<IBlueprint, List<List<IModule_Mediator>>> bp in _validBlueprints) {
        if (bp.Key.parts.Contains(removed.actorName)) {
          foreach (List<IModule_Mediator> loop in bp.Value) {
            if (loop.Contains(removed)) {
              sendUpdate = true;
              break;
            }
          }
        }
        if (sendUpdate) {
          break;
        }
      }
    }
    // Otherwise an update goes out when the map gains blueprints, gains a key it did not have,
    // gains combinations for a blueprint, or holds a combination that no stored one covers. A map
    // that only shrinks, with no removed module given, sends nothing.
    if (!sendUpdate) {
      if (vals.Count == 0 && this._validBlueprints.Count == 0) {
        sendUpdate = false; //this list is coming in empty, but we don't have anything stored, no matter.
      } else {
        int validBlueprintCount = vals.Count;
        sendUpdate = validBlueprintCount > this._validBlueprints.Count;
        if (!sendUpdate) {
          foreach (KeyValuePair<IBlueprint, List<List<IModule_Mediator>>> kvp in vals) {
            if (!_validBlueprints.ContainsKey(kvp.Key)) {
              sendUpdate = true;
              break;
            }
          }
          if (!sendUpdate) {
            foreach (KeyValuePair<IBlueprint, List<List<IModule_Mediator>>> kvp in vals) {
              if (kvp.Value.Count > _validBlueprints[kvp.Key].Count) {
                sendUpdate = true;
                break;
              }
            }
            if (!sendUpdate) {
              foreach (KeyValuePair<IBlueprint, List<List<IModule_Mediator>>> kvp in vals) {
                foreach (List<IModule_Mediator> list in kvp.Value) {
                  if (!MatchList(list, _validBlueprints[kvp.Key])) {
                    sendUpdate = true;
                    break;
                  }
                }
                if (sendUpdate) {
                  break;
                }
              }
            }
          }
        }
      }
    }
    if (sendUpdate) {
      _onUpdateCraftables.Dispatch(vals, vals.Count != 0 && this._validBlueprints.Count <= vals.Count);
      // Clearing the old map also empties it for any listener still holding it from an earlier
      // dispatch.
      _validBlueprints.Clear();
      _validBlueprints = vals;
    }
    else {
      vals.Clear();
    }
  }

  /// <summary>
  /// True when some stored combination contains every module of newMods. Example: new [A, B]
  /// against stored [[A, B, C]] gives true; against [[A, C]] it gives false.
  /// </summary>
  private bool MatchList(List<IModule_Mediator> newMods, List<List<IModule_Mediator>> oldLists)
  {
    foreach (List<IModule_Mediator> list in oldLists) {
      bool foundAll = true;
      foreach (IModule_Mediator mod in newMods) {
        if (!list.Contains(mod)) {
          foundAll = false;
          break;
        }
      }
      if (foundAll) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Builds every choice of one module per part list, recursively from the last list back to the
  /// first, so each combination lists the parts in reverse order. Example: [[A1, A2], [B]] gives
  /// [[B, A1], [B, A2]]. The count is the product of the list sizes, and parts must hold at least
  /// one list.
  /// </summary>
  private List<List<IModule_Mediator>> SetupCraftableCombos(List<List<IModule_Mediator>> parts, int i = 0)
  {
    if(parts.Count > i + 1)
    {
      List<List<IModule_Mediator>> recurse = SetupCraftableCombos(parts, i+1);
      List<List<IModule_Mediator>> result = new List<List<IModule_Mediator>>();
      foreach(IModule_Mediator mod in parts[i])
      {
        foreach(List<IModule_Mediator> list in recurse)
        {
          List<IModule_Mediator> local = new List<IModule_Mediator>();
          foreach(IModule_Mediator held in list)
          {
            local.Add(held);
          }
          local.Add(mod);
          result.Add(local);
        }
      }
      return result;
    }
    List<List<IModule_Mediator>> returner = new List<List<IModule_Mediator>>();
    foreach(IModule_Mediator mod in parts[i])
    {
      List<IModule_Mediator> addList = new List<IModule_Mediator>();
      addList.Add(mod);
      returner.Add(addList);
    }
    return returner;
  }
}
