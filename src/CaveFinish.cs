using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cave floor won (opened by Popup_BattleWin's continue): the clear time and the floor's loot
/// (Cave_Fight_Start's cave_loot and cave_special_loot). Continue goes back to the cave, the scene
/// action Cave_Main set before the fight.
/// </summary>
public class CaveFinish : GamePanel
{
    public Text time_Text;
    public Text continue_Text;
    public GameObject item_Obj;
    public GameObject continue_Btn;

    private const string ITEM_TAG = "CAVE_FINISH_ITEM_TAG";
    private List<GameObject> m_ItemList = new List<GameObject>();
    private int m_ClearTime;

    private void Awake()
    {
        item_Obj.SetActive(false);
        EventListener.Get(continue_Btn).onClick = OnClickFunction;
    }

    /// <summary>data[0]: the clear time in seconds.</summary>
    public override void SetInfo(params object[] data)
    {
        m_ClearTime = Utility.LoadInt(data[0], 0);
    }

    public override void In()
    {
        time_Text.text = Localization.GetString("009000025", m_ClearTime);
        continue_Text.text = Localization.GetString("009000028");
        PoolManager.Instance.DespawnList(ITEM_TAG, m_ItemList);
        var fight = GameAPI.Instance.GetCave_Fight_Start();
        if (fight != null)
        {
            AddItems(fight.cave_loot);
            AddItems(fight.cave_special_loot);
        }
        base.In();
    }

    private void AddItems(APIClass.Cave_Fight_Start.Reward_Data[] rewards)
    {
        if (rewards == null) return;
        foreach (var reward in rewards)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(ITEM_TAG, item_Obj, m_ItemList);
            obj.name = reward.reward_id;
            obj.GetComponent<Item_OneSlot2>().SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type);
            obj.SetActive(true);
        }
    }

    private void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con01");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveFinish);
        GameManager.Instance.LoadScenes("Menu");
    }
}
