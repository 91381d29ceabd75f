/*
 * Lists every floor in cave_data with its giftbox reward items. Each opening returns both pools'
 * objects, then walks cave_data's keys; for each key it spawns a header row whose text is
 * localized string 031000001 filled with the key, and then spawns that floor's items through
 * CaveDrop.AddItem.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every cave floor's reward (cave_data's reward_id in giftbox_reward_data), opened by Cave_Main's
/// reward button: one row per floor, then its items.
/// </summary>
public class CaveRewardList : GamePanel
{
    public GameObject floor_Obj;
    public GameObject item_Obj;
    public GameObject close_Btn;

    private const string FLOOR_TAG = "CAVE_REWARD_FLOOR_TAG";
    private const string ITEM_TAG = "CAVE_REWARD_ITEM_TAG";
    private List<GameObject> m_FloorList = new List<GameObject>();
    private List<GameObject> m_ItemList = new List<GameObject>();

    private void Awake()
    {
        floor_Obj.SetActive(false);
        item_Obj.SetActive(false);
        EventListener.Get(close_Btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Rows and items live in separate pools and lists, so both must be emptied or a reopened
        // panel shows every floor twice.
        PoolManager.Instance.DespawnList(ITEM_TAG, m_ItemList);
        PoolManager.Instance.DespawnList(FLOOR_TAG, m_FloorList);
        var caves = GameAPI.Instance.GetMaster_Data().cave_data;
        foreach (string floor in caves.data_Dict.Keys)
        {
            // Rows and items are spawned alternately, so a floor's row is followed by its items in
            // the order data_Dict gives its keys.
            GameObject row = PoolManager.Instance.SpawnInList(FLOOR_TAG, floor_Obj, m_FloorList);
            row.name = "Floor_" + floor;
            Utility.GetComponent<Text>(row, "Floor_Text").text = Localization.GetString("031000001", floor);
            row.SetActive(true);
            foreach (var reward in GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(caves.GetData(floor).reward_id).reward_list)
            {
                CaveDrop.AddItem(item_Obj, ITEM_TAG, m_ItemList, reward);
            }
        }
        base.In();
    }

    private void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveRewardList);
    }
}
