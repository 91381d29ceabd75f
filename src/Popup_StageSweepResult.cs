/*
 * Fills the sweep result view from two sources. SetInfo keeps the stage key and count it is given.
 * In reads the loot of the latest Player_Stage_Sweep reply held by GameAPI, so that reply must be
 * stored before the popup opens. Awake hides the row and item templates, which In only clones
 * through PoolManager. Each In returns the earlier clones to the pool, then nests each sweep's
 * items under its own row.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result of a main or elite stage sweep: Popup_EnterStageConfirm opens it with { stageKey, count }
/// after Player_Stage_Sweep. Shows the stage, the count and, for each sweep, the loot the reply
/// returned (one row per sweep, one Item_OneSlot2 per loot); the close button shuts it.
/// </summary>
public class Popup_StageSweepResult : GamePanel
{
    public Text title_Text;
    public Text stageName_Text;
    public Text count_Text;
    public GameObject sweep_Obj;
    public GameObject item_Obj;
    public GameObject close_Obj;

    private const string SWEEP_OBJ_TAG = "STAGE_SWEEP_OBJ_TAG";
    private const string ITEM_OBJ_TAG = "STAGE_SWEEP_ITEM_OBJ_TAG";
    private List<GameObject> m_SweepObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();
    private string m_StageId;
    private int m_Count;

    private void Awake()
    {
        sweep_Obj.SetActive(false);
        item_Obj.SetActive(false);
        EventListener.Get(close_Obj).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] data)
    {
        // data must hold at least two entries: with fewer, the array index throws before the
        // Utility defaults can apply.
        m_StageId = Utility.LoadString(data[0], string.Empty);
        m_Count = Utility.LoadInt(data[1], 0);
    }

    public override void In()
    {
        base.In();
        title_Text.text = Localization.GetString("010000041");
        stageName_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetStageName(m_StageId);
        count_Text.text = m_Count.ToString();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SWEEP_OBJ_TAG, m_SweepObjList);
        var lootArr = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Sweep().stage_loot;
        // A null loot array builds no rows, but the title, stage name and count are still shown.
        for (int i = 0; lootArr != null && i < lootArr.Length; i++)
        {
            GameObject row = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SWEEP_OBJ_TAG, sweep_Obj, m_SweepObjList);
            // Rows are numbered from one, so the sweep at i = 0 is named Sweep_1 and its title
            // shows "1".
            row.name = "Sweep_" + (i + 1);
            row.SetActive(true);
            Utility.GetComponent<Text>(row, "Title_Text").text = (i + 1).ToString();
            for (int j = 0; j < lootArr[i].Length; j++)
            {
                GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, item_Obj, m_ItemObjList);
                // Passing false keeps the item's local layout values instead of its world
                // position, so the row's layout places it.
                item.transform.SetParent(row.transform, false);
                item.SetActive(true);
                item.GetComponent<Item_OneSlot2>().SetInfo(lootArr[i][j].reward_id, lootArr[i][j].quantity, (ENUM.ItemOneSlotType)lootArr[i][j].reward_type);
            }
        }
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == close_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.StageSweepResult);
        }
    }
}
