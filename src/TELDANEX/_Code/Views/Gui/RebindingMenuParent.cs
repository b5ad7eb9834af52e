/*
 * A view that, on Start, dispatches a signal carrying itself. The rebinding menu it later receives
 * is placed under it and handed to the main menu and ship menu found among its parents, and to
 * every IGuiMenu below each of them, inactive ones included.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

public class RebindingMenuParent : View {
    [Inject] public ReparentRebindingMenuSignal _reparent { get; set; }

    private IGuiMainMenu _mainMenu;
    private IShipMenuMgr _shipMenu;

    public RebindingMenuParent() { }

    private IGuiMainMenu mainMenu
    {
        get
        {
            // Caches the first hit. If no parent implements the interface, the search runs again
            // on every access.
            if (_mainMenu == null)
                _mainMenu = gameObject.GetInterfaceInParent<IGuiMainMenu>();
            return _mainMenu;
        }
    }
    private IShipMenuMgr shipMenu
    {
        get
        {
            if (_shipMenu == null)
                _shipMenu = gameObject.GetInterfaceInParent<IShipMenuMgr>();
            return _shipMenu;
        }
    }
    public TELDANEX.RebindingMenu menu { set {
            // Passing false keeps the menu's local transform values, so it lays out relative to
            // this object.
            value.transform.SetParent(transform,false);
            if (mainMenu != null) {
                mainMenu.SetupRebindingMenu(value);
                foreach (var menu in mainMenu.gameObject.GetInterfacesInChildren<IGuiMenu>(true))
                    menu.SetupRebindingMenu(value);
            }
            if (shipMenu != null) {
                shipMenu.SetupRebindingMenu(value);
                foreach (var menu in shipMenu.gameObject.GetInterfacesInChildren<IGuiMenu>(true))
                    menu.SetupRebindingMenu(value);
            }
        } }

    protected override void Start () {
        base.Start();
        // Sends this view out so that a menu can be assigned through the setter.
        _reparent.Dispatch(this);
    }
}
