// Stand-in for DOTween's shortcut extensions on Transform, UI and TextMesh Pro objects (plain, for running the game's scripts outside the engine).
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DG.Tweening
{
    internal static class Lerps
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static Vector3 Vec3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        // Shortest signed difference between two angles, in (-180, 180].
        internal static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d <= -180f) d += 360f;
            return d;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Create(target, () => target.localScale, v => target.localScale = v, endValue, duration,
                Lerps.Vec3);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.localScale.y, v =>
            {
                Vector3 s = target.localScale;
                s.y = v;
                target.localScale = s;
            }, endValue, duration, Lerps.Float);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Create(target, () => target.position.y, v =>
            {
                Vector3 p = target.position;
                p.y = snapping ? (float)Math.Round(v) : v;
                target.position = p;
            }, endValue, duration, Lerps.Float);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Create(target, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = snapping ? (float)Math.Round(v) : v;
                target.localPosition = p;
            }, endValue, duration, Lerps.Float);
        }

        // Euler angles in world space; Fast turns each axis the shortest way.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default(Vector3);
            Vector3 change = default(Vector3);
            var tweener = new Tweener(target, duration);
            // mode is never read, so every mode turns each axis the shortest way, and
            // FastBeyond360 never spins past a full turn as DOTween does.
            tweener.startup = () =>
            {
                start = target.eulerAngles;
                change = new Vector3(Lerps.DeltaAngle(start.x, endValue.x), Lerps.DeltaAngle(start.y, endValue.y),
                    Lerps.DeltaAngle(start.z, endValue.z));
            };
            tweener.update = (eased, done) =>
            {
                target.eulerAngles = new Vector3(start.x + change.x * eased, start.y + change.y * eased,
                    start.z + change.z * eased);
            };
            return tweener;
        }

        // Shakes localPosition around where it was at the start, about vibrato times a second, shrinking when
        // fadeOut is set, and puts it back there at the end. randomness is accepted and not used.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f,
            int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default(Vector3);
            Vector3[] points = null;
            var tweener = new Tweener(target, duration);
            tweener.ease = Ease.Linear;
            tweener.startup = () =>
            {
                start = target.localPosition;
                int count = Math.Max(1, (int)Math.Round(vibrato * duration));
                points = new Vector3[count + 1];
                for (int i = 1; i < count; i++)
                {
                    float scale = strength * (fadeOut ? 1f - (float)i / count : 1f);
                    points[i] = ShakeRandom.Direction() * scale;
                }
            };
            tweener.update = (eased, done) =>
            {
                if (done)
                {
                    target.localPosition = start;
                    return;
                }
                int segments = points.Length - 1;
                float position = eased * segments;
                int index = Math.Min((int)position, segments - 1);
                Vector3 offset = Lerps.Vec3(points[index], points[index + 1], position - index);
                Vector3 p = start + offset;
                if (snapping)
                    p = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z));
                target.localPosition = p;
            };
            return tweener;
        }
    }

    internal static class ShakeRandom
    {
        private static readonly System.Random random = new System.Random();

        internal static Vector3 Direction()
        {
            double theta = random.NextDouble() * Math.PI * 2;
            double z = random.NextDouble() * 2 - 1;
            double r = Math.Sqrt(1 - z * z);
            return new Vector3((float)(r * Math.Cos(theta)), (float)(r * Math.Sin(theta)), (float)z);
        }
    }

    public static class DOTweenModuleUI
    {
        // Fades only the alpha of the colour; red, green and blue stay as they are each frame.
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration, Lerps.Float);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.alpha, v => target.alpha = v, endValue, duration, Lerps.Float);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration,
            bool snapping = false)
        {
            return Tweener.Create(target, () => target.anchoredPosition.x, v =>
            {
                Vector2 p = target.anchoredPosition;
                p.x = snapping ? (float)Math.Round(v) : v;
                target.anchoredPosition = p;
            }, endValue, duration, Lerps.Float);
        }
    }

    public static class ShortcutExtensionsTMPText
    {
        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            return Tweener.Create(target, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, duration, Lerps.Float);
        }
    }
}
