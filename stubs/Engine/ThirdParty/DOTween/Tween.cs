// Stand-in for DOTween's Tween, Tweener, Sequence and TweenExtensions.Kill (DG.Tweening), plain, for running the game's scripts outside the engine.
// Tweens really run: each frame (UnityEngine.StandIn.OnFrame) they move from the value they find when they
// start (after their delay) to their end value over their duration, eased, then fire OnComplete.
// A Sequence plays appended tweens one after another and joined ones alongside the previous append.
// As in DOTween's safe mode, a tween whose target object was destroyed is killed silently.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal Ease ease = Ease.Unset;
        internal bool isIndependentUpdate;
        internal TweenCallback onComplete;
        internal object target;
        internal Sequence sequenceParent;
        internal bool started;
        internal bool completed;
        internal bool killed;
        // Time on this tween's own timeline, delay included.
        internal float elapsed;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        internal float FullDuration => delay + duration;

        internal bool IsFinished => completed || killed;

        internal virtual Ease DefaultEase => Ease.OutQuad;

        // Moves the tween to the given time on its own timeline: starts it once the delay has passed,
        // applies the eased value and completes it at the end.
        internal void Goto(float time)
        {
            if (IsFinished)
                return;
            if (TargetDestroyed())
            {
                killed = true;
                return;
            }
            elapsed = time;
            if (time < delay)
                return;
            if (!started)
            {
                started = true;
                Startup();
            }
            float local = time - delay;
            bool done = local >= duration;
            float t = (duration <= 0f || done) ? 1f : local / duration;
            float eased = done ? 1f : EaseFunctions.Evaluate(ease == Ease.Unset ? DefaultEase : ease, t);
            Apply(eased, local, done);
            if (done)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal abstract void Startup();

        // eased: eased progress (1 when done); local: time since the start, delay excluded.
        internal abstract void Apply(float eased, float local, bool done);

        private bool TargetDestroyed()
        {
            var obj = target as UnityEngine.Object;
            return !ReferenceEquals(obj, null) && obj == null;
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float, bool> update;

        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        internal override void Startup()
        {
            startup?.Invoke();
        }

        internal override void Apply(float eased, float local, bool done)
        {
            update?.Invoke(eased, done);
        }

        // A tween from the value the getter gives at start to endValue; the setter gets endValue exactly at the end.
        internal static Tweener Create<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp)
        {
            var tweener = new Tweener(target, duration);
            T startValue = default(T);
            tweener.startup = () => startValue = getter();
            tweener.update = (eased, done) => setter(done ? endValue : lerp(startValue, endValue, eased));
            return tweener;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        private float lastAppendPosition;

        internal Sequence()
        {
        }

        internal override Ease DefaultEase => Ease.Linear;

        internal void Insert(float position, Tween tween)
        {
            if (tween == null)
                return;
            TweenManager.Remove(tween);
            tween.sequenceParent = this;
            items.Add(new KeyValuePair<float, Tween>(position, tween));
            duration = Math.Max(duration, position + tween.FullDuration);
        }

        internal void AppendTween(Tween tween)
        {
            lastAppendPosition = duration;
            Insert(duration, tween);
        }

        internal void JoinTween(Tween tween)
        {
            Insert(lastAppendPosition, tween);
        }

        internal void AppendIntervalTime(float interval)
        {
            lastAppendPosition = duration;
            duration += interval;
        }

        internal override void Startup()
        {
        }

        internal override void Apply(float eased, float local, bool done)
        {
            float time = done ? duration : eased * duration;
            // In insertion order, so a later tween on the same value starts from where an earlier one ended.
            foreach (var item in items.ToArray())
            {
                float childTime = time - item.Key;
                if (childTime < 0f)
                    continue;
                item.Value.Goto(done ? Math.Max(childTime, item.Value.FullDuration) : childTime);
            }
        }
    }

    // Keeps the playing tweens and advances them once a frame.
    internal static class TweenManager
    {
        private static readonly List<Tween> active = new List<Tween>();
        private static readonly List<Tween> added = new List<Tween>();
        private static bool hooked;

        internal static void Add(Tween tween)
        {
            Hook();
            added.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            added.Remove(tween);
            active.Remove(tween);
        }

        internal static int PlayingCount()
        {
            int count = 0;
            foreach (var tween in active)
                if (!tween.IsFinished && tween.sequenceParent == null) count++;
            foreach (var tween in added)
                if (!tween.IsFinished && tween.sequenceParent == null) count++;
            return count;
        }

        internal static int KillAll()
        {
            int count = PlayingCount();
            foreach (var tween in active)
                tween.killed = true;
            foreach (var tween in added)
                tween.killed = true;
            active.Clear();
            added.Clear();
            return count;
        }

        private static void Hook()
        {
            if (hooked)
                return;
            hooked = true;
            UnityEngine.StandIn.OnFrame += Update;
        }

        // Tweens made before this frame's update are advanced in it; those made by callbacks during it wait for the next.
        private static void Update()
        {
            active.AddRange(added);
            added.Clear();
            foreach (var tween in active.ToArray())
            {
                if (tween.IsFinished || tween.sequenceParent != null)
                    continue;
                float dt = tween.isIndependentUpdate ? UnityEngine.Time.unscaledDeltaTime : UnityEngine.Time.deltaTime;
                try
                {
                    tween.Goto(tween.elapsed + dt);
                }
                catch (Exception e)
                {
                    // DOTween's safe mode: an error inside a tween or its callback kills that tween only.
                    tween.killed = true;
                    UnityEngine.Debug.LogError("DOTween: a tween was killed after an error: " + e);
                }
            }
            active.RemoveAll(t => t.IsFinished || t.sequenceParent != null);
        }
    }

    internal static class EaseFunctions
    {
        private const float BackOvershoot = 1.70158f;

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.OutBack:
                {
                    float s = BackOvershoot;
                    float u = t - 1f;
                    return u * u * ((s + 1f) * u + s) + 1f;
                }
                case Ease.InOutBack:
                {
                    float s = BackOvershoot * 1.525f;
                    float u = t * 2f;
                    if (u < 1f)
                        return 0.5f * (u * u * ((s + 1f) * u - s));
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
                case Ease.OutQuad:
                default:
                    return -t * (t - 2f);
            }
        }
    }

    public static class TweenExtensions
    {
        // Stops the tween where it is, with no OnComplete; a sequence's tweens stop with it.
        public static void Kill(this Tween t)
        {
            if (t != null)
                t.killed = true;
        }
    }
}
