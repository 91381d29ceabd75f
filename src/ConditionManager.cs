using System.Collections.Generic;
using ElneRo;

/// <summary>
/// Per-unit counters of the battle (hits landed, hits taken, kills) that skill and stage conditions
/// read; a dead unit's counters are dropped.
/// </summary>
public class ConditionManager : MonoBehaviourSingleton<ConditionManager>
{
    private Dictionary<BasicAI, Dictionary<string, int>> m_Conditions = new Dictionary<BasicAI, Dictionary<string, int>>();

    public void Add(BasicAI ai, string key, int value = 1)
    {
        if (ai == null) return;
        if (!m_Conditions.ContainsKey(ai)) m_Conditions.Add(ai, new Dictionary<string, int>());
        m_Conditions[ai][key] = Get(ai, key) + value;
    }

    public int Get(BasicAI ai, string key)
    {
        return ai != null && m_Conditions.ContainsKey(ai) && m_Conditions[ai].ContainsKey(key) ? m_Conditions[ai][key] : 0;
    }

    public void RemoveAI(BasicAI ai)
    {
        if (ai != null) m_Conditions.Remove(ai);
    }

    public void Clear()
    {
        m_Conditions.Clear();
    }
}
