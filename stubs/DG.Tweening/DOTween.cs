// Stand-in for DOTween (tweens), written from its callers in src/: a small working replacement.
// Tweens advance in Host.LateFrame (scaled by Time.timeScale unless SetUpdate(true)) and are cleared
// on Host.ResetStatics. Start values are read when a tween first runs.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UObject = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo, Incremental }
    /// <summary>
    /// Only the eases from Linear to InCirc exist in this stub. DOTween's own Ease begins with
    /// Unset and goes on past InCirc with OutCirc, InOutCirc and the Elastic, Back, Bounce and
    /// Flash eases, so both the names available and their numeric values differ from the library.
    /// </summary>
    public enum Ease
    {
        Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal float duration, t;
        internal int loops = 1, loop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool active = true, started, independent;

        internal Tween() { DOTween.all.Add(this); }
        internal float Full { get { return duration * (loops < 0 ? 1 : loops); } }
        internal virtual bool Alive { get { return true; } }
        internal abstract void Begin();
        internal abstract void Render(float time, int n, bool back);
        internal virtual void Rewind() { }

        void Show()
        {
            bool back = loopType == LoopType.Yoyo && loop % 2 == 1;
            Render(back ? duration - t : t, loopType == LoopType.Incremental ? loop : 0, back);
        }
        void Start() { if (!started) { started = true; Begin(); } }

        /// <summary>Advances by dt; true when a finite tween has reached its end.</summary>
        internal bool Step(float dt)
        {
            Start();
            for (;;)
            {
                float left = duration - t;
                if (dt < left - 1e-5f) { t += dt; Show(); return false; }
                dt = Math.Max(0, dt - left); t = duration; Show();
                if (!active) return false;
                if (loops >= 0 && loop + 1 >= loops) return true;
                loop++; t = 0; Rewind();
                if (duration <= 0) return false;
            }
        }
        /// <summary>Goes to time p of the whole tween (as a sequence's child).</summary>
        internal void Seek(float p)
        {
            Start();
            int last = (loops < 0 ? 1 : loops) - 1;
            loop = duration > 0 ? Math.Min((int)(p / duration), last) : last;
            t = Math.Min(p - loop * duration, duration);
            Show();
        }
        internal void Complete()
        {
            Start();
            if (loops > 0) loop = loops - 1;
            t = duration; Show();
        }

        internal static float Eval(Ease e, float x)
        {
            if (x <= 0) return 0;
            if (x >= 1) return 1;
            if (e == Ease.Linear) return x;
            int i = e - Ease.InSine, family = i / 3, kind = i % 3;
            float f(float v) => family == 0 ? 1 - MathF.Cos(v * MathF.PI / 2)
                : family == 5 ? MathF.Pow(2, 10 * v - 10)
                : family == 6 ? 1 - MathF.Sqrt(1 - v * v)
                : MathF.Pow(v, family + 1);
            return kind == 0 ? f(x) : kind == 1 ? 1 - f(1 - x) : x < 0.5f ? f(2 * x) / 2 : 1 - f(2 - 2 * x) / 2;
        }
    }

    public class Tweener : Tween
    {
        internal UObject target;
        internal Action begin;
        internal Action<float, int> set;
        internal Tweener() { }
        internal override bool Alive { get { return target != null; } }
        internal override void Begin() { begin(); }
        internal override void Render(float time, int n, bool back) { set(Eval(ease, duration > 0 ? time / duration : 1), n); }
    }

    public sealed class Sequence : Tween
    {
        struct Item { public float at; public Tween tween; public TweenCallback call; }
        readonly List<Item> items = new List<Item>();
        float last = -1;
        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween tween)
        {
            if (tween == null) return this;
            DOTween.all.Remove(tween);
            items.Add(new Item { at = duration, tween = tween });
            duration += tween.Full;
            return this;
        }
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence AppendCallback(TweenCallback callback) { items.Add(new Item { at = duration, call = callback }); return this; }

        internal override bool Alive { get { return items.TrueForAll(i => i.tween == null || i.tween.Alive); } }
        internal override void Begin() { }
        internal override void Rewind() { last = -1; }
        internal override void Render(float time, int n, bool back)
        {
            for (int k = 0; k < items.Count && active; k++)
            {
                Item i = items[k];
                if (i.call != null) { if (!back && i.at > last && i.at <= time) DOTween.Fire(i.call); }
                else if (i.tween != null && i.tween.active && time >= i.at) i.tween.Seek(time - i.at);
            }
            if (!back) last = time;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> all = new List<Tween>();
        static DOTween()
        {
            Host.LateFrame += Update;
            Host.ResetStatics += () => { foreach (Tween tw in all) tw.active = false; all.Clear(); };
        }
        public static Sequence Sequence() { return new Sequence(); }

        internal static void Fire(TweenCallback call)
        {
            try { call?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }
        static void Update(float dt)
        {
            foreach (Tween tw in all.ToArray())
            {
                if (!tw.active) continue;
                bool done = true;
                try
                {
                    if (!tw.Alive) { tw.active = false; all.Remove(tw); continue; }
                    done = tw.Step(tw.independent ? dt : dt * Time.timeScale);
                }
                catch (Exception e) { Debug.LogException(e); tw.active = false; all.Remove(tw); continue; }
                if (done && tw.active) { tw.active = false; all.Remove(tw); Fire(tw.onComplete); }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            if (tween != null) tween.independent = isIndependentUpdate;
            return tween;
        }
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            if (tween != null) tween.ease = ease;
            return tween;
        }
        /// <summary>loops -1: forever (onComplete never fires).</summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (tween != null) { tween.loops = loops == 0 ? 1 : loops; tween.loopType = loopType; }
            return tween;
        }
        /// <summary>Safe on null or finished tweens; complete sets the end value and fires onComplete.</summary>
        public static void Kill(this Tween tween, bool complete = false)
        {
            if (tween == null || !tween.active) return;
            if (complete && tween.Alive) tween.Complete();
            if (!tween.active) return;
            tween.active = false;
            DOTween.all.Remove(tween);
            if (complete && tween.loops >= 0) DOTween.Fire(tween.onComplete);
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener Make(UObject target, float duration, Action begin, Action<float, int> set)
        {
            return new Tweener { target = target, duration = duration, begin = begin, set = set };
        }
        static Vector3 Snap(Vector3 v, bool snap) { return snap ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v; }
        static Tweener V3(UObject target, Func<Vector3> get, Action<Vector3> put, Vector3 end, float duration, bool snap = false)
        {
            Vector3 s = default(Vector3);
            return Make(target, duration, () => s = get(), (e, n) => put(Snap(Vector3.LerpUnclamped(s, end, n + e), snap)));
        }
        static Tweener Col(UObject target, Func<Color> get, Action<Color> put, Color end, float duration)
        {
            Color s = default(Color);
            return Make(target, duration, () => s = get(), (e, n) => put(Color.LerpUnclamped(s, end, n + e)));
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(t, () => t.position, v => t.position = v, endValue, duration, snapping);
        }
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);
        }
        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return V3(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }
        /// <summary>Rotates (world) the shortest way to the euler angles endValue.</summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            Quaternion s = Quaternion.identity, end = Quaternion.Euler(endValue);
            return Make(t, duration, () => s = t.rotation, (e, n) => t.rotation = Quaternion.Slerp(s, end, e));
        }
        /// <summary>Random shake (local euler offsets up to strength, fading out) that ends at the start rotation.</summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            int count = Math.Max(2, (int)(vibrato * duration));
            Vector3[] p = new Vector3[count + 2];
            System.Random rnd = new System.Random();
            Func<int, float> r = i => (i % 2 == 0 ? -1 : 1) * (1 - (float)rnd.NextDouble() * Mathf.Clamp01(randomness / 180));
            for (int i = 1; i <= count; i++)
                p[i] = new Vector3(strength.x * r(i), strength.y * r(i), strength.z * r(i)) * (fadeOut ? 1 - (i - 1f) / count : 1);
            Quaternion s = Quaternion.identity;
            Tweener tw = Make(t, duration, () => s = t.localRotation, (e, n) =>
            {
                float x = e * (count + 1);
                int i = Math.Min((int)x, count);
                t.localRotation = s * Quaternion.Euler(Vector3.LerpUnclamped(p[i], p[i + 1], x - i));
            });
            tw.ease = Ease.Linear;
            return tw;
        }
        /// <summary>x/z move linearly to endValue; y follows numJumps arcs of height jumpPower.</summary>
        public static Sequence DOLocalJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            int jumps = Math.Max(1, numJumps);
            Vector3 s = default(Vector3);
            Tweener tw = Make(t, duration, () => s = t.localPosition, (e, n) =>
            {
                float f = e * jumps % 1;
                Vector3 v = Vector3.LerpUnclamped(s, endValue, e);
                v.y += jumpPower * 4 * f * (1 - f);
                t.localPosition = Snap(v, snapping);
            });
            tw.ease = Ease.Linear;
            return DOTween.Sequence().Append(tw);
        }
        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return Col(g, () => g.color, c => g.color = c, endValue, duration);
        }
        public static Tweener DOFade(this Material m, float endValue, float duration)
        {
            float s = 0;
            return Make(m, duration, () => s = m.color.a, (e, n) => { Color c = m.color; c.a = s + (endValue - s) * (n + e); m.color = c; });
        }
    }
}
