/*
 * A test panel for picking a story type and story ID and playing that story. SetInfo fills the
 * dropdown with one "number : name" entry per StoryType and clears the ID state. ID edits are
 * checked against story_data for the selected type. Play repeats that check on the field text and
 * starts EventManager.PlayEvent as a coroutine on this component. Confirm hides this panel and
 * shows top_Obj again.
 */
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditorTest_Story : MonoBehaviour {

    public GameObject top_Obj;
    public GameObject play_Obj;
    public GameObject confirm_Obj;

    public Dropdown dropDown;
    public InputField storyField;

    int m_Index;
    string m_ID;

    public void SetInfo() {
        List<string> stories = new List<string>();
        foreach (EventManager.StoryType storyType in Enum.GetValues(typeof(EventManager.StoryType))) {
            int index = (int)storyType;
            string name = storyType.ToString();
            // Entries read like "0 : Name", with the enum's number first.
            string dropDownText = string.Format("{0} : {1}", index, name);
            stories.Add(dropDownText);
        }
        dropDown.ClearOptions();
        dropDown.AddOptions(stories);

        // m_Index is the option position, later cast to StoryType and used as the story_data key.
        // The two line up only while the enum values run 0, 1, 2 and so on in order.
        m_Index = dropDown.value;
        storyField.text = string.Empty;
        m_ID = string.Empty;
    }

    void Start() {
        EventListener.Get(confirm_Obj).onClick = OnClick;
        EventListener.Get(play_Obj).onClick = OnClick;
        dropDown.onValueChanged.AddListener((x) => { OnValueChanged(dropDown); });
        storyField.onEndEdit.AddListener((x) => { ValueCheck(storyField); });
    }

    void Close() {
        top_Obj.SetActive(true);
        gameObject.SetActive(false);
    }

    void OnValueChanged(Dropdown change) {
        m_Index = change.value;
        // Changing the type clears the ID field, since an ID belongs to one story type.
        storyField.text = string.Empty;
    }

    void ValueCheck(InputField target) {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().story_data.ContainsKey(m_Index.ToString())
            && MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().story_data.GetData(m_Index.ToString()).story.ContainsKey(target.text)) {
            m_ID = target.text;
        }
        else {
            // On failure the field shows an error message and m_ID keeps its previous value.
            target.text = "劇情ID輸入錯誤";
        }
    }

    void OnClick(GameObject obj) {
        if (obj == confirm_Obj) {
            Close();
        }
        else if (obj == play_Obj) {
            // The check uses the field text, not m_ID, so an error message left in the field
            // blocks playback.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().story_data.ContainsKey(m_Index.ToString())
            && MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().story_data.GetData(m_Index.ToString()).story.ContainsKey(storyField.text)) {
                // The coroutine runs on this component, so deactivating this object through Close
                // stops it.
                StartCoroutine(MonoBehaviourSingleton<EventManager>.Instance.PlayEvent((EventManager.StoryType)(m_Index), storyField.text));
            }
        }
    }
}
