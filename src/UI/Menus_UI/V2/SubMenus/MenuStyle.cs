/*
 * A component that holds the prefab templates menus build their elements from: dividers, labels,
 * tabs, sliders, buttons and bidirectional elements, each with variants. The templates are set in
 * the inspector and exposed only through read-only properties, so a menu can take a template but
 * cannot replace it. In the menus here, AudioMenu passes style.slider and CodexMenu passes
 * style.btn to their setup calls.
 */
using UnityEngine;

/// <summary>
/// Menu style.
/// </summary>
public class MenuStyle : MonoBehaviour
{
    [SerializeField] private GameObject _divider;
    /// <summary>
    /// Each pair holds a plain template and a variant of the same element type.
    /// </summary>
    [SerializeField] private MenuLabelElement _label, _labelHeader;
    [SerializeField] private MenuTabElement _tab, _tabHeader;
    [SerializeField] private MenuSliderElement _slider;
    [SerializeField] private MenuBetterSliderElement _betterSlider;
    [SerializeField] private MenuButtonElement _btn, _btnS, _btnAlt, _btnL;
    [SerializeField] private MenuButtonApplyElement _btnA, _btnAL;
    [SerializeField] private MenuBidirectionalElement _bidir, _bidirL;
    [SerializeField] private MenuBidirectionalApplyElement _bidirA, _bidirAL;

    #region View Pieces
    /// <summary>
    /// Each accessor below returns its serialized field unchanged.
    /// </summary>
    public GameObject divider { get { return _divider; } }
    public MenuLabelElement label { get { return _label; } }
    public MenuLabelElement labelHeader { get { return _labelHeader; } }
    public MenuTabElement tab { get { return _tab; } }
    public MenuTabElement tabHeader { get { return _tabHeader; } }
    public MenuSliderElement slider { get { return _slider; } }
    public MenuBetterSliderElement betterSlider { get { return _betterSlider; } }
    public MenuButtonElement btn { get { return _btn; } }
    public MenuButtonElement btnS { get { return _btnS; } }
    public MenuButtonElement btnL { get { return _btnL; } }
    public MenuButtonApplyElement btnA { get { return _btnA; } }
    public MenuButtonApplyElement btnAL { get { return _btnAL; } }
    public MenuBidirectionalElement bidir { get { return _bidir; } }
    public MenuBidirectionalElement bidirL { get { return _bidirL; } }
    public MenuBidirectionalApplyElement bidirA { get { return _bidirA; } }
    public MenuBidirectionalApplyElement bidirAL { get { return _bidirAL; } }
    #endregion


}
