/*
 * Popup for buying skill points at a diamond cost. In fills the texts with the cost of the next
 * purchase and the purchases used against the VIP allowance. The buy button checks that allowance
 * and the quartz balance before calling the server. A successful reply sets the balance to
 * maxSkillPoint, counts the purchase, refreshes main and closes the popup.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_BuySkillPoint:GamePanel {

    /// <summary>
    /// Looked up lazily in In, so it is only set once the popup has been shown.
    /// </summary>
    private Forging_Main main;
    public Text title_Text;
    public Text message_Text;
    public Text tip_Text;
    public GameObject close_btn;
    public GameObject buy_btn;
    int playerDiamond;
    int quartz;
    int maxSkillPoint = 20;
    int diamond_cost = 50;

    void Start () {
        EventListener.Get(close_btn).onClick += OnClickFunction;
        EventListener.Get(buy_btn).onClick += OnClickFunction;
    }

    public override void In() {
        if(main == null) {
            main = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main);
        }
        title_Text.text = Localization.GetString("016000012");
        message_Text.text = Localization.GetString("015000023", GetDiamondCost());
        tip_Text.text = Localization.GetString("015000039", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count, main.vip_data.sp_buy_count);
        Utility.GetComponent<Text>(buy_btn, "Text").text = Localization.GetString("016000007");
        Utility.GetComponent<Text>(close_btn, "Text").text = Localization.GetString("016000006");
        base.In();
    }

    int GetBuyCount() {
        return main.vip_data.sp_buy_count - MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count;
    }

    /// <summary>
    /// The cost grows with each purchase: 50 times the purchases made plus one. The first purchase
    /// costs 50, and the third, after two, costs 150.
    /// </summary>
    int GetDiamondCost() {
        return diamond_cost * (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count + 1);
    }

    void OnClickFunction(GameObject btn) {
        if(btn == buy_btn) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Refused once used reaches the allowance.
            if(main.vip_data.sp_buy_count <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count) {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000057"), 1f);
                return;
            }

            // The cost is checked against the total quartz reported by DataManager.
            if(MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() < GetDiamondCost()) {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1007"), 1f);
                return;
            }

            MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Skill_Point(OnPlayerBuySkillPoint);
        } else {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<GamePanelManager>.Instance.ClosePopup(ENUM.PopPanelType.BuySkillPoint);
        }
    }

    /// <summary>
    /// A failed reply changes nothing and leaves the popup open. On success the balance is set to
    /// maxSkillPoint, 20, rather than added to.
    /// </summary>
    private void OnPlayerBuySkillPoint(bool isSuccess, int errorCode, object userData) {
        if(!isSuccess) {
            return;
        } else {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point = maxSkillPoint;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Vip_Status().vip_status.buy_sp_count++;
            main.UpdatePlayerData();
            MonoBehaviourSingleton<GamePanelManager>.Instance.ClosePopup(ENUM.PopPanelType.BuySkillPoint);
        }
    }
}
