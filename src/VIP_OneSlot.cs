/*
 * Displays one VIP level's purchase pack: title, old and current price, a list of perk lines, a
 * list of reward items and a buy button. SetInfo reads everything for the given level from
 * DataManager and keeps the level, price and owning IAP_Main for later use. SetButtonState allows
 * buying only when the player's VIP level is at least the pack level and the pack is not marked
 * bought. Perk and reward rows come from PoolManager and are tracked in two lists so they can be
 * returned. A buy click asks for confirmation, and a successful purchase marks the pack bought
 * locally and refreshes the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System;

public class VIP_OneSlot : MonoBehaviour, IReset
{
    /// <summary>
    /// Assigned in SetInfo and used after a successful purchase, so SetInfo must run before any
    /// purchase can complete.
    /// </summary>
    IAP_Main main;

    #region EventHandler
    #endregion

    #region Field
    public Text title_Text;
    public GameObject content_Obj;

    public Text name_Text;
    public GameObject oldPrice_Obj;
    public GameObject nowPrice_Obj;
    public GameObject reward_Obj;
    public GameObject buy_Obj;
    public GameObject scrollRect_Obj;

    /// <summary>
    /// These keys name the pools, and the same key must be passed to spawn and to despawn so that
    /// rows return to the pool they came from.
    /// </summary>
    readonly string REWARD_OBJ_NAME = "VIP_OneSlot_REWARD_OBJ";
    readonly string CONTENT_OBJ_NAME = "VIP_OneSlot_CONTENT_OBJ";
    /// <summary>
    /// These lists hold the spawned rows so that DespawnList can return them all later.
    /// </summary>
    List<GameObject> m_RewardObjList = new List<GameObject>();
    List<GameObject> m_ContentObjList = new List<GameObject>();
    int m_Level = 0;
    int m_Price = 0;
    /// <summary>
    /// Copies the buy button's interactable state. OnClick checks this flag itself, since clicks
    /// arrive through EventListenerScroll rather than the Button.
    /// </summary>
    bool m_CanClick = false;
    #endregion

    #region SerializeField
    #endregion

    #region Unity's Function
    void Start()
    {
        EventListenerScroll.Get(buy_Obj).onClick = OnClick;
        // The scroll area is routed to the same handler, but OnClick acts only when the sender is
        // buy_Obj.
        EventListenerScroll.Get(scrollRect_Obj).onClick = OnClick;
    }
    #endregion

    #region Public Function
    /// <summary>
    /// 設定
    /// </summary>
    public void SetInfo(int level, IAP_Main _main)
    {
        main = _main;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_OBJ_NAME, m_RewardObjList);
        var pack_data = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Pack_Data(level);
        var info_data = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Data(level);
        // The "00" format pads the level to two digits: 5 becomes "05", and 12 stays "12".
        title_Text.text = Localization.GetString("001000026") + " " + level.ToString("00");
        name_Text.text = Localization.GetString("001000025") + " " + level.ToString("00") + " " + Localization.GetString("001000022");
        m_Level = level;
        // Kept for the HasEnoughQuartz check in OnClick. The "N0" format adds group separators and
        // drops decimals, so 12000 shows as "12,000" in a comma-grouping culture.
        m_Price = pack_data.price;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(oldPrice_Obj, Localization.GetString("001000018"), pack_data.o_price.ToString("N0"));
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(nowPrice_Obj, Localization.GetString("001000019"), pack_data.price.ToString("N0"));
        SetButtonState();

        for (int i = 0; i < pack_data.v_func_id.Length; i++)
        {
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CONTENT_OBJ_NAME, content_Obj, m_ContentObjList);
            string _id = pack_data.v_func_id[i];
            var _info = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Info_Data(_id);
            Utility.DebugLog(_info.param_id);
            Utility.DebugLog(_info.param_id.GetType());
            string _text = string.Empty;
            // These three param_ids are localized without a value argument. Every other id fills
            // its text with an int read from the level's VIP data, using param_id as the key for
            // Utility.GetValue.
            if (_info.param_id == "arena_skip_battle" || // 跳過戰鬥要特殊處理
                _info.param_id == "stage_raid_count" || //副本掃蕩
                _info.param_id == "elite_raid_count") //精英掃蕩
            {
                _text = Localization.GetString(_info.text);
            }
            else
            {
                _text = Localization.GetString(_info.text, Utility.GetValue<int>(info_data, _info.param_id));
            }
            Utility.GetComponent<Text>(go, "Text").text = _text;
            
            go.SetActive(true);
        }

        for (int i = 0; i < pack_data.vip_pack.Length; i++)
        {
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_OBJ_NAME, reward_Obj, m_RewardObjList);
            Item_OneSlot2 item = go.GetComponent<Item_OneSlot2>();
            // Type 3 rewards are shown as currency. Items whose GetItemType is 4 or 6 use the
            // overload that takes an extra 0 argument, and all other items use the plain item
            // overload.
            if (pack_data.vip_pack[i].type == 3)
                item.SetInfo(pack_data.vip_pack[i].id, pack_data.vip_pack[i].quantity, ENUM.ItemOneSlotType.Currency);
            else if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(pack_data.vip_pack[i].id) == 4 ||
                MonoBehaviourSingleton<DataManager>.Instance.GetItemType(pack_data.vip_pack[i].id) == 6)
            {
                item.SetInfo(pack_data.vip_pack[i].id, pack_data.vip_pack[i].quantity, 0, ENUM.ItemOneSlotType.Item);
            }
            else
                item.SetInfo(pack_data.vip_pack[i].id, pack_data.vip_pack[i].quantity, ENUM.ItemOneSlotType.Item);
            go.SetActive(true);
        }
    }

    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CONTENT_OBJ_NAME, m_ContentObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_OBJ_NAME, m_RewardObjList);
    }
    #endregion

    #region Private Function
    /// <summary>
    /// 設定按鈕狀態
    /// </summary>
    void SetButtonState()
    {
        // The bought flag is looked up in the query map using the level converted to a string by
        // Utility.LoadString.
        bool isBuy = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Vip_Pack().query_vip_pack[Utility.LoadString(m_Level, string.Empty)];
        Utility.GetComponent<Text>(buy_Obj, "Buy_Text").text = isBuy ? Localization.GetString("001000005") : Localization.GetString("001000017");
        Button btn = buy_Obj.GetComponent<Button>();
        // Example: a level 3 pack with player vip_level 5 and not yet bought is enabled. If it is
        // already bought, or vip_level is 2, it is disabled.
        btn.interactable = m_Level <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level && !isBuy;
        m_CanClick = btn.interactable;
    }
    #endregion

    #region EventHandler
    /// <summary>
    /// OnClick
    /// </summary>
    void OnClick(GameObject go)
    {
        if (go == buy_Obj && m_CanClick)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            int openPrice = MonoBehaviourSingleton<DataManager>.Instance.GetVip_Pack_Data(m_Level).price;
            // The quartz check happens before the dialog opens. The purchase request is sent only
            // from the dialog's confirm callback; on too little quartz, only a message is shown.
            if (MonoBehaviourSingleton<DataManager>.Instance.HasEnoughQuartz(m_Price))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("001000028"), openPrice), () =>
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Vip_Pack(m_Level, OnPlayer_Buy_Vip_Pack);
                }, null);
            }
            else
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000030"), MessageType.Confirm);
        }
    }

    void OnPlayer_Buy_Vip_Pack(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The local flag is set before SetButtonState runs, so the recomputed state sees the
            // pack as bought and disables the button without a new query.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Vip_Pack().query_vip_pack[Utility.LoadString(m_Level, string.Empty)] = true; // 之後動態刷新按鈕的狀態用
            SetButtonState();
            main.CharTalk(IAP_Main.State.BuyVipSuccess);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000053"), MessageType.Confirm);
        }
        else
        {
            // On failure no state changes, so the button remains enabled and the purchase can be
            // tried again.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
        }
    }
    #endregion
}
