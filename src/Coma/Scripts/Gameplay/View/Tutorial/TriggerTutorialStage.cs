/*
 * Activates _stage when a collider enters whose object or parents carry IChassis_Mediator; with
 * _oneShot it then deactivates itself, so it fires only once.
 */
using strange.extensions.mediation.impl;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class TriggerTutorialStage : View {
    [SerializeField] TutorialStage _stage;
    [SerializeField] bool _oneShot = true;

    [Inject] public ITutorialMgr _mgr { get; set; }

    void OnTriggerEnter(Collider c) {
        var iChassis = Ext_MB_GetInterface.GetInterfaceInParent<IChassis_Mediator>(c.gameObject);
        if (iChassis != null) {
            _mgr.ActivateStage(true, _stage);
            if (_oneShot)
                gameObject.SetActive(false);
        }
    }
}
