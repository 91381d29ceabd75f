using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A cave floor won (opened by Popup_BattleWin's continue): the clear time and the floor's loot
/// (Cave_Fight_Start's cave_loot and cave_special_loot, or Cave_Special_Fight_Start's after a
/// strong enemy). Continue goes back to the cave, the scene action set before the fight.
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
        // A strong enemy's fight (stage "cave_" + a cave id above 1000, as StageInfo tells them) shows
        // Cave_Special_Fight_Start's loot.
        if (Utility.LoadInt(DataManager.Instance.GetLastEnteredStageInfo().stageId.Replace("cave_", string.Empty), 0) > 1000)
        {
            var special = GameAPI.Instance.GetCave_Special_Fight_Start();
            foreach (var reward in special.cave_loot) AddItem(reward.reward_id, reward.quantity, reward.reward_type);
            foreach (var reward in special.cave_special_loot) AddItem(reward.reward_id, reward.quantity, reward.reward_type);
        }
        else if (GameAPI.Instance.GetCave_Fight_Start() != null)
        {
            var fight = GameAPI.Instance.GetCave_Fight_Start();
            foreach (var reward in fight.cave_loot) AddItem(reward.reward_id, reward.quantity, reward.reward_type);
            foreach (var reward in fight.cave_special_loot) AddItem(reward.reward_id, reward.quantity, reward.reward_type);
        }
        base.In();
    }

    private void AddItem(string id, int quantity, int type)
    {
        GameObject obj = PoolManager.Instance.SpawnInList(ITEM_TAG, item_Obj, m_ItemList);
        obj.name = id;
        obj.GetComponent<Item_OneSlot2>().SetInfo(id, quantity, (ENUM.ItemOneSlotType)type);
        obj.SetActive(true);
    }

    private void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con01");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveFinish);
        GameManager.Instance.LoadScenes("Menu");
    }
}
