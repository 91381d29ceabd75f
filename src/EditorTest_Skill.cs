/*
 * A test panel for the skill levels of one party member. SetInfo reads skill_lvs from party data.
 * For each row in skill_Objs, it writes the skill's ID from SkillManager's list for this character
 * and the stored level into the row's two input fields. Start hooks both fields of every row, but
 * only Level edits are stored, through SetSkillLevel. Confirm saves the whole party, notifies the
 * listener and hides the panel.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Skill : MonoBehaviour {
    public delegate void SkillDelegate(GameObject obj);
    public SkillDelegate onConfirm;

    public GameObject[] skill_Objs;
    public GameObject confirm_Obj;

    string m_ID;
    int m_Index;

    public void SetInfo(string id, int index) {
        m_ID = id;
        m_Index = index;
        GameplayTestManager.PartyTest.Character partyData = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        for (int i = 0; i < skill_Objs.Length; i++) {
            // skill_lvs is indexed by row, so it needs at least as many entries as skill_Objs.
            int level = (int)partyData.skill_lvs[i];
            SetSkill(i, level);
        }
        gameObject.SetActive(true);
    }

    void Start() {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        RegisterInputField();
    }

    void RegisterInputField() {
        for (int i = 0; i < skill_Objs.Length; i++) {
            GameObject obj = skill_Objs[i];
            InputField idField = Utility.GetComponent<InputField>(obj, "ID/InputField");
            InputField levelField = Utility.GetComponent<InputField>(obj, "Level/InputField");
            // ID edits also reach ValueCheck, but they match no row's Level field there, so they
            // store nothing.
            idField.onEndEdit.AddListener((x) => { ValueCheck(idField); });
            levelField.onEndEdit.AddListener((x) => { ValueCheck(levelField); });
        }
    }

    void ValueCheck(InputField target) {
        // The parent object's name tells a Level field apart from an ID field.
        if (target.transform.parent.name == "Level") {
            // Levels outside 1 to 99 are reset to "0", so 150 or -3 becomes 0, and that 0 is then
            // stored below.
            if (Utility.LoadInt(target.text, 0) > 99 || Utility.LoadInt(target.text, 0) <= 0) {
                target.text = "0";
            }
        }

        // The loop finds which skill slot owns the edited field by comparing the field with each
        // row's Level input.
        for (int i = 0; i < skill_Objs.Length; i++) {
            InputField field = Utility.GetComponent<InputField>(skill_Objs[i], "Level/InputField");
            if (field == target) {
                int level = Utility.LoadInt(target.text, 0);
                // SetSkill also rewrites the row's ID field from the master list, so any typed ID
                // is replaced.
                SetSkill(i, level);
                MonoBehaviourSingleton<GameplayTestManager>.Instance.SetSkillLevel(m_Index.ToString(), i, level);
            }
        }
    }

    void SetSkill(int index, int level) {
        ApiGenerator.Dict<APIClass.Master_Data.Char_Skill_Data.Skill_List> skillList = MonoBehaviourSingleton<SkillManager>.Instance.GetCharSkill(m_ID);
        // The skill is looked up by row index as a string key, "0", "1", and so on.
        APIClass.Master_Data.Char_Skill_Data.Skill_List skill = skillList.GetData(index.ToString());
        InputField idField = Utility.GetComponent<InputField>(skill_Objs[index], "ID/InputField");
        InputField levelField = Utility.GetComponent<InputField>(skill_Objs[index], "Level/InputField");
        idField.text = (string)skill.skill_id;
        levelField.text = level.ToString();
    }

    void OnClick(GameObject obj) {
        // Only the confirm object triggers the save and close.
        if (obj == confirm_Obj) {
            MonoBehaviourSingleton<GameplayTestManager>.Instance.SaveParty();
            if (onConfirm != null) {
                onConfirm(gameObject);
            }
            gameObject.SetActive(false);
        }
    }
}
