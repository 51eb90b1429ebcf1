// Stand-in for the PrimeTween package (outside code, not rebuilt): tweens that interpolate a
// target's value over the engine's scaled time, stepped once a frame after Update. A tween whose
// target is destroyed stops without completing.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PrimeTween
{
    /// <summary>
    /// PrimeTween's Ease also has Quad, Quart, Quint, Expo, Circ, Back, Elastic and Bounce members.
    /// This enum keeps only these eight, so code using any other ease does not compile against this
    /// stub.
    /// </summary>
    public enum Ease
    {
        Default,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InCubic,
        OutCubic,
        InOutCubic
    }

    public struct Tween
    {
        private readonly Runner.Entry entry;

        internal Tween(Runner.Entry entry)
        {
            this.entry = entry;
        }

        public bool isAlive => entry != null && entry.alive;

        public void Stop()
        {
            if (entry != null) entry.alive = false;
        }

        public Tween OnComplete(Action onComplete)
        {
            if (entry != null) entry.onComplete += onComplete;
            return this;
        }

        /// <summary>Waits in a coroutine while the tween is alive.</summary>
        public System.Collections.IEnumerator ToYieldInstruction() => new WaitWhileAlive(entry);

        public static Tween Alpha(Graphic target, float endValue, float duration, Ease ease = Ease.Default)
        {
            float start = target.color.a;
            return Runner.Add(target, duration, ease, t =>
            {
                var c = target.color;
                target.color = new UnityEngine.Color(c.r, c.g, c.b, start + (endValue - start) * t);
            });
        }

        public static Tween Color(Graphic target, UnityEngine.Color endValue, float duration, Ease ease = Ease.Default)
        {
            var start = target.color;
            return Runner.Add(target, duration, ease, t => target.color = new UnityEngine.Color(
                start.r + (endValue.r - start.r) * t, start.g + (endValue.g - start.g) * t,
                start.b + (endValue.b - start.b) * t, start.a + (endValue.a - start.a) * t));
        }

        public static Tween Scale(Transform target, Vector3 endValue, float duration, Ease ease = Ease.Default)
        {
            var start = target.localScale;
            return Runner.Add(target, duration, ease, t => target.localScale = start + (endValue - start) * t);
        }

        public static Tween Scale(Transform target, float endValue, float duration, Ease ease = Ease.Default) =>
            Scale(target, new Vector3(endValue, endValue, endValue), duration, ease);

        public static Tween Alpha(CanvasGroup target, float endValue, float duration, Ease ease = Ease.Default)
        {
            float start = target.alpha;
            return Runner.Add(target, duration, ease, t => target.alpha = start + (endValue - start) * t);
        }

        public static Tween UIAnchoredPosition(RectTransform target, Vector2 endValue, float duration, Ease ease = Ease.Default)
        {
            var start = target.anchoredPosition;
            return Runner.Add(target, duration, ease, t => target.anchoredPosition = start + (endValue - start) * t);
        }

        public static Tween Delay(object target, float duration, Action onComplete = null)
        {
            return Runner.Add(target, duration, Ease.Linear, t => { }).OnComplete(onComplete);
        }

        /// <summary>Stops every tween of the target and returns how many.</summary>
        public static int StopAll(object onTarget) => Runner.StopAll(onTarget);

        private sealed class WaitWhileAlive : CustomYieldInstruction
        {
            private readonly Runner.Entry entry;

            public WaitWhileAlive(Runner.Entry entry)
            {
                this.entry = entry;
            }

            public override bool keepWaiting => entry != null && entry.alive;
        }
    }

    internal static class Runner
    {
        internal sealed class Entry
        {
            public object target;
            public float duration;
            public float elapsed;
            public Ease ease;
            public Action<float> apply;
            public Action onComplete;
            public bool alive = true;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        static Runner()
        {
            EngineHost.AfterUpdate += Step;
            EngineHost.OnReset += entries.Clear;
        }

        internal static Tween Add(object target, float duration, Ease ease, Action<float> apply)
        {
            var entry = new Entry { target = target, duration = duration, ease = ease, apply = apply };
            entries.Add(entry);
            return new Tween(entry);
        }

        internal static int StopAll(object target)
        {
            int count = 0;
            foreach (var entry in entries)
            {
                if (entry.alive && ReferenceEquals(entry.target, target))
                {
                    entry.alive = false;
                    count++;
                }
            }
            return count;
        }

        private static void Step()
        {
            foreach (var entry in entries.ToArray())
            {
                if (entry.alive && entry.target is UnityEngine.Object obj && obj == null) entry.alive = false;
                if (!entry.alive)
                {
                    entries.Remove(entry);
                    continue;
                }
                entry.elapsed += Time.deltaTime;
                float t = entry.duration > 0f ? Mathf.Clamp01(entry.elapsed / entry.duration) : 1f;
                entry.apply(Evaluate(entry.ease, t));
                if (t < 1f) continue;
                entry.alive = false;
                entries.Remove(entry);
                entry.onComplete?.Invoke();
            }
        }

        private static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InCubic:
                    return t * t * t;
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InOutSine:
                    return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.OutCubic:
                    return 1f - (float)Math.Pow(1f - t, 3);
                default:
                    // Ease.Default is fixed to the out-quad curve here. PrimeTween resolves
                    // Default through its configurable default ease, which starts as OutQuad.
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }
}
