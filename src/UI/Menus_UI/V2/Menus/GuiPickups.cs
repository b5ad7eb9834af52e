/*
 * Shows the module from a targeted pickup, or an equipped module being compared, in an item
 * viewer, and hides the panel by setting its canvas group alpha to zero. SetupChassis subscribes
 * to either comparison events or pickup events, depending on _comparisonGui. The visibility flag
 * _on, set by Toggle, gates which comparison changes are shown.
 */
using UnityEngine;
using FMODUnity;
using strange.extensions.mediation.impl;

/// <summary>
/// Shows you the pickups being interacted with
/// </summary>
public class GuiPickups : GuiBase, IGuiPickups
{
    [Header("Pickup GUI")]
    [SerializeField] private ItemViewer _itemViewer;
    [SerializeField, EventRef] private string _target;
    [SerializeField, EventRef] private string _pickup;
    [Tooltip("If true, this is used to compare equipped module to pickup")]
    [SerializeField]
    private bool _comparisonGui;

    private CanvasGroup _cg;
    protected override bool _switchable { get { return false; } } //default off
    /// <summary>
    /// Looked up lazily, so the first CanvasGroup found in the children is cached for later calls.
    /// </summary>
    private CanvasGroup cg
    {
        get
        {
            if (_cg == null)
            {
                _cg = GetComponentInChildren<CanvasGroup>();
            }
            return _cg;
        }
    }

    private bool _on;
    private void Toggle(bool on)
    {
        _on = on;
        // Only the alpha changes here; the GameObject stays active.
        cg.alpha = _on ? 1 : 0;
    }

    protected override void Awake()
    {
        base.Awake();
        Toggle(false);
    }

    /// <summary>
    /// Setup the mediator/id and players
    /// </summary>
    public void SetupChassis(IPlayer_Mediator chassis, IChassis_Model chassisModel)
    {
        if(_comparisonGui)
        {
            chassis.onCompare.AddListener(OnCompare);
            chassis.onChangeComparison.AddListener(OnChangeComparison);
        }
        else
        {
            chassis.onTargetPickup.AddListener(OnTargetPickup);
            chassis.onDetargetPickup.AddListener(OnDetargetPickup);
            chassis.onPickup.AddListener(OnPickup);
        }
        _itemViewer.chassisModel = chassisModel;
    }

    private void OnTargetPickup(ItemPickup ip, Transform parent)
    {
        // The panel is shown even for a null pickup, with the viewer emptied.
        Toggle(true);
        if (ip == null)
        {
            _itemViewer.module = null;
            return;
        }

        // The target sound plays only for a non-null pickup, at the world origin.
        Sound.PlayOneShot(_target, Vector3.zero);
        _itemViewer.module = ip.module;
            
    }   
        
    private void OnCompare(IModule_Mediator mod)
    {
        Toggle(mod != null);
        _itemViewer.module = mod;
    }

    private void OnChangeComparison(IModule_Mediator mod)
    {
        //Only change if the thing we're currently showing is in the process of being changed
        if (mod == null || (_on && _itemViewer.module != null && mod.moduleType == _itemViewer.module.moduleType && mod != _itemViewer.module))
        {
            // A null module always clears the viewer, even when the panel is hidden. A non-null
            // module replaces the shown one only if the panel is on and it is a different module
            // of the same moduleType.
            _itemViewer.module = mod;
        }
    }
        
    private void OnModuleRegistered(IModule_Mediator mod)
    {
        _itemViewer.module = mod;
    }

    private void OnDetargetPickup(ItemPickup ip, Transform parent)
    {
        Toggle(false);
        _itemViewer.module = null;
    }

    private void OnPickup(ItemPickup ip, Transform trans)
    {
        Sound.PlayLocal(_pickup, trans);
    }        
        
}
