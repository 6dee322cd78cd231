// Stand-in for Unity's UnityEngine: MonoBehaviour (messages found by reflection) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started, live, dying;

        internal void Activate()
        {
            if (!awakened)
            {
                awakened = true;
                EngineHost.Send(this, "Awake");
            }
            Refresh();
        }

        // `live`: OnEnable was delivered without OnDisable since; Start and Update go to live behaviours only.
        internal void Refresh()
        {
            bool shouldLive = awakened && !dying && !destroyed && enabled && gameObject.activeInHierarchy;
            if (shouldLive == live) return;
            live = shouldLive;
            EngineHost.Send(this, shouldLive ? "OnEnable" : "OnDisable");
        }

        // Runs the routine to its first yield at once; an inactive object can't start one (null).
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            EngineHost.coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine coroutine in EngineHost.coroutines)
                if (coroutine.routine == routine) coroutine.done = true;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine coroutine in EngineHost.coroutines)
                if (coroutine.owner == this) coroutine.done = true;
        }
    }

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

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 before the scene is built and 1 after, unlike Unity, where progress moves through
        /// values in between while the load runs.
        /// </summary>
        public float progress { get { return isDone ? 1 : 0; } }
    }

    // The routine waits while keepWaiting is true (WWW is one).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    // A running routine: a stack of IEnumerators (a yielded IEnumerator runs nested) and what it waits for.
    // A routine that waits for another goes on as soon as that one ends.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        double _resumeAt;
        int _yieldFrame, _endFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            _stack.Push(routine);
        }

        internal bool Ready()
        {
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                done = true;
                return false;
            }
            if (wait is WaitForEndOfFrame) return Time.frameCount >= _endFrame;
            if (_yieldFrame >= Time.frameCount) return false;
            if (wait is WaitForSeconds) return Time.exactTime >= _resumeAt - 1e-6;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            return true;
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    EngineHost.Report(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count > 0) continue;
                    done = true;
                    foreach (Coroutine waiting in EngineHost.coroutines.ToArray())
                        if (waiting.wait == this && !waiting.done) waiting.Step();
                    return;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                wait = top.Current;
                _yieldFrame = Time.frameCount;
                if (wait is WaitForSeconds) _resumeAt = Time.exactTime + ((WaitForSeconds)wait).seconds;
                if (wait is WaitForEndOfFrame) _endFrame = EngineHost.phase == 1 ? Time.frameCount : Time.frameCount + 1;
                return;
            }
        }
    }
}
