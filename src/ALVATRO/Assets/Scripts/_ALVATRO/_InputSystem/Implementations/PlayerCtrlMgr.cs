/*
 * Ties one player's Rewired input to the game: it tracks which controller is the player's main
 * one, manages that player's joystick control layout and input preferences, and replaces action
 * tags in UI text with the names of the keys, buttons or axes bound to them. After injection, Init
 * finds the Rewired player and the controller to use. It then copies stored preferences into
 * per-player setting writers and, two frames later, reapplies the joystick layout. Each preference
 * setter changes the lazily cached CtrlPrefs, saves it through the data service, and pushes the
 * value into its setting writer. Changes of controller or layout dispatch onChangeBindings so
 * listeners can rebuild their prompts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;

/// <summary>
/// Built with only a PlayerID. Init reads the injected members, so all of them must be set before
/// it runs.
/// </summary>
public class PlayerCtrlMgr : IPlayerCtrlMgr
{
    private PlayerID _pid;
    private Player _player;
    /// <summary>
    /// When null, GetTextForAction skips every binding search and returns the processed action name
    /// unchanged.
    /// </summary>
    private Controller _mainCtrl; // keep track of what ctrl is mapped
    private IInputReader _inputReader;
    /// <summary>
    /// Backing field for the injected _ctrlMgr property, whose setter also subscribes to the
    /// manager's signal.
    /// </summary>
    private ICtrlMgr __ctrlMgr;
    private CtrlPrefs _prefs;

    /// <summary>
    /// Dispatched with this instance after a controller is applied, after a layout is set, and from
    /// ForceUpdateBindings.
    /// </summary>
    private Signal<IPlayerCtrlMgr> _onChangeBindings = new Signal<IPlayerCtrlMgr>();

    public PlayerCtrlMgr(PlayerID pid)
    {
        // Only stores the id. The Rewired player and input reader are resolved later, in Init.
        _pid = pid;
    }

    [Inject]
    public IInjectionBinder injectionBinder { get; set; }

    [Inject]
    public ICtrlMgr _ctrlMgr
    {
        get { return __ctrlMgr; }
        set
        {
            __ctrlMgr = value;
            // Each assignment adds OnControllersUpdated to the new manager's signal. Until Init
            // sets _mainCtrl, the handler does nothing.
            __ctrlMgr.onControllersUpdated.AddListener(OnControllersUpdated);
        }
    }

    [Inject]
    public IPlayerCtrlDataService _service { get; set; }

    // cache Data objects
    private CtrlPrefs prefs
    {
        get
        {
            // The service is asked once per instance. Every setter below changes this same object
            // and then passes it back to SetPrefs to save it.
            if (_prefs == null)
                _prefs = _service.GetPrefs(_pid);

            return _prefs;
        }
    }

    [Inject(SInput.bMOUSE_INVERT_Y)]
    public ISettingWriter<Dictionary<PlayerID, bool>> _mInverted { get; set; }

    [Inject(SInput.bSMOOTH_MOUSE)]
    public ISettingWriter<Dictionary<PlayerID, bool>> _mSmoothed { get; set; }

    [Inject(SInput.bAUTOLEVEL)]
    public ISettingWriter<Dictionary<PlayerID, bool>> _autolevel { get; set; }

    [Inject(SInput.bSNAP_ROLL)]
    public ISettingWriter<Dictionary<PlayerID, bool>> _snapRoll { get; set; }

    [Inject(SInput.bMAP_ZOOM)]
    public ISettingWriter<Dictionary<PlayerID, bool>> _mapZoom { get; set; }

    [Inject(SInput.fSMOOTH_TIME)]
    public ISettingWriter<Dictionary<PlayerID, float>> _mSmoothTime { get; set; }

    [Inject(SInput.bCTRL_INVERT_Y)]
    public ISettingWriter<Dictionary<PlayerID, bool>> _cInverted { get; set; }

    [Inject(SInput.fMOUSE_SENSITIVITY)]
    public ISettingWriter<Dictionary<PlayerID, float>> _mSensitivity { get; set; }

    [Inject(SInput.fMOUSE_ACCEL)]
    public ISettingWriter<Dictionary<PlayerID, float>> _mAccel { get; set; }

    [Inject(SInput.fCTRL_AIM_ACCEL)]
    public ISettingWriter<Dictionary<PlayerID, float>> _cASensitivity { get; set; }

    [Inject(SInput.fCTRL_MOVE_ACCEL)]
    public ISettingWriter<Dictionary<PlayerID, float>> _cMSensitivity { get; set; }

    [Inject(SInput.bAUTO_SWITCH_PROMPTS)]
    public ISettingWriter<Dictionary<PlayerID, bool>> _autoSwitchPrompts { get; set; }

    [Inject(SInput.sCTRL_LAYOUT)]
    public ISettingWriter<Dictionary<PlayerID, string>> _ctrlLayoutNames { get; set; }

    /// <summary>
    /// Unlike the other settings, this writer holds a single value, not a per-player dictionary.
    /// Init fetches it from the injection binder, keyed by _pid.
    /// </summary>
    private ISettingWriter<HudWeaponsLayout> _hudLayout
    {
        get; set;
    }

    private void InitPref<T>(ISettingWriter<Dictionary<PlayerID, T>> pref, T val)
    {
        // The dictionary is shared and keyed by PlayerID. Both branches leave the entry equal to
        // val, so the stored preference replaces whatever the setting held before.
        if (!pref.val.ContainsKey(_pid))
            pref.val.Add(_pid, val);
        else
            pref.val[_pid] = val; // always overwrite
    }

    [PostConstruct]
    public void Init()
    {
        // The PlayerID's integer value minus one is used as the Rewired player index, so a
        // PlayerID whose value is 1 selects Rewired player 0.
        _player = ReInput.players.GetPlayer((int)_pid - 1);
        _inputReader = injectionBinder.GetInstance<IInputReader>(_pid);

        CtrlData data = _service.GetControllerData(_pid);

        //check for null first to avoid calling ctrlMgr's attempt to load if unassigned
        if (data.ctrl == null && data.ctrlName != null && data.ctrlName != string.Empty)
            data.ctrl = _ctrlMgr.GetController(data.type, data.ctrlID, string.Empty);
        
        // As a fallback, the first controller already assigned to the Rewired player is used. If
        // there is none, null is stored through the service and OnChangeController ignores it.
        if (data.ctrl == null)
        {
            SetController(_player.controllers.Controllers.FirstOrDefault());
        }
        else
        {
            // A stored controller is applied directly without SetController, so the saved
            // controller data is not written again.
            OnChangeController(data.ctrl);
        }

        //init settings prefs, if (not exist) add 
        InitPref(_mInverted, prefs.mInverted);
        // Reading prefs here loads them from the service on first use. _ctrlLayoutNames is not
        // seeded here; only the ctrlLayoutName setter writes it.
        InitPref(_cInverted, prefs.cInverted);
        InitPref(_mSmoothed, prefs.mSmoothed);
        InitPref(_mSmoothTime, prefs.mSmoothTime);
        InitPref(_autolevel, prefs.autolevel);
        InitPref(_snapRoll, prefs.snapRoll);
        InitPref(_mSensitivity, prefs.mSensitivity);
        InitPref(_mAccel, prefs.mAccel);
        InitPref(_cASensitivity, prefs.cSensitivityAim);
        InitPref(_cMSensitivity, prefs.cSensitivityMove);
        InitPref(_mapZoom, prefs.mapZoom);
        InitPref(_autoSwitchPrompts, prefs.autoSwitchPrompts);

        _hudLayout = injectionBinder.GetInstance<ISettingWriter<HudWeaponsLayout>>(_pid);
        // Assigned without calling Update, unlike the hudWeaponsLayout setter.
        _hudLayout.val = prefs.hudLayout;

        // The layout reload runs in a coroutine, outside Init.
        Coroutiner.StartCoroutine(InitLayout());
    }

    private IEnumerator InitLayout()
    {
        // The two yields put off the layout reload by two frames after Init returns.
        yield return null;
        yield return null;

        //reload prefs check key map controls.  bypass custom check to setting again to help fix bugs due to updates
        SetCtrlLayout(ctrlLayoutName, !customCtrlMap);
    }

    [Inject]
    public ICtrlTextMgr _ctrlTxtMgr { get; set; }

    public Signal<IPlayerCtrlMgr> onChangeBindings
    {
        get
        {
            return _onChangeBindings;
        }
    }

    /// <summary>
    /// Returns the indices of entries that the text manager recognizes as tags. For example, if
    /// only fields[1] passes IsTag, the result is {1}. Null input gives null, and an empty array
    /// gives an empty result.
    /// </summary>
    public int[] GetTextControlFields(string[] fields)
    {
        if (fields != null)
        {
            List<int> boundFieldIndices = new List<int>();
            for (int j = 0; j < fields.Length; j++)
            {
                if (_ctrlTxtMgr.IsTag(fields[j]))
                {
                    boundFieldIndices.Add(j);
                }
            }

            return boundFieldIndices.ToArray();
        }
            
        return null;

    }

    /// <summary>
    /// Works on a copy, so the caller's array stays unchanged. bindings must not be null and must
    /// hold valid indices into fields, such as the ones GetTextControlFields returns for the same
    /// array.
    /// </summary>
    public string[] GetTextStrings(string[] fields, int[] bindings)
    {

        string[] newFields = new string[fields.Length];
        Array.Copy(fields, newFields, fields.Length);

        foreach (int idx in bindings)
            newFields[idx] = GetTextForAction(fields[idx]);

        return newFields;
    }

    /// <summary>
    /// Returns null when the map lacks the action. For an axis action it prefers the first element
    /// map with a real axis type and otherwise falls back to a positive/negative pair. For a button
    /// action the single entry can be null, which is why callers check actions[0].
    /// </summary>
    private ActionElementMap[] GetActionFromMap(ControllerMap cm, string actionName, bool isAxis)
    {

        ActionElementMap[] actions = null;
        if (cm.ContainsAction(actionName))
        {
            if (isAxis)
            {
                foreach (var aem in cm.GetElementMapsWithAction(actionName))
                {
                    if (aem.axisType != AxisType.None)
                    {
                        actions = new[] { aem };
                        break;
                    }
                }

                // Reached when no element map is a true axis, for example an axis action bound
                // only to buttons. The pole-based pair is used instead.
                if (actions == null || actions[0] == null)
                    actions = GetAxisActions(cm.GetElementMapsWithAction(actionName));
            }
            else
            {
                actions = new[] { cm.GetFirstElementMapWithAction(actionName) };
            }
        }

        return actions;
    }

    /// <summary>
    /// Looks for a binding in a fixed order: the main controller's maps in the current joystick
    /// layout, then any of its maps, then keyboard maps. The processed action name is returned
    /// whenever the action is unknown to Rewired, there is no main controller, or no binding is
    /// found.
    /// </summary>
    protected string GetTextForAction(string actionName)
    {
        string action = _ctrlTxtMgr.TagToAction(actionName);
        action = _inputReader.ProcessActionName(action);
        ActionElementMap[] actions = null;
        Controller ctrl = null;

        Rewired.InputAction rewAction = ReInput.mapping.GetAction(action);

        if (rewAction == null)
            return action;

        bool isAxis = rewAction.type == InputActionType.Axis;
        // Always Keyboard. It is used only by the fallback searches below.
        ControllerType type = ControllerType.Keyboard;

        if (_mainCtrl != null)
        {
            ControllerType ctrlType = _mainCtrl.type;

            int layout = ctrlLayout.id;

            // iterate layouts first!
            foreach (ControllerMap layoutMap in _player.controllers.maps.GetAllMaps(ctrlType))
            {
                if ((layoutMap.controllerId == _mainCtrl.id) && (layoutMap.layoutId == layout))
                {
                    actions = GetActionFromMap(layoutMap, action, isAxis);

                    if (actions != null && actions[0] != null)
                    {
                        ctrl = _mainCtrl;
                        break;
                    }
                }
            }

            // The second pass ignores layout, so a binding that exists only in another layout of
            // the same controller is still found.
            if (ctrl == null)
            {
                foreach (ControllerMap ctrlMap in _player.controllers.maps.GetAllMaps(ctrlType))
                {
                    if (ctrlMap.controllerId == _mainCtrl.id)
                    {
                        actions = GetActionFromMap(ctrlMap, action, isAxis);

                        if (actions != null && actions[0] != null)
                        {
                            ctrl = _mainCtrl;
                            break;
                        }
                    }
                }
            }

            // no memory or gamepad bindings?  check keyboard or whatever fallback for action/actionElement
            if (ctrl == null)
            {
                if (isAxis)
                {
                    // The keyboard fallback first tries an axis map.
                    ActionElementMap map = _player.controllers.maps.GetFirstAxisMapWithAction(
                        type, action);

                    // try again with a button map instead
                    if (map == null) 
                    {
                        // If there is no axis map, keyboard buttons bound to the axis action's
                        // poles are collected as a positive/negative pair.
                        actions = GetAxisActions(
                            _player.controllers.maps.ButtonMapsWithAction(type, action).ToArray());
                    }
                    else
                    {
                        actions = new[] {map};
                    }
                }
                else
                {
                    ActionElementMap map = _player.controllers.maps.GetFirstElementMapWithAction(type, action, true);

                    if (map != null)
                    {
                        actions = new[] {map};
                    }
                }

                if (actions != null && actions[0] != null)
                {
                    // Set to the keyboard so the text lookup below uses the keyboard's name, not
                    // the main controller's.
                    ctrl = _player.controllers.Keyboard;
                }
            }

            if (ctrl != null && actions != null && actions[0] != null)
            {
                string str = _ctrlTxtMgr.GetTextString(actions[0].elementIdentifierName, ctrl.name);

                // For a pole pair, the negative element's text follows the positive one's,
                // separated by a space. If the text manager returns "W" and "S", the result is "W
                // S".
                if (actions.Length > 1 && actions[1] != null)
                {
                    str += " " + _ctrlTxtMgr.GetTextString(actions[1].elementIdentifierName, ctrl.name);
                }

                return str;
            }

            return action;

        }

        return action;
    }

    /// <summary>
    /// The result always has two slots: [0] gets the first map contributing to the positive pole
    /// and [1] the first contributing to the negative pole. Either can stay null. For contributions
    /// Negative, Positive, Positive, the result is {second map, first map}, and the loop ends once
    /// both slots are filled.
    /// </summary>
    private ActionElementMap[] GetAxisActions(ActionElementMap[] all)
    {
        ActionElementMap[] actions = new ActionElementMap[2];


        foreach (ActionElementMap aem in all)
        {
            if (actions[0] == null || actions[1] == null)
            {
                if ((actions[0] == null) && (aem.axisContribution == Pole.Positive)) 
                {
                    actions[0] = aem;
                    continue;
                }
                else if ((actions[1] == null) && (aem.axisContribution == Pole.Negative))
                {
                    actions[1] = aem;
                    continue;
                }
            }
            else
            {
                break;
            }
        }

        return actions;
    }

    /// <summary>
    /// Returns null unless the stored controller is a joystick. First it loads, without enabling,
    /// the named layout or the current one for every joystick. It then reads that controller's maps
    /// in categories tagged "display" and maps each element's identifier name to a description.
    /// </summary>
    public Dictionary<string, string> GetLayoutActions(string layout = null)
    {
        if (ctrlData.type != ControllerType.Joystick)
            return null;

        var actions = new Dictionary<string, string>();
        var aems = new List<ActionElementMap>();

        if (string.IsNullOrEmpty(layout))
        {
            layout = ctrlLayoutName;
        }

        LoadCtrlLayout(layout);

        List<InputMapCategory> categories = ReInput.mapping.MapCategoriesWithTag("display").ToList();

        for (int i = 0; i < categories.Count; i++)
        {
            ControllerMap map = _player.controllers.maps.GetMap(
                ControllerType.Joystick, ctrlData.ctrlID, categories[i].name, layout);

            if (map != null)
            {
                aems.AddRange(map.AllMaps);
            }
        }


        for (int i = 0; i < aems.Count; i++)
        {
            ActionElementMap aem = aems[i];
            // When two maps use the same element, the first one collected keeps its entry.
            if (actions.ContainsKey(aem.elementIdentifierName))
            {
                continue;
            }

            InputAction action = ReInput.mapping.GetAction(aem.actionId);
            if (action != null)
            {
                string desc;

                // Buttons bound to an axis action, and split axes, drive only one pole, so the
                // description for that pole is used. Everything else shows the action name.
                if ((aem.elementType == ControllerElementType.Button && action.type == InputActionType.Axis) ||
                 (aem.elementType == ControllerElementType.Axis && aem.axisType == AxisType.Split))
                {
                    desc = (aem.axisContribution == Pole.Negative ? action.negativeDescriptiveName :
                        action.positiveDescriptiveName);
                }
                else
                {
                    desc = action.name;
                }

                actions.Add(aem.elementIdentifierName, desc);
            }
        }

        return actions;
    }

    /// <summary>
    /// Saves first, then applies. A null controller is saved, but OnChangeController ignores it.
    /// </summary>
    public void SetController(Controller ctrl)
    {
        _service.SetController(ctrl, _pid);
        OnChangeController(ctrl);
    }

    /// <summary>
    /// Searches every controller known to Rewired, not just this player's, and picks the first
    /// joystick. Nothing changes if no joystick is found.
    /// </summary>
    public void SetFirstController()
    {
        foreach (Controller ctrl in ReInput.controllers.Controllers)
        {
            if (ctrl.type == ControllerType.Joystick)
            {
                SetController(ctrl);
                break;
            }
        }
    }

    /// <summary>
    /// Read from the service on each call, not from _mainCtrl.
    /// </summary>
    public Controller currentCtrl
    {
        get
        {
            return _service.GetControllerData(_pid).ctrl;
        }
    }

    /// <summary>
    /// Clears both the local main controller and the saved assignment, so prompts fall back to
    /// action names.
    /// </summary>
    private void UnsetController()
    {

        _mainCtrl = null;
        _service.UnsetController(_pid);
    }

    private void OnChangeController(Controller ctrl)
    {
        if (ctrl != null)
        {
            // Adds the controller to the Rewired player if it is missing, so the map searches in
            // GetTextForAction can reach it.
            if (!_player.controllers.ContainsController(ctrl))
            { 
                _player.controllers.AddController(ctrl, true);
            }
            
            _mainCtrl = ctrl;

            // force bindings here to update interface
            onChangeBindings.Dispatch(this);
            // Listeners get the dispatch before TakeController runs, but _mainCtrl has already
            // been updated.
            _ctrlMgr.TakeController(_mainCtrl, _player);
        }
    }

    public void ForceUpdateBindings()
    {
        onChangeBindings.Dispatch(this);
    }

    public Controller[] GetControllers()
    {
        return _player.controllers.Controllers.ToArray();
    }

    /// <summary>
    /// Acts only when the main controller is missing from either the updated list or the player's
    /// own controllers. It then switches to the player's first remaining controller, or unsets the
    /// controller when the player has none left.
    /// </summary>
    private void OnControllersUpdated(Controller[] ctrls)
    {
        if (_mainCtrl != null)
        {
            if (!ctrls.Contains(_mainCtrl) || !_player.controllers.Controllers.Contains(_mainCtrl))
            {
                int count = _player.controllers.Controllers.ToArray().Length;
                if (count > 0)
                {
                    Controller ctrl = _player.controllers.Controllers.FirstOrDefault();
                    if (ctrl != null)
                    {
                        SetController(ctrl);
                    }
                }
                else
                {
                    UnsetController();
                }
            }
        }
    }

    /// <summary>
    /// The keyboard and mouse layout setters save only when the new name differs from the stored
    /// one.
    /// </summary>
    public string keyboardLayout
    {
        get
        {
            return prefs.kLayoutName;
        }
        set
        {
            if (string.Compare(prefs.kLayoutName, value) != 0)
            {
                prefs.kLayoutName = value;
                _service.SetPrefs(prefs, _pid);
            }
        }
    }

    public string mouseLayout
    {
        get
        {
            return prefs.mLayoutName;
        }
        set
        {
            if (string.Compare(prefs.mLayoutName, value) != 0)
            {
                prefs.mLayoutName = value;
                _service.SetPrefs(prefs, _pid);
            }
        }
    }

    /// <summary>
    /// A fresh read from the service on each access.
    /// </summary>
    public CtrlData ctrlData
    {
        get
        {
            return _service.GetControllerData(_pid);
        }
    }

    /// <summary>
    /// Does nothing if the name matches no joystick layout. For each joystick and each category
    /// from index 2 onward, a missing map is loaded, or every map is reloaded when forceOverride is
    /// set. An existing map is only enabled when enableNow asks for it.
    /// </summary>
    private void LoadCtrlLayout(string layoutName, bool enableNow = false, bool forceOverride = false)
    {
        var allCategories = ReInput.mapping.MapCategories;
        int layoutId = ReInput.mapping.GetJoystickLayoutId(layoutName);

        if (ReInput.mapping.GetJoystickLayout(layoutId) == null)
            return;
        
        //assume same layout used for all joysticks
        foreach (Joystick joy in _player.controllers.Joysticks)
        {
            
            // Categories 0 and 1 are loaded by SetCtrlLayout with layout id 0, so this loop starts
            // at 2. The position in the list picks the category, but its id is passed on.
            for (int i = 2; i < allCategories.Count; i++)
            {
                ControllerMap cm = _player.controllers.maps.GetMap(ControllerType.Joystick, joy.id, allCategories[i].id,
                    layoutId);

                if (cm == null || forceOverride)
                {
                    //load 'em up
                    _player.controllers.maps.LoadMap(ControllerType.Joystick, joy.id, allCategories[i].id, layoutId, enableNow);
                }
                else
                {
                    if (enableNow && !cm.enabled)
                        cm.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Runs only for PlayerID.ONE. It disables all joystick maps, reloads categories 0 and 1 in
    /// layout 0, then loads the named layout's remaining categories with maps enabled.
    /// </summary>
    private void SetCtrlLayout(string layoutName, bool reset)
    {
        if (_pid != PlayerID.ONE)
            return;

        _player.controllers.maps.SetAllMapsEnabled(false, ControllerType.Joystick);

        foreach (Joystick joy in _player.controllers.Joysticks)
        {
            _player.controllers.maps.LoadMap(ControllerType.Joystick, joy.id, 0, 0, true);
            _player.controllers.maps.LoadMap(ControllerType.Joystick, joy.id, 1, 0, true);
        }

        LoadCtrlLayout(layoutName, true, reset);

        if (reset)
        {
            // A reset saves the player's Rewired data and clears the custom-map flag. Without a
            // reset, existing maps are only re-enabled, so custom remappings survive.
            ReInput.userDataStore.SavePlayerData(_player.id);
            customCtrlMap = false;
        }

        // The layout name is saved and listeners are notified whether or not a reset happened.
        prefs.cLayoutName = layoutName;
        _service.SetPrefs(prefs, _pid);

        //update bindings
        onChangeBindings.Dispatch(this);
    }

    public string ctrlLayoutName
    {
        get 
        {
            // An empty or unknown stored name is replaced with the second joystick layout and
            // saved. This needs at least two joystick layouts to exist.
            if (string.IsNullOrEmpty(prefs.cLayoutName) || ReInput.mapping.GetJoystickLayout(prefs.cLayoutName) == null)
            {
                Debug.Log(_pid + ": " + ctrlLayouts[1].name);
                prefs.cLayoutName = ctrlLayouts[1].name;
                _service.SetPrefs(prefs, _pid);
            }

            return prefs.cLayoutName;
        }
        set
        {
            // Setting the name always resets, so custom remappings are discarded, and the shared
            // layout-name setting is then written and updated.
            SetCtrlLayout(value, true);
            _ctrlLayoutNames.val[_pid] = value;
            _ctrlLayoutNames.Update();
        }
    }

    /// <summary>
    /// Saved on every assignment, even when the value is unchanged.
    /// </summary>
    public bool customCtrlMap
    {
        get 
        {
            return prefs.customCtrlMap;
        }
        set
        {
            prefs.customCtrlMap = value;
            _service.SetPrefs(prefs, _pid);
        }
    }

    public InputLayout ctrlLayout
    {
        get 
        {
            return ReInput.mapping.GetJoystickLayout(ctrlLayoutName);
        }
    }

    /// <summary>
    /// Builds a new list on each access, so callers can change it freely.
    /// </summary>
    public IList<InputLayout> ctrlLayouts
    {
        get
        {
            IList<InputLayout> movePlayerLayouts = ReInput.mapping.JoystickLayouts.ToList();
            return movePlayerLayouts;
        }
    }

    public List<string> ctrlLayoutNames
    {
        get
        {
            var names = new List<string>();
            foreach (InputLayout layout in ctrlLayouts)
            {
                names.Add(layout.name);
            }

            return names;
        }
    }

    /// <summary>
    /// This setter shows the pattern every setting below follows. Only a change is handled: it
    /// updates the cached prefs, saves them, writes the player's entry in the shared setting, then
    /// calls Update to publish it.
    /// </summary>
    public bool mouseInverted
    {
        get
        {
            return prefs.mInverted;
        }
        set
        {
            if (prefs.mInverted != value)
            {
                prefs.mInverted = value;
                _service.SetPrefs(prefs, _pid);
                _mInverted.val[_pid] = value;
                _mInverted.Update();
            }
        }
    }

    public bool mouseSmoothed
    {
        get
        {
            return prefs.mSmoothed;
        }
        set
        {
            if (prefs.mSmoothed != value)
            {
                prefs.mSmoothed = value;
                _service.SetPrefs(prefs, _pid);
                _mSmoothed.val[_pid] = value;
                _mSmoothed.Update();
            }
        }
    }

    /// <summary>
    /// The float settings compare with exact equality, so any difference at all counts as a change.
    /// </summary>
    public float mouseSmoothTime
    {
        get
        {
            return prefs.mSmoothTime;
        }
        set
        {
            if (prefs.mSmoothTime != value)
            {
                prefs.mSmoothTime = value;
                _service.SetPrefs(prefs, _pid);
                _mSmoothTime.val[_pid] = value;
                _mSmoothTime.Update();
            }
        }
    }
    
    public float mouseSensitivity
    {
        get
        {
            return prefs.mSensitivity;
        }
        set
        {
            if (prefs.mSensitivity != value)
            {
                prefs.mSensitivity = value;
                _service.SetPrefs(prefs, _pid);
                _mSensitivity.val[_pid] = value;
                _mSensitivity.Update();
            }
        }
    }

    public float mouseAccel
    {
        get
        {
            return prefs.mAccel;
        }

        set
        {
            if (prefs.mAccel != value)
            {
                prefs.mAccel = value;
                _service.SetPrefs(prefs, _pid);
                _mAccel.val[_pid] = value;
                _mAccel.Update();
            }
        }
        
    }

    public bool ctrlInverted
    {
        get
        {
            return prefs.cInverted;
        }
        set
        {
            if (prefs.cInverted != value)
            {
                prefs.cInverted = value;
                _service.SetPrefs(prefs, _pid);
                _cInverted.val[_pid] = value;
                _cInverted.Update();
            }
        }
    }

    /// <summary>
    /// Aim and move sensitivity are stored and published separately.
    /// </summary>
    public float ctrlAimSensitivity
    {
        get
        {
            return prefs.cSensitivityAim;
        }
        set
        {
            if (prefs.cSensitivityAim != value)
            {
                prefs.cSensitivityAim = value;
                _service.SetPrefs(prefs, _pid);
                _cASensitivity.val[_pid] = value;
                _cASensitivity.Update();
            }
        }
    }

    public float ctrlMoveSensitivity
    {
        get
        {
            return prefs.cSensitivityMove;
        }
        set
        {
            if (prefs.cSensitivityMove != value)
            {
                prefs.cSensitivityMove = value;
                _service.SetPrefs(prefs, _pid);
                _cMSensitivity.val[_pid] = value;
                _cMSensitivity.Update();
            }
        }
    }

    public bool autolevel
    {
        get
        {
            return prefs.autolevel;
        }
        set
        {
            if (prefs.autolevel != value)
            {
                prefs.autolevel = value;
                _service.SetPrefs(prefs, _pid);
                _autolevel.val[_pid] = value;
                _autolevel.Update();
            }
        }
    }

    public bool snapRoll
    {
        get
        {
            return prefs.snapRoll;
        }
        set
        {
            if (prefs.snapRoll != value)
            {
                prefs.snapRoll = value;
                _service.SetPrefs(prefs, _pid);
                _snapRoll.val[_pid] = value;
                _snapRoll.Update();
            }
        }
    }

    public bool mapZoom
    {
        get
        {
            return prefs.mapZoom;
        }
        set
        {
            if (prefs.mapZoom != value)
            {
                prefs.mapZoom = value;
                _service.SetPrefs(prefs, _pid);
                _mapZoom.val[_pid] = value;
                _mapZoom.Update();
            }
        }
    }

    public bool autoSwitchPrompts
    {
        get
        {
            return prefs.autoSwitchPrompts;
        }
        set
        {
            if (prefs.autoSwitchPrompts != value)
            {
                prefs.autoSwitchPrompts = value;
                _service.SetPrefs(prefs, _pid);
                _autoSwitchPrompts.val[_pid] = value;
                _autoSwitchPrompts.Update();
            }
        }
    }

    /// <summary>
    /// Follows the same pattern, but writes the single-value HUD writer instead of a per-player
    /// dictionary.
    /// </summary>
    public HudWeaponsLayout hudWeaponsLayout
    {
        get
        {
            return prefs.hudLayout;
        }
        set
        {
            if (prefs.hudLayout != value)
            {
                prefs.hudLayout = value;
                _service.SetPrefs(prefs, _pid);
                _hudLayout.val = value;
                _hudLayout.Update();
            }
        }
    }
}
