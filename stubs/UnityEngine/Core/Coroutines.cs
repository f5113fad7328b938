// Stand-in for Unity's coroutines and yield instructions (Unity's engine is not available here):
// each coroutine is a stack of enumerators that the stand-in's frame loop resumes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float waitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < waitUntil) return true;
                waitUntil = -1f;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> completedHandlers;
        public bool isDone { get; private set; }
        /// <summary>
        /// Progress here is 0 until Complete and then 1, while Unity's operations report values in
        /// between as they run.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        /// <summary>
        /// In this stub, a handler added after Complete is only stored and is never called. Unity
        /// calls a handler registered on an already finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed { add { completedHandlers += value; } remove { completedHandlers -= value; } }

        internal void Complete()
        {
            isDone = true;
            completedHandlers?.Invoke(this);
        }
    }

    /// <summary>A running coroutine; yield it to wait until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, FixedUpdate, EndOfFrame, Other }

        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal string methodName;
        internal Wait waiting;
        internal float resumeTime;
        internal object waitingOn;
        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            stack.Push(routine);
            StandIn.Coroutines.Add(this);
        }

        internal void Stop()
        {
            if (Done) return;
            Done = true;
            stack.Clear();
            Owner.coroutines.Remove(this);
            StandIn.Coroutines.Remove(this);
        }

        /// <summary>Whether what the coroutine waits on lets it go on now, at this point of the frame.</summary>
        internal bool Ready(Wait phase)
        {
            switch (waiting)
            {
                case Wait.Seconds: return phase == Wait.Frame && Time.time >= resumeTime;
                case Wait.Other:
                    if (phase != Wait.Frame) return false;
                    if (waitingOn is Coroutine other) return other.Done;
                    if (waitingOn is AsyncOperation operation) return operation.isDone;
                    return true;
                default: return waiting == phase;
            }
        }

        /// <summary>Runs the coroutine up to its next yield.</summary>
        internal void Advance()
        {
            while (!Done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (Done) return; // stopped from inside its own step
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                if (current is WaitForSeconds seconds)
                {
                    waiting = Wait.Seconds;
                    resumeTime = Time.time + seconds.Seconds;
                }
                else if (current is WaitForFixedUpdate) waiting = Wait.FixedUpdate;
                else if (current is WaitForEndOfFrame) waiting = Wait.EndOfFrame;
                else if (current is Coroutine || current is AsyncOperation) waiting = Wait.Other;
                else waiting = Wait.Frame;
                return;
            }
            Stop();
        }
    }
}
