// Stand-in for DOTween's DOTweenModuleUI (DG.Tweening): the UI shortcuts (colour and fade of Graphics, RectTransform
// anchored position and size); each records its component as target.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Each shortcut builds a Tweener through TweenManager.Make with a getter and setter on the
    /// component and a straight-line blend, so the start value is read when the tween first runs.
    /// The Image and Text overloads only cast to Graphic. When snapping, the single-axis anchor
    /// tweens round only the axis they write. The shake passes its strength to
    /// ShortcutExtensions.Shake with a z of 0.
    /// </summary>
    public static class DOTweenModuleUI
    {
        static Color LerpColor(Color a, Color b, float e)
        {
            return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
        }

        static Vector2 LerpV2(Vector2 a, Vector2 b, float e, bool snapping)
        {
            var v = new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
            return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
        }

        // Colour and fade

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return TweenManager.Make(() => target.color, c => target.color = c, endValue, duration, LerpColor, target);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return DOColor((Graphic)target, endValue, duration);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return DOColor((Graphic)target, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return TweenManager.Make(() => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; },
                endValue, duration, (a, b, e) => a + (b - a) * e, target);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOFade((Graphic)target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return DOFade((Graphic)target, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenManager.Make(() => target.alpha, a => target.alpha = a, endValue, duration, (a, b, e) => a + (b - a) * e, target);
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Make(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration,
                (a, b, e) => LerpV2(a, b, e, snapping), target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Make(() => target.anchoredPosition.x,
                x => { Vector2 p = target.anchoredPosition; p.x = snapping ? Mathf.Round(x) : x; target.anchoredPosition = p; },
                endValue, duration, (a, b, e) => a + (b - a) * e, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return TweenManager.Make(() => target.anchoredPosition.y,
                y => { Vector2 p = target.anchoredPosition; p.y = snapping ? Mathf.Round(y) : y; target.anchoredPosition = p; },
                endValue, duration, (a, b, e) => a + (b - a) * e, target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return TweenManager.Make(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration,
                (a, b, e) => LerpV2(a, b, e, snapping), target);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return ShortcutExtensions.Shake(target, () => target.anchoredPosition, v => target.anchoredPosition = v, duration,
                new Vector3(strength.x, strength.y, 0f), vibrato, snapping, fadeOut);
        }
    }
}
