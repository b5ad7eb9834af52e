// Stand-in for UnityEngine.SceneManagement: scenes load as empty scenes
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "Main", buildIndex = 0 };
        static AsyncOperation pending;
        static Action pendingLoad;

        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Later(() => Load(sceneName, -1, LoadSceneMode.Single)); }
        public static void LoadScene(int sceneBuildIndex) { Later(() => Load("Scene" + sceneBuildIndex, sceneBuildIndex, LoadSceneMode.Single)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Later(() => Load(sceneName, -1, mode)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Later(() => Load("Scene" + sceneBuildIndex, sceneBuildIndex, mode)); }

        // a load happens at the start of the next frame
        static AsyncOperation Later(Action load)
        {
            StepAsync();
            pending = new AsyncOperation();
            pendingLoad = load;
            return pending;
        }

        internal static void StepAsync()
        {
            if (pending == null) return;
            var op = pending; var load = pendingLoad;
            pending = null; pendingLoad = null;
            load();
            op.done = true;
        }

        static void Load(string name, int index, LoadSceneMode mode)
        {
            // An additive load changes nothing in this stub, and a single load only empties the
            // scene and renames the active one; Unity loads the named scene's content in both
            // modes.
            if (mode == LoadSceneMode.Additive) return;
            var old = active;
            Engine.UnloadScene(true);
            active = new Scene { name = name, buildIndex = index };
            sceneUnloaded?.Invoke(old);
        }

        internal static void Reset()
        {
            pending = null; pendingLoad = null;
            sceneUnloaded = null;
            active = new Scene { name = "Main", buildIndex = 0 };
        }
    }
}
