/*
 * Presents a few randomly rolled perks for one player's chassis and applies the one the player
 * picks. Setup clears the old items and chooses end-of-level mode when nanites is zero or more, or
 * in-game mode otherwise. It then asks the perk manager for `choices` random perks and
 * instantiates one menu item for each. ApplyPerk dispatches the add-perk signal, counts down the
 * remaining picks in end-of-level mode and rolls a new list until none remain, then closes.
 * SetupChassis must run before Setup, because rolling perks and counting copies both use the
 * chassis.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;

/// <summary>
/// Gui perks menu.
/// </summary>
public class GuiPerksMenu : GuiBase, IGuiPerksMenu
{
    [SerializeField] private LangText _title, _info;
    [SerializeField] private Transform _perkListParent;
    [SerializeField] private PerkMenuItem _perkItemPrefab;
    /// <summary>
    /// Each of these sound events plays when the chassis raises onPerkAdded, so the sounds follow
    /// the chassis event rather than ApplyPerk itself.
    /// </summary>
    [EventRef][SerializeField] private string[] _perkApplySounds;
    #region Rolled Perks
    private IPlayer_Mediator _chassis;
    private List<IPerk> _perks;
    private List<PerkMenuItem> _items;
    #endregion
    #region End of Level Info
    private bool _eol;
    /// <summary>
    /// Remaining picks and perks shown per roll; Setup writes them only in end-of-level mode, so
    /// ApplyPerk can call Setup again with the same values.
    /// </summary>
    private int _numPerks = 1, _choices = 2;
    /// <summary>
    /// Kept so a re-roll shows the same nanite count; any value of zero or more marks end-of-level
    /// mode.
    /// </summary>
    private int _nanites = -1;
    #endregion

    #region Injections
    [Inject] public AddPerkSignal _addPerk { get; set; }
    [Inject] public IPerkMgr _pMgr { get; set; }
    [Inject] public ILevelMgr _lMgr { get; set; }
    protected override bool _switchable { get { return true; } }
    protected override bool _pausesGame { get { return true; } }
    protected bool _closeOnDone = true;
    #endregion

    private string kObj { get { return LangObjs.MENU_PERKS; } }

    /// <summary>
    /// Setup the mediator/id and players
    /// </summary>
    public void SetupChassis(IPlayer_Mediator chassis)
    {
        _chassis = chassis;
        _chassis.onPerkAdded.AddListener(delegate (IPerk x) {
            foreach (string s in _perkApplySounds)
            {
                Sound.PlayLocal(s, this.transform.parent);
            }
        });
    }

    /// <summary>
    /// Applies a single perk.
    /// </summary>
    public void ApplyPerk(IPerk p)
    {
        _addPerk.Dispatch(p.perkID, _chassis);
        if (_eol)
        {
            // Example: after Setup(3, 2, 50), the first pick leaves 1, so a new list of 3 is
            // rolled; the second pick leaves 0 and the menu closes.
            _numPerks--;
            if (_numPerks <= 0)
            {
                if (_closeOnDone)
                {
                    Close(true);
                }
                else
                {
                    PostClose();
                }
            }
            else
            {
                // Setup rebuilds _items, so the first item can be selected only after it returns.
                Setup(_choices, _numPerks, _nanites, _closeOnDone);
                Select(_items[0], true);
            }
        }
        else
        {
            if (_closeOnDone)
            {
                Close(true);
            }
            else
            {
                PostClose();
            }
        }
    }

    #region Main Setup Method.

    /// <summary>
    /// Setup the specified choices and perks.
    /// </summary>
    public void Setup(int choices, int perks = -1, int nanites = -1, bool closeOnDone = true)
    {
        _closeOnDone = closeOnDone;
        // Clears the items from any earlier roll before new ones are added.
        foreach (Transform t in _perkListParent)
        {
            Destroy(t.gameObject);
        }

        _eol = nanites >= 0;
        if(_eol)
        {
            _title.Set(kObj, "end_level_title", new string[] { perks.ToString() });
            _info.Set(kObj, "end_level_info", new string[] { nanites.ToString(), perks.ToString() });
            _choices = choices;
            _numPerks = perks;
            _nanites = nanites;
        }
        else
        {
            _title.Set(kObj, "in_game_title");
            _info.Set(kObj, "in_game_info");
        }

        // The current level and the chassis both go to the roll, so the result depends on the
        // level and on this player.
        _perks = _pMgr.GetRndPerks(choices, _lMgr.currentLevel, _chassis);
        _items = new List<PerkMenuItem>();
        foreach (IPerk p in _perks)
        {
            PerkMenuItem item = Instantiate(_perkItemPrefab);
            // Each item shows how many copies of that perk this chassis already has.
            item.SetPerk(p, this, _pMgr.CurrentCopies(p.perkID, _chassis));
            item.transform.SetParent(_perkListParent, false);
            item.playBtnClick = PlayClick;
            item.playBtnSelect = PlaySelect;
            _items.Add(item);
        }
    }
    #endregion

    /// <summary>
    /// Disables every interactable child while another menu is open over this one, and enables them
    /// again when it closes.
    /// </summary>
    public void OnMenuSwitched(bool menuOpen)
    {
        foreach (UIInteractable u in GetComponentsInChildren<UIInteractable>())
        {
            u.interactable = !menuOpen;
        }
    }

}
