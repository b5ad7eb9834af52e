// Stand-in for UnityEngine: coroutines and yield instructions
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int phase, stamp;
        internal float until;
        internal object waitOn;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>
    /// Unity's AsyncOperation exposes isDone, progress and a completed event, while this stub keeps
    /// only an internal done flag.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
    }

    internal static class Coroutines
    {
        internal const int Frame = 0, Fixed = 1, EndOfFrame = 2;
        static readonly List<Coroutine> all = new List<Coroutine>();
        internal static int fixedCount, eofCount;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.gameObject.activeInHierarchy || owner.gameObject.isTemplate)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            all.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                co.phase = Frame;
                co.stamp = Time.frameCount;
                co.until = float.NegativeInfinity;
                co.waitOn = null;
                switch (y)
                {
                    case WaitForSeconds w: co.until = Time.time + w.seconds; return;
                    case WaitForFixedUpdate _: co.phase = Fixed; co.stamp = fixedCount; return;
                    case WaitForEndOfFrame _: co.phase = EndOfFrame; co.stamp = eofCount; return;
                    case Coroutine c: co.waitOn = c; return;
                    case AsyncOperation a: co.waitOn = a; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: return;
                }
            }
        }

        static bool Ready(Coroutine co, int phase)
        {
            if (co.phase != phase) return false;
            if (phase == Fixed) return co.stamp < fixedCount;
            if (phase == EndOfFrame) return co.stamp < eofCount;
            if (co.stamp >= Time.frameCount || Time.time < co.until) return false;
            switch (co.waitOn)
            {
                case Coroutine c: return c.done;
                case AsyncOperation a: return a.done;
            }
            return true;
        }

        internal static void Resume(int phase)
        {
            foreach (var co in all.ToArray())
            {
                if (co.done) continue;
                if (co.owner.destroyed) { Finish(co); continue; }
                if (Ready(co, phase)) Advance(co);
            }
            all.RemoveAll(c => c.done);
        }

        static void Finish(Coroutine co) { co.done = true; }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine which)
        {
            foreach (var co in all)
                if (co.owner == owner && (routine != null && co.root == routine || which != null && co == which)) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in all) if (co.owner == owner) Finish(co);
        }

        internal static void Clear()
        {
            foreach (var co in all) co.done = true;
            all.Clear();
            fixedCount = eofCount = 0;
        }
    }
}
