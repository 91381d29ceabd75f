/*
 * A popup that lets the player spend quartz to gain a fixed amount of AP. In() first asks the
 * server for the player's AP-purchase state. Only when that succeeds does it load the VIP level,
 * today's purchase count, the daily limit and the next cost into fields, fill the labels and show
 * the panel. The charge button then does one of three things. It opens a VIP tip once the daily
 * limit is reached, sends a purchase when the player holds enough quartz, or shows a toast.
 */
using APIClass;
using UnityEngine;
using UnityEngine.UI;
using ENUM;
using CodeStage.AntiCheat.ObscuredTypes;

using ElneRo;

public class Popup_BuyAp : GamePanel {

	#region 遊戲物件
	public GameObject closeBtn;
	public GameObject mainInfoObj;
	public GameObject bottomInfoObj;
	public GameObject chargeBtn;
	public Text titleText;
	#endregion

	#region 遊戲中參數
	/// <summary>
	/// The AP gained per purchase is this constant, not a value from server or master data.
	/// </summary>
	const int AP_ADD_AMOUNT = 120;
	readonly Color RUN_OUT_COLOR = new Color(215/255.0f, 69/255.0f, 42/255.0f);
	readonly Color NORMAL_COLOR = new Color(249/255.0f, 234/255.0f, 189/255.0f);
	int playerQuartz { get { return MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz(); } }
	/// <summary>
	/// The test uses equality, so the limit counts as reached only when the purchase count matches
	/// the maximum exactly.
	/// </summary>
	bool outOfDayChargeMaxTimes { get {return dayAlreadyChargeTimes == dayChargeMaxTimes;}}
	int chargeCost;
	int dayAlreadyChargeTimes;
	int dayChargeMaxTimes;
	int vipLv;
	#endregion

	void Awake()
	{
		RegisterBtnEvent();
		SetUILocalizationLabel();
	}

	void SetUILocalizationLabel()
	{
		titleText.text = Localization.GetString("018000005");
		mainInfoObj.GetComponent<Text>("Exchange/Hint/Title_Text").text = Localization.GetString("018000006");
		mainInfoObj.GetComponent<Text>("Title_Text").text = Localization.GetString("018000009");
		bottomInfoObj.GetComponent<Text>("Charge_Btn/Text").text = Localization.GetString("016000007");
	}

	void RegisterBtnEvent()
	{
		EventListener.Get( closeBtn).onClick = OnClickFunction;
		EventListener.Get( chargeBtn).onClick = OnClickFunction;
	}
	/// <summary>
	/// ResetUI depends on the cached query result, so it must run inside the success callback. On
	/// failure the panel is never shown and only an error toast appears.
	/// </summary>
	public override void In()
	{
		System.Action OnQueryBuyGoldFinish = delegate () {
			ResetUI();
			base.In();
		};
		MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Buy_Ap(delegate(bool isSuccess, int errorCode, object userData) {
			if (isSuccess)
			{
				OnQueryBuyGoldFinish();
			}
			else
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()));
			}
		});
	}

	
	void SetBuyGoldRelatedVarible()
	{
		Player_Query_Buy_Ap query_Ap_data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Buy_Ap();
		vipLv = query_Ap_data.buy_ap_count.vip_level;
		dayAlreadyChargeTimes = query_Ap_data.buy_ap_count.buy_ap_count;
		// The daily limit comes from the VIP master-data row whose key is the VIP level as a
		// string.
		dayChargeMaxTimes = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().vip_data.GetData(vipLv.ToString()).ap_buy_count;
		// The cost is looked up by the number of the next purchase. For example, with 2 purchases
		// today the key is "3".
		chargeCost =  MonoBehaviourSingleton
													<GameAPI>	
													.Instance
													.GetMaster_Data()
													.energy_charge_data[(dayAlreadyChargeTimes+1).ToString()];
													
	}

	void ResetUI()
	{
		SetBuyGoldRelatedVarible();
		mainInfoObj.GetComponent<Text>("Exchange/Quartz/Text").text = chargeCost.ToString();
		mainInfoObj.GetComponent<Text>("Exchange/Ap/Text").text = AP_ADD_AMOUNT.ToString();
		mainInfoObj.GetComponent<Text>("Exchange/Hint/Title_Text").color = outOfDayChargeMaxTimes? RUN_OUT_COLOR :NORMAL_COLOR;
		mainInfoObj.GetComponent<Text>("Exchange/Hint/Value_Text").color = outOfDayChargeMaxTimes? RUN_OUT_COLOR :NORMAL_COLOR;
		// Shows remaining over maximum. For example, a maximum of 5 with 2 bought gives "3/5".
		mainInfoObj.GetComponent<Text>("Exchange/Hint/Value_Text").text = (dayChargeMaxTimes - dayAlreadyChargeTimes) +"/"+ dayChargeMaxTimes;
	}
	void OnClickFunction(GameObject go)
	{
		if (go == closeBtn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyAp);
		}
		else if (go == chargeBtn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// The limit is checked before quartz, so a player at the limit sees the VIP tip even
			// when they have enough quartz.
			if(outOfDayChargeMaxTimes)
			{
				//顯示VIP提示
				UnityEngine.Events.UnityAction toAPShopAction = delegate () {
					MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
					MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyAp);
				};
				MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.VIPTips, new object[]{ Localization.GetString("018000005"), toAPShopAction });
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.VIPTips);
			}
			else if (playerQuartz >= chargeCost)
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Ap(delegate(bool isSuccess, int errorCode, object userData) {
					if (isSuccess)
					{
						// After a successful purchase, player data and quartz are re-queried with
						// no callbacks, and the popup closes right away.
						MonoBehaviourSingleton<GameManager>.Instance.Player_Me(null);
						MonoBehaviourSingleton<GameManager>.Instance.Player_Query_Quartz(null);
						MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.BuyAp);
					}
					else
					{
						MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()));
					}
				});
			}
			else
			{
				// 紅寶石不足
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1007"));
			}
		}
	}
}
