/*
 * Manages the single player chassis and ties it to the injected save-data service. Spawn always
 * instantiates the "Player" prefab and then fills its view's JSON from the stored save or from a
 * named prefab model, depending on the save mode. The tutorial setting can replace the requested
 * model. SerializeModel writes JSON to disk in SAVE mode. Death, new game, a won run, and quitting
 * without saving when save-anywhere is off all wipe the save.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using UnityEngine;
using strange.extensions.signal.impl;

public class PlayerManager : ChassisManager, IPlayerManager
{
    public PlayerManager() { }
    public const string
        SAVEPATH = "PlayerData/Save",
        PLAYERNAME = "Player",
        TUTMODEL = "TutorialPlayer",
        COMFORTMODEL = "ComfortCalibrator";

    [Inject(SGame.bTUTORIAL)]
    public ISetting<bool> _tut { get; set; }

    [Inject(SDifficulty.bALLOW_SAVE_ANYWHERE)]
    public ISetting<bool> _allowSave { get; set; }

    [Inject]
    public ISaveDataService _service { get; set; }

    public override ChassisType chassisType { get { return ChassisType.PLAYER; } }
    protected override string SUB_PATH { get { return "Players"; } }
    protected override UnlockCat _unlockCategory { get { return UnlockCat.CLASS; } }

    private List<string> _excludedActors;
    /// <summary>
    /// The tutorial and comfort-calibration models are built once on first read and kept out of the
    /// actor set.
    /// </summary>
    protected override List<string> excludedActors
    {
        get
        {
            if (_excludedActors == null) _excludedActors = new List<string>() { TUTMODEL, COMFORTMODEL };
            return _excludedActors;
        }
    }

    private string SAVEFILE { get { return SAVEPATH + "/" + PLAYERNAME + ".json"; } }

    protected override string CallCleanupModel(string json)
    {
        return this.CleanupModel<IPlayer_Model>(json);
    }

    #region IPlayerManager implementattion
    /// <summary>
    /// Converts the stored mission into the next level to load: mission 2 gives 3. A negative
    /// mission, such as -1, is returned unchanged.
    /// </summary>
    public int levelToLoad
    {
        get
        {
            int level = _service.mission;
            if (level >= 0) level++;
            return level;
        }
    }

    public int difficulty { get { return _service.difficulty; } }

    public void Load(IActor_Mediator med)
    {
        med.LoadModel(_service.playerJson);
    }

    public override void SerializeModel(string json, int id, SaveMode mode)
    {
        base.SerializeModel(json, id, mode);

        // Save to disk on save
        if (mode == SaveMode.SAVE) _service.Save(json);
    }
    #endregion

    public GameObject Spawn(SaveMode mode, string modelName = null, bool wipe = false)
    {
        GameObject go = Spawn(PLAYERNAME);

        // SAVE reads the save JSON before the wipe at the end, so spawning with wipe=true still
        // restores this save once.
        if (mode == SaveMode.SAVE)
        {
            IActor_View view = go.GetInterface<IActor_View>();

            if (view == null) view = go.GetInterfaceInChildren<IActor_View>(true);
            if (view == null) throw new MissingComponentException("Actor view not present");

            if (_service.hasSave) view.json = _service.playerJson;
        }
        else if (mode == SaveMode.NEWGAMEPLUS) { }
        else if (mode == SaveMode.PREFAB)
        {
            // While the tutorial is on, every prefab spawn uses the tutorial model, even when
            // modelName is null. The comfort calibrator is the one exception.
            if (_tut.val && modelName != COMFORTMODEL) modelName = TUTMODEL;
            if (modelName != null)
            {
                IActor_View view = go.GetInterface<IActor_View>();

                if (view == null) view = go.GetInterfaceInChildren<IActor_View>(true);
                if (view == null) throw new MissingComponentException("Actor view not present");

                // The model's JSON text asset sits next to its prefab, at the prefab path with
                // "JSON" appended.
                view.json = Resources.Load<TextAsset>(GetPrefabPath(modelName) + "JSON").text;
            }
        }

        if (wipe) _service.Wipe();

        return go;
    }

    public void OnQuit(bool save)
    {
        // Quitting keeps the save if the player chose to save or if saving anywhere is allowed.
        if (!save && !_allowSave.val) _service.Wipe();
    }

    public void OnDie()
    {
        _service.Wipe();
    }

    public void OnNewGame()
    {
        _service.Wipe();
    }

    public void OnWinRun()
    {
        _service.Wipe();
    }
}
