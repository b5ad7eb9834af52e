/*
 * Builds the codex's mob list from visible tier-0 unlockables. Unlocked entries get a button that
 * shows the mob's 3D mesh and text, and locked entries get a disabled button with kill progress
 * toward unlocking. SetItem spawns a mesh the first time a guid is chosen, scales it, and caches
 * it under that guid for reuse. It then sets the three texts and resets the info text position two
 * end-of-frame waits later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections;
using System.Runtime.CompilerServices;

/// <summary>
/// Codex menu is the view for CodexMgr/IUnlockMgr
/// </summary>
public class CodexMenu : SubmenuBase
{

    [SerializeField]
    private Transform _mobBtnList;

    [Header("Text")]
    [SerializeField]
    private LangText _shortName, _longName, _info;
    [SerializeField]
    private Scrollbar _infoScroll;
    private ScrollBarMgr _scrollMgr;

    [Header("Mesh")]
    [SerializeField]
    private Transform _meshParent;
    [SerializeField]
    private GameObject _meshBase;
    [SerializeField]
    private string _meshLayer;
    [SerializeField] private Transform _garbageStorage;

    private GameObject _currentMesh;
    [SerializeField]
    private float _meshSize = 1f;

    //Mob button for each
    private List<MenuButtonElement> _mobBtns = new List<MenuButtonElement>();
    //Mesh created for each GUID - so many can be made at once and we don't have to worry about losing a spinning GameObject
    private Dictionary<string, GameObject> _meshesByGuid = new Dictionary<string, GameObject>();

    /// <summary>
    /// The codex mgr.
    /// </summary>
    [Inject] public ICodexMgr _codexMgr { get; set; }
    [Inject] public IUnlockMgr _uMgr { get; set; }
    [Inject] public IStatsMgr _statsMgr { get; set; }

    protected override string kObj { get { return LangObjs.MENU_CODEX; } }
    protected override Transform[] layoutsToRebuild { get { return new Transform[] { _mobBtnList }; } }

    /// <summary>
    /// Start
    /// </summary>
    protected override void Start()
    {
        base.Start();
        _scrollMgr = _mobBtnList.GetComponent<ScrollBarMgr>();

        ReadOnlyCollection<ICodexUnlock> cus = _codexMgr.GetUnlockables(UnlockCat.MOB);

        string st, ln;
        LangText.FromCompKey(LangObjs.COMP_UNKNOWN.ToString(), out st, out ln);
        // Player one's global enemy kill stats, used as unlock progress for locked entries.
        StatCatData mobStats = _statsMgr.GetGlobalStats(StatName.KILLS, PlayerID.ONE).cats[StatCat.ENEMY];
        
        for (int i = 0; i < cus.Count; i++)
        {
            // icu and index are declared inside the loop, so each button delegate captures its own
            // entry and position.
            ICodexUnlock icu = cus[i];
            // index counts only unlocked buttons so far, because locked buttons are never added to
            // _mobBtns. Example: A unlocked, B locked, C unlocked gives A index 0 and C index 1.
            int index = _mobBtns.Count;
            if (!icu.visible)
            {
                //Invisible unlocks
                continue;
            }
            if(icu.tier != 0)
            {
                //Non-0-tier bosses
                continue;
            }
            // The unlock is checked under the DATA category with the entry's guid.
            if (_uMgr.IsUnlocked(UnlockCat.DATA, icu.guid))
            {
                //Unlocked, make a button for the Mesh
                MenuButtonElement mb = SetupButton(style.btn, delegate { SetItem(icu, index); }, _mobBtnList, icu.name, LangObjs.KEY_NAME);
                _mobBtns.Add(mb);
                // Selecting a button scrolls the list to bring that button into view.
                mb.onSelect.AddListener(delegate {
                    _scrollMgr.ScrollToChild(mb.transform);
                });
            }
            else
            {
                //Not unlocked,make a button to display unlock progress
                MenuButtonElement mb = SetupButton(style.btn, null, _mobBtnList, null, null);
                // Locked buttons get no click action and cannot be interacted with; their HUD
                // element shows kills against killsToUnlock.
                mb.interactable = false;
                HUDElement hud = mb.GetComponentInChildren<HUDElement>(true);
                hud.SetLabel(icu.name, LangObjs.KEY_NAME);
                hud.max = icu.killsToUnlock;
                float val = 0;
                StatData sd = null;
                // Kill stats are keyed by the compound key of the name and KEY_NAME; an entry with
                // no recorded kills shows 0.
                if (mobStats.tags.TryGetValue(LangText.ToCompKey(icu.name, LangObjs.KEY_NAME), out sd))
                {
                    val = sd.total;
                }
                hud.val = val;
                hud.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Set the 3-space item
    /// </summary>
    private void SetItem(ICodexUnlock u, int btnIndex)
    {
        _meshBase.SetActive(true);
        // The previous mesh is detached and hidden but stays in the dictionary, so it can be shown
        // again later without spawning.
        if (_currentMesh != null)
        {
            _currentMesh.transform.parent = null;
            _currentMesh.SetActive(false);
        }
        // On a miss TryGetValue sets _currentMesh to null, and the code below replaces it with the
        // newly spawned mesh.
        if (!_meshesByGuid.TryGetValue(u.guid, out _currentMesh))
        {
            GameObject item = _codexMgr.Spawn(u.guid);
            // Only the ModuleMesh object under the hull view is kept; it is detached from the
            // spawned root and moved to the display layer.
            _currentMesh = item.GetComponentInChildren<ModuleHull_View>(true).GetComponentInChildren<ModuleMesh>(true).gameObject;
            _currentMesh.transform.parent = null;
            _currentMesh.transform.SetLayerRecursive(LayerMask.NameToLayer(_meshLayer));
            _meshesByGuid.Add(u.guid, _currentMesh);
            //Auto-size
            MeshRenderer biggie = null;
            MeshRenderer[] renderers = _currentMesh.GetComponentsInChildren<MeshRenderer>(true);
            foreach (MeshRenderer r in renderers)
            {
                // Picks the renderer whose world bounds max corner lies farthest from the origin.
                if (biggie == null || r.bounds.max.sqrMagnitude > biggie.bounds.max.sqrMagnitude)
                {
                    biggie = r;
                }
            }
            if(biggie)
            {
                // Scales the mesh so that corner's distance becomes _meshSize. Example: _meshSize
                // 1 and a distance of 4 multiply the scale by 0.25.
                _currentMesh.transform.localScale *= _meshSize / biggie.bounds.max.magnitude;
            }
            //Turn off all trail renderers
            foreach(TrailRenderer tr in _currentMesh.GetComponentsInChildren<TrailRenderer>())
            {
                tr.enabled = false;
            }
            // The spawned root is hidden and parked under garbage storage after its mesh has been
            // taken out.
            item.SetActive(false);
            item.transform.parent = _garbageStorage;
        }
        // The mesh copies the parent's position and rotation first and is then parented, so it
        // sits exactly at the display anchor.
        _currentMesh.transform.position = _meshParent.position;
        _currentMesh.transform.rotation = _meshParent.rotation;
        _currentMesh.transform.parent = _meshParent;
        _currentMesh.SetActive(true);
        // when text is reset the scroll bar is disabled.  So we need to reset it after that.
        _shortName.Set(u.name, LangObjs.KEY_NAME);
        _longName.Set(u.name, LangObjs.KEY_SHORTINFO);
        _info.Set(u.name, LangObjs.KEY_LONGINFO);

        StartCoroutine(SetInfoScroll(Vector2.zero));
    }
    /// <summary>
    /// Waits two end-of-frame yields before moving the info text to anchoredPosition, so the move
    /// lands after the text refresh.
    /// </summary>
    private IEnumerator SetInfoScroll(Vector2 anchoredPosition)
    {
        yield return TELDANEX.Wait.eof;
        yield return TELDANEX.Wait.eof;

        _info.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
    }
}
