// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): the Transform shortcuts the game uses; each records its
// Transform as target (for DOTween.Kill(target)).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }

        static Tweener Vec(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Make(getter, setter, endValue, duration, (a, b, e) => Snap(TweenManager.Lerp(a, b, e), snapping), target);
        }

        /// <summary>A tween on one axis of a Vector3 (0 x, 1 y, 2 z): the other axes keep their current values.</summary>
        static Tweener Axis(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration, bool snapping)
        {
            return TweenManager.Make(() => getter()[axis], v =>
            {
                Vector3 cur = getter();
                cur[axis] = Snap(v, snapping);
                setter(cur);
            }, endValue, duration, (a, b, e) => a + (b - a) * e, target);
        }

        // Scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vec(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration, false);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration, false);
        }

        // Move

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position, v => target.position = v, 0, endValue, duration, snapping);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position, v => target.position = v, 1, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping);
        }

        // Rotate

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
        }

        /// <summary>Fast: the shortest way to the end angles; FastBeyond360: the angles as given (full turns kept);
        /// LocalAxisAdd: endValue is added on the object's own axes.</summary>
        static Tweener Rotate(Transform target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            var tw = new Tweener();
            Quaternion startRot = Quaternion.identity;
            Vector3 startEuler = Vector3.zero, change = Vector3.zero;
            tw.startup = () =>
            {
                startRot = getter();
                startEuler = startRot.eulerAngles;
                if (mode == RotateMode.LocalAxisAdd) change = endValue;
                else
                {
                    change = endValue - startEuler;
                    if (mode == RotateMode.Fast)
                        change = new Vector3(ShortAngle(change.x), ShortAngle(change.y), ShortAngle(change.z));
                }
                return true;
            };
            tw.apply = e =>
            {
                if (mode == RotateMode.LocalAxisAdd) setter(startRot * Quaternion.Euler(change * e));
                else setter(Quaternion.Euler(startEuler + change * e));
            };
            tw.duration = duration < 0f ? 0f : duration;
            tw.target = target;
            TweenManager.Add(tw);
            return tw;
        }

        static float ShortAngle(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            else if (a < -180f) a += 360f;
            return a;
        }

        // Jump

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration, snapping);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration, snapping);
        }

        /// <summary>A Sequence (as in DOTween) holding one move: straight to endValue, with numJumps arcs of
        /// jumpPower height on Y (each arc rises and falls with OutQuad).</summary>
        static Sequence Jump(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            if (numJumps < 1) numJumps = 1;
            var move = new Tweener();
            Vector3 start = Vector3.zero;
            move.startup = () => { start = getter(); return true; };
            move.apply = e =>
            {
                Vector3 p = TweenManager.Lerp(start, endValue, e);
                float f = e * numJumps;
                f -= (float)Math.Floor(f);
                if (e >= 1f) f = 0f;
                float up = f < 0.5f ? f * 2f : (1f - f) * 2f;
                p.y += jumpPower * EaseCurves.Evaluate(Ease.OutQuad, up);
                setter(Snap(p, snapping));
            };
            move.duration = duration < 0f ? 0f : duration;
            move.easeType = Ease.Linear;
            move.target = target;
            TweenManager.Add(move);
            Sequence s = DOTween.Sequence();
            s.DoInsert(0f, move);
            s.target = target;
            s.easeType = DOTween.defaultEaseType;
            return s;
        }

        // Shake

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            // The randomness argument is not passed on here, so each offset is drawn freely on x
            // and y. In DOTween, randomness limits how far each shake direction can turn from the
            // one before.
            return Shake(target, () => target.localPosition, v => target.localPosition = v, duration, new Vector3(strength, strength, 0f), vibrato, snapping, fadeOut);
        }

        /// <summary>Moves around the start value by random offsets up to strength (vibrato per second, fading out
        /// if asked) and ends on the start value.</summary>
        internal static Tweener Shake(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, bool snapping, bool fadeOut)
        {
            var tw = new Tweener();
            Vector3 start = Vector3.zero;
            Vector3[] points = null;
            tw.startup = () =>
            {
                start = getter();
                var rnd = new System.Random();
                int n = Math.Max(2, (int)(vibrato * duration));
                points = new Vector3[n + 1];
                for (int i = 1; i < n; i++)
                {
                    float fade = fadeOut ? 1f - (float)i / n : 1f;
                    points[i] = new Vector3(strength.x * fade * (float)(rnd.NextDouble() * 2 - 1),
                        strength.y * fade * (float)(rnd.NextDouble() * 2 - 1), strength.z * fade * (float)(rnd.NextDouble() * 2 - 1));
                }
                return true;
            };
            tw.apply = e =>
            {
                int n = points.Length - 1;
                float f = Mathf.Clamp01(e) * n;
                int i = Math.Min((int)f, n - 1);
                Vector3 off = TweenManager.Lerp(points[i], points[i + 1], f - i);
                setter(Snap(start + off, snapping));
            };
            tw.duration = duration < 0f ? 0f : duration;
            tw.easeType = Ease.Linear;
            tw.target = target;
            TweenManager.Add(tw);
            return tw;
        }
    }
}
