using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// Fills the small "title: value" rows and the star rows that many screens share.
/// </summary>
public class ObjValueManager : MonoBehaviourSingleton<ObjValueManager>
{
    const string TITLE_TEXT = "Title_Text";
    const string VALUE_TEXT = "Value_Text";
    const string STAR = "Star";
    const string STAR_TAG = "ObjValueManager_Star";

    List<GameObject> m_StarList = new List<GameObject>();

    public void SetText(GameObject obj, string title, string value)
    {
        Utility.GetComponent<Text>(obj, TITLE_TEXT).text = title;
        Utility.GetComponent<Text>(obj, VALUE_TEXT).text = value;
    }

    /// <summary>
    /// Shows one star under starObj (cloned from its "Star" child) per star level of the unit.
    /// </summary>
    public void SetStarSlot(string charId, GameObject starObj)
    {
        ResetStarSlot();
        GameObject template = starObj.transform.Find(STAR).gameObject;
        template.SetActive(false);
        int star = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charId).star_lv;
        for (int i = 0; i < star; i++)
            MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAR_TAG, template, m_StarList);
    }

    public void ResetStarSlot()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_TAG, m_StarList);
    }
}
