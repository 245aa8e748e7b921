// Stand-in for Unity's player loop (Unity engine): the one public entry that runs frames and resets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs frames as Unity's player loop does: Start for new enabled behaviours, FixedUpdate,
    /// WaitForFixedUpdate coroutines, Update, coroutines, <see cref="Updated"/> (MEC, animators), LateUpdate,
    /// end-of-frame coroutines, deferred destroys; then advances <see cref="Time"/>. Time.frameCount
    /// counts the frames run (it is 1 in the first frame); code run between frames belongs to the last one.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>Live MonoBehaviours by instance id (creation order).</summary>
        internal static readonly SortedDictionary<int, MonoBehaviour> Behaviours = new SortedDictionary<int, MonoBehaviour>();
        private static readonly List<(Object obj, float time)> PendingDestroys = new List<(Object, float)>();

        /// <summary>Seconds of game time per frame (before timeScale).</summary>
        public static float FrameStep { get; set; } = 0.02f;

        /// <summary>Raised each frame after Update and the Unity coroutines.</summary>
        public static event Action Updated;

        /// <summary>Raised each frame after FixedUpdate, before Update: the 2D physics step (trigger
        /// messages), then the mouse messages.</summary>
        internal static event Action PhysicsStep;
        internal static event Action InputStep;

        /// <summary>Raised at the end of <see cref="Reset"/> so other stand-ins clear their static state.</summary>
        public static event Action Resetting;

        public static void RunFrame()
        {
            Time.frameCount++;
            var behaviours = new MonoBehaviour[Behaviours.Count];
            Behaviours.Values.CopyTo(behaviours, 0);
            foreach (var mb in behaviours)
            {
                if (!mb._started && mb.isActiveAndEnabled)
                {
                    mb._started = true;
                    Messages.Invoke(mb, mb.Table.Start);
                }
            }
            Each(behaviours, t => t.FixedUpdate);
            Coroutines.Run(Coroutine.Wait.Fixed);
            PhysicsStep?.Invoke();
            InputStep?.Invoke();
            Each(behaviours, t => t.Update);
            Coroutines.Run(Coroutine.Wait.Frame);
            Coroutines.Run(Coroutine.Wait.Seconds);
            Coroutines.Run(Coroutine.Wait.Async);
            Updated?.Invoke();
            Each(behaviours, t => t.LateUpdate);
            Coroutines.Run(Coroutine.Wait.EndOfFrame);
            RunDestroys();
            Time.Advance();
        }

        private static void Each(MonoBehaviour[] behaviours, Func<Messages.Table, System.Reflection.MethodInfo> message)
        {
            foreach (var mb in behaviours)
            {
                if (mb._started && mb.isActiveAndEnabled)
                {
                    Messages.Invoke(mb, message(mb.Table));
                }
            }
        }

        public static void RunFrames(int n)
        {
            for (var i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        internal static void ScheduleDestroy(Object obj, float time) => PendingDestroys.Add((obj, time));

        private static void RunDestroys()
        {
            float now = Time.time + 1E-05f;
            var due = PendingDestroys.FindAll(p => p.time <= now);
            PendingDestroys.RemoveAll(p => p.time <= now);
            foreach (var (obj, _) in due)
            {
                Object.DestroyImmediate(obj);
            }
        }

        /// <summary>Destroys every object (running OnDisable/OnDestroy quietly), clears the registries
        /// and Time, then raises <see cref="Resetting"/>.</summary>
        public static void Reset()
        {
            Messages.Quiet = true;
            try
            {
                foreach (var o in new List<Object>(Object.Live.Values))
                {
                    if (o is GameObject go && go.transform.parent == null)
                    {
                        Object.DestroyImmediate(go);
                    }
                }
                foreach (var o in new List<Object>(Object.Live.Values))
                {
                    o.MarkDestroyed();
                }
            }
            finally
            {
                Messages.Quiet = false;
            }
            Object.Live.Clear();
            Behaviours.Clear();
            PendingDestroys.Clear();
            Coroutines.Clear();
            Resources.Clear();
            SceneManagement.SceneManager.ResetActiveScene();
            Application.quitRequested = false;
            Time.SetTime(0.0);
            Time.frameCount = 0;
            Time.timeScale = 1f;
            Resetting?.Invoke();
        }
    }
}
