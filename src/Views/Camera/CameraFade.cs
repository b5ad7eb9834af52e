/*
 * Base for camera fade effects. Each instance joins a shared static list when initialised, and
 * callers hand it a FadeStage together with a completion callback. Fade picks a mode from the
 * start and end colours and seeds the subclass's fade and col values. A never-ending coroutine
 * then advances t each frame, interpolates toward the end, clamps at the stage time, and calls the
 * callback one frame after finishing. Subclasses store fade and col, name their layer, and decide
 * whether a stage applies to them. Stages that don't apply still run their timer and report
 * completion.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using System.Collections.Generic;

public abstract class CameraFade : View, IForceInit {
    /// <summary>
    /// Modes as chosen in Fade: BB interpolates fade between two black alphas; BC lerps col from
    /// clear to the end colour; CB lerps col from the start colour to clear; CC lerps col from
    /// start to end.
    /// </summary>
    protected enum FadeMode { CC, BC, CB, BB }
    protected abstract float fade { get; set; }
    protected abstract Color col { get; set; }
    public abstract string layer { get; }

    private bool _isFading;
    private bool _isPaused;
    private bool _wasActive;
    private bool _realtime;
    private System.Action<CameraFade> _onStageEnd;

    /// <summary>
    /// Registry shared by every fade and exposed read-only through all. ForceInit adds to it and
    /// PreDestroy removes from it.
    /// </summary>
    private static List<CameraFade> _all = new List<CameraFade>();
    public static System.Collections.ObjectModel.ReadOnlyCollection<CameraFade> all {
        get { return _all.AsReadOnly(); }
    }

    protected abstract void Init();
    [Inject]
    public ITime time { get; set; }
    protected FadeStage stage { get; private set; }
    protected float t { get; private set; }
    protected FadeMode mode { get; private set; }

    float sBlack;
    float eBlack;

    bool _isEnabled;
    void OnEnable() {
        _isEnabled = true;
    }

    void OnDisable() {
        _isEnabled = false;
    }

    protected override void PreDestroy() {
        base.PreDestroy();
        if (_all.Contains(this)) {
            _all.Remove(this);
        }
    }

    protected override void Start() {
        base.Start();
        ForceInit();
    }

    public void ForceInit() {
        if(!_all.Contains(this)) {
            _all.Add(this);
        }
        Coroutiner.StartCoroutine(Tick());
        Init();
    }

    protected virtual bool ShouldFade(FadeStage fs) { return false; }
    public void Fade(FadeStage fs, System.Action<CameraFade> onStageEnd, bool realtime) {
        // A paused stage still counts time and ends with the callback, but it leaves fade and col
        // untouched.
        _isPaused = fs.pause || !ShouldFade(fs);
        stage = fs;
        t = 0;
        _realtime = realtime;
        _onStageEnd = onStageEnd;
        _isFading = true;
        
        // Setting enabled raises OnEnable, so _isEnabled is true before the negative-time check
        // below.
        enabled = true;
        if(!_isPaused) {
            // Example: start (0,0,0,1) to end (1,0,0,1) gives BC. Starting from Color.clear gives
            // CC for any non-black end, because a zero alpha blocks both BC and CB.
            if (IsBlack(fs.start) && IsBlack(fs.end)) {
                mode = FadeMode.BB;
            } else if (IsBlack(fs.start) && fs.start.a != 0 && fs.end.a != 0) {
                mode = FadeMode.BC;
            } else if (IsBlack(fs.end) && fs.start.a != 0 && fs.end.a != 0) {
                mode = FadeMode.CB;
            } else {
                mode = FadeMode.CC;
            }

            switch (mode) {
                case FadeMode.BC:
                    fade = 1f;
                    col = Color.clear;
                    break;
                case FadeMode.CB:
                    fade = 1f;
                    col = stage.start;
                    break;
                case FadeMode.CC:
                    fade = 0;
                    col = stage.start;
                    break;
                case FadeMode.BB:
                    fade = sBlack;
                    col = Color.clear;
                    sBlack = fs.start.a;
                    eBlack = fs.end.a;
                    break;
            }
        }
        // A negative stage time applies the end state at once and calls back immediately.
        if(fs.time < 0) {
            if (_isEnabled && !_isPaused) {
                DoFade(true);
            }
            _onStageEnd(this);
        }
    }

    bool IsBlack(Color col) {
        return col.b == 0 && col.g == 0 && col.r == 0;
    }

    IEnumerator Tick() {
        while (true) {
            if(_isFading) {
                if (_isEnabled && !_isPaused) {
                    DoFade();
                }
                // Time advances even while paused, so paused fades finish alongside active ones.
                // _realtime selects uDeltaTime instead of deltaTime.
                t += _realtime ? time.uDeltaTime : time.deltaTime;
                // Clamping t and forcing frac to 1 lands exactly on the end values despite frame
                // overshoot.
                if (t > stage.time) {
                    t = stage.time;
                    if (_isEnabled && !_isPaused) {
                        DoFade(true);
                    }
                    _isPaused = false;
                    _isFading = false;
                }
                _wasActive = true;
            } else if (_wasActive) {
                _wasActive = false;
                // A fade left fully clear disables the component, which also clears _isEnabled
                // through OnDisable.
                if(fade == 0 && col.a == 0) {
                    enabled = false;
                }
                _onStageEnd(this);
            }
            yield return null;
        }
    }

    void DoFade(bool forceEnd = false) {
        // While the component is disabled, fade and col keep their last values.
        if (!_isEnabled) {
            return;
        }
        // Example: t of 0.5 in a 2-second stage gives frac 0.25; forceEnd uses 1.
        var frac = forceEnd ? 1f : t / stage.time;
        switch (mode) {
            case FadeMode.BC:
                col = Color.Lerp(Color.clear, stage.end, frac);
                break;
            case FadeMode.CB:
                col = Color.Lerp(stage.start, Color.clear, frac);
                break;
            case FadeMode.CC:
                col = Color.Lerp(stage.start, stage.end, frac);
                break;
            case FadeMode.BB:
                fade = Mathf.Lerp(sBlack, eBlack, frac);
                break;
        }
    }
}
