/*
 * Fills a pooled list of item slots with the reward of the floor the party is on today, and closes
 * on the close button. In() looks the floor up in cave_data by today_floor as a string, follows
 * its reward_id into giftbox_reward_data and spawns one slot per reward entry through AddItem,
 * which CaveRewardList also calls with its own tag and list.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;

/// <summary>
/// What today's cave floor gives when won (cave_data's reward_id in giftbox_reward_data), opened by
/// Cave_Main's drop button.
/// </summary>
public class CaveDrop : GamePanel
{
    public GameObject item_Obj;
    public GameObject close_Btn;

    private const string ITEM_TAG = "CAVE_DROP_ITEM_TAG";
    private List<GameObject> m_ItemList = new List<GameObject>();

    private void Awake()
    {
        item_Obj.SetActive(false);
        EventListener.Get(close_Btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        // In runs on every opening, so last opening's slots go back to the pool first; without
        // this they would pile up.
        PoolManager.Instance.DespawnList(ITEM_TAG, m_ItemList);
        string rewardId = GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).reward_id;
        foreach (var reward in GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(rewardId).reward_list)
        {
            AddItem(item_Obj, ITEM_TAG, m_ItemList, reward);
        }
        base.In();
    }

    /// <summary>A giftbox reward as an item slot (shared by CaveRewardList).</summary>
    public static GameObject AddItem(GameObject item, string tag, List<GameObject> list, APIClass.Master_Data.Reward_Data.reward_list_data reward)
    {
        GameObject obj = PoolManager.Instance.SpawnInList(tag, item, list);
        obj.name = reward.item_id;
        obj.GetComponent<Item_OneSlot2>().SetInfo(reward.item_id, reward.count, (ENUM.ItemOneSlotType)reward.type);
        obj.SetActive(true);
        return obj;
    }

    private void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveDrop);
    }
}
