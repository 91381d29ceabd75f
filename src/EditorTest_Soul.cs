/*
 * A test panel for the souls equipped on one party member and the soul stat values for the
 * character. SetInfo copies each slot's stored ID and level from party data into the soul_Objs
 * rows. It builds pooled stat rows once, fills them from DataManager and shows the panel. An ID or
 * Level edit starts from the slot's stored values, replaces the edited one after validation, and
 * writes both back through SetSoul before refreshing the stats. Confirm notifies the listener,
 * calls SetOther for the member and hides the panel.
 */
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ENUM;

public class EditorTest_Soul : MonoBehaviour {
    public delegate void SoulDelegate(GameObject obj);
    public SoulDelegate onConfirm;

    public GameObject text_Obj;
    public GameObject confirm_Obj;
    public GameObject[] soul_Objs;

    #region Privates
    string m_ID;
    int m_Index;

    const string OBJ_NAME = "EditorTest_Soul_Obj";
    #endregion

    /// <summary>
    /// One text row per StatType other than none; each row's name holds its stat type for
    /// UpdateStat.
    /// </summary>
    List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index) {
        m_ID = id;
        m_Index = index;
        for (int i = 0; i < soul_Objs.Length; i++) {
            SetSoul(i);
        }
        
        // Rows are created only on the first SetInfo call and reused after that.
        if (m_TextList.Count == 0) {
            foreach (ENUM.StatType statType in Enum.GetValues(typeof(ENUM.StatType))) {
                if (statType == ENUM.StatType.none) continue;
                GenerateStat(statType);
            }
        }
        UpdateStat();
        gameObject.SetActive(true);
    }

    void Start() {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        RegisterInputField();
    }

    void RegisterInputField() {
        for (int i = 0; i < soul_Objs.Length; i++) {
            GameObject obj = soul_Objs[i];
            InputField idField = Utility.GetComponent<InputField>(obj, "ID/InputField");
            InputField levelField = Utility.GetComponent<InputField>(obj, "Level/InputField");
            // The loop variable is copied so each handler captures its own slot. A lambda that
            // captured i would see its final value, soul_Objs.Length, once the loop ends.
            int index = i;
            idField.onEndEdit.AddListener((x) => { ValueCheck(idField, index); });
            levelField.onEndEdit.AddListener((x) => { ValueCheck(levelField, index); });
        }
    }

    void SetSoul(int index) {
        GameplayTestManager.PartyTest.Character partyData = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        InputField idField = Utility.GetComponent<InputField>(soul_Objs[index], "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(soul_Objs[index], "Level/InputField");
        // Slot data is keyed by the row index as a string, "0", "1", and so on.
        idField.text = partyData.soul.GetData((index.ToString())).id;
        levelField.text = partyData.soul.GetData(index.ToString()).lv.ToString();
    }

    void ValueCheck(InputField target, int index) {
        GameplayTestManager.PartyTest.Character partyData = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        // Both values start from what is stored, so the field that was not edited keeps its saved
        // value when both are written back.
        string id = partyData.soul.GetData(index.ToString()).id;
        int level = partyData.soul.GetData(index.ToString()).lv;

        if (target.transform.parent.name == "Level") {
            // An out-of-range level shows "0" in the field but stores level 1, so typing 120
            // displays 0 and saves 1.
            if (Utility.LoadInt(target.text, 0) > 99 || Utility.LoadInt(target.text, 0) <= 0) {
                target.text = "0";
                level = 1;
            }
            else {
                level = Utility.LoadInt(target.text, 0);
            }
        }
        else if (target.transform.parent.name == "ID") {
            // An ID is accepted only if it is a key in the soul_star_data master table.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_star_data.ContainsKey(target.text)) {
                id = target.text;
            }
            else if (Utility.StringCheck(target.text)) {
                target.text = "ID輸入錯誤";
                id = string.Empty;
            }
            else {
                id = string.Empty;
            }
        }

        // The slot is passed as index + 1, so the row read from key "0" is sent as 1.
        MonoBehaviourSingleton<GameplayTestManager>.Instance.SetSoul(m_Index.ToString(), id, level, (index + 1));
        UpdateStat();
    }

    void GenerateStat(ENUM.StatType type) {
        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, text_Obj, m_TextList);
        obj.name = type.ToString();
        obj.transform.SetParent(text_Obj.transform.parent);
        obj.SetActive(true);
        m_TextList.Add(obj);
    }

    void UpdateStat() {
        GameplayTestManager.PartyTest.Character partyData = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        for (int i = 0; i < m_TextList.Count; i++) {
            Text text = m_TextList[i].GetComponent<Text>();
            ENUM.StatType statType = (ENUM.StatType)Enum.Parse(typeof(ENUM.StatType), m_TextList[i].name);
            // Each value is looked up from the character ID and the stat type.
            float value = MonoBehaviourSingleton<DataManager>.Instance.GetSoulStatValue(m_ID, statType);
            // The label key is "0370000" plus the stat number padded to two digits.
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", Localization.GetString("0370000" + ((int)statType).ToString("00")), value);
        }
    }

    void OnClick(GameObject obj) {
        if (onConfirm != null) {
            onConfirm(gameObject);
        }
        MonoBehaviourSingleton<GameplayTestManager>.Instance.SetOther(m_Index.ToString());
        gameObject.SetActive(false);
    }
}
