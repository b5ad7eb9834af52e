/*
 * Immutable description of one fade stage: start and end colours, duration, four camera flags, and
 * whether it is a pause or a callback-only stage.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using System;

[Serializable]
public struct FadeStage {
	/// <summary>
	/// Alpha-only form: s and e become black at those alphas, so (0, 1, t) fades from transparent
	/// to opaque black.
	/// </summary>
	public FadeStage(float s, float e, float t, bool render = true, bool audio = false, bool block = false, bool final = false)
        : this()
	{
        start = new Color(0, 0, 0, s);
        end = new Color(0, 0, 0, e);
        
        time = t;
		camWorld = render;
        camGui = audio;
        camMap = block;
        camTop = final;
	}

    /// <summary>
    /// Each constructor chains to this(), so the struct is fully assigned before its private
    /// setters run.
    /// </summary>
    public FadeStage(Color start, Color end, float time, bool render = true, bool audio = false, bool block = false, bool final = false)
        : this()
    {
        this.start = start;
        this.end = end;

        this.time = time;
        camWorld = render;
        camGui = audio;
        camMap = block;
        camTop = final;
    }

    /// <summary>
    /// Pause form: both colours stay clear for time t.
    /// </summary>
    public FadeStage(float t, bool world, bool gui, bool map, bool top)
        : this()
    {
        end = Color.clear;
        start = Color.clear;

        time = t;
        camWorld = world;
        camGui = gui;
        camMap = map;
        camTop = top;
        pause = true;
    }

    /// <summary>
    /// Chains to the pause form with time -1, then sets end and clears pause.
    /// </summary>
    public FadeStage(Color color, bool render, bool audio, bool block, bool final)
        : this(-1, render, audio, block, final)
    {
        end = color;
        pause = false;
    }

    /// <summary>
    /// Callback-only stage; FadeSceneCmd runs its action instead of fading.
    /// </summary>
    public FadeStage(Action action)
        : this()
    {
        callback = action;
    }

    public Color start { get; private set; }
	public Color end { get; private set; }
	public float time { get; private set; }

    public bool camWorld { get; private set; }
    public bool camGui { get; private set; }
    public bool camMap { get; private set; }
    public bool camTop { get; private set; }

    public bool pause { get; private set; }
    public Action callback { get; private set; }
}
