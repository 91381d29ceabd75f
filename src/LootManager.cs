using System.Collections.Generic;
using ElneRo;
using UnityEngine;

/// <summary>
/// Loot dropped where enemies die. The stage's loot (StageInfo.dropArray, from the entry reply) is
/// dealt out over the kills: each kill before the last wave drops the next item (gold and items as
/// the stage type's gold_loot / item_loot allow), the last kill of the last wave drops the rest.
/// The rewards themselves are the server's; this is what the field shows picked up.
/// </summary>
public class LootManager : MonoBehaviourSingleton<LootManager>
{
    private int m_Next;
    private List<CLASS.ItemInfo> m_Dropped = new List<CLASS.ItemInfo>();

    public List<CLASS.ItemInfo> Dropped { get { return m_Dropped; } }

    public void Clear()
    {
        m_Next = 0;
        m_Dropped.Clear();
    }

    public void CheckLoot(Vector2 pos, bool isLastDrop = false)
    {
        var info = DataManager.Instance.GetLastEnteredStageInfo();
        if (info == null || info.dropArray == null) return;
        var typeData = GameplayManager.Instance.StageTypeData;
        do
        {
            if (m_Next >= info.dropArray.Length) return;
            var item = info.dropArray[m_Next++];
            if (item == null) continue;
            bool isGold = item.type == ENUM.ItemOneSlotType.Currency;
            if (typeData != null && (isGold ? !(bool)typeData.gold_loot : !(bool)typeData.item_loot)) continue;
            m_Dropped.Add(item);
        } while (isLastDrop);
    }
}
