// Stand-in for DOTween (DG.Tweening): a working tween engine with eases, loops (restart, yoyo,
// incremental), sequences, OnComplete, kill/pause/play by target, automatic or manual update
// (UpdateType.Manual with DOTween.ManualUpdate), and the shortcuts the scripts call.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void DOSetter<in T>(T value);
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum UpdateType { Normal, Late, Fixed, Manual }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool playing = true, killed, started, completed;
        internal float elapsed;
        internal UpdateType updateType;
        internal Sequence owner;

        internal abstract void Startup();
        /// <summary>Applies the tween at eased progress e (0..1) of loop number loop.</summary>
        internal abstract void Apply(float e, int loop);

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                default: return t * (2 - t);
            }
        }

        /// <summary>Moves the tween to a total elapsed time; true once its last loop has ended.</summary>
        internal bool Goto(float position)
        {
            if (!started) { started = true; Startup(); }
            int loop = duration <= 0 ? int.MaxValue : (int)(position / duration);
            float inLoop = duration <= 0 ? 0 : position - loop * duration;
            bool done = false;
            if (loops >= 0 && loop >= loops) { loop = Math.Max(loops, 1) - 1; inLoop = duration; done = true; }
            float t = duration <= 0 ? 1f : Mathf.Clamp01(inLoop / duration);
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            Apply(Evaluate(ease, t), loopType == LoopType.Incremental ? loop : 0);
            return done;
        }

        internal void Advance(float dt)
        {
            if (killed || !playing) return;
            if (target is UnityEngine.Object o && !o) { killed = true; return; }
            elapsed += dt;
            bool done = Goto(elapsed);
            if (done && !killed)
            {
                completed = true;
                killed = true;
                if (onComplete != null) Engine.Guard(() => onComplete());
            }
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float, int>> startup;
        Action<float, int> apply;
        internal Tweener(Func<Action<float, int>> startup) { this.startup = startup; }
        internal override void Startup() { apply = startup(); }
        internal override void Apply(float e, int loop) { apply(e, loop); }
    }

    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> children = new List<KeyValuePair<float, Tween>>();

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            t.owner = this;
            children.Add(new KeyValuePair<float, Tween>(duration, t));
            duration += t.duration * Math.Max(t.loops, 1);
            return this;
        }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        internal override void Startup() { }

        internal override void Apply(float e, int loop)
        {
            float local = e * duration;
            // Each child is moved to at most its own single-loop duration, so a nested tween's
            // later loops do not play as they would in DOTween. Goto never raises onComplete, so a
            // nested tween's OnComplete never runs here, while DOTween still fires nested
            // callbacks.
            foreach (var child in children)
                if (local >= child.Key) child.Value.Goto(Math.Min(local - child.Key, child.Value.duration));
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        public static UpdateType defaultUpdateType = UpdateType.Normal;

        static DOTween() { Engine.TweenUpdate += dt => Update(UpdateType.Normal, dt); }

        internal static T Add<T>(T t) where T : Tween
        {
            t.updateType = defaultUpdateType;
            active.Add(t);
            return t;
        }

        static void Update(UpdateType type, float dt)
        {
            foreach (var t in active.ToArray())
                if (t.updateType == type || (type == UpdateType.Normal && t.updateType != UpdateType.Manual)) t.Advance(dt);
            active.RemoveAll(t => t.killed);
        }

        /// <summary>
        /// unscaledDeltaTime is ignored, and every manual tween advances by deltaTime.
        /// </summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) { Update(UpdateType.Manual, deltaTime); }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener(() => (e, loop) => setter(startValue + (endValue - startValue) * (e + loop))) { duration = duration });
        }

        internal static Tweener Make(object target, float duration, Func<Action<float, int>> startup)
        {
            return Add(new Tweener(startup) { target = target, duration = duration });
        }

        internal static int Each(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in active.ToArray())
                if (!t.killed && Equals(t.target, target)) { action(t); n++; }
            return n;
        }

        /// <summary>
        /// The complete argument is ignored, so the tweens stop where they are and their OnComplete
        /// never runs. DOTween, given true, first sends them to their end and fires the callback.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false) { return Each(targetOrId, t => t.killed = true); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null) { t.loops = loops; t.loopType = loopType; }
            return t;
        }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
        /// <summary>
        /// As with DOTween.Kill, complete is ignored here: the tween stops in place without running
        /// OnComplete.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.killed = true; }
    }

    public static class ShortcutExtensions
    {
        static Func<Action<float, int>> Vector(Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> endFrom)
        {
            return () =>
            {
                Vector3 start = get(), end = endFrom(start);
                return (e, loop) => set(start + (end - start) * (e + loop));
            };
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) { return DOTween.Make(t, duration, Vector(() => t.position, v => t.position = v, s => endValue)); }
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration) { return DOTween.Make(t, duration, Vector(() => t.position, v => t.position = v, s => new Vector3(s.x, s.y, endValue))); }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) { return DOTween.Make(t, duration, Vector(() => t.localPosition, v => t.localPosition = v, s => endValue)); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) { return DOTween.Make(t, duration, Vector(() => t.localPosition, v => t.localPosition = v, s => new Vector3(s.x, endValue, s.z))); }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) { return DOTween.Make(t, duration, Vector(() => t.localScale, v => t.localScale = v, s => endValue)); }
        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(Vector3.one * endValue, duration); }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) { return DOTween.Make(t, duration, Vector(() => t.localScale, v => t.localScale = v, s => new Vector3(s.x, endValue, s.z))); }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) { return DOTween.Make(t, duration, Vector(() => t.anchoredPosition, v => t.anchoredPosition = v, s => new Vector3(s.x, endValue, s.z))); }

        static Func<Vector3, Vector3> RotationEnd(Vector3 endValue, RotateMode mode)
        {
            // WorldAxisAdd and LocalAxisAdd take endValue as an absolute target here, where
            // DOTween adds it to the current rotation. Fast picks the shortest path on each Euler
            // axis separately.
            if (mode != RotateMode.Fast) return s => endValue;
            return s => new Vector3(s.x + Mathf.DeltaAngle(s.x, endValue.x), s.y + Mathf.DeltaAngle(s.y, endValue.y), s.z + Mathf.DeltaAngle(s.z, endValue.z));
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(t, duration, Vector(() => t.eulerAngles, v => t.eulerAngles = v, RotationEnd(endValue, mode)));
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Make(t, duration, Vector(() => t.localEulerAngles, v => t.localEulerAngles = v, RotationEnd(endValue, mode)));
        }

        /// <summary>Shakes the rotation around where it was, fading out when asked, and ends there.</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return DOTween.Make(t, duration, () =>
            {
                Vector3 start = t.localEulerAngles;
                return (e, loop) =>
                {
                    // randomness is ignored: the shake is a fixed sine along strength, with
                    // vibrato full swings over the duration. DOTween randomises each shake's
                    // direction.
                    float amp = e >= 1f ? 0f : (fadeOut ? 1f - e : 1f) * (float)Math.Sin(e * vibrato * Math.PI * 2);
                    t.localEulerAngles = start + strength * amp;
                };
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOShakeRotation(this Camera c, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            // The tween's target is the camera's transform rather than the camera, so DOKill,
            // DOPause or DOPlay called on the camera does not reach it.
            return c.transform.DOShakeRotation(duration, strength, vibrato, randomness, fadeOut);
        }

        public static int DOKill(this Component c, bool complete = false) { return DOTween.Kill(c, complete); }
        public static int DOPause(this Component c) { return DOTween.Each(c, t => t.playing = false); }
        public static int DOPlay(this Component c) { return DOTween.Each(c, t => t.playing = true); }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return DOTween.Make(g, duration, () =>
            {
                float start = g.color.a;
                return (e, loop) => { Color c = g.color; c.a = start + (endValue - start) * e; g.color = c; };
            });
        }

        public static Tweener DOFillAmount(this Image image, float endValue, float duration)
        {
            return DOTween.Make(image, duration, () =>
            {
                float start = image.fillAmount;
                return (e, loop) => image.fillAmount = start + (endValue - start) * e;
            });
        }
    }
}
