// A plain stand-in for the DOTween tween library: only the members the scripts in src/ call.
// Tweens really change their targets' values; they advance when the engine's frame loop calls
// DOTween.Step once per frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    // The scripts only need this namespace to exist (UIManager has `using DG.Tweening.Core;`).
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // OutQuad is the default ease.
    public enum Ease { Linear, OutQuad }

    public static class DOTween
    {
        // Every tween that plays on its own (not inside a sequence), in creation order.
        static readonly List<Tween> active = new List<Tween>();
        static bool safeMode = true;

        public static void Init(bool recycleAllByDefault, bool useSafeMode)
        {
            safeMode = useSafeMode;
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new Tweener(null, duration, () =>
            {
                float from = getter();
                return p => setter(Mathf.LerpUnclamped(from, endValue, p));
            }));
        }

        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener(null, duration, () => p => setter(Mathf.LerpUnclamped(startValue, endValue, p))));
        }

        // Kills the tweens playing on their own whose target is this object; returns how many.
        public static int Kill(object target)
        {
            if (target == null) return 0;
            int count = 0;
            foreach (Tween t in active)
            {
                if (!t.killed && !t.done && t.owner == null && ReferenceEquals(t.target, target))
                {
                    t.Kill();
                    count++;
                }
            }
            return count;
        }

        // Whether a tween playing on its own has this object as its target.
        public static bool IsTweening(object target)
        {
            return active.Exists(t => !t.killed && !t.done && t.owner == null && ReferenceEquals(t.target, target));
        }

        internal static T Add<T>(T t) where T : Tween
        {
            active.Add(t);
            return t;
        }

        internal static void Remove(Tween t)
        {
            active.Remove(t);
        }

        internal static bool TargetGone(Tween t)
        {
            return safeMode && t.target is UnityEngine.Object o && o == null;
        }

        // Called by the engine's frame loop once per frame, after coroutines.
        internal static void Step(float deltaTime, float unscaledDeltaTime)
        {
            // A copy, as callbacks may create or kill tweens while we go.
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || t.done || t.owner != null) continue;
                float dt = t.unscaled ? unscaledDeltaTime : deltaTime, before = dt;
                // Safe mode: a callback that throws is logged and its tween killed.
                if (!Host.Guard("tween", () => t.Advance(ref dt))) t.Kill();
                t.played += before - dt;
            }
            active.RemoveAll(t => t.killed || t.done || t.owner != null);
        }

        // Drops every tween (the host calls it when the test side clears its state).
        internal static void Reset()
        {
            foreach (Tween t in active.ToArray()) t.Kill();
            active.Clear();
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal Sequence owner;
        internal bool killed, done;
        internal float played;
        internal int loops = 1, loopsDone;
        internal Ease ease = Ease.OutQuad;
        internal bool unscaled;
        internal TweenCallback onComplete;

        public virtual void Kill()
        {
            killed = true;
        }

        public bool IsPlaying()
        {
            return !killed && !done && HasWork();
        }

        internal virtual bool HasWork()
        {
            return true;
        }

        // Not killed and not completed.
        public bool IsActive()
        {
            return !killed && !done;
        }

        // All loops; infinite loops last forever.
        public float Duration()
        {
            return loops < 0 ? float.PositiveInfinity : LoopDuration() * loops;
        }

        // Time played so far, all loops.
        public float Elapsed()
        {
            return played;
        }

        internal abstract float LoopDuration();

        // Plays the current loop by dt. Returns true when the loop ended, leaving in dt the time
        // it did not use; returns false while it still runs (or was killed).
        protected abstract bool PlayLoop(ref float dt);

        // Back to the start of a loop, keeping the start values captured on the first play.
        protected abstract void Rewind();

        // Moves the tween on by dt, loop after loop. Returns true when it completed, leaving in
        // dt the time left over.
        internal bool Advance(ref float dt)
        {
            while (!killed && !done)
            {
                float before = dt;
                if (!PlayLoop(ref dt) || killed) return false;
                loopsDone++;
                if (loops >= 0 && loopsDone >= loops || !HasWork())
                {
                    done = true;
                    if (onComplete != null) onComplete();
                    return true;
                }
                Rewind();
                // A loop that takes no time plays once per step, not forever.
                if (dt == before) { dt = 0; return false; }
            }
            return done;
        }

        // Makes a nested part ready to play again from its start.
        internal void Restart()
        {
            done = false;
            loopsDone = 0;
            Rewind();
        }

        internal float Eased(float p)
        {
            return ease == Ease.Linear ? p : p * (2f - p);
        }
    }

    // A tween of one value; also used for a sequence's intervals and callbacks.
    public class Tweener : Tween
    {
        readonly float duration;
        // Called on the first play: captures the start value and returns what applies the
        // (eased) progress 0..1.
        readonly Func<Action<float>> begin;
        Action<float> apply;
        float elapsed;

        internal Tweener(object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        protected override bool PlayLoop(ref float dt)
        {
            if (DOTween.TargetGone(this)) { Kill(); return false; }
            if (apply == null) apply = begin();
            elapsed += dt;
            if (elapsed >= duration)
            {
                dt = elapsed - duration;
                elapsed = duration;
                apply(1f);
                return true;
            }
            dt = 0;
            apply(Eased(elapsed / duration));
            return false;
        }

        protected override void Rewind()
        {
            elapsed = 0;
        }

        internal override float LoopDuration()
        {
            return duration;
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> parts = new List<Tween>();
        int index;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            DOTween.Remove(t);
            t.owner = this;
            parts.Add(t);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            return Append(new Tweener(null, interval, () => p => { }));
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return Append(new Tweener(null, 0, () => p => callback()));
        }

        public override void Kill()
        {
            base.Kill();
            foreach (Tween t in parts) t.Kill();
        }

        internal override bool HasWork()
        {
            return parts.Count > 0;
        }

        internal override float LoopDuration()
        {
            float sum = 0;
            foreach (Tween t in parts) sum += t.Duration();
            return sum;
        }

        protected override bool PlayLoop(ref float dt)
        {
            // Parts appended while it plays are queued after the ones it holds.
            while (index < parts.Count)
            {
                Tween part = parts[index];
                if (!part.Advance(ref dt))
                {
                    if (part.killed) Kill(); // its target was destroyed
                    return false;
                }
                if (killed) return false; // a callback killed this sequence
                index++;
            }
            return true;
        }

        protected override void Rewind()
        {
            index = 0;
            foreach (Tween t in parts) t.Restart();
        }
    }

    public static class TweenSettingsExtensions
    {
        // -1 loops forever; n plays n times in total.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        // true: advances by unscaled time.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        // The stand-in keeps no pool of tweens to recycle.
        public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween
        {
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(object target, float duration, Func<Action<float>> begin)
        {
            return DOTween.Add(new Tweener(target, duration, begin));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p => target.localScale = Vector3.LerpUnclamped(from, endValue, p);
            });
        }

        // Oscillates around the start scale, vibrato times, and ends exactly on it. It does not
        // draw random numbers (so it leaves the game's random sequence alone): randomness is
        // ignored.
        public static Tweener DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut)
        {
            Tweener t = Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p =>
                {
                    float amount = p >= 1f ? 0f : Mathf.Sin(p * vibrato * 2f * Mathf.PI) * strength * (fadeOut ? 1f - p : 1f);
                    target.localScale = from + Vector3.one * amount;
                };
            });
            return t.SetEase(Ease.Linear);
        }

        // Goes towards start + punch and springs back, vibrato half-swings that die out, ending
        // on the start scale. elasticity (0..1) scales the swings past the start.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Tweener t = Make(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return p =>
                {
                    float amount = Mathf.Sin(p * Math.Max(vibrato, 1) * Mathf.PI) * (1f - p);
                    if (amount < 0) amount *= elasticity;
                    target.localScale = from + punch * amount;
                };
            });
            return t.SetEase(Ease.Linear);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Color from = target.color;
                return p => target.color = Color.LerpUnclamped(from, endValue, p);
            });
        }

        public static Tweener DOColor(this TMPro.TextMeshProUGUI target, Color endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                Color from = target.color;
                return p => target.color = Color.LerpUnclamped(from, endValue, p);
            });
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.GetFloat(property);
                return p => target.SetFloat(property, Mathf.LerpUnclamped(from, endValue, p));
            });
        }

        public static Tweener DOFillAmount(this UnityEngine.UI.Image target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.fillAmount;
                return p => target.fillAmount = Mathf.LerpUnclamped(from, endValue, p);
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.anchoredPosition.y;
                return p => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Mathf.LerpUnclamped(from, endValue, p));
            });
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.volume;
                return p => target.volume = Mathf.LerpUnclamped(from, endValue, p);
            });
        }

        public static Tweener DOTime(this TrailRenderer target, float endValue, float duration)
        {
            return Make(target, duration, () =>
            {
                float from = target.time;
                return p => target.time = Mathf.LerpUnclamped(from, endValue, p);
            });
        }

        // Each kills the tweens playing on their own on that object; returns how many.
        public static int DOKill(this Transform target) { return DOTween.Kill(target); }
        public static int DOKill(this TMPro.TextMeshProUGUI target) { return DOTween.Kill(target); }
        public static int DOKill(this UnityEngine.UI.Image target) { return DOTween.Kill(target); }
        public static int DOKill(this AudioSource target) { return DOTween.Kill(target); }
    }
}
