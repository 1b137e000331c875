// Stand-in for Unity's coroutines and yield instructions: Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public sealed partial class WaitForFixedUpdate : YieldInstruction { }

    public partial class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone => done;
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object wait;
        int frame, tick;
        float until;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            var ph = PlayerLoop.phase;
            switch (wait)
            {
                case WaitForEndOfFrame _: return ph == PlayerLoop.Phase.EndOfFrame && tick < PlayerLoop.tick;
                case WaitForFixedUpdate _: return ph == PlayerLoop.Phase.Fixed && tick < PlayerLoop.tick;
                case WaitForSeconds _: return ph == PlayerLoop.Phase.Update && frame < Time.frameCount && Time.time >= until - 1e-5f;
                case Coroutine c: return ph == PlayerLoop.Phase.Update && c.done;
                case AsyncOperation op: return ph == PlayerLoop.Phase.Update && op.isDone;
                default: return ph == PlayerLoop.Phase.Update && frame < Time.frameCount;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                if (stack.Count == 0 || owner.destroyed) { Stop(); return; }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return; // the routine stopped itself (StopAllCoroutines)
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator inner) { stack.Push(inner); continue; }
                wait = y;
                frame = Time.frameCount;
                tick = PlayerLoop.tick;
                if (y is WaitForSeconds w) until = Time.time + w.seconds;
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
            owner.running.Remove(this);
            foreach (var c in PlayerLoop.routines.ToArray())
                if (!c.done && c.wait == this) c.Step();
        }
    }
}
