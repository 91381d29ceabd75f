/*
 * A read-only test panel showing one party member's computed stats. SetInfo converts the member's
 * party data into a CharacterStatManager.Data snapshot, shows the ID and combat power, builds
 * pooled rows once and fills them. UpdateStat chooses a formula per stat type. Attacks and
 * defenses use dedicated calls, hp adds a flat buff, and the rate stats are clamped to limits from
 * formula_table_data. pm_atk, pm_def and penetration use SkillValue, and all other types use
 * SkillRate. Confirm only notifies the listener and hides the panel; nothing is written back.
 */
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Stat : MonoBehaviour {
    public delegate void StatDelegate(GameObject obj);
    public StatDelegate onConfirm;

    public Text id_Text;
    public Text power_Text;
    public GameObject text_Obj;
    public GameObject confirm_Obj;

    #region Privated
    const string OBJ_NAME = "EditorTest_Stat_Obj";
    string m_ID;
    int m_Index;
    /// <summary>
    /// The snapshot is taken in SetInfo and used by UpdateStat, so values reflect party data at the
    /// time SetInfo ran.
    /// </summary>
    CharacterStatManager.Data m_Data;
    #endregion

    List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index) {
        m_ID = id;
        m_Index = index;
        GameplayTestManager.PartyTest.Character partyData = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        m_Data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(partyData);

        id_Text.text = "ID : " + m_ID;
        // The combat power is computed from the same snapshot the rows use.
        power_Text.text = "戰力 : " + MonoBehaviourSingleton<CharacterStatManager>.Instance.Power(m_Data);
        // Rows are created only once, one per StatType other than none.
        if (m_TextList.Count == 0) { 
            foreach (ENUM.StatType statType in Enum.GetValues(typeof(ENUM.StatType))) {
                if (statType == ENUM.StatType.none) continue;
                GenerateStat(statType);
            }
        }
        UpdateStat();
        gameObject.SetActive(true);
    }

    private void Update() {

    }

    void Start() {
        EventListener.Get(confirm_Obj).onClick = OnClick;
    }

    void GenerateStat(ENUM.StatType type) {
        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, text_Obj, m_TextList);
        // The row name is the stat type, which UpdateStat parses back to pick the formula.
        obj.name = type.ToString();
        obj.transform.SetParent(text_Obj.transform.parent);
        obj.SetActive(true);
        m_TextList.Add(obj);
    }

    void UpdateStat() {
        for (int i = 0; i < m_TextList.Count; i++) {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType statType = (ENUM.StatType)Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);
            float value = 0;
            switch (statType) {
                case ENUM.StatType.p_atk:
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalAtk(m_Data);
                    break;
                case ENUM.StatType.m_atk:
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalAtk(m_Data);
                    break;
                case ENUM.StatType.p_def:
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalDef(m_Data);
                    break;
                case ENUM.StatType.m_def:
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalDef(m_Data);
                    break;
                case ENUM.StatType.hp:
                    // HP is the base stat plus the flat buff value StatusManager returns for
                    // m_Data.ai.
                    value = MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(m_Data, statType) + MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, statType);
                    break;
                case ENUM.StatType.crit_rate: {
                        // The crit multiplier is read as a float; the cap is parsed to int and
                        // falls back to 0, which would clamp every result to 0. With a multiplier
                        // of 1.5, a RateValue of 20 and a cap of 50, the result is 30; a RateValue
                        // of 40 gives 60, which is clamped to 50.
                        float rate = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().formula_table_data.GetData("cri_mtp").formula_value;
                        int maxResist = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().formula_table_data.GetData("cri_max").formula_value, 0);
                        float buffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, statType);
                        value = Mathf.Clamp((rate) * MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, buffRate, ENUM.StatType.crit_rate), 0, maxResist);
                    }
                    break;
                case ENUM.StatType.crit_resist_rate: {
                        // Crit resist uses no multiplier and is capped by defcri_max.
                        int maxResist = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().formula_table_data.GetData("defcri_max").formula_value, 0);
                        float buffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, statType);
                        value = Mathf.Clamp(MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, buffRate, ENUM.StatType.crit_resist_rate), 0, maxResist);
                    }
                    break;
                case ENUM.StatType.hit_rate: {
                        // Hit rate adds a base offset before clamping, so a base of 80 plus 30
                        // gives 110, which a cap of 100 cuts to 100.
                        int baseRate = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().formula_table_data.GetData("hit_base").formula_value, 0);
                        int maxResist = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().formula_table_data.GetData("hit_max").formula_value, 0);
                        float buffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, statType);
                        value = Mathf.Clamp(baseRate + MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, buffRate, ENUM.StatType.hit_rate), 0, maxResist);
                    }
                    break;
                case ENUM.StatType.dodge_rate: {
                        // Dodge follows the hit pattern with its own base and cap entries.
                        int baseRate = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().formula_table_data.GetData("dodge_base").formula_value, 0);
                        int maxResist = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().formula_table_data.GetData("dodge_max").formula_value, 0);
                        float buffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, statType);
                        value = Mathf.Clamp(baseRate + MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, buffRate, ENUM.StatType.dodge_rate), 0, maxResist);
                    }
                    break;
                case ENUM.StatType.pm_atk:
                case ENUM.StatType.pm_def:
                case ENUM.StatType.penetration: {
                        // These three types take a flat buff value instead of a buff rate.
                        float buffValue = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, statType);
                        value = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillValue(m_Data, buffValue, statType);
                    }break;
                default:
                    // The none check guards the default branch, although rows are never created
                    // for none.
                    if (statType != ENUM.StatType.none) {
                        float buffRate = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, statType);
                        value = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, buffRate, statType);
                    }
                    break; 
            }

            // The label key is "0370000" plus the stat number padded to two digits.
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", Localization.GetString("0370000" + ((int)statType).ToString("00")), value);
        }
    }

    void OnClick(GameObject obj) {
        // Only the confirm object closes the panel.
        if (obj == confirm_Obj) {
            if (onConfirm != null) {
                onConfirm(gameObject);
            }
            gameObject.SetActive(false);
        }
    }

}
