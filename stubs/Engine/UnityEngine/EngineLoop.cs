// Stand-in for Unity's player loop: virtual time, frame steps, and the work that is pending between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The frame loop of the stand-in engine. Each Step advances Time by a fixed FrameStep, runs the
    /// MonoBehaviour callbacks (Start, Update, LateUpdate), then the scheduled frame actions.
    /// Tweens, delays and awaits schedule a frame action that returns true when it is done; while any
    /// is left, the loop has pending work.
    /// </summary>
    public static class EngineLoop
    {
        public const float FrameStep = 1f / 30f;

        static readonly List<Func<bool>> scheduled = new List<Func<bool>>();
        static readonly List<Func<bool>> adding = new List<Func<bool>>();
        static readonly List<Action> behaviourPhases = new List<Action>();

        public static int FrameCount { get; private set; }

        /// <summary>Pending work: frame actions that are not done yet.</summary>
        public static bool HasPending => scheduled.Count + adding.Count > 0;

        /// <summary>Runs step once each frame, after the MonoBehaviour callbacks, until it returns true.</summary>
        public static void Schedule(Func<bool> step) => adding.Add(step);

        /// <summary>Hook for the MonoBehaviour phases (Start, Update, LateUpdate), run at the start of each frame.</summary>
        public static void AddBehaviourPhase(Action phase) => behaviourPhases.Add(phase);

        public static void Step()
        {
            FrameCount++;
            Time.Advance(FrameStep);
            foreach (var phase in behaviourPhases.ToArray())
                phase();
            scheduled.AddRange(adding);
            adding.Clear();
            for (int i = 0; i < scheduled.Count; i++)
            {
                bool done;
                try { done = scheduled[i](); }
                catch (Exception e) { Debug.LogException(e); done = true; }
                if (done) scheduled[i] = null;
            }
            scheduled.RemoveAll(s => s == null);
        }

        /// <summary>Steps frames until nothing is pending, or until maxSeconds of game time have passed.</summary>
        public static void RunUntilIdle(float maxSeconds)
        {
            float end = Time.time + maxSeconds;
            do Step(); while (HasPending && Time.time < end);
        }

        /// <summary>Steps frames for the given span of game time.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end) Step();
        }

        /// <summary>Forgets all scheduled work and behaviour phases, for a fresh start.</summary>
        public static void Reset()
        {
            scheduled.Clear();
            adding.Clear();
            FrameCount = 0;
            Time.Reset();
        }
    }
}
