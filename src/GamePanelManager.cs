using System.Collections.Generic;
using ElneRo;

/// <summary>
/// Read side of the panel state that PanelManager keeps: the current screen group, the top popup,
/// whether a panel is moving in or out, and the back history.
/// </summary>
public class GamePanelManager : MonoBehaviourSingleton<GamePanelManager>
{
    List<GamePanel> m_Transitions = new List<GamePanel>();

    public CLASS.GamePanelInfo CurrentPanel { get { return MonoBehaviourSingleton<PanelManager>.Instance.CurrentPanel; } }

    public ENUM.PopPanelType CurrentPopPanelType { get { return MonoBehaviourSingleton<PanelManager>.Instance.CurrentPopPanelType; } }

    /// <summary>
    /// True while a panel plays its In/Out transition.
    /// </summary>
    public bool InTransition
    {
        get
        {
            m_Transitions.RemoveAll(panel => panel == null || !panel.InTransition);
            return m_Transitions.Count > 0;
        }
    }

    public void ClosePopup(ENUM.PopPanelType type)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(type);
    }

    public void RemovePastPanel(ENUM.GamePanelType type)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.RemovePastPanel(type);
    }

    public void AddTransition(GamePanel panel)
    {
        if (!m_Transitions.Contains(panel))
            m_Transitions.Add(panel);
    }

    public void RemoveTransition(GamePanel panel)
    {
        m_Transitions.Remove(panel);
    }

    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
