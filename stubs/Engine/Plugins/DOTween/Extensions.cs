// Stand-in for DOTween (DG.Tweening): TweenSettingsExtensions (settings, Sequence building) and TweenExtensions (control).
namespace DG.Tweening
{
    /// <summary>
    /// The settings calls change a tween only while it is active and return it for chaining. The
    /// Sequence builders place tweens and callbacks on the sequence's timeline through DoInsert and
    /// DoInsertCallback, and Join reuses the last insert time. TweenExtensions control top-level
    /// tweens only: Kill, Complete, Pause, Play and Restart leave tweens nested in a Sequence
    /// alone. Complete moves a tween to its full duration in Goto mode unless callbacks are
    /// requested.
    /// </summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.easeType = ease == Ease.Unset ? DOTween.defaultEaseType : ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active) t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active) { t.SetLoops(loops); t.loopType = loopType; }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active) t.delay = delay;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null && t.active) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active) t.target = target;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null && t.active) t.id = id;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onStart = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onKill = action;
            return t;
        }

        /// <summary>Adds t after everything in the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.DoInsert(s.duration, t);
            return s;
        }

        /// <summary>Runs t together with the last appended or inserted item.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.DoInsert(s.lastTweenInsertTime, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.active) s.DoInsert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active) { s.lastTweenInsertTime = s.duration; s.duration += interval; }
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s != null && s.active) { s.lastTweenInsertTime = 0f; s.ShiftAll(interval); }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active && callback != null) s.DoInsertCallback(s.duration, callback, false);
            return s;
        }

        public static Sequence PrependCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active && callback != null) s.DoInsertCallback(0f, callback, true);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null && s.active && callback != null) s.DoInsertCallback(atPosition, callback, false);
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Kills the tween (a null or dead tween, or one nested in a Sequence, is left alone);
        /// complete: first sends it to its end (no effect on infinite loops), firing its onComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete)
            {
                TweenManager.Complete(t, UpdateMode.Goto);
                if (!t.active) return;
            }
            TweenManager.Kill(t);
        }

        /// <summary>Sends the tween to its end (no effect on infinite loops); the Sequence's own callbacks don't fire.</summary>
        public static void Complete(this Tween t)
        {
            Complete(t, false);
        }

        /// <summary>withCallbacks: the callbacks inside a Sequence that are passed fire too.</summary>
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (t == null) return;
            TweenManager.Complete(t, withCallbacks ? UpdateMode.Update : UpdateMode.Goto);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.active && t.isComplete;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null) t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.isComplete) t.isPlaying = true;
            return t;
        }

        public static void Restart(this Tween t)
        {
            if (t != null && t.parent == null) t.Restart();
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0f;
            return includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops) : t.duration;
        }
    }
}
