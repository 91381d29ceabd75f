using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// One battle unit: its stat inputs, HP, state machine, movement, targeting, attacks and death.
/// AIManager creates and drives it.
/// </summary>
public class BasicAI : MonoBehaviour
{
    #region Stat inputs
    private string m_ID;
    private int m_Level;
    private int m_StarLevel;
    private int m_QualityLevel;
    private int m_FavoriteLevel;
    private ObscuredInt[] m_SkillLevel;
    private ObscuredInt[][] m_EquipInfo;
    private Dictionary<ObscuredString, ObscuredFloat> m_Other;
    private Dictionary<ObscuredString, ObscuredFloat> m_Adjustment;

    public string ID { get { return m_ID; } }
    public int Level { get { return m_Level; } }
    public int StarLevel { get { return m_StarLevel; } }
    public int QualityLevel { get { return m_QualityLevel; } }
    public int FavoriteLevel { get { return m_FavoriteLevel; } }
    public ObscuredInt[] SkillLevel { get { return m_SkillLevel; } }
    public ObscuredInt[][] EquipInfo { get { return m_EquipInfo; } }
    public Dictionary<ObscuredString, ObscuredFloat> Other { get { return m_Other; } }
    public Dictionary<ObscuredString, ObscuredFloat> Adjustment { get { return m_Adjustment; } }

    public void SetID(string id) { m_ID = id; }
    public void SetLevel(int level) { m_Level = level; }
    public void SetStarLevel(int star) { m_StarLevel = star; }
    public void SetQualityLevel(int quality) { m_QualityLevel = quality; }
    public void SetFavoriteLevel(int favorite) { m_FavoriteLevel = favorite; }
    public void SetSkillLevel(ObscuredInt[] skillLevel) { m_SkillLevel = skillLevel; }
    public void SetEquipInfo(ObscuredInt[][] equipInfo) { m_EquipInfo = equipInfo; }
    public void SetOther(Dictionary<ObscuredString, ObscuredFloat> other) { m_Other = other; }
    public void SetAdjustment(Dictionary<ObscuredString, ObscuredFloat> adjustment) { m_Adjustment = adjustment; }
    #endregion
}
