using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using ElneRo;

/// <summary>
/// Base of every screen part and popup. PanelManager loads it, passes SetInfo data, and calls
/// In/Out. In shows the panel with a short scale-in, then calls OnIn; Out plays the scale-out,
/// hides the panel, then calls OnOut and the given action.
/// </summary>
public class GamePanel : MonoBehaviour
{
    /// <summary>
    /// Which part of its screen group the panel is (Main/Top/Bottom). PanelManager sets it on load.
    /// </summary>
    public ENUM.PanelType type;

    const float TRANSITION_TIME = 0.15f;
    const float TRANSITION_SCALE = 0.95f;

    bool m_IsIn;
    Tween m_Tween;
    UnityAction m_OnTransitionEnd;

    /// <summary>
    /// True from In until Out.
    /// </summary>
    public bool IsIn { get { return m_IsIn; } }

    public virtual void SetInfo(params object[] data)
    {
    }

    public virtual void In()
    {
        FinishTransition();
        m_IsIn = true;
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        transform.localScale = Vector3.one * TRANSITION_SCALE;
        PlayTransition(Vector3.one, OnIn);
    }

    public virtual void Out(UnityAction action = null)
    {
        FinishTransition();
        m_IsIn = false;
        if (!gameObject.activeSelf)
        {
            OnOut();
            if (action != null)
                action();
            return;
        }
        PlayTransition(Vector3.one * TRANSITION_SCALE, () =>
        {
            transform.localScale = Vector3.one;
            gameObject.SetActive(false);
            OnOut();
            if (action != null)
                action();
        });
    }

    /// <summary>
    /// Called once the enter transition is over.
    /// </summary>
    protected virtual void OnIn()
    {
    }

    /// <summary>
    /// Called once the panel is hidden.
    /// </summary>
    protected virtual void OnOut()
    {
    }

    /// <summary>
    /// Called when the panel is on top again: the last popup over it closed.
    /// </summary>
    public virtual void OnFocus()
    {
    }

    /// <summary>
    /// Called when its group became the current screen while this (shared) panel stayed shown.
    /// </summary>
    public virtual void OnUpdated()
    {
    }

    public bool InTransition { get { return m_OnTransitionEnd != null; } }

    void PlayTransition(Vector3 scale, UnityAction onEnd)
    {
        m_OnTransitionEnd = onEnd;
        MonoBehaviourSingleton<GamePanelManager>.Instance.AddTransition(this);
        m_Tween = transform.DOScale(scale, TRANSITION_TIME).OnComplete(FinishTransition);
    }

    /// <summary>
    /// Ends a running transition at once and runs what it would have run at its end.
    /// </summary>
    void FinishTransition()
    {
        if (m_Tween != null)
        {
            Tween tween = m_Tween;
            m_Tween = null;
            tween.Kill();
        }
        MonoBehaviourSingleton<GamePanelManager>.Instance.RemoveTransition(this);
        if (m_OnTransitionEnd != null)
        {
            UnityAction action = m_OnTransitionEnd;
            m_OnTransitionEnd = null;
            action();
        }
    }
}
