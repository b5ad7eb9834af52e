/*
 * Sets up the comfort-calibrator scene. Awake stores itself as the static instance, creates a
 * Rewired input manager if none is found, creates an event system, builds the Strange context,
 * then instantiates the app view under itself and warms up shaders. Start sets the cursor state
 * from the inspector flag.
 */
using UnityEngine;
using strange.extensions.context.impl;

namespace TELDANEX.ComfortCalibrator
{
    public class ComfortCalibratorBootstrap : ContextView
    {
        #region Vars
        private static ComfortCalibratorBootstrap instance;

        [SerializeField]
        private bool _startupDiagnostics;
        [SerializeField]
        private bool _lockCursor = true;
        [SerializeField]
        private bool _devMenu = true;
        #endregion

        #region Properties
        /// <summary>
        /// Returns false until some bootstrap's Awake has set the instance.
        /// </summary>
        public static bool startupDiagnostics
        {
            get
            {
                if (instance != null)
                {
                    return instance._startupDiagnostics;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        // Use this for initialization
        void Awake()
        {
            instance = this;

            // Set up Rewired input!!
            if (GameObject.Find("RewiredInputManager") == null)
            {
                GameObject go = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("RewiredInputManager"));
            }
            GameObject go2 = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("EventSystem"));

            context = new ComfortCalibratorContext(this);

            GameObject app = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("AppView"));
            app.transform.SetParent(this.transform);

            Shader.WarmupAllShaders();
        }

        private void Start()
        {
            // The cursor is made active only when locking is off, so with the default of true it
            // stays inactive.
            CursorManager.SetActive(!_lockCursor);
        }
    }
}
