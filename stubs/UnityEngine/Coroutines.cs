// Stand-in for the Unity engine (coroutines): Coroutine, YieldInstruction, WaitForSeconds,
// WaitForEndOfFrame, AsyncOperation; the scheduler that runs them on the virtual clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Operations here are finished from the start: isDone is true unless internal code sets it
        /// false, and progress is only 0 or 1, whereas Unity's loads complete over later frames and
        /// report fractional progress meanwhile.
        /// </summary>
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Other, Done }
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal Wait wait;
        internal double until;
        internal int frame;
        internal object waitObject;
        internal Coroutine child;   // started for a yielded IEnumerator
        internal bool done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> _all = new List<Coroutine>();
        static bool _inEndOfFrame;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.gameObject == null || !owner.gameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            _all.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            if (co.done) return;
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); Finish(co); return; }
            if (co.done) return;
            if (!more) { Finish(co); return; }
            SetWait(co, co.routine.Current);
        }

        static void SetWait(Coroutine co, object y)
        {
            co.waitObject = null;
            co.frame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds ws:
                    co.wait = Coroutine.Wait.Seconds;
                    co.until = Time.s_time + ws.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    co.wait = Coroutine.Wait.EndOfFrame;
                    co.frame = _inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                    break;
                case Coroutine other:
                    WaitOn(co, other);
                    break;
                case IEnumerator nested:
                    var child = Start(co.owner, nested);
                    co.child = child;
                    WaitOn(co, child);
                    break;
                case AsyncOperation _:
                case WWW _:
                    co.wait = Coroutine.Wait.Other;
                    co.waitObject = y;
                    break;
                default:
                    co.wait = Coroutine.Wait.NextFrame;
                    break;
            }
        }

        static void WaitOn(Coroutine co, Coroutine other)
        {
            if (other == null || other.done) { co.wait = Coroutine.Wait.NextFrame; return; }
            co.wait = Coroutine.Wait.Done;
            co.waitObject = other;
            other.waiters.Add(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            _all.Remove(co);
            foreach (var w in co.waiters.ToArray())
                if (!w.done && w.wait == Coroutine.Wait.Done && w.waitObject == co)
                {
                    w.waitObject = null;
                    w.child = null;
                    Step(w);
                }
            co.waiters.Clear();
        }

        static void Kill(Coroutine co)
        {
            if (co == null || co.done) return;
            co.done = true;
            _all.Remove(co);
            Kill(co.child);
        }

        // The pass after Update (endOfFrame false) or after LateUpdate (true).
        internal static void Tick(bool endOfFrame)
        {
            _inEndOfFrame = endOfFrame;
            try
            {
                foreach (var co in _all.ToArray())
                {
                    if (co.done || co.owner._destroyed) continue;
                    if (Ready(co, endOfFrame)) Step(co);
                }
            }
            finally { _inEndOfFrame = false; }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (endOfFrame) return co.wait == Coroutine.Wait.EndOfFrame && Time.frameCount >= co.frame;
            switch (co.wait)
            {
                case Coroutine.Wait.NextFrame: return Time.frameCount > co.frame;
                case Coroutine.Wait.Seconds: return Time.s_time >= co.until - 1e-6;
                case Coroutine.Wait.Other:
                    if (Time.frameCount <= co.frame) return false;
                    if (co.waitObject is AsyncOperation op) return op.isDone;
                    if (co.waitObject is WWW www) return www.isDone;
                    return true;
                default: return false;
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var co in _all.ToArray()) if (co.owner == (object)owner && co.routine == routine) Kill(co);
        }
        internal static void Stop(Coroutine routine) { Kill(routine); }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in _all.ToArray()) if (co.owner == (object)owner) Kill(co);
        }
        internal static void Clear() { _all.Clear(); }
    }
}
