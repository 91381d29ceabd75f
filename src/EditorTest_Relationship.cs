/*
 * A test panel that shows one party member's relationship (favorite) level and the stats that
 * level grants. SetInfo reads favorite_lv from GameplayTestManager's party data and builds one
 * pooled text row per stat type the first time. It then fills the rows and shows the panel.
 * Editing the level field writes the clamped level back and refreshes the rows. Confirm notifies
 * the listener, calls SetOther for the member and hides the panel.
 */
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Relationship : MonoBehaviour {

    public RelationshipDelegate onConfirm;
    public delegate void RelationshipDelegate(GameObject obj);

    public GameObject text_Obj;
    public GameObject confirm_Obj;
    public InputField levelField;

    #region Privates
    string m_Index;
    string m_ID;

    const string OBJ_NAME = "EditorTest_Relationship_Obj";
    #endregion

    List<GameObject> m_TextList = new List<GameObject>();

    public void SetInfo(string id, int index) {
        m_Index = index.ToString();
        m_ID = id;
        GameplayTestManager.PartyTest.Character partyData = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        levelField.text = partyData.favorite_lv.ToString();

        // Rows are built only on the first call; later calls reuse them, so the list holds one
        // object per StatType other than none.
        if (m_TextList.Count == 0) {
            foreach (ENUM.StatType statType in Enum.GetValues(typeof(ENUM.StatType))) {
                if (statType == ENUM.StatType.none) continue;
                GenerateStat(statType);
            }
        }
        UpdateStat();
        gameObject.SetActive(true);

    }


    #region MonoBehaviour
    void Start() {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        levelField.onEndEdit.AddListener((x) => { ValueCheck(levelField); });
    }

    #endregion

    void GenerateStat(ENUM.StatType type) {
        GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, text_Obj, m_TextList);
        // The row is named after its stat type because UpdateStat parses the name back with
        // Enum.Parse, so renaming a row breaks the refresh.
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
            // The value comes from the character ID and the member's current favorite level, which
            // is truncated to int.
            float value = MonoBehaviourSingleton<DataManager>.Instance.GetCharRelationshipStat(m_ID, statType, (int)partyData.favorite_lv);
            // The label key is "0370000" plus the stat's number padded to two digits, so stat 3
            // gives "037000003".
            text.text = string.Format("{0} : <color=#56f2a6> {1} </color>", Localization.GetString("0370000" + ((int)statType).ToString("00")), value);
        }
    }

    void ValueCheck(InputField target) {
        // Text that LoadInt cannot read falls back to the 0 passed here.
        int level = Utility.LoadInt(target.text, 0);
        // Negative levels become 0, so "-5" stores 0, but the field still shows "-5".
        level = level < 0 ? 0 : level;
        // The level must be stored before UpdateStat, which rereads favorite_lv from party data.
        MonoBehaviourSingleton<GameplayTestManager>.Instance.SetFavoriteLV(m_Index, level);
        UpdateStat();
    }

    void OnClick(GameObject obj) {
        if (onConfirm != null) {
            onConfirm(gameObject);
        }
        MonoBehaviourSingleton<GameplayTestManager>.Instance.SetOther(m_Index.ToString());
        gameObject.SetActive(false);
    }
}
