/*
 * Builds an HP bar under a unit at runtime and redraws its fill and its "name hp/max" text on each
 * OnHP call. The text uses the unit's localized character name, or its ID when no character data
 * matches.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A unit's HP bar: a fill and a text "HP / max HP" above the unit; a boss has the boss style.
/// Follows the unit's onHP.
/// </summary>
public class HPBar : MonoBehaviour
{
    private Image m_Fill;
    private Text m_Text;
    private bool m_IsBoss;
    private string m_Name;

    public bool IsBoss { get { return m_IsBoss; } }

    public static HPBar Add(BasicAI ai)
    {
        var go = new GameObject("HPBar");
        go.AddComponent<RectTransform>();
        go.transform.SetParent(ai.transform, false);
        // anchoredPosition (0, 180) places the bar 180 units above its anchor.
        go.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 180f);
        var bar = go.AddComponent<HPBar>();
        var fill = new GameObject("Fill");
        fill.AddComponent<RectTransform>();
        fill.transform.SetParent(go.transform, false);
        bar.m_Fill = fill.AddComponent<Image>();
        var text = new GameObject("HP_Text");
        text.AddComponent<RectTransform>();
        text.transform.SetParent(go.transform, false);
        bar.m_Text = text.AddComponent<Text>();
        bar.m_Name = ai.ID;
        return bar;
    }

    public void SetHP(int maxHP, bool isBoss)
    {
        m_IsBoss = isBoss;
        var ai = GetComponentInParent<BasicAI>();
        // Uses the unit's current HP when the bar sits under a BasicAI; otherwise the bar starts
        // full.
        OnHP(ai != null ? ai.HP : maxHP, maxHP);
    }

    public void OnHP(int hp, int maxHP)
    {
        // For example, hp 50 and maxHP 200 give 0.25. A maxHP of 0 or less gives an empty bar
        // instead of a division by zero.
        if (m_Fill != null) m_Fill.fillAmount = maxHP > 0 ? (float)hp / maxHP : 0f;
        if (m_Text != null) m_Text.text = (m_IsBoss ? "BOSS " : string.Empty) + Name() + " " + hp + "/" + maxHP;
    }

    private string Name()
    {
        var data = DataManager.Instance.GetCharacterData(m_Name);
        return data != null ? Localization.GetString((string)data.name) : m_Name;
    }
}
