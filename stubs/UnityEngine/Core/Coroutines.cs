// Stand-in for Unity's coroutine scheduler and yield instructions (Unity engine): coroutines run to
// their first yield at once, then resume by what they yield (null, WaitForSeconds,
// WaitForEndOfFrame, WaitForFixedUpdate, another Coroutine, a nested IEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal string InvokeName;
        internal bool Done;
        internal Coroutines.Phase WaitPhase;
        internal float WaitUntil;
        internal bool Realtime;
        internal int ResumeFrame;
        internal object Waiting;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < _until; }
        }
    }

    internal static class Coroutines
    {
        internal enum Phase
        {
            Update,
            Fixed,
            EndOfFrame
        }

        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            _running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, object routine)
        {
            foreach (Coroutine co in _running.ToArray())
                if (co.Owner == owner && (co == routine || co.Routine == routine))
                    Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner, bool invokesToo = false)
        {
            foreach (Coroutine co in _running.ToArray())
                if (ReferenceEquals(co.Owner, owner) && (invokesToo || co.InvokeName == null))
                    Finish(co);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in _running.ToArray())
                if (co.Owner == owner && co.InvokeName != null && (name == null || co.InvokeName == name))
                    Finish(co);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return _running.Exists(co => co.Owner == owner && co.InvokeName == name && !co.Done);
        }

        internal static IEnumerator Invoking(MonoBehaviour owner, string name, float time, float repeatRate)
        {
            Coroutine self = _running[_running.Count - 1];
            self.InvokeName = name;
            yield return new WaitForSeconds(time);
            while (true)
            {
                Messages.Call(owner, name, null);
                if (repeatRate < 0f)
                    yield break;
                yield return new WaitForSeconds(repeatRate);
            }
        }

        internal static void Clear()
        {
            _running.Clear();
        }

        private static void Finish(Coroutine co)
        {
            co.Done = true;
            _running.Remove(co);
        }

        /// <summary>Resumes every coroutine whose wait ends in this phase of the frame.</summary>
        internal static void Resume(Phase phase)
        {
            foreach (Coroutine co in _running.ToArray())
            {
                if (co.Done)
                    continue;
                if (co.Owner.Destroyed || !co.Owner.gameObject.activeInHierarchy)
                {
                    Finish(co);
                    continue;
                }
                if (co.WaitPhase != phase || Time.frameCount < co.ResumeFrame)
                    continue;
                if (co.Waiting is Coroutine other && !other.Done)
                    continue;
                if (co.Waiting is CustomYieldInstruction custom && custom.keepWaiting)
                    continue;
                if (co.WaitUntil > (co.Realtime ? Time.realtimeSinceStartup : Time.time))
                    continue;
                Advance(co);
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish(co);
                    Engine.ReportException(e);
                    return;
                }
                if (co.Done)
                    return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        Finish(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.Stack.Push(nested);
                    continue;
                }
                Wait(co, current);
                return;
            }
        }

        private static void Wait(Coroutine co, object current)
        {
            co.Waiting = current;
            co.WaitUntil = 0f;
            co.Realtime = false;
            co.WaitPhase = Phase.Update;
            co.ResumeFrame = Time.frameCount + 1;
            if (current is WaitForSeconds seconds)
            {
                co.WaitUntil = Time.time + seconds.Seconds;
            }
            else if (current is WaitForFixedUpdate)
            {
                co.WaitPhase = Phase.Fixed;
                co.ResumeFrame = Time.InFixedStep ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (current is WaitForEndOfFrame)
            {
                co.WaitPhase = Phase.EndOfFrame;
                co.ResumeFrame = Time.frameCount;
            }
            else if (current is Coroutine || current is CustomYieldInstruction)
            {
                co.ResumeFrame = Time.frameCount;
            }
        }
    }
}
