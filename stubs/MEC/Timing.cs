// Stand-in for MEC.Timing (More Effective Coroutines): a coroutine scheduler run on EngineLoop.Updated.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    /// <summary>
    /// Runs <c>IEnumerator&lt;float&gt;</c> coroutines once a frame (on <see cref="EngineLoop.Updated"/>).
    /// A coroutine yields the <see cref="Time.time"/> at which it wants to go on: a past time,
    /// <see cref="WaitForOneFrame"/> or 0 mean the next frame. <c>WaitUntilDone</c> yields NaN and
    /// leaves the awaited coroutine for the scheduler, which resumes the caller as soon as that
    /// coroutine ends (next frame when it has already ended). A new coroutine runs at once up to its first yield.
    /// </summary>
    public static class Timing
    {
        public const float WaitForOneFrame = float.NegativeInfinity;

        private static readonly List<Routine> _routines = new List<Routine>();
        private static readonly Dictionary<int, Routine> _running = new Dictionary<int, Routine>();
        private static Routine _pendingWait;
        private static int _nextId = 1;

        static Timing()
        {
            EngineLoop.Updated += Update;
            EngineLoop.Resetting += Clear;
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null)
            {
                return default;
            }

            var routine = new Routine { Id = _nextId++, Enumerator = coroutine };
            _routines.Add(routine);
            _running[routine.Id] = routine;
            Step(routine);
            return new CoroutineHandle(routine.Id);
        }

        public static void KillCoroutines(CoroutineHandle handle)
        {
            if (_running.TryGetValue(handle.Id, out Routine routine))
            {
                Finish(routine, false);
            }
        }

        public static float WaitForSeconds(float waitTime)
        {
            return Time.time + waitTime;
        }

        /// <summary>
        /// Makes the yielding coroutine wait until the given one has ended; one that has already
        /// ended costs a frame, so a coroutine never ends inside the RunCoroutine that started it
        /// (callers store the handle and clear it when the coroutine ends).
        /// </summary>
        public static float WaitUntilDone(CoroutineHandle handle)
        {
            return _running.TryGetValue(handle.Id, out _pendingWait) ? float.NaN : WaitForOneFrame;
        }

        /// <summary>Starts the coroutine and makes the yielding coroutine wait until it has ended.</summary>
        public static float WaitUntilDone(IEnumerator<float> coroutine)
        {
            return WaitUntilDone(RunCoroutine(coroutine));
        }

        public static float WaitUntilTrue(Func<bool> evaluatorFunc)
        {
            return WaitUntilDone(WaitFor(evaluatorFunc, true));
        }

        public static float WaitUntilFalse(Func<bool> evaluatorFunc)
        {
            return WaitUntilDone(WaitFor(evaluatorFunc, false));
        }

        internal static bool IsRunning(int id)
        {
            return _running.ContainsKey(id);
        }

        private static IEnumerator<float> WaitFor(Func<bool> evaluatorFunc, bool value)
        {
            while (evaluatorFunc() != value)
            {
                yield return WaitForOneFrame;
            }
        }

        private static void Update()
        {
            float now = Time.time + 1E-05f; // float rounding of the accumulated time
            int count = _routines.Count;
            for (int i = 0; i < count && i < _routines.Count; i++)
            {
                Routine routine = _routines[i];
                if (routine.Done)
                {
                    continue;
                }

                if (IsCancelled(routine))
                {
                    Finish(routine, true);
                }
                else if (routine.WaitingOn == null && routine.SteppedFrame != Time.frameCount && routine.ResumeAt <= now)
                {
                    Step(routine);
                }
            }

            _routines.RemoveAll(r => r.Done);
        }

        /// <summary>Moves the coroutine on to its next wait (or its end).</summary>
        private static void Step(Routine routine)
        {
            routine.SteppedFrame = Time.frameCount;
            while (!routine.Done)
            {
                bool alive;
                try
                {
                    // A cancelled CancelWith enumerator ends itself in MoveNext.
                    alive = routine.Enumerator.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    alive = false;
                }

                if (routine.Done)
                {
                    return; // killed while it ran
                }

                if (!alive)
                {
                    Finish(routine, true);
                    return;
                }

                float value = routine.Enumerator.Current;
                if (!float.IsNaN(value))
                {
                    routine.ResumeAt = value;
                    return;
                }

                Routine target = _pendingWait;
                _pendingWait = null;
                if (target != null && !target.Done && target != routine)
                {
                    routine.WaitingOn = target;
                    target.Waiters.Add(routine);
                    return;
                }
            }
        }

        /// <summary>
        /// Ends the coroutine. Its waiters go on at once when it finished by itself, or at their
        /// next turn when it was killed.
        /// </summary>
        private static void Finish(Routine routine, bool resumeWaiters)
        {
            routine.Done = true;
            _running.Remove(routine.Id);
            routine.WaitingOn?.Waiters.Remove(routine);
            routine.WaitingOn = null;
            var waiters = routine.Waiters.ToArray();
            routine.Waiters.Clear();
            foreach (Routine waiter in waiters)
            {
                waiter.WaitingOn = null;
                waiter.ResumeAt = float.NegativeInfinity;
                if (resumeWaiters && !waiter.Done)
                {
                    Step(waiter);
                }
            }
        }

        private static bool IsCancelled(Routine routine)
        {
            return routine.Enumerator is CancelWithEnumerator cancelWith && cancelWith.IsCancelled;
        }

        private static void Clear()
        {
            _routines.Clear();
            _running.Clear();
            _pendingWait = null;
        }

        private sealed class Routine
        {
            public int Id;
            public IEnumerator<float> Enumerator;
            public float ResumeAt;
            public int SteppedFrame;
            public bool Done;
            public Routine WaitingOn;
            public readonly List<Routine> Waiters = new List<Routine>();
        }
    }
}
