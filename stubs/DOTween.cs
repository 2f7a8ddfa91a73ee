// Stand-in for the DOTween tweening library (DG.Tweening): the subset the game's scripts use, driven by DOTween.ManualUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear, InOutSine, InQuad, OutQuad, InCubic, OutCubic, InOutExpo, InBack, OutBack, OutBounce
    }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast }

    // Anything that plays over time: a Tweener (one value) or a Sequence (a timeline of tweens).
    public abstract class Tween
    {
        public TweenCallback onStart;
        public TweenCallback onComplete;

        internal float delay;
        internal float elapsed;            // time since creation, delay included (standalone tweens only)
        internal int loops = 1;            // -1 = endless
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal bool started;             // start values captured / onStart fired
        internal bool completed;           // reached the end of its last loop
        internal bool killed;
        internal Sequence owner;           // set when the tween is part of a sequence
        internal float at;                 // start position inside the owner

        // Length of one loop.
        internal abstract float Duration { get; }

        // Delay plus all loops; an endless tween counts as one loop inside a sequence.
        internal float Span => delay + Duration * (loops < 0 ? 1 : loops);

        // Shows the tween at the given time since it began (delay included); fires callbacks.
        internal abstract void Render(float time);

        internal abstract bool TargetDestroyed();

        // Jumps to the end (an endless tween has none).
        internal void Complete() { if (loops >= 0 && !completed) Render(Math.Max(elapsed, delay + Duration * loops)); }

        // Runs once the tween reaches its end; a rewind (inside a looping sequence) re-arms it.
        internal void SetDone(bool done)
        {
            if (!done) { completed = false; return; }
            if (completed) return;
            completed = true;
            if (onComplete != null) onComplete();
        }
    }

    // Tweens one value: captures the start when it starts playing, then applies eased progress.
    public sealed class Tweener : Tween
    {
        internal UnityEngine.Object target;
        internal float duration;
        internal Action startup;       // captures the start value
        internal Action<float> apply;  // sets the value for eased progress (0 = start, 1 = end, may overshoot)

        internal override float Duration => duration;

        internal override bool TargetDestroyed() => (object)target != null && target == null;

        internal override void Render(float time)
        {
            if (time < delay)
            {
                if (started) { apply(0); SetDone(false); }
                return;
            }
            if (!started)
            {
                started = true;
                startup();
                if (onStart != null) onStart();
                if (killed) return;
            }
            int n = loops < 0 && owner != null ? 1 : loops;
            float t = time - delay;
            int loop;
            float f;
            bool done;
            if (duration <= 0) { loop = Math.Max(n - 1, 0); f = 1; done = true; }
            else
            {
                loop = (int)(t / duration);
                f = (t - loop * duration) / duration;
                done = n >= 0 && loop >= n;
                if (done) { loop = n - 1; f = 1; }
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) f = 1 - f;
            apply(Easing.Evaluate(ease, f));
            SetDone(done);
        }
    }

    // A timeline of tweens: Append places after everything, Join alongside the last Append.
    public sealed class Sequence : Tween
    {
        internal readonly List<Tween> items = new List<Tween>();
        internal float baseLength;    // length from intervals
        internal float lastAppendAt;
        internal float pos;           // time played so far, after the delay, across loops
        internal int loop;

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration
        {
            get
            {
                float d = baseLength;
                foreach (Tween t in items) d = Math.Max(d, t.at + t.Span);
                return d;
            }
        }

        internal override bool TargetDestroyed()
        {
            foreach (Tween t in items) if (!t.killed && t.TargetDestroyed()) return true;
            return false;
        }

        internal void Insert(float position, Tween t)
        {
            if (t == null || t.owner != null) return;
            t.owner = this;
            t.at = position;
            items.Add(t);
        }

        internal override void Render(float time)
        {
            if (time < delay) return;
            if (!started)
            {
                started = true;
                if (onStart != null) onStart();
            }
            float d = Duration;
            if (d <= 0) { SetDone(true); return; }
            float target = Math.Max(time - delay, pos);
            while (!killed)
            {
                float loopEnd = (loop + 1) * d;
                float to = Math.Min(target, loopEnd);
                Sweep(Local(pos, d), Local(to, d));
                pos = to;
                if (to < loopEnd) return;
                if (loops >= 0 && loop + 1 >= loops) { SetDone(true); return; }
                loop++;
                if (loopType != LoopType.Yoyo) Sweep(d, 0);
            }
        }

        // Position inside the current loop; odd Yoyo loops run backwards.
        float Local(float p, float d)
        {
            float l = p - loop * d;
            return loopType == LoopType.Yoyo && loop % 2 == 1 ? d - l : l;
        }

        // Moves the timeline from one position to another: forwards in order, backwards in reverse
        // order, so the last tween touched on a shared value is the one that should show.
        void Sweep(float from, float to)
        {
            float lo = Math.Min(from, to), hi = Math.Max(from, to);
            for (int k = 0; k < items.Count && !killed; k++)
            {
                Tween t = items[to >= from ? k : items.Count - 1 - k];
                if (!t.killed && t.at <= hi && t.at + t.Span >= lo) t.Render(to - t.at);
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            active.Add(s);
            return s;
        }

        internal static Tweener Make(UnityEngine.Object target, float duration, Action startup, Action<float> apply)
        {
            Tweener t = new Tweener { target = target, duration = duration, startup = startup, apply = apply };
            active.Add(t);
            return t;
        }

        // Advances every playing tween; tweens created by callbacks start on the next call.
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.owner != null) continue;
                if (t.TargetDestroyed()) { t.killed = true; continue; }
                t.elapsed += deltaTime;
                t.Render(t.elapsed);
                if (t.completed) t.killed = true;
            }
            active.RemoveAll(t => t.killed || t.owner != null);
        }

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.owner != null) continue;
                t.Kill(complete);
                count++;
            }
            active.RemoveAll(t => t.killed || t.owner != null);
            return count;
        }
    }

    // Settings and controls; all accept a null tween and return it, so chains keep their type.
    public static class TweenExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null) t.delay = delay; return t; }
        public static T OnStart<T>(this T t, TweenCallback callback) where T : Tween { if (t != null) t.onStart = callback; return t; }
        public static T OnComplete<T>(this T t, TweenCallback callback) where T : Tween { if (t != null) t.onComplete = callback; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t == null) return t;
            t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
            t.loopType = loopType;
            return t;
        }

        // Tweens play from creation; kept for callers that ask.
        public static T Play<T>(this T t) where T : Tween => t;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Complete();
            t.killed = true;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s == null || t == null) return s;
            s.lastAppendAt = s.Duration;
            s.Insert(s.lastAppendAt, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t) { if (s != null) s.Insert(s.lastAppendAt, t); return s; }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s == null) return s;
            foreach (Tween t in s.items) t.at += interval;
            s.baseLength += interval;
            s.lastAppendAt += interval;
            return s;
        }
    }

    // The component shortcuts: each tweens from the value found when the tween starts.
    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float p) => a + (b - a) * p;

        static float Wrap180(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            else if (a < -180f) a += 360f;
            return a;
        }

        public static Tweener DOMove(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(t, duration, () => from = t.position, p => t.position = from + (to - from) * p);
        }

        public static Tweener DOMoveY(this Transform t, float to, float duration)
        {
            float from = 0;
            return DOTween.Make(t, duration, () => from = t.position.y,
                p => { Vector3 v = t.position; v.y = Lerp(from, to, p); t.position = v; });
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(t, duration, () => from = t.localPosition, p => t.localPosition = from + (to - from) * p);
        }

        public static Tweener DOLocalMoveY(this Transform t, float to, float duration)
        {
            float from = 0;
            return DOTween.Make(t, duration, () => from = t.localPosition.y,
                p => { Vector3 v = t.localPosition; v.y = Lerp(from, to, p); t.localPosition = v; });
        }

        // Fast mode: each axis turns the short way (never more than 180 degrees).
        public static Tweener DOLocalRotate(this Transform t, Vector3 to, float duration)
        {
            Vector3 from = Vector3.zero, delta = Vector3.zero;
            return DOTween.Make(t, duration,
                () =>
                {
                    from = t.localRotation.eulerAngles;
                    delta = to - from;
                    delta.x = Wrap180(delta.x); delta.y = Wrap180(delta.y); delta.z = Wrap180(delta.z);
                },
                p => t.localRotation = Quaternion.Euler(from + delta * p));
        }

        public static Tweener DOScale(this Transform t, float to, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Make(t, duration, () => from = t.localScale, p => t.localScale = from + (Vector3.one * to - from) * p);
        }

        public static Tweener DOScaleX(this Transform t, float to, float duration) => ScaleAxis(t, 0, to, duration);
        public static Tweener DOScaleY(this Transform t, float to, float duration) => ScaleAxis(t, 1, to, duration);
        public static Tweener DOScaleZ(this Transform t, float to, float duration) => ScaleAxis(t, 2, to, duration);

        static Tweener ScaleAxis(Transform t, int axis, float to, float duration)
        {
            float from = 0;
            return DOTween.Make(t, duration,
                () => { Vector3 s = t.localScale; from = axis == 0 ? s.x : axis == 1 ? s.y : s.z; },
                p =>
                {
                    Vector3 s = t.localScale;
                    float v = Lerp(from, to, p);
                    if (axis == 0) s.x = v; else if (axis == 1) s.y = v; else s.z = v;
                    t.localScale = s;
                });
        }

        // Shakes localPosition around its start value; always ends back on it.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength, int vibrato)
        {
            Vector3 start = Vector3.zero;
            Vector3[] path = ShakePath(duration, strength, vibrato, true);
            return DOTween.Make(t, duration, () => start = t.localPosition, p => t.localPosition = start + OnPath(path, p));
        }

        // Shakes localRotation (degrees on each axis) around its start value; randomness is accepted
        // and not used: every offset is fully random.
        public static Tweener DOShakeRotation(this Transform t, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Quaternion start = Quaternion.identity;
            Vector3[] path = ShakePath(duration, strength, vibrato, fadeOut);
            return DOTween.Make(t, duration, () => start = t.localRotation,
                p => t.localRotation = start * Quaternion.Euler(OnPath(path, p)));
        }

        // Random offsets, vibrato per second, shrinking when fadeOut, from and back to zero.
        static Vector3[] ShakePath(float duration, float strength, int vibrato, bool fadeOut)
        {
            int n = Math.Max(2, (int)Math.Round(vibrato * duration));
            Vector3[] path = new Vector3[n + 1];
            for (int i = 1; i < n; i++)
            {
                float s = fadeOut ? strength * (1f - (float)i / n) : strength;
                path[i] = new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s));
            }
            return path;
        }

        static Vector3 OnPath(Vector3[] path, float p)
        {
            int n = path.Length - 1;
            float s = Mathf.Clamp01(p) * n;
            int i = Math.Min((int)s, n - 1);
            return path[i] + (path[i + 1] - path[i]) * (s - i);
        }

        // Blendable: each frame adds only this frame's share of the rotation, so several can stack.
        public static Tweener DOBlendableLocalRotateBy(this Transform t, Vector3 by, float duration, RotateMode mode)
        {
            float last = 0;
            return DOTween.Make(t, duration, () => last = 0,
                p =>
                {
                    Quaternion step = Quaternion.Euler(by * (p - last));
                    last = p;
                    t.localRotation = t.localRotation * step;
                });
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float to, float duration)
        {
            float from = 0;
            return DOTween.Make(t, duration, () => from = t.anchoredPosition.x,
                p => { Vector2 v = t.anchoredPosition; v.x = Lerp(from, to, p); t.anchoredPosition = v; });
        }

        public static Tweener DOColor(this SpriteRenderer r, Color to, float duration)
        {
            Color from = to;
            return DOTween.Make(r, duration, () => from = r.color, p => r.color = Color.LerpUnclamped(from, to, p));
        }
    }

    // Robert Penner's easing equations on progress 0..1.
    static class Easing
    {
        const float S = 1.70158f;

        internal static float Evaluate(Ease e, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            float u = 1 - t;
            switch (e)
            {
                case Ease.InOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - u * u;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - u * u * u;
                case Ease.InOutExpo: return t < 0.5f ? Mathf.Pow(2, 20 * t - 10) / 2 : 1 - Mathf.Pow(2, 10 - 20 * t) / 2;
                case Ease.InBack: return t * t * ((S + 1) * t - S);
                case Ease.OutBack: return 1 - u * u * ((S + 1) * u - S);
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }

        static float Bounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
