using UnityEngine;

/// <summary>
/// The editor-test popup's hub for one party slot: the slot's setup (EditorTest_Character) when it is empty,
/// else the slot's detail menu (EditorTest_Detail), whose buttons open the editor of that part of the unit.
/// </summary>
public class EditorTest_Info : MonoBehaviour
{
    public EditorTest_Character characterTest;
    public EditorTest_Detail detailTest;
    public EditorTest_Skill skillTest;
    public EditorTest_Stat statTest;
    public EditorTest_Relationship relationshipTest;
    public EditorTest_Soul soulTest;
    public EditorTest_SoulWeapon soulWeaponTest;

    private int m_Index;
    private string m_ID;

    private void Awake()
    {
        detailTest.onCharacter = () => SetCharacterInfo(m_Index);
        detailTest.onSkill = () => skillTest.SetInfo(m_ID, m_Index);
        detailTest.onStat = () => statTest.SetInfo(m_ID, m_Index);
        detailTest.onRelationship = () => relationshipTest.SetInfo(m_ID, m_Index);
        detailTest.onSoul = () => soulTest.SetInfo(m_ID, m_Index);
        detailTest.onSoulWeapon = () => soulWeaponTest.SetInfo(m_ID, m_Index);
        detailTest.onCancel = (GameObject obj) => obj.SetActive(false);
    }

    public void SetIndex(int index)
    {
        m_Index = index;
    }

    public void SetID(string id)
    {
        m_ID = id;
    }

    public void SetCharacterInfo(int index)
    {
        m_Index = index;
        characterTest.SetInfo(index);
    }

    public void ShowDetail()
    {
        detailTest.SetInfo();
    }
}
