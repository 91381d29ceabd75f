/*
 * Shows a popup for combining copies of one soul weapon into its next level. SetInfo stores the
 * chosen weapon, and In localizes the labels and calls SetSoulWeaponInfo before the base In.
 * SetSoulWeaponInfo fills the current and next-level views, the owned count, the material and coin
 * costs and the stat change, and resets the group count to 1. The plus and minus buttons cycle
 * that count between 1 and the owned count divided by rateNum. Combine sends a level-up request;
 * on success the weapon list is fetched again, then this popup and the SoulWeapon main panel are
 * redrawn.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_SoulWeaponCombine : GamePanel {
    public APIClass.Player_Get_Lng_List.Lng_Data targetData;
    public GameObject beforeSoulWeapon;
    public GameObject afterSoulWeapon;
    public GameObject r_beforeSoulWeapon;
    public GameObject r_afterSoulWeapon;
    public Text soulWeaponName_Text; //名稱    
    public Text ownCount_Text; //持有數量    
    public Text needCount_Text; //需要素材數量
    public Text topTitle_Text; //上方標題
    public Text tipTitle_Text;
    public Text combine_Text;
    public Text infoTitle_Text; //基本情報    
    public const string GREENARROW = "member_icon_updatearrow";
    public const string REDARROW = "member_icon_declinearrow";
    public Text needCoinTitle_Text; //需要金幣    
    public Text needCoin_Text; //需要的金幣量    
    public GameObject close_Btn;
    public GameObject plus_Btn;
    public GameObject dec_Btn;
    public Text changeNum_Text;
    public GameObject plusValue_obj;
    public GameObject combine_Btn;

    /// <summary>
    /// Material count for the current selection, so rateNum times changeNum.
    /// </summary>
    int needNumber; // 需要多少個   
    int changeNum; // 使用幾組轉生 欲轉生出的數量   
    /// <summary>
    /// Set to ownNum / rateNum with integer division, so 7 owned copies at rate 2 give 3 groups,
    /// and 1 owned copy gives 0.
    /// </summary>
    int maxNum; // 可以最大做幾次轉生   
    int ownNum; //持有轉生數量   
    int rateNum = 2; //轉生比例

    void Start () {
        EventListener.Get (close_Btn).onClick = OnClickFunction;
        EventListener.Get (plus_Btn).onClick = OnClickFunction;
        EventListener.Get (dec_Btn).onClick = OnClickFunction;
        EventListener.Get (combine_Btn).onClick = OnClickFunction;
    }
    public override void SetInfo (params object[] _data) {
        targetData = (APIClass.Player_Get_Lng_List.Lng_Data) _data[0];
    }
    public override void In () {
        Utility.GetComponent<Text> (combine_Btn, "Title_Text").text = Localization.GetString ("030000009");
        topTitle_Text.text = Localization.GetString ("030000032");
        tipTitle_Text.text = Localization.GetString ("030000015");
        combine_Text.text = Localization.GetString ("030000016");
        needCoinTitle_Text.text = Localization.GetString ("030000017");
        infoTitle_Text.text = Localization.GetString ("030000025");
        SetSoulWeaponInfo (targetData);
        base.In ();
    }

    protected override void OnIn () {

    }

    public void SetSoulWeaponInfo (APIClass.Player_Get_Lng_List.Lng_Data newData) {
        targetData = newData;
        var curData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ();
        // The button is only dimmed here; OnClickFunction checks the same level cap again before
        // it acts on Combine.
        if (targetData.lv <= (int) curData.game_settings_table_data.soul_weapon_lv_max) {
            Utility.SetColor (combine_Btn.transform, Color.white);
        } else {
            Utility.SetColor (combine_Btn.transform, Color.gray);
        }
        soulWeaponName_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName (targetData.item_id);

        // A copy of the data one level up, with unit_id 0, for the two after views; the two before
        // views get the current data.
        var nextData = new APIClass.Player_Get_Lng_List.Lng_Data ();
        nextData.item_id = newData.item_id;
        nextData.lv = newData.lv + 1;
        nextData.unit_id = 0;
        beforeSoulWeapon.GetComponent<SoulWeaponControl> ().SetInfo (newData);
        r_beforeSoulWeapon.GetComponent<SoulWeaponControl> ().SetInfo (newData);
        afterSoulWeapon.GetComponent<SoulWeaponControl> ().SetInfo (nextData);
        r_afterSoulWeapon.GetComponent<SoulWeaponControl> ().SetInfo (nextData);

        // The owned count is looked up for this item id at this exact level, so copies at other
        // levels are not counted.
        ownNum = MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponCount (targetData.item_id, targetData.lv);
        ownCount_Text.text = Localization.GetString ("030000033", ownNum);
        // Each redraw, including the one after a successful combine, starts again at one group.
        changeNum = 1;
        maxNum = ownNum / rateNum;
        needCount_Text.text = Localization.GetString ("030000034", rateNum * changeNum);
        changeNum_Text.text = changeNum.ToString ();
        // Coin cost is quality × (level + 1) × soul_weapon_coin_cost. The handlers in
        // OnClickFunction also multiply by changeNum, which gives the same value here because
        // changeNum is 1.
        needCoin_Text.text = (MonoBehaviourSingleton<DataManager>.Instance.GetItemQuality (targetData.item_id) * (targetData.lv + 1) * (int) curData.game_settings_table_data.soul_weapon_coin_cost).ToString ();

        // value_addition is keyed by the level as a string; the current and next level keys give
        // the before and after values.
        var item = curData.soul_weapon_data.GetData (newData.item_id);
        plusValue_obj.GetComponent<PlusvalueControl> ().SetPlusValue (item.value_type,
            item.value_addition[newData.lv.ToString ()],
            item.value_addition[(newData.lv + 1).ToString ()],
            false, true
        );

        plusValue_obj.SetActive (true);
    }

    void Update () {

    }

    void OnClickFunction (GameObject btn) {
        if (btn == close_Btn) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel (ENUM.PopPanelType.SoulWeaponCombine);
        } else if (btn == plus_Btn) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");
            // Wraps round: with maxNum 3, plus steps 1, 2, 3 and then back to 1. With maxNum 0 it
            // always lands on 1.
            changeNum = changeNum + 1 <= maxNum ? changeNum + 1 : 1;
            needCount_Text.text = Localization.GetString ("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString ();
            needCoin_Text.text = (MonoBehaviourSingleton<DataManager>.Instance.GetItemQuality (targetData.item_id) * (targetData.lv + 1) * (int) MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().game_settings_table_data.soul_weapon_coin_cost * changeNum).ToString ();
        } else if (btn == dec_Btn) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");

            // Wraps the other way: from 1 it jumps to maxNum. With maxNum 0 this gives 0, and
            // Combine then refuses because changeNum is not above 0.
            changeNum = changeNum - 1 <= 0 ? maxNum : changeNum - 1;
            needCount_Text.text = Localization.GetString ("030000034", rateNum * changeNum);
            changeNum_Text.text = changeNum.ToString ();
            needCoin_Text.text = (MonoBehaviourSingleton<DataManager>.Instance.GetItemQuality (targetData.item_id) * (targetData.lv + 1) * (int) MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().game_settings_table_data.soul_weapon_coin_cost * changeNum).ToString ();
        } else if (btn == combine_Btn && targetData.lv <= (int) MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().game_settings_table_data.soul_weapon_lv_max) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");
            // The owned count is read again instead of using ownNum, so it must still cover
            // changeNum × rateNum at the moment of the click.
            if (targetData.lv <= (int) MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().game_settings_table_data.soul_weapon_lv_max &&
                changeNum > 0 && MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponCount (targetData.item_id, targetData.lv) >= changeNum * rateNum) {
                // Sends the material count (groups × rateNum) and the current level;
                // OnPlayerSoulWeaponLvUp handles the reply.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Lv_Up (targetData.item_id, changeNum * rateNum, targetData.lv, OnPlayerSoulWeaponLvUp);
            } else {
                PanelManager.Instance.ShowToastMessage (Localization.GetString ("2803"), 1f);
            }
        }
    }

    /// <summary>
    /// A failed level-up is ignored here, so no refresh follows.
    /// </summary>
    void OnPlayerSoulWeaponLvUp (bool isSucess, int errorCode, object mobj) {
        if (isSucess) {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Lng_List (OnRefresh);
        }
    }
    /// <summary>
    /// Redraws with the stored targetData, whose level is unchanged, so the popup now shows the
    /// lower owned count at that level. The main panel then gets the same refresh and weapon list
    /// rebuild.
    /// </summary>
    void OnRefresh (bool isSucess, int errorCode, object mobj) {
        if (isSucess) {
            SetSoulWeaponInfo (targetData);
            int nowFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main> (ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main> (ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo (nowFocus);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main> (ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).PopulateWeapon ();
        }
    }
}
