// Stand-in for DOTween (DG.Tweening) core: Tween, Tweener, Sequence, DOTween and the tween engine, driven once a frame by
// StandIn.Player.OnFrame (Time.deltaTime scaled by each tween's timeScale) and cleared by StandIn.Player.OnReset.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens enter TweenManager's shared list when created. Each frame, every top-level tween that
    /// is playing first uses up its delay and then moves forward through Tween.Goto. Goto captures
    /// the start values once, fires onStart the first time unless silent, clamps the new position
    /// to the timeline and lets the subclass render the path. It then fires onUpdate and, on
    /// reaching the end, onComplete before any auto-kill. A Tweener turns the position into a loop
    /// and an eased fraction for its setter. A Sequence turns it into local time and walks its
    /// sorted items, moving child tweens with Goto and firing the callbacks it passes only in
    /// Update mode. The active flag is checked again after callbacks because a callback can kill
    /// the tween, and dead or nested tweens leave the list at the end of each frame.
    /// </summary>
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Update: a normal step (sequence callbacks fire); Goto: a jump (sequence callbacks are skipped,
    /// the tweens' own onUpdate/onComplete still fire); Silent: nothing fires (rewinds).</summary>
    internal enum UpdateMode { Update, Goto, Silent }

    public abstract class Tween
    {
        public float timeScale = 1f;
        public TweenCallback onComplete;
        public TweenCallback onUpdate;
        public TweenCallback onStart;
        public TweenCallback onKill;
        public object id;
        public object target { get; internal set; }

        internal float duration;           // one loop
        internal int loops = 1;            // -1: infinite
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal float delay;
        internal float elapsedDelay;
        internal bool autoKill = true;
        internal bool active = true;       // false once killed
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal Sequence parent;          // set when nested in a Sequence
        internal float fullPosition;       // 0 .. duration * loops

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal bool TargetGone
        {
            get { var o = target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; }
        }

        /// <summary>Captures the start values; false if that failed (the tween is then killed).</summary>
        internal abstract bool Startup();

        /// <summary>Moves the timeline from fullPosition to toFull (both clamped), rendering what lies between.</summary>
        internal abstract void ApplyPath(float from, float to, UpdateMode mode);

        /// <summary>Renders the start state, without callbacks.</summary>
        internal abstract void RewindSilently();

        internal void LoopPos(float full, out int loop, out float pos)
        {
            if (duration <= 0f) { loop = 0; pos = 0f; return; }
            if (loops >= 0 && full >= duration * loops) { loop = loops - 1; pos = duration; return; }
            loop = (int)Math.Floor(full / duration);
            pos = full - loop * duration;
        }

        internal float Mirror(int loop, float pos)
        {
            return loopType == LoopType.Yoyo && (loop & 1) == 1 ? duration - pos : pos;
        }

        internal void Goto(float toFull, UpdateMode mode)
        {
            if (!active) return;
            if (!startupDone)
            {
                startupDone = true;
                if (!Startup()) { TweenManager.KillQuietly(this); return; }
            }
            if (!playedOnce)
            {
                playedOnce = true;
                if (mode != UpdateMode.Silent && !Fire(onStart)) return;
            }
            if (toFull < 0f) toFull = 0f;
            if (loops >= 0 && toFull > FullDuration) toFull = FullDuration;
            float from = fullPosition;
            fullPosition = toFull;
            ApplyPath(from, toFull, mode);
            if (!active) return;
            if (mode != UpdateMode.Silent && !Fire(onUpdate)) return;
            bool nowComplete = loops >= 0 && fullPosition >= FullDuration;
            if (nowComplete && !isComplete)
            {
                isComplete = true;
                if (parent == null) isPlaying = false;
                if (mode != UpdateMode.Silent && !Fire(onComplete)) return;
                if (parent == null && autoKill) TweenManager.Kill(this);
            }
            else if (!nowComplete)
                isComplete = false;
        }

        /// <summary>Runs a callback as DOTween's safe mode does (an error is reported to the player and logged, not
        /// thrown, so the other tweens go on); false if the tween got killed meanwhile.</summary>
        internal bool Fire(TweenCallback cb)
        {
            if (cb != null)
            {
                try { cb(); }
                catch (Exception e) { StandIn.Player.Report(e); }
            }
            return active;
        }

        /// <summary>Back to the start values, without callbacks (nothing to undo if it never started).</summary>
        internal void Rewind()
        {
            if (!startupDone) return;
            fullPosition = 0f;
            isComplete = false;
            RewindSilently();
        }

        internal void Restart()
        {
            if (!active) return;
            Rewind();
            elapsedDelay = 0f;
            isPlaying = true;
        }
    }

    public class Tweener : Tween
    {
        internal Func<bool> startup;
        internal Action<float> apply;      // takes the eased fraction (may overshoot 0..1)

        internal Tweener() { easeType = DOTween.defaultEaseType; }

        internal override bool Startup()
        {
            if (TargetGone) return false;
            try { if (startup != null) startup(); return true; }
            catch (Exception) { return false; }   // the target is gone (safe mode)
        }

        internal override void ApplyPath(float from, float to, UpdateMode mode)
        {
            int loop; float pos;
            LoopPos(to, out loop, out pos);
            Render(Mirror(loop, pos));
        }

        internal override void RewindSilently()
        {
            Render(-1f);
        }

        /// <summary>pos: place in the loop; -1: the start value (also for a zero-length tween).</summary>
        void Render(float pos)
        {
            if (TargetGone) { if (parent == null) TweenManager.KillQuietly(this); return; }
            float e = pos < 0f ? 0f : duration > 0f ? EaseCurves.Evaluate(easeType, pos / duration) : 1f;
            try { apply(e); }
            catch (Exception) { if (parent == null) TweenManager.KillQuietly(this); }
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float start;
            public Tween tween;            // or
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        internal float lastTweenInsertTime;
        float renderedLocal = -1f;         // -1: before the start, so callbacks at 0 fire

        internal Sequence() { easeType = Ease.Linear; }

        internal IEnumerable<Tween> Children
        {
            get { foreach (var it in items) if (it.tween != null) yield return it.tween; }
        }

        internal override bool Startup() { return true; }

        internal void DoInsert(float at, Tween t)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            at += t.delay;
            t.delay = 0f;
            t.isPlaying = true;
            lastTweenInsertTime = at;
            AddSorted(new Item { start = at, tween = t }, false);
            float end = at + t.FullDuration;
            if (end > duration) duration = end;
        }

        internal void DoInsertCallback(float at, TweenCallback cb, bool prepend)
        {
            lastTweenInsertTime = at;
            AddSorted(new Item { start = at, callback = cb }, prepend);
            if (at > duration) duration = at;
        }

        internal void ShiftAll(float by)
        {
            foreach (var it in items) it.start += by;
            duration += by;
        }

        void AddSorted(Item item, bool first)
        {
            int i = first ? 0 : items.Count;
            if (first) { while (i < items.Count && items[i].start < item.start) i++; }
            else { while (i > 0 && items[i - 1].start > item.start) i--; }
            items.Insert(i, item);
        }

        internal override void ApplyPath(float from, float to, UpdateMode mode)
        {
            if (duration <= 0f)
            {
                if (loops < 0) RenderLocal(-1f, UpdateMode.Silent);
                RenderLocal(0f, mode);
                return;
            }
            int lf, lt; float pf, pt;
            LoopPos(from, out lf, out pf);
            LoopPos(to, out lt, out pt);
            if (to >= from)
            {
                if (lt - lf > 100) { lf = lt; if (loopType == LoopType.Restart) RenderLocal(-1f, UpdateMode.Silent); }
                for (int l = lf; l <= lt; l++)
                {
                    if (l > lf && loopType == LoopType.Restart) RenderLocal(-1f, UpdateMode.Silent);
                    RenderLocal(Eased(Mirror(l, l == lt ? pt : duration)), mode);
                    if (!active) return;
                }
            }
            else
            {
                for (int l = lf; l >= lt; l--)
                {
                    if (l < lf && loopType == LoopType.Restart) RenderLocal(duration, UpdateMode.Silent);
                    RenderLocal(Eased(Mirror(l, l == lt ? pt : 0f)), mode);
                    if (!active) return;
                }
            }
        }

        float Eased(float local)
        {
            if (easeType == Ease.Linear || duration <= 0f) return local;
            float e = EaseCurves.Evaluate(easeType, local / duration) * duration;
            return e < 0f ? 0f : e > duration ? duration : e;
        }

        internal override void RewindSilently()
        {
            RenderLocal(-1f, UpdateMode.Silent);
        }

        /// <summary>Renders the children from the last rendered local time to b: tweens go to their place,
        /// callbacks whose position is passed fire (in Update mode).</summary>
        void RenderLocal(float b, UpdateMode mode)
        {
            float a = renderedLocal;
            renderedLocal = b;
            if (b >= a)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var it = items[i];
                    if (it.callback != null)
                    {
                        if (a < it.start && it.start <= b && mode == UpdateMode.Update && !Fire(it.callback)) return;
                        continue;
                    }
                    float end = it.start + it.tween.FullDuration;
                    if (b < it.start || a > end) continue;
                    GotoChild(it.tween, Math.Min(b - it.start, it.tween.FullDuration), mode);
                    if (!active) return;
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var it = items[i];
                    if (it.callback != null)
                    {
                        if (b <= it.start && it.start < a && mode == UpdateMode.Update && !Fire(it.callback)) return;
                        continue;
                    }
                    float end = it.start + it.tween.FullDuration;
                    if (a < it.start || b > end || !it.tween.startupDone) continue;
                    if (b < it.start) it.tween.Rewind();
                    else GotoChild(it.tween, b - it.start, mode);
                    if (!active) return;
                }
            }
        }

        static void GotoChild(Tween t, float pos, UpdateMode mode)
        {
            if (t.startupDone && t.fullPosition == pos && t.isComplete == (pos >= t.FullDuration)) return;
            t.Goto(pos, mode);
        }
    }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            TweenManager.Add(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Make(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e, null);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenManager.Make(getter, setter, endValue, duration, (a, b, e) => (int)Math.Round(a + (b - a) * e), null);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return TweenManager.Make(getter, setter, endValue, duration, TweenManager.Lerp, null);
        }

        /// <summary>Kills every running tween (not nested in a Sequence) whose target or id is targetOrId;
        /// complete: first sends it to its end. Returns how many were killed.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int n = 0;
            foreach (var t in TweenManager.Snapshot())
            {
                if (!t.active || t.parent != null) continue;
                if (!ReferenceEquals(t.target, targetOrId) && !Equals(t.id, targetOrId)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in TweenManager.Snapshot())
            {
                if (!t.active || t.parent != null) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    /// <summary>Holds the running tweens and advances them each frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            StandIn.Player.OnFrame += Update;
            StandIn.Player.OnReset += Reset;
        }

        internal static void Add(Tween t) { tweens.Add(t); }

        internal static Tween[] Snapshot() { return tweens.ToArray(); }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float e)
        {
            return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
        }

        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target)
        {
            var tw = new Tweener();
            T from = default(T);
            tw.startup = () => { from = getter(); return true; };
            tw.apply = e => setter(lerp(from, endValue, e));
            tw.duration = duration < 0f ? 0f : duration;
            tw.target = target;
            Add(tw);
            return tw;
        }

        /// <summary>Kills the tween: it stops, onKill fires, a Sequence's children die with it.</summary>
        internal static void Kill(Tween t)
        {
            if (!t.active) return;
            t.active = false;
            t.isPlaying = false;
            KillChildren(t);
            if (t.onKill != null)
            {
                try { t.onKill(); }
                catch (Exception e) { StandIn.Player.Report(e); }
            }
        }

        /// <summary>Kills a tween whose target is gone, without callbacks.</summary>
        internal static void KillQuietly(Tween t)
        {
            if (t.parent != null) return;
            t.active = false;
            t.isPlaying = false;
            KillChildren(t);
        }

        static void KillChildren(Tween t)
        {
            var s = t as Sequence;
            if (s == null) return;
            foreach (var c in s.Children) { c.active = false; c.isPlaying = false; KillChildren(c); }
        }

        internal static void Complete(Tween t, UpdateMode mode)
        {
            if (!t.active || t.parent != null || t.loops < 0 || t.isComplete) return;
            t.Goto(t.FullDuration, mode);
            if (t.active) t.isPlaying = false;
        }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || !t.isPlaying) continue;
                if (t.TargetGone) { KillQuietly(t); continue; }
                // Only this tween's timeScale scales the step. DOTween also multiplies by its
                // global DOTween.timeScale, which this stub lacks, and it can also run on unscaled
                // or fixed time.
                float step = dt * t.timeScale;
                if (t.elapsedDelay < t.delay)
                {
                    t.elapsedDelay += step;
                    if (t.elapsedDelay < t.delay) continue;
                    step = t.elapsedDelay - t.delay;
                }
                t.Goto(t.fullPosition + step, UpdateMode.Update);
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        static void Reset()
        {
            foreach (var t in tweens) { t.active = false; t.isPlaying = false; KillChildren(t); }
            tweens.Clear();
        }
    }
}
