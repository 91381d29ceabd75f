/*
 * Popup that combines copies of a soul at one star level into the next star. SetInfo stores the
 * soul before the popup opens, and OnIn draws it through SetSoulInfo. The drawing step computes
 * the owned count, the maximum number of combines and the coin cost, and rebuilds pooled stat
 * rows. The plus and minus buttons cycle the combine count, and the combine button sends count ×
 * rateNum copies. After a successful combine the soul list is reloaded, and then this popup and
 * the SoulSelect popup redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ENUM;
using APIClass;
using ElneRo;

public class Popup_SoulCombine : GamePanel {

    /// <summary>
    /// 魂印內容
    /// </summary>
    private APIClass.Player_Get_Soul_List.Soul_Data mData;
    /// <summary>
    /// 魂印名稱
    /// </summary>
    public Text soulName_Text;
    /// <summary>
    /// 前魂印窗格
    /// </summary>
    public GameObject leftBeforeSoul_Obj;
    /// <summary>
    /// 後魂印窗格
    /// </summary>
    public GameObject leftAfterSoul_Obj;
    /// <summary>
    /// 上魂印窗格
    /// </summary>
    public GameObject topBeforeSoul_Obj;
    /// <summary>
    /// 下魂印窗格
    /// </summary>
    public GameObject botAfterSoul_Obj;
    /// <summary>
    /// 擁有數量
    /// </summary>
    public Text ownCount_Text;
    /// <summary>
    /// 消耗數量
    /// </summary>
    public Text needCount_Text;
    /// <summary>
    /// 頂部標題
    /// </summary>
    public Text topTitle_Text;
    /// <summary>
    /// 提示標題
    /// </summary>
    public Text tipTitle_Text;
    /// <summary>
    /// 詢問合成次數
    /// </summary>
    public Text combine_Text;
    /// <summary>
    /// 資訊標題
    /// </summary>
    public Text infoTitle_Text;
    /// <summary>
    /// 需要次數標題
    /// </summary>
    public Text needCountTitle_Text;
    /// <summary>
    /// 需要金錢
    /// </summary>
    public Text needCoin_Text;
    /// <summary>
    /// 關閉按鈕
    /// </summary>
    public GameObject close_Btn;
    /// <summary>
    /// 增加按鈕
    /// </summary>
    public GameObject plus_Btn;
    /// <summary>
    /// 減少按鈕
    /// </summary>
    public GameObject dec_Btn;
    /// <summary>
    /// 改變的數量
    /// </summary>
    public Text changeNum_Text;
    /// <summary>
    /// 合成按鈕
    /// </summary>
    public GameObject combine_Btn;
    /// <summary>
    /// 轉換魂印按鈕
    /// </summary>
    public GameObject universal_Btn;
    /// <summary>
    /// 合成魂印所需數量
    /// </summary>
    private int needNumber;
    /// <summary>
    /// 改變的數量
    /// </summary>
    private int changeNum;
    /// <summary>
    /// 最大合成數量
    /// </summary>
    private int maxNum;
    /// <summary>
    /// 擁有數量
    /// </summary>
    private int ownNum;

    /// <summary>
    /// 合成比例
    /// </summary>
    private int rateNum = 2;
    /// <summary>
    /// 加值物件List
    /// </summary>
    private List<GameObject> plusCombineObjList = new List<GameObject>();
    public GameObject plusValue;
    public const string PLUSCOMBINEVALUE = "plusValueCombine";

    void Start () {
        EventListener.Get(close_Btn).onClick = OnClickFunction;
        EventListener.Get(plus_Btn).onClick = OnClickFunction;
        EventListener.Get(dec_Btn).onClick = OnClickFunction;
        EventListener.Get(combine_Btn).onClick = OnClickFunction;
        EventListener.Get(universal_Btn).onClick = OnClickFunction;
        infoTitle_Text.text = Localization.GetString("030000001");
    }
    void Update () {
	
	}

    public override void SetInfo(params object[] _data) {
        // The first argument must be a Soul_Data, or the cast throws.
        mData = (APIClass.Player_Get_Soul_List.Soul_Data)_data[0];
    }

    public override void In() {
        Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
        Utility.GetComponent<Text>(universal_Btn, "Title_Text").text = Localization.GetString("030000018");
        topTitle_Text.text = Localization.GetString("030000014");
        tipTitle_Text.text = Localization.GetString("030000015");
        combine_Text.text = Localization.GetString("030000016");
        needCountTitle_Text.text = Localization.GetString("030000017");
        // The labels are filled before base.In runs.
        base.In();
    }

    protected override void OnIn() {
        SetSoulInfo(mData);
    }

    protected override void OnOut() {
        // Returns the pooled stat rows when the popup closes.
        PoolManager.Instance.DespawnList(PLUSCOMBINEVALUE, plusCombineObjList);
    }

    /// <summary>
    /// 設定魂印資訊
    /// </summary>
    public void SetSoulInfo(Player_Get_Soul_List.Soul_Data newData) {
        mData = newData;
        soulName_Text.text = DataManager.Instance.GetItemName(mData.item_id);
        leftBeforeSoul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star, ItemOneSlotType.Item);
        topBeforeSoul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star, ItemOneSlotType.Item);
        leftAfterSoul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star + 1, ItemOneSlotType.Item);
        botAfterSoul_Obj.GetComponent<Item_OneSlot2>().SetInfo(mData.item_id, 0, mData.star + 1, ItemOneSlotType.Item);
        ownCount_Text.text = Localization.GetString("030000033", DataManager.Instance.GetSoulCount(mData.item_id, mData.star));
        // ownNum is queried separately from the displayed count, though both calls use the same
        // arguments.
        ownNum = DataManager.Instance.GetSoulCount(mData.item_id, mData.star);
        changeNum = 1;
        // Integer division: 5 owned at rate 2 gives maxNum 2, and 1 owned gives 0.
        maxNum = ownNum / rateNum;
        needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
        changeNum_Text.text = changeNum.ToString();
        // (1 + star - 1) is just star, so cost = parsed plus_img (0 if unparsable) × star ×
        // soul_elc_coin_cost × changeNum. Here changeNum is 1; for example, 3 × 2 × 100 gives 600.
        needCoin_Text.text = (Utility.LoadInt(GameAPI.Instance.GetMaster_Data().item_data.GetData(mData.item_id).plus_img, 0) * (1 + mData.star - 1) * (int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.soul_elc_coin_cost).ToString();
        // Old rows are despawned before new ones spawn, so redrawing after a combine does not
        // stack rows.
        PoolManager.Instance.DespawnList(PLUSCOMBINEVALUE, plusCombineObjList);
        //添加價值數值
        foreach(string key in GameAPI.Instance.GetMaster_Data().soul_star_data.GetData(newData.item_id).star_value.Keys) {
            // Spawns one stat row per star_value key. Each key is parsed as a stat type.
            GameObject plusObj = PoolManager.Instance.SpawnInList(PLUSCOMBINEVALUE, plusValue, plusCombineObjList);
            // The before value is the list entry at star-1 and the after value the entry at star,
            // so a soul at star 2 compares entries 1 and 2. The list must be longer than star.
            // isNew false keeps the after group visible.
            plusObj.GetComponent<PlusvalueControl>().SetPlusValue(Utility.LoadInt(key,0),GameAPI.Instance.GetMaster_Data().soul_star_data.GetData(newData.item_id).star_value[key][newData.star-1], GameAPI.Instance.GetMaster_Data().soul_star_data.GetData(newData.item_id).star_value[key][newData.star],false, true);
            plusObj.SetActive(true);
        }
    }

    /// <summary>
    /// 點擊觸發
    /// </summary>
    private void OnClickFunction(GameObject btn) {
        if (btn == close_Btn) {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.SoulCombine);
        }
        else if (btn == plus_Btn) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Wraps past maxNum back to 1: with maxNum 2 the count goes 1, 2, 1. With maxNum 0 it
            // stays at 1.
            changeNum = (changeNum + 1 <= maxNum) ? changeNum + 1 : 1;
            needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString();
            needCoin_Text.text = (Utility.LoadInt(GameAPI.Instance.GetMaster_Data().item_data.GetData(mData.item_id).plus_img, 0) * (1 + mData.star - 1) * (int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.soul_elc_coin_cost * changeNum).ToString();
        }
        else if (btn == dec_Btn) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Wraps below 1 to maxNum: with maxNum 2 the count goes 2, 1, 2. With maxNum 0 it
            // becomes 0.
            changeNum = (changeNum - 1 <= 0) ? maxNum : changeNum - 1;
            needCount_Text.text = Localization.GetString("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString();
            needCoin_Text.text = (Utility.LoadInt(GameAPI.Instance.GetMaster_Data().item_data.GetData(mData.item_id).plus_img, 0) * (1 + mData.star - 1) * (int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.soul_elc_coin_cost * changeNum).ToString();
        }
        else if (btn == combine_Btn) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Sends the item, the total copies to consume (changeNum × rateNum, so 2 combines use
            // 4) and the current star.
            GameAPI.Instance.Player_Soul_Star_Up(mData.item_id, changeNum * rateNum, mData.star, OnPlayerSoulStarUp);
        }
        else if (btn == universal_Btn) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Passes the item id and star to the exchange popup before showing it.
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.SoulExchange, mData.item_id, mData.star );
            PanelManager.Instance.ShowPopPanel(PopPanelType.SoulExchange);
        }
    }

    /// <summary>
    /// 合成成功
    /// </summary>
    private void OnPlayerSoulStarUp(bool isSucess, int errorCode, object mobj) {
        if (isSucess) {
            // Only success triggers a full soul-list reload; the redraw waits for that reload.
            GameAPI.Instance.Player_Get_Soul_List(OnRefresh);
        }
    }

    /// <summary>
    /// 刷新
    /// </summary>
    private void OnRefresh(bool isSucess, int errorCode, object mobj) {
        if (isSucess) {
            // Redraws with the same mData object. Counts come fresh from DataManager, and
            // changeNum goes back to 1.
            SetSoulInfo(mData);
            PanelManager.Instance.GetPopPanelScript<Popup_SoulSelect>(PopPanelType.SoulSelect).PopulateSoul();
        }
    }
}
