// Stand-in for UnityEngine: the player loop (frames, lifecycle calls, destroys) that the host and tests drive
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static bool buildingTemplate, inFixed;
        static float fixedAccum;
        public static bool quitRequested;

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Step()
        {
            Time.Advance();
            Input.NewFrame();
            SceneManager.StepAsync();
            RunStarts();
            fixedAccum += Time.deltaTime;
            // Runs at most eight fixed steps per frame, and any time still above one step
            // afterwards is dropped; Unity instead bounds catch-up through Time.maximumDeltaTime.
            for (int n = 0; fixedAccum >= Time.fixedDeltaTime - 1e-6f && n < 8; n++)
            {
                fixedAccum -= Time.fixedDeltaTime;
                inFixed = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Coroutines.fixedCount++;
                try
                {
                    CallAll("FixedUpdate");
                    Physics.StepFrame();
                    Coroutines.Resume(Coroutines.Fixed);
                }
                finally { inFixed = false; }
            }
            if (fixedAccum > Time.fixedDeltaTime) fixedAccum = 0f;
            RunStarts();
            CallAll("Update");
            Coroutines.Resume(Coroutines.Frame);
            CallAll("LateUpdate");
            Coroutines.eofCount++;
            Coroutines.Resume(Coroutines.EndOfFrame);
            ProcessDestroys();
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transformValue.parentValue == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            Coroutines.Clear();
            Resources.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            fixedAccum = 0f;
            buildingTemplate = inFixed = quitRequested = false;
            Application.quitSent = false;
        }

        // Start for each enabled component that has not started; again for the ones those Starts create
        static void RunStarts()
        {
            for (bool any = true; any && pendingStart.Count > 0;)
            {
                any = false;
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var mb in batch)
                {
                    if (mb.destroyed || mb.started) continue;
                    if (!mb.enabledState) { pendingStart.Add(mb); continue; }
                    mb.started = any = true;
                    if (Messages.Call(mb, "Start", null) is System.Collections.IEnumerator e) mb.StartCoroutine(e);
                }
            }
        }

        static void CallAll(string method)
        {
            behaviours.RemoveAll(mb => mb.destroyed);
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.enabledState) Messages.Call(mb, method, null);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && !c.gameObject.isTemplate)
            {
                behaviours.Add(mb);
                Refresh(mb);
            }
        }

        internal static void Refresh(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || mb.destroyed || mb.gameObjectValue == null || mb.gameObjectValue.isTemplate) return;
            var go = mb.gameObjectValue;
            if (!mb.awoken && go.activeInHierarchy)
            {
                mb.awoken = true;
                Messages.Call(mb, "Awake", null);
                if (mb.destroyed) return;
            }
            bool should = mb.enabled && go.activeInHierarchy && !go.destroyed;
            if (should && !mb.enabledState)
            {
                mb.enabledState = true;
                if (!mb.started && !mb.startQueued) { mb.startQueued = true; pendingStart.Add(mb); }
                Messages.Call(mb, "OnEnable", null);
            }
            else if (!should && mb.enabledState)
            {
                mb.enabledState = false;
                Messages.Call(mb, "OnDisable", null);
                if (!go.activeInHierarchy) Coroutines.StopAll(mb);
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (go.isTemplate || go.destroyed) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) Refresh(mb);
            foreach (var ch in go.transformValue.children.ToArray()) RefreshTree(ch.gameObject);
        }

        internal static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var ch in go.transformValue.children) Subtree(ch.gameObject, into);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, t <= 0f ? float.NegativeInfinity : Time.time + t));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && destroyQueue.Count > 0; guard++)
            {
                var due = destroyQueue.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) break;
                destroyQueue.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due) DestroyNow(p.Key);
            }
            objects.RemoveAll(go => go.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed || obj.destroyQueued) return;
            // A Transform destroys its whole GameObject here, whereas Unity refuses to destroy a
            // Transform and logs an error.
            if (obj is GameObject go) DestroyObject(go);
            else if (obj is Transform t) { if (t.gameObject != null) DestroyObject(t.gameObject); }
            else if (obj is Component c) DestroyComponent(c);
            else obj.destroyed = true;
        }

        static void DestroyObject(GameObject go)
        {
            var tree = new List<GameObject>();
            Subtree(go, tree);
            foreach (var g in tree) g.destroyQueued = true;
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.enabledState)
                    {
                        mb.enabledState = false;
                        Messages.Call(mb, "OnDisable", null);
                    }
            foreach (var g in tree)
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy", null);
            foreach (var g in tree)
            {
                foreach (var c in g.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) Forget(mb);
                }
                g.destroyed = true;
            }
            go.transformValue.parentValue?.children.Remove(go.transformValue);
        }

        static void DestroyComponent(Component c)
        {
            c.destroyQueued = true;
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledState)
                {
                    mb.enabledState = false;
                    Messages.Call(mb, "OnDisable", null);
                }
                if (mb.awoken) Messages.Call(mb, "OnDestroy", null);
                Forget(mb);
            }
            c.destroyed = true;
            c.gameObjectValue?.components.Remove(c);
        }

        static void Forget(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
        }

        internal static void QuitAll()
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.gameObjectValue.isTemplate) Messages.Call(mb, "OnApplicationQuit", null);
        }

        internal static List<Object> FindObjects(Type type, bool first)
        {
            var result = new List<Object>();
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { result.Add(go); if (first) break; continue; }
                foreach (var c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c)) { result.Add(c); if (first) return result; }
            }
            return result;
        }

        internal static int RootIndex(Transform t)
        {
            int i = 0;
            foreach (var go in objects)
            {
                if (go.transformValue == t) return i;
                if (!go.destroyed && go.transformValue.parentValue == null) i++;
            }
            return -1;
        }

        internal static void UnloadScene(bool keepDontDestroy)
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transformValue.parentValue == null && !(keepDontDestroy && go.dontDestroy)) DestroyNow(go);
        }
    }
}
