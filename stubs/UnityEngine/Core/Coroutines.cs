// Stand-in for Unity's coroutines (Unity engine): Coroutine, yield instructions and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the things a coroutine may yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            Frame,
            Fixed,
            EndOfFrame,
            Seconds,
            Async,
            Other
        }

        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly List<Coroutine> Waiters = new List<Coroutine>();
        internal bool Done;
        internal Wait Kind;
        internal int Frame;
        internal float Until;
        internal Coroutine Child;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }
    }

    /// <summary>Resumes after the given seconds of game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>Resumes after the next FixedUpdate.</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Resumes at the end of the frame, after LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yield that waits while keepWaiting is true (checked as a nested routine).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    /// <summary>Waits until the predicate is true.</summary>
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;

        public WaitUntil(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => !_predicate();
    }

    /// <summary>A background operation (scene loads here finish at once).</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// These are fixed values, whereas Unity's isDone stays false and progress rises while the
        /// operation runs; a coroutine that yields one here still resumes only on a later frame,
        /// through the Async case in Run.
        /// </summary>
        public bool isDone => true;

        public float progress => 1f;
    }

    /// <summary>Runs Unity coroutines with Unity's yield rules on the engine loop.</summary>
    internal static class Coroutines
    {
        private static readonly List<Coroutine> All = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            All.Add(c);
            owner._coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void Stop(Coroutine c)
        {
            if (c.Done)
            {
                return;
            }
            c.Done = true;
            c.Owner._coroutines.Remove(c);
            if (c.Child != null)
            {
                Stop(c.Child);
            }
        }

        /// <summary>Advances the routine until it yields something that makes it wait.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.Done)
            {
                bool more;
                try
                {
                    more = c.Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Messages.Log(e);
                    more = false;
                }
                if (c.Done)
                {
                    return;
                }
                if (!more)
                {
                    Finish(c);
                    return;
                }
                c.Frame = Time.frameCount;
                c.Child = null;
                switch (c.Routine.Current)
                {
                    case WaitForSeconds w:
                        c.Kind = Coroutine.Wait.Seconds;
                        c.Until = Time.time + w.Seconds;
                        return;
                    case WaitForFixedUpdate _:
                        c.Kind = Coroutine.Wait.Fixed;
                        return;
                    case WaitForEndOfFrame _:
                        c.Kind = Coroutine.Wait.EndOfFrame;
                        return;
                    case AsyncOperation _:
                        c.Kind = Coroutine.Wait.Async;
                        return;
                    case Coroutine other:
                        if (other.Done)
                        {
                            continue;
                        }
                        c.Kind = Coroutine.Wait.Other;
                        other.Waiters.Add(c);
                        return;
                    case IEnumerator nested:
                        var child = Start(c.Owner, nested);
                        if (child.Done)
                        {
                            continue;
                        }
                        c.Kind = Coroutine.Wait.Other;
                        c.Child = child;
                        child.Waiters.Add(c);
                        return;
                    default:
                        c.Kind = Coroutine.Wait.Frame;
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            c.Owner._coroutines.Remove(c);
            foreach (var waiter in c.Waiters.ToArray())
            {
                if (!waiter.Done && waiter.Kind == Coroutine.Wait.Other)
                {
                    Step(waiter);
                }
            }
        }

        /// <summary>Resumes the coroutines whose wait of this kind is over.</summary>
        internal static void Run(Coroutine.Wait kind)
        {
            foreach (var c in All.ToArray())
            {
                if (c.Done || c.Kind != kind)
                {
                    continue;
                }
                var later = Time.frameCount > c.Frame;
                var due = kind switch
                {
                    Coroutine.Wait.Frame => later,
                    Coroutine.Wait.Fixed => later,
                    Coroutine.Wait.EndOfFrame => true,
                    Coroutine.Wait.Seconds => later && Time.time + 1E-05f >= c.Until,
                    Coroutine.Wait.Async => later,
                    _ => false
                };
                if (due)
                {
                    Step(c);
                }
            }
            All.RemoveAll(c => c.Done);
        }

        internal static void Clear()
        {
            foreach (var c in All)
            {
                c.Done = true;
            }
            All.Clear();
        }
    }
}
