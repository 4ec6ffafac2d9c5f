// Stand-in for UnityEngine's coroutine and yield types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        internal void Finish() { progress = 1f; isDone = true; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int yieldFrame, yieldPhase;
        internal bool done;
    }

    static class Coroutines
    {
        internal const int Fixed = 1, Update = 2, EndOfFrame = 3;
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, root = routine, method = method };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var c in running.ToArray())
                if (ReferenceEquals(c.owner, owner) && match(c)) { c.done = true; running.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            c.wait = null;
            while (!c.done)
            {
                if (c.stack.Count == 0) { End(c); return; }
                var e = c.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); End(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = e.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.yieldFrame = Time.frameCount;
                c.yieldPhase = PlayerLoop.phase;
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void End(Coroutine c) { c.done = true; running.Remove(c); }

        static bool Ready(Coroutine c, int phase)
        {
            bool later = Time.frameCount > c.yieldFrame;
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return phase == EndOfFrame && (later || c.yieldPhase < EndOfFrame);
                case WaitForFixedUpdate _: return phase == Fixed && later;
                case WaitForSeconds _: return phase == Update && later && Time.time >= c.resumeAt;
                case Coroutine other: return phase == Update && other.done;
                case AsyncOperation op: return phase == Update && op.isDone;
                default: return phase == Update && later;
            }
        }

        internal static void Run(int phase)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { End(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }
    }
}
