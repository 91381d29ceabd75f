/// <summary>
/// 自動生成程式碼，請勿自行修改
/// </summary>

using UnityEngine;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : ElneRo.MonoBehaviourSingleton<GameAPI>
{

    /// <summary>
    /// 序號兌換
    /// </summary>
    /// <param name='redeem_code'>
    /// 兌換序號
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Redeem_Code(string redeem_code, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // No reply handler is passed, so nothing is cached for this action. The result reaches the
        // caller only through callback.
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("redeem_code", redeem_code);

        HttpRequestToServer(ACTION_PLAYER_REDEEM_CODE, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 刷新排行榜(即時戰鬥中使用)
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Refresh_Ranking_Realtime_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // A GET with a null parameter map sends no body fields. The reply handler caches the
        // parsed ranking for GetPlayer_Refresh_Ranking_Realtime_List.
        ListenPack pack = createListenPack(OnPlayer_Refresh_Ranking_Realtime_List, callback, userData);

        HttpRequestToServer(ACTION_PLAYER_REFRESH_RANKING_REALTIME_LIST, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 刷新排行榜(即時戰鬥中使用)
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Refresh_Ranking_Realtime_List(DataPack pack)
    {
        // Each reply replaces the previous cached object. The getter returns null until the first
        // reply has been parsed.
        mPlayer_Refresh_Ranking_Realtime_List = (APIClass.Player_Refresh_Ranking_Realtime_List) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Refresh_Ranking_Realtime_List));
    }

    /// <summary>
    /// 刷新排行榜(即時戰鬥中使用)
    /// 取得數據
    /// </summary>
    public APIClass.Player_Refresh_Ranking_Realtime_List GetPlayer_Refresh_Ranking_Realtime_List()
    {
        // This returns the same cached instance each time, so changes a screen makes to it are
        // seen by every other reader until the next reply replaces it.
        return mPlayer_Refresh_Ranking_Realtime_List;
    }

    /// <summary>
    /// 刷新商店
    /// </summary>
    /// <param name='shop_type'>
    /// 商店類型
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Refresh_Shop(int shop_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Unlike Player_Shop_Info, which takes an array of shop types, this sends a single
        // shop_type.
        ListenPack pack = createListenPack(OnPlayer_Refresh_Shop, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("shop_type", shop_type);

        HttpRequestToServer(ACTION_PLAYER_REFRESH_SHOP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 刷新商店
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Refresh_Shop(DataPack pack)
    {
        // The refresh reply is cached in its own field, even though it has the same type as the
        // shop info reply. After a refresh, GetPlayer_Shop_Info still returns the older shop info
        // reply until Player_Shop_Info is called again.
        mPlayer_Refresh_Shop = (APIClass.Player_Shop_Info) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Shop_Info));
    }

    /// <summary>
    /// 刷新商店
    /// 取得數據
    /// </summary>
    public APIClass.Player_Shop_Info GetPlayer_Refresh_Shop()
    {
        return mPlayer_Refresh_Shop;
    }

    /// <summary>
    /// 設置隊長
    /// </summary>
    /// <param name='unit_id'>
    /// 設置的英雄ID
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Set_Leader(int unit_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("unit_id", unit_id);

        HttpRequestToServer(ACTION_PLAYER_SET_LEADER, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 設置隊伍
    /// </summary>
    /// <param name='party_num'>
    /// 要替換的隊伍索引
    /// </param>
    /// <param name='party_data'>
    /// 傳入此陣列，Server會去替換舊有的
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Set_Party(int party_num, int[] party_data, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("party_num", party_num);
        // The server replaces the whole stored party at party_num with this array, so it must hold
        // the full lineup, not only changed slots.
        paramDic.Add("party_data", party_data);

        HttpRequestToServer(ACTION_PLAYER_SET_PARTY, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 設置編隊(支持任意組隊一次寫入)
    /// </summary>
    /// <param name='list'>
    /// 编队列表
    /// 0到5为队伍格子，
    /// 其他索引不会送出
    /// </param>
    /// <param name='nowPartyIndex'>
    /// 設定隊伍
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Set_Party_All(Dictionary<string, int[]> list, int nowPartyIndex, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> paramDic = new Dictionary<string, object>();

        // The filtered copy keeps the caller's dictionary unchanged. A null list throws at the
        // foreach.
        Dictionary<string, int[]> newList = new Dictionary<string, int[]>();
        foreach (string keynum in list.Keys)
        {
            // Only slots 0 to 5 are sent. int.Parse throws FormatException on a non-numeric key
            // and OverflowException on one out of int range, before any request goes out. Negative
            // keys pass this check and are sent.
            if (int.Parse(keynum) < 6)
            {
                // The arrays are added by reference, so changing the caller's arrays before the
                // request is serialized would change what is sent.
                newList.Add(keynum, list[keynum]);
            }
        }

        // The server gets the filtered map under "party_list", keyed by the original string slot
        // numbers, e.g. {"0":[...], "3":[...]}. Key "7" would be dropped.
        paramDic.Add("party_list", newList);

        // The active party index is sent as is; it is not checked against the slots kept above.
        paramDic.Add("use_party", nowPartyIndex);

        HttpRequestToServer(ACTION_PLAYER_SET_PARTY_ALL, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 設置簽名
    /// </summary>
    /// <param name='signature'>
    /// 簽名
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Set_Signature(string signature, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("signature", signature);

        HttpRequestToServer(ACTION_PLAYER_SET_SIGNATURE, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 請求商店信息
    /// </summary>
    /// <param name='shop_type'>
    /// 商店类型
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Shop_Info(int[] shop_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // shop_type is an array, so several shops can be requested at once. The parsed reply
        // replaces the cache as a whole.
        ListenPack pack = createListenPack(OnPlayer_Shop_Info, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("shop_type", shop_type);

        HttpRequestToServer(ACTION_PLAYER_SHOP_INFO, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 請求商店信息
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Shop_Info(DataPack pack)
    {
        mPlayer_Shop_Info = (APIClass.Player_Shop_Info) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Shop_Info));
    }

    /// <summary>
    /// 請求商店信息
    /// 取得數據
    /// </summary>
    public APIClass.Player_Shop_Info GetPlayer_Shop_Info()
    {
        return mPlayer_Shop_Info;
    }

    /// <summary>
    /// 神器装备
    /// </summary>
    /// <param name='unit_id'>
    /// 英雄ID
    /// </param>
    /// <param name='soul_id'>
    /// 神器ID(0=取消穿戴)
    /// </param>
    /// <param name='soul_using'>
    /// 是否启用神器(0=否 1=是)
    /// </param>
    /// <param name='space'>
    /// 装备位置
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Soul_Equipped(int unit_id, string soul_id, int soul_using, int space, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("unit_id", unit_id);
        // The artifact ID goes out under the key "id", not "soul_id", after conversion to an int
        // by LoadInt with 0 as its second argument. Per the parameter doc, an ID of 0 means
        // unequip.
        paramDic.Add("id", ElneRo.Utility.LoadInt(soul_id, 0));
        paramDic.Add("soul_using", soul_using);
        paramDic.Add("space", space);

        HttpRequestToServer(ACTION_PLAYER_SOUL_EQUIPPED, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 增加神器存储位
    /// </summary>
    /// <param name='space'>
    /// 增加個數
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Soul_Expansion(int space, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // The server key is "number" even though the parameter is named space.
        paramDic.Add("number", space);

        HttpRequestToServer(ACTION_PLAYER_SOUL_EXPANSION, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 神器碎片合成
    /// </summary>
    /// <param name='item_id'>
    /// 要合成的碎片道具ID
    /// </param>
    /// <param name='number'>
    /// 要合成的個數
    /// </param>
    /// <param name='star'>
    /// 要合成的神器星級
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Soul_Frag_Mixing(string item_id, int number, int star, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("item_id", item_id);
        paramDic.Add("number", number);
        paramDic.Add("star", star);

        HttpRequestToServer(ACTION_PLAYER_SOUL_FRAG_MIXING, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 神器升星
    /// </summary>
    /// <param name='item_id'>
    /// 神器ID
    /// </param>
    /// <param name='number'>
    /// 神器数量
    /// </param>
    /// <param name='star'>
    /// 进化的神器星级
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Soul_Star_Up(string item_id, int number, int star, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("item_id", item_id);
        paramDic.Add("number", number);
        paramDic.Add("star", star);

        HttpRequestToServer(ACTION_PLAYER_SOUL_STAR_UP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 专武品质升级
    /// </summary>
    /// <param name='unit_id'>
    /// 英雄ID
    /// </param>
    /// <param name='equip_type'>
    /// 专武位置(1、2、3)
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Special_Equip_Quality_Up(int unit_id, int equip_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("unit_id", unit_id);
        paramDic.Add("equip_type", equip_type);

        HttpRequestToServer(ACTION_PLAYER_SPECIAL_EQUIP_QUALITY_UP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 专武强化
    /// </summary>
    /// <param name='unit_id'>
    /// 英雄ID
    /// </param>
    /// <param name='equip_type'>
    /// 专武位置(1、2、3)
    /// </param>
    /// <param name='item_list'>
    /// 材料道具列表 [{"1":1}, {"2":1}]
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Special_Equip_Strengthen(int unit_id, int equip_type, Dictionary<string, int> item_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("unit_id", unit_id);
        paramDic.Add("equip_type", equip_type);
        // The materials map is serialized as one object, keyed by item ID string with a count as
        // each value.
        paramDic.Add("item_list", item_list);

        HttpRequestToServer(ACTION_PLAYER_SPECIAL_EQUIP_STRENGTHEN, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 关卡详细信息
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Stage(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_Stage, callback, userData);

        HttpRequestToServer(ACTION_PLAYER_STAGE, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 关卡详细信息
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Stage(DataPack pack)
    {
        mPlayer_Stage = (APIClass.Player_Stage) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Stage));
    }

    /// <summary>
    /// 关卡详细信息
    /// 取得數據
    /// </summary>
    public APIClass.Player_Stage GetPlayer_Stage()
    {
        return mPlayer_Stage;
    }

    /// <summary>
    /// 购买关卡扫荡次数
    /// </summary>
    /// <param name='stage_id'>
    /// 當前關卡ID
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Stage_Charge_Sweep_Count(string stage_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // The stage ID is sent as a string. The parsed reply is cached separately from the sweep
        // result.
        ListenPack pack = createListenPack(OnPlayer_Stage_Charge_Sweep_Count, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("stage_id", stage_id);

        HttpRequestToServer(ACTION_PLAYER_STAGE_CHARGE_SWEEP_COUNT, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 购买关卡扫荡次数
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Stage_Charge_Sweep_Count(DataPack pack)
    {
        mPlayer_Stage_Charge_Sweep_Count = (APIClass.Player_Stage_Charge_Sweep_Count) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Stage_Charge_Sweep_Count));
    }

    /// <summary>
    /// 购买关卡扫荡次数
    /// 取得數據
    /// </summary>
    public APIClass.Player_Stage_Charge_Sweep_Count GetPlayer_Stage_Charge_Sweep_Count()
    {
        return mPlayer_Stage_Charge_Sweep_Count;
    }

    /// <summary>
    /// 支援角色列表
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Stage_Support(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_Stage_Support, callback, userData);

        HttpRequestToServer(ACTION_PLAYER_STAGE_SUPPORT, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 支援角色列表
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Stage_Support(DataPack pack)
    {
        mPlayer_Stage_Support = (APIClass.Player_Stage_Support) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Stage_Support));
    }

    /// <summary>
    /// 支援角色列表
    /// 取得數據
    /// </summary>
    public APIClass.Player_Stage_Support GetPlayer_Stage_Support()
    {
        return mPlayer_Stage_Support;
    }

    /// <summary>
    /// 扫荡关卡
    /// </summary>
    /// <param name='stage_id'>
    /// 關卡ID
    /// </param>
    /// <param name='count'>
    /// 扫荡次数
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Stage_Sweep(string stage_id, int count, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // count is sent as given. The parsed sweep result replaces the previous one in the cache.
        ListenPack pack = createListenPack(OnPlayer_Stage_Sweep, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("stage_id", stage_id);
        paramDic.Add("count", count);

        HttpRequestToServer(ACTION_PLAYER_STAGE_SWEEP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 扫荡关卡
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Stage_Sweep(DataPack pack)
    {
        mPlayer_Stage_Sweep = (APIClass.Player_Stage_Sweep) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Stage_Sweep));
    }

    /// <summary>
    /// 扫荡关卡
    /// 取得數據
    /// </summary>
    public APIClass.Player_Stage_Sweep GetPlayer_Stage_Sweep()
    {
        return mPlayer_Stage_Sweep;
    }

    /// <summary>
    /// 藏宝阁信息
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Stage_Treasure_Info(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_Stage_Treasure_Info, callback, userData);

        HttpRequestToServer(ACTION_PLAYER_STAGE_TREASURE_INFO, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 藏宝阁信息
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Stage_Treasure_Info(DataPack pack)
    {
        mPlayer_Stage_Treasure_Info = (APIClass.Player_Stage_Treasure_Info) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Stage_Treasure_Info));
    }

    /// <summary>
    /// 藏宝阁信息
    /// 取得數據
    /// </summary>
    public APIClass.Player_Stage_Treasure_Info GetPlayer_Stage_Treasure_Info()
    {
        return mPlayer_Stage_Treasure_Info;
    }

    /// <summary>
    /// 战斗结算
    /// </summary>
    /// <param name='evaluate'>
    /// 回合数
    /// </param>
    /// <param name='score'>
    /// 战力分数
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Stage_Victory(int[] evaluate, int score, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_Stage_Victory, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // The evaluate parameter is documented as a round count but is sent as an int array under
        // "evaluate", together with the power score.
        paramDic.Add("evaluate", evaluate);
        paramDic.Add("score", score);

        HttpRequestToServer(ACTION_PLAYER_STAGE_VICTORY, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 战斗结算
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Stage_Victory(DataPack pack)
    {
        mPlayer_Stage_Victory = (APIClass.Player_Stage_Victory) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Stage_Victory));
    }

    /// <summary>
    /// 战斗结算
    /// 取得數據
    /// </summary>
    public APIClass.Player_Stage_Victory GetPlayer_Stage_Victory()
    {
        return mPlayer_Stage_Victory;
    }

    /// <summary>
    /// 所有角色信息
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Unit(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_Unit, callback, userData);

        HttpRequestToServer(ACTION_PLAYER_UNIT, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 所有角色信息
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Unit(DataPack pack)
    {
        mPlayer_Unit = (APIClass.Player_Unit) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Unit));
    }

    /// <summary>
    /// 所有角色信息
    /// 取得數據
    /// </summary>
    public APIClass.Player_Unit GetPlayer_Unit()
    {
        return mPlayer_Unit;
    }

    /// <summary>
    /// 英雄羈絆批次升級
    /// </summary>
    /// <param name='unit_id'>
    /// 英雄ID
    /// </param>
    /// <param name='material_list'>
    /// 材料ID列表
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Unit_Intimacy_Batch_Up(int unit_id, int[] material_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_Unit_Intimacy_Batch_Up, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("unit_id", unit_id);
        // Materials are sent as an int array in the order given.
        paramDic.Add("material_list", material_list);

        HttpRequestToServer(ACTION_PLAYER_UNIT_INTIMACY_BATCH_UP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 英雄羈絆批次升級
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Unit_Intimacy_Batch_Up(DataPack pack)
    {
        mPlayer_Unit_Intimacy_Batch_Up = (APIClass.Player_Unit_Intimacy_Batch_Up) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Unit_Intimacy_Batch_Up));
    }

    /// <summary>
    /// 英雄羈絆批次升級
    /// 取得數據
    /// </summary>
    public APIClass.Player_Unit_Intimacy_Batch_Up GetPlayer_Unit_Intimacy_Batch_Up()
    {
        return mPlayer_Unit_Intimacy_Batch_Up;
    }

    /// <summary>
    /// 英雄羈絆升級
    /// </summary>
    /// <param name='unit_id'>
    /// 要升阶的英雄ID
    /// </param>
    /// <param name='material_index'>
    /// 材料ID
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Unit_Intimacy_Up(int unit_id, int material_index, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_Unit_Intimacy_Up, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("unit_id", unit_id);
        paramDic.Add("material_index", material_index);

        HttpRequestToServer(ACTION_PLAYER_UNIT_INTIMACY_UP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 英雄羈絆升級
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Unit_Intimacy_Up(DataPack pack)
    {
        mPlayer_Unit_Intimacy_Up = (APIClass.Player_Unit_Intimacy_Up) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Unit_Intimacy_Up));
    }

    /// <summary>
    /// 英雄羈絆升級
    /// 取得數據
    /// </summary>
    public APIClass.Player_Unit_Intimacy_Up GetPlayer_Unit_Intimacy_Up()
    {
        return mPlayer_Unit_Intimacy_Up;
    }

    /// <summary>
    /// 英雄合成&解锁
    /// </summary>
    /// <param name='unit_id'>
    /// 要合成的英雄ID
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Unit_Merge_Fragment(int unit_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("unit_id", unit_id);

        HttpRequestToServer(ACTION_PLAYER_UNIT_MERGE_FRAGMENT, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 英雄品阶升级
    /// </summary>
    /// <param name='quality_up_list'>
    /// 要升级的英雄清单
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Unit_Quality_Up(Dictionary<string, int> quality_up_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // One request can upgrade several heroes. The map is keyed by hero ID string.
        paramDic.Add("quality_up_list", quality_up_list);

        HttpRequestToServer(ACTION_PLAYER_UNIT_QUALITY_UP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 英雄技能升级
    /// </summary>
    /// <param name='skill_up_list'>
    /// 要升级的英雄清单
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Unit_Skill_Up(Dictionary<string, int[]> skill_up_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // Each hero ID key maps to an int array of skill entries, sent as a nested JSON array.
        paramDic.Add("skill_up_list", skill_up_list);

        HttpRequestToServer(ACTION_PLAYER_UNIT_SKILL_UP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 英雄升星
    /// </summary>
    /// <param name='star_up_list'>
    /// 要升级的英雄清单
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Unit_Star_Up(Dictionary<string, int> star_up_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("star_up_list", star_up_list);

        HttpRequestToServer(ACTION_PLAYER_UNIT_STAR_UP, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 英雄专武强化
    /// </summary>
    /// <param name='unit_id'>
    /// 英雄ID
    /// </param>
    /// <param name='item_list'>
    /// 材料道具列表
    ///参数格式：[{"1":1}, {"2":2}]
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Unit_Strengthen(int unit_id, Dictionary<string, int> item_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("unit_id", unit_id);
        // This uses the same item ID string to count map as the per-slot strengthen call, but it
        // has no equip_type.
        paramDic.Add("item_list", item_list);

        HttpRequestToServer(ACTION_PLAYER_UNIT_STRENGTHEN, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 万用碎片兑换
    /// </summary>
    /// <param name='conversion_list'>
    /// 英雄清单(英雄-数量)
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Universal_Fragment(Dictionary<string, int> conversion_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // The map is keyed by hero ID string, with the number of universal fragments to convert
        // for that hero as its value.
        paramDic.Add("conversion_list", conversion_list);

        HttpRequestToServer(ACTION_PLAYER_UNIVERSAL_FRAGMENT, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 指定玩家信息
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_User_Info(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_User_Info, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // uid stays a string here, unlike the guild calls, which convert their IDs to int.
        paramDic.Add("uid", uid);

        HttpRequestToServer(ACTION_PLAYER_USER_INFO, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 指定玩家信息
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_User_Info(DataPack pack)
    {
        mPlayer_User_Info = (APIClass.Player_User_Info) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_User_Info));
    }

    /// <summary>
    /// 指定玩家信息
    /// 取得數據
    /// </summary>
    public APIClass.Player_User_Info GetPlayer_User_Info()
    {
        return mPlayer_User_Info;
    }

    /// <summary>
    /// 指定玩家队伍信息
    /// </summary>
    /// <param name='uid'>
    /// 玩家id
    /// </param>
    /// <param name='team_id'>
    /// 队伍位置
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_User_Teaminfo(string uid, int team_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_User_Teaminfo, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("uid", uid);
        // team_id picks one of the target player's parties. The cached reply holds only the last
        // party requested.
        paramDic.Add("team_id", team_id);

        HttpRequestToServer(ACTION_PLAYER_USER_TEAMINFO, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 指定玩家队伍信息
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_User_Teaminfo(DataPack pack)
    {
        mPlayer_User_Teaminfo = (APIClass.Player_User_Teaminfo) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_User_Teaminfo));
    }

    /// <summary>
    /// 指定玩家队伍信息
    /// 取得數據
    /// </summary>
    public APIClass.Player_User_Teaminfo GetPlayer_User_Teaminfo()
    {
        return mPlayer_User_Teaminfo;
    }

    /// <summary>
    /// VIP征战情况列表
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Player_Vip_Status(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnPlayer_Vip_Status, callback, userData);

        HttpRequestToServer(ACTION_PLAYER_VIP_STATUS, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// VIP征战情况列表
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnPlayer_Vip_Status(DataPack pack)
    {
        mPlayer_Vip_Status = (APIClass.Player_Vip_Status) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Vip_Status));
    }

    /// <summary>
    /// VIP征战情况列表
    /// 取得數據
    /// </summary>
    public APIClass.Player_Vip_Status GetPlayer_Vip_Status()
    {
        return mPlayer_Vip_Status;
    }

    /// <summary>
    /// 服务器列表请求
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Server_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnServer_List, callback, userData);
        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // The platform ID is read from the singleton instance when the request is built, so it
        // must be set before the server list is requested.
        paramDic.Add("platform_id", Instance.PlatformID);

        HttpRequestToServer(ACTION_SERVER_LIST, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 服务器列表请求
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnServer_List(DataPack pack)
    {
        // The server list is cached like other replies. It is overwritten on each request, and the
        // getter returns null before the first reply.
        mServer_List = (APIClass.Server_List) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Server_List));
    }

    /// <summary>
    /// 服务器列表请求
    /// 取得數據
    /// </summary>
    public APIClass.Server_List GetServer_List()
    {
        return mServer_List;
    }

    /// <summary>
    /// 剧情检查(完成)
    /// </summary>
    /// <param name='story_id'>
    /// 自定义ID
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Story_Check_Point(string[] story_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // Several story IDs are marked complete in one request. They are sent as a string array,
        // not numbers.
        paramDic.Add("story_id", story_id);

        HttpRequestToServer(ACTION_STORY_CHECK_POINT, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 剧情列表
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Story_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnStory_List, callback, userData);

        HttpRequestToServer(ACTION_STORY_LIST, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 剧情列表
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnStory_List(DataPack pack)
    {
        mStory_List = (APIClass.Story_List) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Story_List));
    }

    /// <summary>
    /// 剧情列表
    /// 取得數據
    /// </summary>
    public APIClass.Story_List GetStory_List()
    {
        return mStory_List;
    }

    /// <summary>
    /// 剧情回溯
    /// </summary>
    /// <param name='story_type'>
    /// 剧情类型
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  Story_Reset(int story_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("story_type", story_type);

        HttpRequestToServer(ACTION_STORY_RESET, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 行会申请
    /// </summary>
    /// <param name='corps_id'>
    /// 行会ID
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  System_Corps_Application(string corps_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // int.Parse throws on a null, non-numeric or out-of-range corps_id. The listen pack is
        // already built at that point, but no request is sent. The server receives the ID as a
        // number, not a string.
        paramDic.Add("corps_id", int.Parse(corps_id));

        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 行会申请取消
    /// </summary>
    /// <param name='corps_id'>
    /// 行会ID
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  System_Corps_Application_Cancel(string corps_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // Same conversion as the application request: a non-numeric corps_id throws here, before
        // any request, and the ID goes out as a number.
        paramDic.Add("corps_id", int.Parse(corps_id));

        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION_CANCEL, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 行会查询申请列表
    /// </summary>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  System_Corps_Application_Query(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnSystem_Corps_Application_Query, callback, userData);

        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION_QUERY, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 行会查询申请列表
    /// 回傳處理
    /// </summary>
    /// <param name='pack'>
    /// 傳入的封包
    /// </param>
    private void  OnSystem_Corps_Application_Query(DataPack pack)
    {
        mSystem_Corps_Application_Query = (APIClass.System_Corps_Application_Query) ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Corps_Application_Query));
    }

    /// <summary>
    /// 行会查询申请列表
    /// 取得數據
    /// </summary>
    public APIClass.System_Corps_Application_Query GetSystem_Corps_Application_Query()
    {
        return mSystem_Corps_Application_Query;
    }

    /// <summary>
    /// 行会通过申请
    /// </summary>
    /// <param name='id'>
    /// 申请人ID
    /// </param>
    /// <param name='type'>
    /// 1:通过 2:拒绝
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  System_Corps_Approved(int id, int type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("id", id);
        // type 1 approves and type 2 rejects the single applicant with this id.
        paramDic.Add("type", type);

        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPROVED, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 行会全部通过
    /// </summary>
    /// <param name='type'>
    /// 1:通过 2:拒绝
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  System_Corps_Approved_All(int type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        // type 1 approves and type 2 rejects every pending application in one request.
        paramDic.Add("type", type);

        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPROVED_ALL, paramDic, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 行会创建
    /// </summary>
    /// <param name='name'>
    /// 行会名稱
    /// </param>
    /// <param name='image'>
    /// 图片路径
    /// </param>
    /// <param name='callback'>
    /// 網路請求回調
    /// </param>
    /// <param name='userData'>
    /// 使用者自定義數據
    /// </param>
    /// <param name='lockButton'>
    /// 鎖定按鈕
    /// </param>
    public void  System_Corps_Create(string name, string image, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);

        Dictionary<string, object> paramDic = new Dictionary<string, object>();
        paramDic.Add("name", name);
        // The image path is sent as given, as a string.
        paramDic.Add("image", image);

        HttpRequestToServer(ACTION_SYSTEM_CORPS_CREATE, paramDic, RequestType.POST, pack, lockButton);
    }
}
