using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A running battle effect (spine or particle) made by EffectManager. A one-shot effect ends by
/// itself after its time and calls its callback; a looping one lasts until Destroy.
/// </summary>
public class Effect : MonoBehaviour
{
    private float m_Time;
    private float m_Duration = 1f;
    private bool m_Loop;
    private UnityAction m_OnComplete;

    public bool IsLoop { get { return m_Loop; } }

    public void Play(float duration, bool loop, UnityAction onComplete)
    {
        m_Time = 0f;
        m_Duration = duration > 0f ? duration : 1f;
        m_Loop = loop;
        m_OnComplete = onComplete;
    }

    public void Destroy()
    {
        m_OnComplete = null;
        if (this != null && gameObject != null)
        {
            Object.Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (m_Loop || GameplayManager.Instance.IsPause)
        {
            return;
        }
        m_Time += Time.deltaTime * GameplayManager.Instance.TimeScale;
        if (m_Time >= m_Duration)
        {
            var action = m_OnComplete;
            m_OnComplete = null;
            m_Loop = true;
            Object.Destroy(gameObject);
            if (action != null) action();
        }
    }
}
