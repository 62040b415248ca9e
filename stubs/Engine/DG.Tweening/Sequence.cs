// Stand-in for DG.Tweening.Sequence: a timeline of nested tweens and callbacks, played as one tween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        sealed class SequenceSlot
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<SequenceSlot> items = new List<SequenceSlot>();
        float lastTweenInsertTime;
        // Inner time of the last update; -1 before a loop begins, so that callbacks at 0 run.
        float lastTime = -1f;

        internal Sequence() : base(Ease.Linear)
        {
        }

        internal void InsertTween(float at, Tween tween)
        {
            if (tween == null || !tween.active || tween.IsNested || tween == this)
            {
                Debug.LogWarning("DOTween: a null, killed or already nested tween can't be added to a Sequence");
                return;
            }
            DOTween.Unregister(tween);
            tween.sequenceParent = this;
            tween.isPlaying = false;
            if (tween.loops < 0)
                tween.loops = 1;
            items.Add(new SequenceSlot { start = at, tween = tween });
            lastTweenInsertTime = at;
            duration = Math.Max(duration, at + tween.FullDuration);
        }

        internal void DoAppend(Tween tween) => InsertTween(duration, tween);

        internal void DoJoin(Tween tween) => InsertTween(lastTweenInsertTime, tween);

        internal void DoInsertCallback(float at, TweenCallback callback)
        {
            items.Add(new SequenceSlot { start = at, callback = callback });
            duration = Math.Max(duration, at);
        }

        /// <summary>
        /// This is empty here, so items run in the order they were added. DOTween sorts them by
        /// start time when the sequence starts up.
        /// </summary>
        internal override void Startup()
        {
        }

        internal override void StartLoop(int loop)
        {
            // Restart and Incremental loops play the content again from its start; Yoyo plays it back.
            if (loopType != LoopType.Yoyo)
                RewindItems();
        }

        internal override void ResetToStart()
        {
            RewindItems();
            loopIndex = 0;
            position = 0;
            elapsed = 0;
            isComplete = false;
        }

        void RewindItems()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var tween = items[i].tween;
                if (tween != null && tween.active && tween.startupDone)
                    tween.ResetToStart();
            }
            lastTime = -1f;
        }

        internal override void Apply(int loop, float pos, bool callbacks)
        {
            float time = EaseProgress(loop, pos) * Math.Max(duration, 0);
            float prev = lastTime;
            lastTime = time;
            if (time >= prev)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    var item = items[i];
                    if (item.callback != null)
                    {
                        if (callbacks && prev < item.start && item.start <= time)
                            Fire(item.callback);
                    }
                    else if (time >= item.start)
                    {
                        item.tween.GotoLocal(Math.Min(time - item.start, item.tween.FullDuration), callbacks);
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    var item = items[i];
                    if (item.callback != null)
                    {
                        if (callbacks && time <= item.start && item.start < prev)
                            Fire(item.callback);
                    }
                    else if (prev >= item.start)
                    {
                        item.tween.GotoLocal(Math.Max(0, Math.Min(time - item.start, item.tween.FullDuration)), callbacks);
                    }
                }
            }
        }

        // The nested tweens die with their sequence, after it (their OnKill runs too).
        internal override void MarkKilled(bool withCallback)
        {
            base.MarkKilled(withCallback);
            foreach (var item in items.ToArray())
            {
                if (item.tween != null && item.tween.active)
                    item.tween.MarkKilled(withCallback);
            }
        }
    }
}
