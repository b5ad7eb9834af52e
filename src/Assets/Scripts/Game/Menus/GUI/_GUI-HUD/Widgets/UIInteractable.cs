/*
 * Wraps a button-like UI element so that hovering, selecting and clicking all feed two signals and
 * two Unity events. Awake looks for a standard Button and a BetterButton on the object or its
 * children, replaces their runtime click listeners with one that raises the click events, and adds
 * an EventTrigger whose pointer-enter and select entries call Select. Select only fires while the
 * element is interactable, which also requires the object to be active and any parent openable to
 * be open. A separate highlight image marks elements that cannot be interacted with at the moment.
 */
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using Sigtrap.BetterUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Class for any UI element that may involve user interaction
/// </summary>
public class UIInteractable : View
{
    /// <summary>
    /// Sound hooks called before the events on every click and select. They are invoked without a
    /// null check, so they need to be assigned before any interaction happens.
    /// </summary>
    public UnityAction playBtnClick;
    public UnityAction playBtnSelect;

    [SerializeField] private Image _hlImg;

    private readonly Signal<UIInteractable> _onSelect = new Signal<UIInteractable>();
    private readonly Signal<UIInteractable> _onClick = new Signal<UIInteractable>();
    private readonly Button.ButtonClickedEvent _onBtnClick = new Button.ButtonClickedEvent();
    private readonly UnityEvent _onBtnSelect = new UnityEvent();

    private Button _btn;
    private BetterButton _bbtn;
    /// <summary>Highlighted when not interactable</summary>
    private bool _highlighted;

    public Signal<UIInteractable> onSelect { get { return _onSelect; } }
    public Signal<UIInteractable> onClick { get { return _onClick; } }
    public Button.ButtonClickedEvent onBtnClick { get { return _onBtnClick; } }
    public UnityEvent onBtnSelect { get { return _onBtnSelect; } }

    /// <summary>
    /// BetterButton takes precedence when both kinds are found. If neither is found, the element
    /// never counts as interactable.
    /// </summary>
    public virtual bool interactable { 
        get { 
            if(_bbtn != null) {
                return _bbtn.interactable && gameObject.activeInHierarchy && (parent == null || parent.isOpen);
            } 
            if(_btn != null) {
                return _btn.interactable && gameObject.activeInHierarchy && (parent == null || parent.isOpen);
            }
            return false;
        } 
        set {
            if(_btn != null) _btn.interactable = value;
            if(_bbtn != null) _bbtn.interactable = value;
            // Making the element interactable clears the highlight, because the highlight only
            // reports true while the element is not interactable.
            if(value) highlighted = false;
        }
    }
    public virtual bool highlighted { 
        get { 
            if(_hlImg != null && !interactable) {
                return _highlighted;
            }
            return false;
        } 
        set {
            // Sets the flag and the image's enabled state together. Without a highlight image, the
            // flag is left unchanged.
            if(_hlImg != null) _highlighted = _hlImg.enabled = value;
        }
    }
    /// <summary>
    /// Set from outside and read by interactable, which blocks interaction while this parent is not
    /// open.
    /// </summary>
    public IGuiOpenable parent { private get; set; }

    public virtual bool hasModule { get { return false; } }
    public virtual bool hasParts { get { return false; } }
    public virtual bool hasBlueprint { get { return false; } }

    public void Select()
    {
        // Order: sound hook first, then the Unity event, then the signal, and finally the subclass
        // hook.
        if(interactable) {
            playBtnSelect();
            onBtnSelect.Invoke();
            onSelect.Dispatch(this);
            PostSelect();
        }
    }
    protected virtual void PostSelect() {}

    protected override void Awake()
    {
        base.Awake();
        _btn = GetComponent<Button>();
        // The search widens in three steps: this object, then active children, then children
        // including inactive ones. The first match is used.
        if(_btn == null) {
            _btn = GetComponentInChildren<Button>();
            if(_btn == null) {
                Button[] btns = GetComponentsInChildren<Button>(true);
                if(btns != null && btns.Length > 0) _btn = btns[0];
            }
        }
        _bbtn = GetComponent<BetterButton>();
        if(_bbtn == null) {
            _bbtn = GetComponentInChildren<BetterButton>();
            if(_bbtn == null) {
                BetterButton[] btns = GetComponentsInChildren<BetterButton>(true);
                if(btns != null && btns.Length > 0) _bbtn = btns[0];
            }
        }
        if(_btn != null) {
            // Removes only runtime listeners, so running the setup again does not stack click
            // callbacks.
            _btn.onClick.RemoveAllListeners();
            _btn.onClick.AddListener(() => {
                playBtnClick();
                onBtnClick.Invoke();
                _onClick.Dispatch(this);
            });
        }
        // When both kinds of button are found, each gets its own listener, so clicks from either
        // one are reported.
        if(_bbtn != null) {
            _bbtn.onClick.RemoveAllListeners();
            _bbtn.onClick.AddListener(() => {
                playBtnClick();
                onBtnClick.Invoke();
                _onClick.Dispatch(this);
            });
        }
        // Button behaviour
        // Select + dummy event
        EventTrigger onSelect = gameObject.AddComponent<EventTrigger>();
        // Pointer-enter selects the element, so hovering counts as selecting it.
        EventTrigger.Entry onSelectEventEntry = new EventTrigger.Entry();
        onSelectEventEntry.eventID = EventTriggerType.PointerEnter;
        onSelectEventEntry.callback.AddListener((x) => Select());
        onSelect.triggers.Add(onSelectEventEntry);
        // Dummy event to capture when used
        // Stops scrolling while using sliders/scrollbars
        EventTrigger.Entry onSelectDummyEventEntry = new EventTrigger.Entry();
        onSelectDummyEventEntry.eventID = EventTriggerType.PointerExit;
        onSelectDummyEventEntry.callback.AddListener((x) => {});
        onSelect.triggers.Add(onSelectDummyEventEntry);
        // Select only
        EventTrigger.Entry onSelectEventEntryV2 = new EventTrigger.Entry();
        // Selection made through the EventSystem also goes through Select, which still checks
        // interactable.
        onSelectEventEntryV2.eventID = EventTriggerType.Select;
        onSelectEventEntryV2.callback.AddListener((x) => Select());
        onSelect.triggers.Add(onSelectEventEntryV2);
        // Dummy event to capture when used
        // Stops scrolling while using sliders/scrollbars
        EventTrigger.Entry onSelectDummyEventEntryV2 = new EventTrigger.Entry();
        onSelectDummyEventEntryV2.eventID = EventTriggerType.Deselect;
        onSelectDummyEventEntryV2.callback.AddListener((x) => {});
        onSelect.triggers.Add(onSelectDummyEventEntryV2);
    }
}
