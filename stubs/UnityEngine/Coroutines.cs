// Stand-in for the Unity engine: coroutines and the things they wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone is always true here unless a subclass overrides it, so a yielded AsyncOperation
        /// resumes on the next frame, while in Unity it waits until the operation really finishes.
        /// </summary>
        public virtual bool isDone => true;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        // Whether what it last yielded lets it go on now (in the coroutine phase, or after LateUpdate).
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            if (endOfFrame) return wait is WaitForEndOfFrame;
            if (wait is WaitForEndOfFrame || waitFrame == Host.frame) return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time >= waitUntil;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case Coroutine other: return other.done;
                default: return true;
            }
        }

        // Runs to the next yield; a yielded IEnumerator runs nested, its caller going on when it ends.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Host.LogException(ex); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = e.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                wait = y;
                waitFrame = Host.frame;
                if (y is WaitForSeconds w) waitUntil = Time.time + w.seconds;
                return;
            }
        }
    }
}
