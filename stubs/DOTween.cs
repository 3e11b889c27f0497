// Stands in for DOTween (namespace DG.Tweening), the tweening library: only the shortcuts, settings and
// callbacks that the game's scripts call. Nothing is drawn; the tweened values (positions, scales, alphas)
// really move from their start to their end over the tween's duration in game time, stepped once a frame
// by UnityEngine.Engine.Tick with Time.deltaTime. Delay, relative ends, From, loops and easing are honoured,
// OnComplete is called at the end, DOComplete finishes a target's tweens at once, and a tween whose target
// has been destroyed stops without calling back.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
    public delegate void TweenCallback();

    /// <summary>The easing curves the scripts ask for. OutQuad is what a tween uses when SetEase is not called.</summary>
    public enum Ease { OutQuad, InOutBack }

    public enum LoopType { Restart, Yoyo }

    /// <summary>One running tween of a vector value (a single axis or alpha uses x alone).</summary>
    public class Tweener {
        internal readonly UnityEngine.Object target;
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 givenEnd;          // the end value as the caller gave it (or the punch)
        readonly float duration;
        readonly bool isPunch;
        readonly int vibrato;
        readonly float elasticity;

        float delay;
        bool relative, isFrom, fromRelative;
        Ease ease = Ease.OutQuad;
        int loops = 1;
        LoopType loopType = LoopType.Restart;
        TweenCallback onComplete;

        Vector3 startValue, endValue;
        bool setUp, fresh = true;
        float elapsed;
        internal bool done;

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            givenEnd = end;
            this.duration = Math.Max(0f, duration);
            TweenRunner.Add(this);
        }

        internal Tweener(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
            : this(target, getter, setter, punch, duration) {
            isPunch = true;
            this.vibrato = Math.Max(1, vibrato);
            this.elasticity = Mathf.Clamp01(elasticity);
        }

        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }

        public Tweener SetDelay(float delay) { this.delay = Math.Max(0f, delay); return this; }

        /// <summary>The end value is taken as an offset from the value the tween starts at.</summary>
        public Tweener SetRelative(bool isRelative = true) { relative = isRelative; return this; }

        /// <summary>The tween runs from the given value back to the current one; with isRelative the given value is an offset from the current one.</summary>
        public Tweener From() { return From(false); }

        public Tweener From(bool isRelative) {
            isFrom = true;
            fromRelative = isRelative;
            return this;
        }

        /// <summary>loops is the number of cycles (-1 for ever); Yoyo runs every other cycle backwards.</summary>
        public Tweener SetLoops(int loops, LoopType loopType) {
            this.loops = loops == 0 ? 1 : loops;
            this.loopType = loopType;
            return this;
        }

        public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }

        internal bool TargetGone => target == null;
        internal bool IsPunch => isPunch;

        // Start and end are fixed when the tween starts: at once for a From tween (which jumps to its
        // from value), otherwise when its delay is over, so a relative end counts from the value then.
        void SetUp() {
            setUp = true;
            Vector3 current = getter();
            if (isPunch) {
                startValue = endValue = current;
            } else if (isFrom) {
                startValue = (fromRelative || relative) ? current + givenEnd : givenEnd;
                endValue = current;
                setter(startValue);
            } else {
                startValue = current;
                endValue = relative ? current + givenEnd : givenEnd;
            }
        }

        internal void Step(float dt) {
            if (done) return;
            if (fresh) { fresh = false; dt = 0f; }   // a tween starts counting from the frame after it was made
            if (isFrom && !setUp) SetUp();
            if (delay > 0f) {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            if (!setUp) SetUp();
            elapsed += dt;
            if (loops > 0 && elapsed >= duration * loops) { Finish(); return; }
            if (duration <= 0f) { Finish(); return; }
            int loop = (int)(elapsed / duration);
            Apply((elapsed - loop * duration) / duration, loop);
        }

        /// <summary>Jumps to the end of the last cycle and calls OnComplete.</summary>
        internal void Finish() {
            if (done) return;
            if (!setUp) SetUp();
            int lastLoop = loops > 0 ? loops - 1 : 0;
            Apply(1f, lastLoop);
            done = true;
            if (onComplete != null) {
                try { onComplete(); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }

        internal void Kill() { done = true; }

        void Apply(float p, int loop) {
            if (isPunch) {
                setter(startValue + givenEnd * PunchCurve(p));
                return;
            }
            float f = (loopType == LoopType.Yoyo && loop % 2 == 1) ? 1f - p : p;
            setter(startValue + (endValue - startValue) * Evaluate(ease, f));
        }

        // A swing that starts and ends at zero, vibrato half-swings, fading out; swings to the opposite
        // side are scaled by elasticity.
        float PunchCurve(float p) {
            if (p <= 0f || p >= 1f) return 0f;
            float s = (float)Math.Sin(p * vibrato * Math.PI) * (1f - p);
            return s < 0f ? s * elasticity : s;
        }

        static float Evaluate(Ease ease, float t) {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease) {
                case Ease.InOutBack: {
                    const float s = 1.70158f * 1.525f;
                    float u = t * 2f;
                    if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }
    }

    /// <summary>Steps every live tween once a frame.</summary>
    static class TweenRunner {
        static readonly List<Tweener> active = new List<Tweener>();
        static bool hooked;

        internal static void Add(Tweener t) {
            active.Add(t);
            if (!hooked) { Engine.Tick += Step; hooked = true; }
        }

        static void Step() {
            float dt = Time.deltaTime;
            foreach (var t in active.ToArray()) {
                if (t.done) continue;
                if (t.TargetGone) { t.Kill(); continue; }
                try { t.Step(dt); }
                catch (Exception e) { t.Kill(); Debug.LogError(e.ToString()); }
            }
            active.RemoveAll(t => t.done);
            if (active.Count == 0 && hooked) { Engine.Tick -= Step; hooked = false; }
        }

        /// <summary>
        /// A punch swings around the value it starts from; one cut into by another would leave the second
        /// swinging around an offset value, so a new punch first brings the older ones on the target to rest.
        /// </summary>
        internal static void FinishPunches(UnityEngine.Object target) {
            foreach (var t in active.FindAll(t => !t.done && t.IsPunch && ReferenceEquals(t.target, target))) t.Finish();
        }

        /// <summary>Finishes every tween on the target, and those their OnComplete starts on it in turn.</summary>
        internal static int Complete(UnityEngine.Object target) {
            int count = 0;
            for (int pass = 0; pass < 16; pass++) {
                var found = active.FindAll(t => !t.done && ReferenceEquals(t.target, target));
                if (found.Count == 0) break;
                foreach (var t in found) {
                    if (t.done) continue;
                    t.Finish();
                    count++;
                }
            }
            active.RemoveAll(t => t.done);
            return count;
        }
    }

    /// <summary>The DO... shortcuts on components.</summary>
    public static class ShortcutExtensions {
        // --- Transform: position ---
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) {
            return new Tweener(target, () => new Vector3(target.position.y, 0f, 0f),
                v => { var p = target.position; p.y = v.x; target.position = p; },
                new Vector3(endValue, 0f, 0f), duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) {
            return new Tweener(target, () => new Vector3(target.localPosition.x, 0f, 0f),
                v => { var p = target.localPosition; p.x = v.x; target.localPosition = p; },
                new Vector3(endValue, 0f, 0f), duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) {
            return new Tweener(target, () => new Vector3(target.localPosition.y, 0f, 0f),
                v => { var p = target.localPosition; p.y = v.x; target.localPosition = p; },
                new Vector3(endValue, 0f, 0f), duration);
        }

        // --- Transform: scale ---
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            return new Tweener(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) {
            return new Tweener(target, () => new Vector3(target.localScale.y, 0f, 0f),
                v => { var s = target.localScale; s.y = v.x; target.localScale = s; },
                new Vector3(endValue, 0f, 0f), duration);
        }

        /// <summary>Swings the scale by punch and back to where it was; vibrato is the number of swings.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) {
            TweenRunner.FinishPunches(target);
            return new Tweener(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        // --- UI graphics (Image, Text, TextMeshPro texts) ---
        public static Tweener DOFade(this Graphic target, float endValue, float duration) {
            return new Tweener(target, () => new Vector3(target.color.a, 0f, 0f),
                v => { var c = target.color; c.a = v.x; target.color = c; },
                new Vector3(endValue, 0f, 0f), duration);
        }

        /// <summary>Finishes at once every tween started on this component (its end value is set and OnComplete called).</summary>
        public static int DOComplete(this Component target) {
            return TweenRunner.Complete(target);
        }
    }
}
