using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The buffs the party holds in the cave today (Cave_Current's buff_list), opened by Cave_Main's
/// buff button: one row per buff with its name, description and count.
/// </summary>
public class CaveBuffList : GamePanel
{
    public GameObject buff_Obj;
    public GameObject close_Btn;

    private const string BUFF_TAG = "CAVE_BUFF_LIST_TAG";
    private List<GameObject> m_BuffList = new List<GameObject>();

    private void Awake()
    {
        buff_Obj.SetActive(false);
        EventListener.Get(close_Btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        PoolManager.Instance.DespawnList(BUFF_TAG, m_BuffList);
        foreach (var buff in GameAPI.Instance.GetCave_Current().buff_list)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(BUFF_TAG, buff_Obj, m_BuffList);
            SetBuff(obj, buff.Key, buff.Value);
        }
        base.In();
    }

    /// <summary>A buff row: cave_buff_data's name, description and icon, and how many are held.</summary>
    public static void SetBuff(GameObject obj, string buffId, int count)
    {
        var data = GameAPI.Instance.GetMaster_Data().cave_buff_data.GetData(buffId);
        obj.name = buffId;
        Utility.GetComponent<Text>(obj, "Name_Text").text = Localization.GetString(data.buff_name);
        Utility.GetComponent<Text>(obj, "Info_Text").text = Localization.GetString(data.buff_info);
        Utility.GetComponent<Text>(obj, "Count_Text").text = "x" + count;
        Utility.GetComponent<Image>(obj, "Icon_Image").sprite = SpriteManager.Instance.LoadSprite(data.status_icon);
        obj.SetActive(true);
    }

    private void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveBuffList);
    }
}
