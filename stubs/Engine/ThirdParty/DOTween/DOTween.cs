// Stand-in for DOTween's static DOTween class, Ease, RotateMode and getter/setter delegates (plain, for running the game's scripts outside the engine).
using System;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    // Unset means the default: OutQuad for tweens, Linear for sequences, as in DOTween.
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        OutQuad,
        OutExpo,
        OutBack,
        InOutBack
    }

    public enum RotateMode
    {
        // Shortest way on each axis, never more than 180 degrees.
        Fast
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Create<float>(null, () => getter(), v => setter(v), endValue, duration,
                (a, b, t) => a + (b - a) * t);
        }

        // Host-facing: the number of tweens and sequences still playing (not counting those inside a sequence).
        public static int TotalPlayingTweens()
        {
            return TweenManager.PlayingCount();
        }

        // Host-facing: stops every tween without completing it; returns how many were playing.
        public static int KillAll()
        {
            return TweenManager.KillAll();
        }
    }
}
