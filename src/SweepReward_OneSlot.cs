/*
 * One row of the sweep result. It shows a title, a gold amount and pooled item icons from the last
 * Dungeon_Sweep response. SetRewardInfo uses the bonus flag to choose dungeon_loot or bonus_loot
 * and fills the title and gold text from the entry at index. ShowItemAnimation later spawns an
 * icon for every entry of that list, one each quarter second, then calls ShowNext on the sweep
 * result popup. The icons are kept in itemList so SetRewardInfo and Reset can return them to the
 * pool.
 */
using ENUM;
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SweepReward_OneSlot : MonoBehaviour, IReset
{
    public GameObject itemOneSlot_obj;

    public Text title_text;
    public Text exp_text;
    public Text gold_text;

    /// <summary>
    /// Set by SetRewardInfo; it decides which loot list both the texts and the icon animation read.
    /// </summary>
    bool isBonus;
    readonly string ITEM_TAG = "ITEM_TAG";
    List<GameObject> itemList = new List<GameObject>();

    #region Main function

    // Set Reward
    public void SetRewardInfo(int index, int _difficult, bool _isBonus)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_TAG, itemList);
        isBonus = _isBonus;
        // Both amounts start at "+ 0"; only the gold text is changed below, and only when the
        // entry's reward_type is 3.
        gold_text.text = "+ 0";
        exp_text.text = "+ 0";
        // Regular rows are numbered from one, e.g. index 0 gives a title with 1.
        title_text.text = isBonus ? Localization.GetString("010000042") : Localization.GetString("010000066",index + 1);
        if (!isBonus)
        {
            // reward_type 3 counts as currency here and in the icon coroutines.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[index].reward_type == 3)
                gold_text.text = "+ " + MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[index].quantity;
        }
        else
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[index].reward_type == 3)
                gold_text.text = "+ " + MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[index].quantity;
        }
    }
    #endregion

    #region open Box

    public void ShowItemAnimation()
    {
        if (!isBonus)
        {
            StartCoroutine(CreateDungeonReward());
        }
        else
        {
            StartCoroutine(CreateBonusReward());
        }
    }
    IEnumerator CreateDungeonReward()
    {
        #region Curreny
        // Spawns icons for every entry of dungeon_loot, not just the one at index, waiting 0.25 s
        // after each, e.g. 4 entries take about 1 s; an empty list calls ShowNext at once.
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot.Length; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_type == 3)
            {
                GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                item.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].quantity, ENUM.ItemOneSlotType.Currency, null);
                item.SetActive(true);
            }
            else
            {
                GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                item.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().dungeon_loot[i].quantity, ENUM.ItemOneSlotType.Item, null);
                item.SetActive(true);
            }
            yield return new WaitForSeconds(.25f);
        }
        #endregion

        // Tells the result popup this row is done, so the next step starts only after the last
        // icon.
        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SPStageSweepResult>(ENUM.PopPanelType.SPStageSweepResult).ShowNext();
    }
    /// <summary>
    /// Same sequence as CreateDungeonReward, reading bonus_loot instead.
    /// </summary>
    IEnumerator CreateBonusReward()
    {
        #region Currency
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot.Length; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].reward_type == 3)
            {
                GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                item.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].reward_id,MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].quantity, ENUM.ItemOneSlotType.Currency,null);
                item.SetActive(true);
            }
            else
            {
                GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_TAG, itemOneSlot_obj, itemList);
                item.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].reward_id, MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Sweep().bonus_loot[i].quantity, ENUM.ItemOneSlotType.Item, null);
                item.SetActive(true);
            }
            yield return new WaitForSeconds(.25f);
        }
        #endregion

        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SPStageSweepResult>(ENUM.PopPanelType.SPStageSweepResult).ShowNext();
    }

    #endregion open Box

    #region interface function

    public void Reset()
    {
        // Returns this row's spawned icons to the pool when the row itself is reset.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_TAG, itemList);
    }
    #endregion
}
