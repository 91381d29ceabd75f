/*
 * Edits one party slot's character for a gameplay test. SetInfo(index) copies that slot's id,
 * level, star and quality from the GameplayTestManager singleton into the private fields and input
 * boxes, then shows the panel. Ending an edit on any box runs ValueCheck, which resets an
 * out-of-range number to "1" and stores the result. The load button writes all five values back
 * through SetParty, refreshes the EditorTest popup's character display and calls onConfirm, while
 * cancel only calls onCancel. Either button hides the panel, and SetInfo must run first so the
 * slot index is set.
 */
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 角色選擇模擬腳本
/// </summary>
public class EditorTest_Character : MonoBehaviour
{
    #region Public VARIABLES

    public delegate void CharacterDelegate(GameObject obj);

    public InputField id_Field, level_Field, star_Field, quality_Field;

    public GameObject load_Obj, cancel_Obj;
    #endregion

    #region Private

    /// <summary>
    /// m_Index is set only by SetInfo and keys both the party lookup there and the write-back in
    /// OnClick.
    /// </summary>
    private string m_Index, m_ID;
    private int m_Level, m_StarLV, m_QualityLV;

    #region SoulFormation VARIABLES

    /// <summary>
    /// 當按下OK時 。
    /// </summary>
    public CharacterDelegate onConfirm;
    /// <summary>
    /// 當按下Cancel時 。
    /// </summary>
    public CharacterDelegate onCancel;
    #endregion

    #region PUBLIC METHODS

    public string ID { get { return m_ID; } }

    #endregion

    #region PRIVATE METHODS

    private void Start()
    {
        EventListener.Get(load_Obj).onClick = OnClick;
        EventListener.Get(cancel_Obj).onClick = OnClick;
        id_Field.onEndEdit.AddListener((string a) => ValueCheck(id_Field));
        level_Field.onEndEdit.AddListener((string a) => ValueCheck(level_Field));
        star_Field.onEndEdit.AddListener((string a) => ValueCheck(star_Field));
        quality_Field.onEndEdit.AddListener((string a) => ValueCheck(quality_Field));
    }

    public void SetInfo(int index)
    {
        m_Index = index.ToString();
        GameplayTestManager.PartyTest.Character data = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        m_ID = data.id;
        m_Level = data.level;
        m_StarLV = data.star_lv;
        m_QualityLV = data.quality_lv;
        // An id of "0" shows as an empty box, but m_ID keeps "0", so loading without editing the
        // id writes "0" back.
        id_Field.text = m_ID == "0" ? string.Empty : m_ID;
        level_Field.text = m_Level.ToString();
        star_Field.text = m_StarLV.ToString();
        quality_Field.text = m_QualityLV.ToString();
        gameObject.SetActive(true);
    }

    private void ValueCheck(InputField target)
    {
        if (target == star_Field)
        {
            // Star must be 1 to 10: entering 11 or 0 replaces the text with "1", while 10 is kept;
            // quality and level below follow the same pattern with limits 19 and 99.
            if (star_Field.text.LoadInt() > 10 || star_Field.text.LoadInt() <= 0)
            {
                star_Field.text = "1";
            }
            m_StarLV = star_Field.text.LoadInt();
        }
        else if (target == quality_Field)
        {
            if (quality_Field.text.LoadInt() > 19 || quality_Field.text.LoadInt() <= 0)
            {
                quality_Field.text = "1";
            }
            m_QualityLV = quality_Field.text.LoadInt();
        }
        else if (target == level_Field)
        {
            if (level_Field.text.LoadInt() > 99 || level_Field.text.LoadInt() <= 0)
            {
                level_Field.text = "1";
            }
            m_Level = level_Field.text.LoadInt();
        }
        else if (target == id_Field)
        {
            // The id is stored exactly as typed, with no range check.
            m_ID = id_Field.text;
        }
    }

    private void OnClick(GameObject obj)
    {
        if (obj == load_Obj)
        {
            MonoBehaviourSingleton<GameplayTestManager>.Instance.SetParty(m_Index, m_ID, m_Level, m_StarLV, m_QualityLV);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_EditorTest>(PopPanelType.EditorTest).RefreshCharacter();

            if (onConfirm != null)
            {
                onConfirm(gameObject);
            }
        }
        else if (obj == cancel_Obj)
        {
            if (onCancel != null)
            {
                onCancel(gameObject);
            }
        }

        // Runs after either button, so the panel closes whether or not a callback is assigned.
        gameObject.SetActive(false);
    }
    #endregion
    #endregion
}
