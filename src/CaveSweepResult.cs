/*
 * Shows the rewards a cave sweep returned, floor by floor, from Cave_Sweep's receive_list. In()
 * returns both pools' objects, then for each key of receive_list spawns a header row with
 * localized text 031000001 filled with the key, followed by one item slot per reward in that
 * floor's reward_list.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cave sweep's result (Cave_Sweep's receive_list), opened by Cave_Main: one row per floor
/// swept with its rewards.
/// </summary>
public class CaveSweepResult : GamePanel
{
    public GameObject floor_Obj;
    public GameObject item_Obj;
    public GameObject close_Btn;

    private const string FLOOR_TAG = "CAVE_SWEEP_FLOOR_TAG";
    private const string ITEM_TAG = "CAVE_SWEEP_ITEM_TAG";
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
        PoolManager.Instance.DespawnList(ITEM_TAG, m_ItemList);
        PoolManager.Instance.DespawnList(FLOOR_TAG, m_FloorList);
        // An empty receive_list leaves the panel with no rows and no items.
        var receive = GameAPI.Instance.GetCave_Sweep().receive_list;
        foreach (string floor in receive.data_Dict.Keys)
        {
            GameObject row = PoolManager.Instance.SpawnInList(FLOOR_TAG, floor_Obj, m_FloorList);
            row.name = "Floor_" + floor;
            Utility.GetComponent<Text>(row, "Floor_Text").text = Localization.GetString("031000001", floor);
            row.SetActive(true);
            foreach (var reward in receive.GetData(floor).reward_list)
            {
                // CaveDrop.AddItem takes a giftbox entry, so these rewards, with reward_id,
                // quantity and reward_type, go through the same steps here.
                GameObject obj = PoolManager.Instance.SpawnInList(ITEM_TAG, item_Obj, m_ItemList);
                obj.name = reward.reward_id;
                obj.GetComponent<Item_OneSlot2>().SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type);
                obj.SetActive(true);
            }
        }
        base.In();
    }

    private void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveSweepResult);
    }
}
