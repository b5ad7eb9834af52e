/*
 * Allows the tutorial only on level 1, only while the injected tutorial setting is on, and only
 * until Skip sets _forceOff; setting changes are forwarded to SUBGEN2.tutorial.
 */
using strange.extensions.signal.impl;
using UnityEngine;

public class TutorialMgrCmp : TutorialMgr {
    [Inject] public ILevelMgr _levelMgr { get; set; }
    ISetting<bool> __tutorial;
    [Inject(SGame.bTUTORIAL)]
    public ISetting<bool> _tutorial {
        set {
            __tutorial = value;
            __tutorial.onChange.AddListener(OnChangeTutorial);
            OnChangeTutorial(tutorial);
        }
    }

    public override bool tutorial { get { return _levelMgr.currentLevel == 1 && __tutorial.val && !_forceOff; } }

    void OnChangeTutorial(bool on) {
        SUBGEN2.tutorial = on;
    }
}
