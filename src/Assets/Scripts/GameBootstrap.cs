/*
 * Sets up the StrangeIoC context root. Awake records the instance and makes sure an input manager
 * object exists. It then instantiates the EventSystem, creates GameContext, parents the AppView
 * under this object and warms all shaders. Start sets cursor visibility from _lockCursor. The
 * static startupDiagnostics property exposes the inspector flag to other code.
 */
using UnityEngine;
using strange.extensions.context.impl;

public class GameBootstrap : ContextView
{
    static GameBootstrap instance;

    [SerializeField]
    bool _startupDiagnostics = false;

    [SerializeField]
    bool _lockCursor = true;

    [SerializeField]
    bool _devMenu = true;

    void Awake()
    {
        instance = this;

        // The input manager is created only if no object with that name exists yet, but the
        // EventSystem is instantiated on every Awake.
        if (GameObject.Find("RewiredInputManager") == null)
        {
            GameObject.Instantiate(Resources.Load<GameObject>("RewiredInputManager"));
        }
        GameObject.Instantiate(Resources.Load<GameObject>("EventSystem"));

        context = new GameContext(this);

        GameObject view = GameObject.Instantiate(Resources.Load<GameObject>("AppView"));
        view.transform.SetParent(transform);

        Shader.WarmupAllShaders();
    }

    void Start()
    {
        CursorManager.SetActive(!_lockCursor);
    }

    static public bool startupDiagnostics
    {
        get
        {
            if (instance != null)
            {
                return instance._startupDiagnostics;
            }
            // Returns false when no GameBootstrap has run Awake.
            return false;
        }
    }
}
