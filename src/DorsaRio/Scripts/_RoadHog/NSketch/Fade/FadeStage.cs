using UnityEngine;
using strange.extensions.signal.impl;
using System;

[Serializable]
public struct FadeStage {
	public FadeStage(float s, float e, float t, bool world, bool gui, bool map, bool top)
        : this()
	{
        start = new Color(0, 0, 0, s);
        end = new Color(0, 0, 0, e);
        
        time = t;
		camWorld = world;
        camGui = gui;
        camMap = map;
        camTop = top;
	}

    public FadeStage(Color s, Color e, float t, bool world, bool gui, bool map, bool top)
        : this()
    {
        start = s;
        end = e;

        time = t;
        camWorld = world;
        camGui = gui;
        camMap = map;
        camTop = top;
    }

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

    public FadeStage(Color e, bool world, bool gui, bool map, bool top)
        : this(-1, world, gui, map, top)
    {
        end = e;
        pause = false;
    }

    public FadeStage(Action callback)
        : this()
    {
        this.callback = callback;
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
