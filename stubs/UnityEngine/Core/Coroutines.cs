// Unity engine stand-in: coroutines, yield instructions and Invoke timers, resumed by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// Anything a coroutine can wait on until it is done (WWW, AsyncOperation).
    internal interface IAwaitable
    {
        bool IsDoneForCoroutine { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool finished;
        internal Scheduler.Phase phase;
        internal int resumeFrame;
        internal float resumeTime;
        internal object waitingOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    internal static class Scheduler
    {
        internal enum Phase { AfterUpdate, EndOfFrame, AfterFixed }

        private class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public bool cancelled;
        }

        private static List<Coroutine> running = new List<Coroutine>();
        private static List<InvokeEntry> invokes = new List<InvokeEntry>();

        internal static void Reset() {
            running = new List<Coroutine>();
            invokes = new List<InvokeEntry>();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine) {
            if (routine == null) return null;
            var co = new Coroutine(owner, routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void Stop(Coroutine co) { if (co != null) co.finished = true; }

        internal static void StopAll(MonoBehaviour owner) {
            foreach (Coroutine co in running) if (ReferenceEquals(co.owner, owner)) co.finished = true;
        }

        /// Runs the coroutine until its next yield that waits.
        private static void Step(Coroutine co) {
            while (!co.finished) {
                if (co.stack.Count == 0) { co.finished = true; return; }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try {
                    moved = top.MoveNext();
                } catch (Exception e) {
                    Debug.LogException(e);
                    co.finished = true;
                    return;
                }
                if (!moved) { co.stack.Pop(); continue; }
                object y = top.Current;
                co.waitingOn = null;
                co.phase = Phase.AfterUpdate;
                co.resumeFrame = Time.frameCount + 1;
                co.resumeTime = 0f;
                if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
                if (y is WaitForSeconds) {
                    co.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
                } else if (y is WaitForEndOfFrame) {
                    co.phase = Phase.EndOfFrame;
                    co.resumeFrame = Time.frameCount;
                } else if (y is WaitForFixedUpdate) {
                    co.phase = Phase.AfterFixed;
                    co.resumeFrame = Time.frameCount;
                } else if (y is Coroutine || y is IAwaitable) {
                    co.waitingOn = y;
                    co.resumeFrame = Time.frameCount;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co, Phase phase) {
            if (co.phase != phase || Time.frameCount < co.resumeFrame) return false;
            if (co.resumeTime > 0f && Time.time < co.resumeTime) return false;
            if (co.waitingOn is Coroutine) return ((Coroutine)co.waitingOn).finished;
            if (co.waitingOn is IAwaitable) return ((IAwaitable)co.waitingOn).IsDoneForCoroutine;
            return true;
        }

        internal static void RunPhase(Phase phase) {
            // A coroutine that waits on another one finishing in this pass resumes in the same pass.
            bool any = true;
            int rounds = 0;
            while (any && rounds++ < 20) {
                any = false;
                foreach (Coroutine co in running.ToArray()) {
                    if (co.finished) continue;
                    if (co.owner == null) { co.finished = true; continue; }
                    if (!Ready(co, phase)) continue;
                    Step(co);
                    any |= co.finished;
                }
            }
            running.RemoveAll(c => c.finished);
            if (phase == Phase.AfterUpdate) RunInvokes();
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method) {
            foreach (InvokeEntry e in invokes) {
                if (ReferenceEquals(e.owner, owner) && e.method == method) e.cancelled = true;
            }
        }

        private static void RunInvokes() {
            foreach (InvokeEntry e in invokes.ToArray()) {
                if (e.cancelled) continue;
                if (e.owner == null) { e.cancelled = true; continue; }
                if (Time.time < e.time) continue;
                e.cancelled = true;
                Lifecycle.Call(e.owner, e.method, null);
            }
            invokes.RemoveAll(e => e.cancelled);
        }
    }
}
