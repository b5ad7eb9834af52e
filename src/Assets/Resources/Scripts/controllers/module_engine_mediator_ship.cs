/*
 * Drives a ship engine from input and turns the result into view motion and signals. SubscribeTo
 * wires the input reader to OnRotate, OnThrust, OnBoost and OnEndInputs and unpauses the model.
 * Within an input batch, OnBoost records the boost state, OnThrust uses it to rewrite thrust to
 * full forward and to drain boost through the model, and OnEndInputs moves it to lastBoost and
 * clears it. OnRotate applies snap roll, autolevel and VR rate scaling before passing rotation to
 * the view and to listeners, with PostRotate as the callback that sets the transform's angles.
 * Model heat events are relayed, and collisions while boosting deal ram damage. While paused,
 * FixedUpdate feeds zero input.
 */
using System.Collections.Generic;
using strange.extensions.injector.api;
using UnityEngine;

public class ShipEngine_Mediator : ModuleEngine_Mediator<IShipEngine_Model, ShipEngine_View> {
    #region Instance
    [Inject]
    public IVRManager _vrMgr { get; set; }

    /// <summary>
    /// Boost state for the current input batch; OnEndInputs resets it to NONE, so boosting needs a
    /// fresh OnBoost each batch.
    /// </summary>
    private InputState boostState = InputState.OFF;
    private InputState lastBoost = InputState.OFF;     // must reset after end inputs dispatch
    /// <summary>
    /// Thrust from the previous OnThrust call, after any boost rewrite; CalculateBoostedThrustState
    /// reads it to end forward or back inputs that were held when boost starts.
    /// </summary>
    InputThrust lastThrust = new InputThrust();
    /// <summary>
    /// Built once in Awake and reused by OnRotate, so each call passes the same delegate.
    /// </summary>
    PostRotateCallback _postRotate;

    /// <summary>
    /// Both settings are fetched lazily from the injection binder the first time a human player
    /// reads them.
    /// </summary>
    private ISetting<Dictionary<PlayerID, bool>> _autolevel;
    private ISetting<Dictionary<PlayerID, bool>> _snapRoll;

    #region VR-Specific Factors
    // NOTE: not sure Quaternions will work for setting angular velocity, yay to vectors^^
    public Vector3 vrRotRateFactors = new Vector3(0.75f, 0.75f, 1.5f);
    /// <summary>
    /// Applied per axis (pitch, yaw, roll) to the base max rate and slew when VR is active.
    /// </summary>
    public Vector3 vrRotSlewFactors = new Vector3(2f, 2f, 1.5f);

    /// <summary>
    /// When autolevel runs in VR, these replace the roll rate and slew in place of the roll
    /// components of the VR factors above.
    /// </summary>
    public float vrAutoRateFactor = 2f;
    public float vrAutoSlewFactor = 3f;
    #endregion

    /// <summary>
    /// Seconds passed to view.Snap for each snap roll.
    /// </summary>
    public float snapRollTime = 0.5f;
    #endregion

    #region IModule_Mediator
    /// <summary>
    /// Scales max thrust down by 100, e.g. 2500 gives 25.
    /// </summary>
    public override float speed { get { return (model.maxThrust / 100f); } }
    public override float aVel { get { return model.maxRotRate; } }
    /// <summary>
    /// Nonzero only while the model reports boost, so ram hits deal boostDamage and other hits deal
    /// nothing.
    /// </summary>
    public override float damage { get { return (model.boost ? model.boostDamage : 0f); } }
    public override float ram { get { return model.boostDamage; } }
    /// <summary>
    /// Clears and refills the same shared list on every read, so a list returned earlier changes
    /// contents when this is read again.
    /// </summary>
    public override List<FactorInfo> factorInfos {
        get {
            _factorInfos.Clear();
            _factorInfos.Add(new FactorInfo() { factorType = ModuleFactor.SPEED, factor = model.maxThrustFactor, val = speed });
            _factorInfos.Add(new FactorInfo() { factorType = ModuleFactor.BOOST, factor = model.boostThrustFactor, val = model.boostThrust / 100f });
            _factorInfos.Add(new FactorInfo() { factorType = ModuleFactor.RAM, factor = model.boostDamageFactor, val = model.boostDamage });

            return _factorInfos;
        }
    }
    #endregion

    /// <summary>
    /// AI and NONE always autolevel; human players read their own entry in the per-player setting.
    /// </summary>
    private bool autolevel{ get { if (playerID != PlayerID.AI && playerID != PlayerID.NONE)  {  if(_autolevel == null) { _autolevel = injectionBinder.GetInstance<ISetting<Dictionary<PlayerID, bool>>>(SInput.bAUTOLEVEL); } return _autolevel.val[playerID]; } return true; } }
    /// <summary>
    /// AI and NONE never snap roll; human players read their own entry in the per-player setting.
    /// </summary>
    private bool snapRoll { get { if (playerID != PlayerID.AI && playerID != PlayerID.NONE) { if (_snapRoll == null) { _snapRoll = injectionBinder.GetInstance<ISetting<Dictionary<PlayerID, bool>>>(SInput.bSNAP_ROLL); } return _snapRoll.val[playerID]; } return false; } }

    #region IModuleEngine_Mediator
    protected override void Awake() {
        base.Awake();
        // Creates the callback after base initialisation, before any input can call OnRotate.
        _postRotate = new PostRotateCallback(PostRotate);
    }
    #endregion

    #region Input/Output

    /// <summary>
    /// An ENDED event ends the boost only if the previous batch left it ON or STARTED, so an ENDED
    /// with no active boost does not fire OnEndBoost; the new state is stored either way.
    /// </summary>
    public void OnBoost(InputEvent boost) {
        if(boost.state == InputState.ENDED) {
            if(lastBoost == InputState.ON || lastBoost == InputState.STARTED) {
                OnEndBoost();
            }
        }
        boostState = boost.state;
    }
    // NOTE: InputThrust is always in local coords!
    public void OnThrust(InputThrust thrust) {
        if (model != null) {
            // moveStatus is 2 on the boost branch, otherwise the thrust length signed by z and
            // clamped to -1..1; e.g. (0.3,0,-0.4) gives -0.5, and a pure strafe (1,0,0) gives 1
            // because Mathf.Sign(0) is 1.
            float moveStatus = 0f;
            float thrustForce = model.maxThrust;

            // OFF and ENDED also enter this branch: the thrust comes back from
            // CalculateBoostedThrustState without the full-forward rewrite and no boost is
            // drained, but moveStatus still becomes 2.
            if(boostState != InputState.NONE &&
                thrust.z > view.boostThreshold &&
                model.canBoost) {

                thrust = CalculateBoostedThrustState(boostState, thrust, lastThrust);

                moveStatus = 2f;
                if (boostState == InputState.ON || boostState == InputState.STARTED) {
                    // Passes the step time so the model drains boost in proportion to dT; the view
                    // then uses boostThrust instead of maxThrust.
                    model.Boost(thrust.dT); // boost magnitude handled by the model
                    thrustForce = model.boostThrust;

                    // NOTE: we still cannot emit FMOD events from constructors :(
                    if (boostState == InputState.STARTED) {
                        OnStartBoost();
                    }
                } else if(model.boost) {

                }
            } else {
                moveStatus = Mathf.Clamp(new Vector3(thrust.x, thrust.y, thrust.z).magnitude * Mathf.Sign(thrust.z), -1f, 1f);
            }

            // The view gets the thrust and its force, listeners get only the direction vector, and
            // lastThrust keeps the rewritten value for the next batch.
            view.OnThrust(thrust, thrustForce, moveStatus);
            onThrust.Dispatch(new Vector3(thrust.x, thrust.y, thrust.z));
            lastThrust = thrust;
        }
    }

    /// <summary>
    /// Picks the chassis axis most aligned with the ship's up (or with its right when hardDir is
    /// set), ignoring sign, and writes a roll into rotate that turns the ship toward it. Ties fall
    /// to the later branch, e.g. equal up and right scores pick X or Z. With hardDir set, the
    /// chosen axis is flipped so it lies on the side of the ship's right given by hardDir's sign.
    /// Returns that target axis.
    /// </summary>
    private Vector3 Autolevel(ref InputRotate rotate, int hardDir = 0) {
        // for now we're just going to check world up for turrets
        Vector3 worldUp = (hardDir == 0) ? transform.up : transform.right;

        float tUp = Mathf.Abs(Vector3.Dot(worldUp, chassisModel.axisY));
        float tRight = Mathf.Abs(Vector3.Dot(worldUp, chassisModel.axisX));
        float tFwd = Mathf.Abs(Vector3.Dot(worldUp, chassisModel.axisZ));

        Vector3 targetUp;

        if (tUp > tRight) {
            if(tUp > tFwd) {
                targetUp = chassisModel.axisY;
            } else {
                targetUp = chassisModel.axisZ;
            }
        } else {
            if(tRight > tFwd) {
                targetUp = chassisModel.axisX;
            } else {
                targetUp = chassisModel.axisZ;
            }
        }

        if(hardDir != 0 && Mathf.Sign(Vector3.Dot(targetUp, worldUp)) != Mathf.Sign(hardDir)) {
            targetUp *= -1;
        }

        //ROLL
        Vector3 newUp = Vector3.Cross(targetUp, Vector3.Cross(transform.right, targetUp));
        // Debug lines only show in the editor; the snap case keeps its red line for one second.
        Debug.DrawLine(transform.position + transform.forward*3,
            transform.position + (transform.forward * 3) + (newUp * 3), Color.green);

        if(hardDir == 0) {
            Debug.DrawLine(transform.position + transform.forward * 3,
                transform.position + (transform.forward * 3) + (targetUp * 3), Color.red);
        } else {
            Debug.DrawLine(transform.position + transform.forward * 3,
                transform.position + (transform.forward * 3) + (targetUp * 3), Color.red, 1f);
        }

        // Angle about local Z from local right to newUp, in 0..360; the wrap below maps it to
        // -180..180 so roll takes the short way.
        float zRot = Quaternion.FromToRotation(Vector3.right, transform.InverseTransformDirection(newUp)).eulerAngles.z;

        if(zRot > 180)
        {
            zRot -= 360f;
        }
        // Cubic-plus-linear roll curve normalised so 45 degrees gives exactly 1: (9^3 + 450) /
        // 1179 = 1. At 10 degrees it gives (8 + 100) / 1179, about 0.09, and beyond 45 degrees it
        // exceeds 1.
        rotate.roll = (Mathf.Pow(zRot / 5f, 3f) + 10f * zRot) / 1179f;

        return targetUp;
    }

    /// <summary>
    /// Order matters: snap roll first clears manual roll, autolevel then decides whether to write
    /// its own roll, and VR scaling last picks rates from whether autolevel ran.
    /// </summary>
    public void OnRotate(InputRotate rotate) {
        if (model != null) {
            Vector3 maxValue = Vector3.one * model.maxRotRate;
            Vector3 slewValue = Vector3.one * model.rotSlew;

            bool isVR = (playerID != PlayerID.AI && playerID != PlayerID.NONE && _vrMgr.vrActive);

            // NOTE:  Applies to human players only for now.  AI can accomplish finer rolls (hopefully) with the plain Z Input (definitely top-speed)
            bool alVal = autolevel;
            bool snap = snapRoll;

            if(snap) {  // NOTE: drowns out all roll input
                rotate.roll = 0;

                // determine where snap-points are

                if(!view.snapping) {
                    // should prevent useless snaps when not inputting (if you're actively doing something away from/or that conflicts with a snap point)
                    int snapDir = 0;
                    // Only the press that starts this batch picks a direction, so holding a roll
                    // button does not chain snaps; right roll snaps with -1, left roll with 1.
                    if(rotate.rrState == InputState.STARTED) {
                        snapDir = -1;
                    } else if(rotate.rlState == InputState.STARTED) {
                        snapDir = 1;
                    }

                    if(snapDir != 0) {
                        // Autolevel is used here only for its returned axis; the roll it writes is
                        // cleared again because the view performs the snap.
                        Vector3 snapPoint = Autolevel(ref rotate, snapDir);
                        view.Snap(snapPoint, snapRollTime);
                        rotate.roll = 0;
                    }
                }
            }

            // Autolevel runs when enabled and either snap is off and there is no manual roll, or
            // snap is on and the view is not snapping.
            bool tryAutolevel = (alVal && ((!snap && rotate.roll == 0) || (snap && !view.snapping)));

            if(tryAutolevel) {
                Autolevel(ref rotate);
            } 

            // VR multiplies base rates per axis; during autolevel the roll rate and slew come from
            // the base values times the auto factors instead.
            if(isVR) {
                maxValue = Ext_V3.Mul(maxValue, vrRotRateFactors);
                slewValue = Ext_V3.Mul(slewValue, vrRotSlewFactors);

                if (tryAutolevel) {
                    maxValue.z = model.maxRotRate * vrAutoRateFactor;
                    slewValue.z = model.rotSlew * vrAutoSlewFactor;
                }
            }

            view.OnRotate(rotate, maxValue, slewValue);
            // Listeners get the rotation plus the PostRotate callback, which sets absolute euler
            // angles on this transform.
            onRotate.Dispatch(rotate, _postRotate);
            onTorque.Dispatch(new Vector3(rotate.pitch, rotate.yaw, rotate.roll));
        }
    }

    // Callback for singals.
    // NOTE: ModuleEngine currently received callback from chassis mediator only... so it assumes that's who's calling it.  May want to put in a safe check at some point...?
    private void PostRotate(Vector3 adjustedRotation)
    {
        transform.eulerAngles = adjustedRotation;
    }

    // clear boost batch data
    public void OnEndInputs() {
        // Must run after the batch's OnBoost and OnThrust: it saves the state for the next OnBoost
        // check and clears boostState so the next OnThrust skips boosting unless new boost input
        // arrives.
        lastBoost = boostState;
        boostState = InputState.NONE;
    }

    /// <summary>
    /// NONE and OFF pass thrust through. ENDED only turns a held back input (bState ON) into
    /// STARTED, so backward thrust restarts once boost ends. STARTED and ON force thrust straight
    /// forward at 1 with back thrust off; on STARTED, forward or back inputs held in the previous
    /// batch become ENDED.
    /// </summary>
    private InputThrust CalculateBoostedThrustState(InputState boost, InputThrust thrust, InputThrust last) {
        if(boost == InputState.NONE || boost == InputState.OFF) {
            return thrust;
        } else if(boost == InputState.ENDED) {
            if(thrust.bState == InputState.ON) {
                thrust.bState = InputState.STARTED;
            }
            return thrust;
        }

        // else started/on
        thrust.x = 0;
        thrust.y = 0;
        thrust.z = 1;

        thrust.bState = InputState.OFF;

        if(boost == InputState.STARTED) {
            if(last.fState == InputState.ON || last.fState == InputState.STARTED) {
                thrust.fState = InputState.ENDED;
            }
        }
        thrust.bState = InputState.OFF;
        if(boost == InputState.STARTED) {
            if(last.bState == InputState.ON || last.bState == InputState.STARTED) {
                thrust.bState = InputState.ENDED;
            }
        }

        return thrust;
    }
    #endregion

    #region Model Handling
    /// <summary>
    /// Overheat notifies the view and listeners and always ends the boost, whichever state the heat
    /// reached.
    /// </summary>
    void OnOverheat(bool overheat)
    {
        // view
        view.OnOverheat(overheat);

        // api
        onOverheat.Dispatch(overheat);

        OnEndBoost();
    }

    void OnUpdateHeat(FloatEvent h)
    {
        onUpdateHeat.Dispatch(h);
    }

    void OnStartBoost() {
        onBoost.Dispatch(true);
        view.OnBoost(true);
        // isBoosting is what OnCollide checks, together with model.boost, before dealing ram
        // damage.
        model.isBoosting = true;
    }
    void OnEndBoost() {
        onBoost.Dispatch(false);
        view.OnBoost(false);
        model.isBoosting = false;
    }
    #endregion

    #region Lifecycle
    void Start()
    {
        // Registers for model heat events once Start runs; OnOverheat and OnUpdateHeat then relay
        // them.
        model.onOverheat.AddListener(OnOverheat);
        model.onUpdateHeat.AddListener(OnUpdateHeat);
    }

    void Update()
    {
        // The model is ticked with frame time only while it reports boost.
        if(model.boost) {
            model.Update(time.deltaTime);
        }
    }

    void FixedUpdate()
    {
        // While paused (input unsubscribed), the view and rotate listeners still receive a zero
        // thrust and zero rotation step each physics tick, with the fixed step time.
        if (model.paused)
        {
            InputThrust temp = new InputThrust();
            InputRotate temp2 = new InputRotate();
            temp.dT = temp2.dT = time.fixedDeltaTime;

            temp.x = temp.y = temp.z = temp2.pitch = temp2.yaw = temp2.roll = 0;

            view.OnThrust(temp, model.maxThrust, 0);
            view.OnRotate(temp2, model.maxRotRate, model.rotSlew);

            onRotate.Dispatch(temp2, new PostRotateCallback(PostRotate));
        }
    }

    protected override void OnCollide(Collision c) {
        base.OnCollide(c);

        // ram damage
        if (model.boost && model.isBoosting) {
            float terminalVelocity = chassis.GetTerminalVelocity(model.boostThrust);
            // Closing speed along the first contact normal as a fraction of terminal velocity at
            // boost thrust, e.g. 30 over 60 gives 0.5, which is then compared with the view's
            // threshold.
            float rammingVelocity = (Vector3.Dot(c.relativeVelocity, c.contacts[0].normal) / terminalVelocity);

            // ram anything toward which we're boosting
            if (rammingVelocity > view.ramVelDmgThreshold) {
                IDamageable iD = ((GameObject)c.collider.gameObject).GetInterfaceInParent<IDamageable>();

                if (iD != null) {
                    // This mediator is passed as the damager, so the damage taken is its damage
                    // property, boostDamage while boosting.
                    iD.Damage(this, 1, c.contacts[0].point, c.collider);

                    view.OnRam(c.contacts[0].point);
                }

                // The push along the ship's forward applies to any hit rigidbody, even one with no
                // IDamageable.
                if (c.rigidbody) {
                    c.rigidbody.AddForce(model.boostThrust * transform.forward * view.ramForceFactor);
                }

                // Camera shake from ram, if shaking enabled
                ShakeEvent se = new ShakeEvent();
                // Every ram above the threshold sends the same fixed camera shake.
                se.amp = 2f;
                se.dur = 0.2f;
                onRam.Dispatch(se);
            }
        }
    }
    #endregion

    #region Module_Mediator
    /// <summary>
    /// Listeners are added before base subscription, and the model is unpaused last so FixedUpdate
    /// stops feeding zero input.
    /// </summary>
    protected override void SubscribeTo(IInputReader ir)
    {
        ir.onRotate.AddListener(OnRotate);
        ir.onThrust.AddListener(OnThrust);
        ir.onBoost.AddListener(OnBoost);
        ir.onEndInputs.AddListener(OnEndInputs);

        base.SubscribeTo(ir);

        model.paused = false;
    }
    protected override void UnsubscribeTo(IInputReader ir)
    {
        ir.onRotate.RemoveListener(OnRotate);
        ir.onThrust.RemoveListener(OnThrust);
        ir.onBoost.RemoveListener(OnBoost);
        ir.onEndInputs.RemoveListener(OnEndInputs);

        base.UnsubscribeTo(ir);

        // Pausing makes FixedUpdate send zero thrust and rotation while no input reader is
        // attached.
        model.paused = true;
    }
    #endregion
}
