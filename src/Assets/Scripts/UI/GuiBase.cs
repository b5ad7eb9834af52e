/*
 * A base view for in-game menus that hides and shows itself either by toggling its GameObject or
 * by fading CanvasGroups, and can pause time while it is open. Open and Close update the open
 * flag, cursor and sounds, then call the PostOpen and PostClose hooks, which register the cancel
 * listener and dispatch onSwitch. Start wires every UIInteractable child so that each selection
 * goes into a ten-slot history; reopening walks that history to restore focus, falling back to a
 * default or first interactable element. The input reader and cameras are supplied after injection
 * through SetupPlayerID or SetupInput and SetupCamera, and VR activation reassigns the world
 * camera of every child canvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using strange.extensions.injector.api;
using HSMgr;
using FMODUnity;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using TELDANEX;

public class GuiBase : View, IGuiBase, IGuiOpenable
{
    /// <summary>
    /// SERVICES
    /// </summary>
    [Inject]
    public IInjectionBinder injectionBinder { get; set; }
    [Inject]
    public ITime time { get; set; }
    [Inject(GApp.bVR_PRESENT)]
    public ISetting<bool> vrPresent { get; set; }
    [Inject]
    public IVRManager vrManager { get; set; }



    /// <summary>
    /// Configures the gui's behaviour in default mode
    /// </summary>
    protected virtual bool _pausesGame { get { return false; } }
    /// <summary>
    /// When false, isOpen always reads true and Open, Close and Disable do nothing.
    /// </summary>
    protected virtual bool _switchable { get { return true; } }
    /// <summary>
    /// When true, hiding fades the root CanvasGroups and disables the raycaster instead of
    /// deactivating the GameObject.
    /// </summary>
    protected virtual bool _switchAlpha { get { return false; } }

    private bool _isOpen;
    public bool isOpen
    {
        // A non-switchable gui always counts as open, so the isOpen guards in Play and Select
        // never block it.
        get { return !_switchable || _isOpen; }
        private set { if (_switchable) _isOpen = value; }
    }
    /// <summary>
    /// Set at the end of Open from time.frame and read only by isOpening.
    /// </summary>
    private int _frameWhenOpened;
    protected bool isOpening
    {
        get
        {
            // True once the gui is open and time.frame differs from the frame recorded in Open; on
            // that frame itself it is false.
            return isOpen && time.frame != _frameWhenOpened;
        }
    }
    public Signal<bool> onSwitch { get { return _onSwitch; } }
    /// <summary>
    /// Dispatched with true from PostOpen and with false from PostClose.
    /// </summary>
    private Signal<bool> _onSwitch = new Signal<bool>();

    private Canvas[] _canvases;
    /// <summary>
    /// Looked up once, including inactive children; canvases added later are not picked up.
    /// </summary>
    private Canvas[] canvases { get { if (_canvases == null) _canvases = GetComponentsInChildren<Canvas>(true); return _canvases; } }

    //sound references
    [SerializeField]
    private Transform _soundParent;

    [EventRef]
    [SerializeField]
    private string _openSound;
    [EventRef]
    [SerializeField]
    private string _closeSound;
    [EventRef]
    [SerializeField]
    private string _clickSound;
    [EventRef]
    [SerializeField]
    private string _hoverSound;
    [EventRef]
    [SerializeField]
    private string _dismissSound;
    [EventRef]
    [SerializeField]
    private string _noteSound;
    [EventRef]
    [SerializeField]
    private string _warnSound;
    /// <summary>
    /// soundPaused blocks only non-forced Play calls, such as UIDismiss, UINotify and UIWarn;
    /// btnSoundsPaused is set by ToggleInteraction to silence clicks and hovers.
    /// </summary>
    protected bool soundPaused;
    protected bool btnSoundsPaused;
    /// <summary>
    /// Lets PostClose return time to its earlier state instead of always unpausing.
    /// </summary>
    bool gameWasPaused = false;
    bool menuWasOpen;
    protected PlayerID playerID;
    protected IInputReader _input { get; private set; }
    private Camera _mono;
    private Camera _stereo;
    protected Camera _cam;

    [SerializeField]
    private bool _startClosed = true;

    [Header("Disabling and Interaction")]
    //gameobjects to disable via alpha and interactability on gui.switch
    [SerializeField, Tooltip("CanvasGroups to fade and make uninteractable on disable gui")]
    private CanvasGroup[] _rootGroups;
    /// <summary>
    /// Holds each CanvasGroup's original ignoreParentGroups, because Awake forces it to true and
    /// GroupHack puts it back.
    /// </summary>
    private Dictionary<CanvasGroup, bool> _groupInitIgnores = new Dictionary<CanvasGroup, bool>();
    [Tooltip("CanvasGroups to make uninteractable on modal activation etc")]
    [SerializeField]
    private CanvasGroup[] _interactionGroups;
    private CanvasGroup[] _canvasGroups;
    [SerializeField]
    private GameObject[] _toDeactivate;
    private GraphicRaycaster _canvasRaycaster;

    //******* UI INPUT *********
    protected bool listenToInput = true;
    protected bool listenToCancel = true;
    protected bool allowTabbing = true;
    protected UIInteractable _selectedElement;
    [SerializeField]
    private UIInteractable _defaultElement;
    protected virtual UIInteractable defaultElement
    {
        get
        {
            return _defaultElement;
        }
    }

    /// <summary>
    /// Selection history, most recent first, ten entries deep.
    /// </summary>
    private UIInteractable[] _prevElements = new UIInteractable[10];
    #region LIFECYCLE
    private bool _vrInit;

    protected override void Awake()
    {
        // In alpha mode every CanvasGroup, including inactive ones, is made non-interactive and
        // detached from its parents until GroupHack runs.
        if (_switchable && _switchAlpha)
        {
            //grab canvas raycaster if we canvas alphaing
            _canvasRaycaster = GetComponentInChildren<GraphicRaycaster>();
            // A raycaster that starts disabled is dropped, so SwitchAlpha never turns it on.
            if (_canvasRaycaster != null && !_canvasRaycaster.enabled) _canvasRaycaster = null;

            //grab all canvasgroups
            _canvasGroups = GetComponentsInChildren<CanvasGroup>(true);
            //disable all of them (usually for the sake of hiding hud elements in editor or view)
            foreach (var cg in _canvasGroups)
            {
                _groupInitIgnores.Add(cg, cg.ignoreParentGroups);
                cg.blocksRaycasts = false;
                cg.interactable = false;
                cg.ignoreParentGroups = true;
            }
        }
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        if (!_vrInit)
        {
            // Added at most once; SwitchStereo needs SetupCamera to have set both cameras, or the
            // canvases get a null world camera.
            vrManager.onVrActivate.AddListener(SwitchStereo);
            _vrInit = true;
        }

        //init all interactables
        var interactables = GetComponentsInChildren<UIInteractable>(true);
        foreach (var uii in interactables)
            ListenToInteractable(uii);

        // The initial selection happens while soundPaused is set, so non-forced sounds stay silent
        // during it.
        soundPaused = true;
        SelectDefault();
        soundPaused = false;

        // Either way the gui starts hidden: alpha mode fades out and schedules GroupHack, the
        // other mode deactivates the GameObject.
        if (_switchable)
        {
            if (_switchAlpha)
            {
                SwitchAlpha(false);
                StartCoroutine(GroupHack());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }


        // Passing false leaves the cursor alone; PostClose still restores the pause state and
        // dispatches onSwitch(false).
        if (_startClosed && _switchable)
            Close(false);
    }

    IEnumerator GroupHack()
    {
        // After the frame ends, every group gets its original ignoreParentGroups back and is made
        // interactive again, and the root groups are faded out once more, so visibility is left to
        // the root groups alone.
        yield return TELDANEX.Wait.eof;
        if (_switchAlpha)
        {
            foreach (var cg in _canvasGroups)
            {
                cg.ignoreParentGroups = _groupInitIgnores[cg];
                cg.blocksRaycasts = true;
                cg.interactable = true;
            }
            SwitchAlpha(false);
        }
    }

    #endregion
    #region SETUP
    private void SwitchStereo(bool stereo)
    {
        _cam = stereo ? _stereo : _mono;
        foreach (var c in canvases)
            c.worldCamera = _cam;
        PostSwitchStereo();
    }
    protected virtual void PostSwitchStereo()
    {

    }
    /// <summary>
    /// Resolves the input reader bound under this player id, then calls the subclass hook.
    /// </summary>
    public void SetupPlayerID(PlayerID pid)
    {
        playerID = pid;
        _input = injectionBinder.GetInstance<IInputReader>(pid);
        PostSetupPlayerID(pid);
    }
    protected virtual void PostSetupPlayerID(PlayerID pid)
    {

    }
    public virtual void SetupInput(IInputReader input)
    {
        _input = input;
    }
    public virtual void SetupCamera(Camera mono, Camera stereo)
    {
        _mono = mono;
        _stereo = stereo;
        // Applies the current VR setting at once, so the canvases get a camera as soon as both are
        // known.
        SwitchStereo(vrPresent.val);
    }

    /// <summary>
    /// Sets the element's parent and routes its click and hover sounds through this gui; Unlisten
    /// removes only the onSelect listener and leaves these in place.
    /// </summary>
    protected void ListenToInteractable(UIInteractable uii)
    {
        uii.onSelect.AddListener(OnUISelect);
        uii.playBtnClick = PlayClick;
        uii.playBtnSelect = PlaySelect;
        uii.parent = this;
    }
    protected void UnlistenToInteractable(UIInteractable uii)
    {
        uii.onSelect.RemoveListener(OnUISelect);
    }
    #endregion

    public void Disable(bool disable = true)
    {
        // Does nothing while the gui is closed or not switchable.
        if (_switchable && isOpen)
            ToggleInteraction(!disable);
    }

    private void SwitchAlpha(bool on)
    {
        // Root groups go to alpha 1 or 0 together with their interactable and raycast flags, and
        // each object in _toDeactivate follows the same on/off state.
        foreach (var cgs in _rootGroups)
        {
            cgs.alpha = on ? 1f : 0f;
            cgs.interactable = on;
            cgs.blocksRaycasts = on;
        }
        if (_canvasRaycaster != null)
            _canvasRaycaster.enabled = on;

        foreach (var go in _toDeactivate)
            go.SetActive(on);
    }

    #region OPEN/CLOSE GUI
    public void Open()
    {
        if (_switchable)
        {
            if (_pausesGame)
            {
                gameWasPaused = time.isPaused;
                time.Pause(true);
            }

            if (_switchAlpha)
                SwitchAlpha(true);
            else
                gameObject.SetActive(true);

            // Set before PostOpen, so the isOpen guards in Select let SelectLast restore focus.
            isOpen = true;
            CursorManager.SetActive(true);

            soundPaused = true;
            PostOpen();
            soundPaused = false;
            // Forced, and played after PostOpen, so selection during PostOpen cannot stop it.
            Play(_openSound, true);
            _frameWhenOpened = time.frame;
        }
    }

    public void Close(bool lockMouse = true)
    {
        if (_switchable)
        {
            // Played first, because Play returns early once isOpen is false.
            Play(_closeSound, true);
            if (_switchAlpha)
                SwitchAlpha(false);
            else
                gameObject.SetActive(false);
            isOpen = false;
            if (lockMouse)
                CursorManager.SetActive(false);

            PostClose();
        }
    }
    /// <summary>
    /// Overrides that skip the base call lose cancel handling, the onSwitch dispatch and focus
    /// restoring.
    /// </summary>
    protected virtual void PostOpen()
    {
        if (_input != null)
            _input.onUICancel.AddListener(Cancel);

        onSwitch.Dispatch(true);
        SelectLast();

    }

    protected virtual void PostClose()
    {
        if (_pausesGame)
        {
            time.Pause(gameWasPaused);
        }
        if (_input != null)
            _input.onUICancel.RemoveListener(Cancel);
        onSwitch.Dispatch(false);
    }

    public void ToggleInteraction(bool enable)
    {
        // Disabling interaction also silences button click and hover sounds.
        btnSoundsPaused = !enable;
        foreach (var rg in _interactionGroups)
            rg.interactable = enable;
    }
    #endregion

    #region BASE GUI BEHAVIOUR
    public void UI_Cancel()
    {
        // Meant for UI buttons; it passes a new InputEvent since there is no input source.
        if (isOpen)
            Cancel(new InputEvent());
    }

    void OnCancel(InputEvent evt)
    {
        if (!isOpen || isOpening) return;
        Cancel(evt);
    }
    protected virtual void Cancel(InputEvent evt)
    {
        // Subclasses can clear listenToInput or listenToCancel to stop cancel from closing the
        // gui; Close(true) also turns the cursor off.
        if (isOpen && listenToInput && listenToCancel)
        {
            Close(true);
        }
    }

    protected void Play(string sound, bool forcePlay = false)
    {
        // A closed gui plays nothing; forcePlay skips only the active-in-hierarchy and soundPaused
        // checks, and the sound is attached to _soundParent or, failing that, to this transform.
        if (!isOpen) return;
        if (forcePlay || (gameObject.activeInHierarchy && !soundPaused))
            Sound.PlayLocal(sound, _soundParent ? _soundParent : transform);
    }
    protected void PlayClick()
    {
        if (!btnSoundsPaused)
            Play(_clickSound, true);
    }
    protected void PlaySelect()
    {
        if (!btnSoundsPaused)
            Play(_hoverSound, true);
    }

    #region Selection
    public void Select(GameObject go, bool delay = false)
    {
        if (delay)
        {
            // A delayed select waits for one end of frame and then calls back in, so the isOpen
            // check still applies after the wait.
            StartCoroutine(SelectDelayed(go, 1));
            return;
        }

        //catches eof'd operations for gui that was closed partway through
        if (!isOpen) return;
        // Clearing first makes EventSystem send select events even when the same object is
        // selected again.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(go);
    }
    public void Select(UIInteractable element, bool delay = false)
    {
        if (delay)
        {
            StartCoroutine(SelectDelayed(element, 1));
            return;
        }

        //catches eof'd operations for gui that was closed partway through
        if (!isOpen) return;
        element.Select();
        Select(element.gameObject);
    }

    IEnumerator SelectDelayed(GameObject go, int frames)
    {
        int i = 0;
        while (i < frames)
        {
            yield return TELDANEX.Wait.eof;
            i++;
        }
        Select(go);
    }

    IEnumerator SelectDelayed(UIInteractable uii, int frames)
    {
        int i = 0;
        while (i < frames)
        {
            yield return TELDANEX.Wait.eof;
            i++;
        }
        Select(uii);
    }

    /// <summary>
    /// Each selection is pushed onto the history, stored as current, and passed to the subclass
    /// hook.
    /// </summary>
    protected void OnUISelect(UIInteractable element)
    {
        //catches eof'd operations for gui that was closed partway through
        if (!isOpen) return;

        TrackSelected(element);
        _selectedElement = element;
        PostUISelect(element);
    }
    protected virtual void PostUISelect(UIInteractable element)
    {
        
    }
    private void TrackSelected(UIInteractable element)
    {
        //manage _prevElements
        for (int i = _prevElements.Length - 1; i > 0; i--)
            _prevElements[i] = _prevElements[i - 1];
        _prevElements[0] = element;
    }
    protected void SelectLast(GameObject top = null)
    {
        List<UIInteractable> _interactables = null;
        // With a top object, only active interactables under it qualify, since
        // GetComponentsInChildren is called without including inactive ones.
        if (top != null)
        {
            _interactables = new List<UIInteractable>();
            var uiis = top.GetComponentsInChildren<UIInteractable>();
            foreach (var uii in uiis) _interactables.Add(uii);
        }
        //select most recent interactable element in _prevElements
        for (int i = 0; i < _prevElements.Length; i++)
        {
            // The newest entry that is interactable, active and within the optional set wins.
            if (_prevElements[i] != null && _prevElements[i].interactable && _prevElements[i].gameObject.activeInHierarchy)
            {
                if (_interactables == null || _interactables.Contains(_prevElements[i]))
                {
                    Select(_prevElements[i]);
                    return;
                }
            }
        }
        // The fallback SelectPriority call gets no top, so it searches the whole gui.
        if (defaultElement != null && defaultElement.interactable)
            Select(defaultElement);
        else SelectPriority();
    }

    /// <summary>
    /// Selects the first child gameobject of current object or specified object that is an interactable and interactable
    /// </summary>
    /// <returns>true if a child was found</returns>
    protected virtual bool SelectPriority(GameObject top = null)
    {
        bool found = false;
        if (top == null) top = gameObject;
        var uiis = top.GetComponentsInChildren<UIInteractable>();
        foreach (var uii in uiis)
        {
            if (uii.interactable)
            {
                Select(uii);
                found = true;
                break;
            }
        }
        return found;
    }
    protected void SelectDefault()
    {
        // Keeps the current element if it is still interactable and active; otherwise it falls
        // back to the history.
        if (_selectedElement == null || !_selectedElement.interactable || !_selectedElement.gameObject.activeInHierarchy)
            SelectLast();
        else Select(_selectedElement);
    }
    #endregion
    #region Sound Dispatching
    protected virtual void UIDismiss()
    {
        // These are non-forced, so they stay silent while soundPaused is set or the GameObject is
        // inactive.
        Play(_dismissSound);
    }
    protected virtual void UINotify()
    {
        Play(_noteSound);
    }
    protected virtual void UIWarn()
    {
        Play(_warnSound);
    }
    #endregion

    /// <summary>
    /// Exposes the component's GameObject through the interface.
    /// </summary>
    GameObject IGuiBase.gameObject { get { return gameObject; } }
    #endregion

}
