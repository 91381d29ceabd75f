using ElneRo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Plays battle effects on units: spine effects (spawn, death, skills) and particle effects
/// (statuses, hits), loaded through AssetBundleManager. A spine effect sits on the battle field at
/// the target's place, so it outlives the target; a particle effect is a child of its target.
/// </summary>
public class EffectManager : MonoBehaviourSingleton<EffectManager>
{
    /// <summary>
    /// Plays animation anim of spine effect id at the target (or the caster) and calls onComplete
    /// when it is over. bone, sortingOffset and skin are the placement hints of the effect data.
    /// </summary>
    public Effect CastSpineEffect(string id, BasicAI fromAI, BasicAI targetAI, string anim, string bone, int sortingOffset, string skin, UnityAction onComplete)
    {
        var at = targetAI != null ? targetAI : fromAI;
        var go = new GameObject(id);
        go.AddComponent<RectTransform>();
        var parent = GameplayManager.Instance.Field != null ? GameplayManager.Instance.Field : (at != null ? at.transform.parent : null);
        go.transform.SetParent(parent, false);
        if (at != null)
        {
            go.GetComponent<RectTransform>().anchoredPosition = at.Position;
        }
        var effect = go.AddComponent<Effect>();
        var skeleton = go.AddComponent<SkeletonGraphic>();
        effect.Play(1f, true, null);
        AssetBundleManager.Instance.LoadSpineEffect(id, skeleton, false, () =>
        {
            if (effect == null) return;
            skeleton.Initialize(true);
            float duration = 1f;
            if (skeleton.AnimationState != null && Utility.StringCheck(anim))
            {
                if (Utility.StringCheck(skin) && skeleton.Skeleton != null) skeleton.Skeleton.SetSkin(skin);
                var entry = skeleton.AnimationState.SetAnimation(0, anim, false);
                if (entry != null && entry.Animation != null && entry.Animation.Duration > 0f) duration = entry.Animation.Duration;
            }
            effect.Play(duration, false, onComplete);
        });
        return effect;
    }

    /// <summary>Plays particle effect id on the target (one-shot: gone after its time, then onComplete).</summary>
    public Effect CastParticleEffect(string id, BasicAI fromAI, BasicAI targetAI, string bone, bool loop, UnityAction onComplete = null)
    {
        var at = targetAI != null ? targetAI : fromAI;
        if (at == null) return null;
        var go = new GameObject(id);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(at.transform, false);
        var effect = go.AddComponent<Effect>();
        effect.Play(1f, loop, onComplete);
        AssetBundleManager.Instance.LoadParticleEffect(id, go, false);
        return effect;
    }
}
