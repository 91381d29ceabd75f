using ElneRo;
using UnityEngine;

/// <summary>
/// Runs one battle: the stage, its waves, the state (Ready, Start, End), the timer, game speed,
/// pause and casting, and the end of the battle.
/// </summary>
public class GameplayManager : MonoBehaviourSingleton<GameplayManager>
{
    private bool m_IsPause = false;

    public bool IsPause { get { return m_IsPause; } }

    /// <summary>Pauses or resumes the battle.</summary>
    public void Pause(bool isPause)
    {
        m_IsPause = isPause;
    }
}
