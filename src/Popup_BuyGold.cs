/*
 * Shows the gold-for-quartz exchange popup, fetching today's purchase state from the server before
 * the panel appears. `In` runs the server query and, on success, `ResetUI` reads the cached reply
 * through `SetBuyGoldRelatedVarible` into the private fields, which every later label, layout and
 * click check reads. The left button buys once: it is free until the daily free charge is spent,
 * and paid after that. The right button buys up to `MAX_CHARGE_TIME` at once. A paid click first
 * checks the daily cap and the quartz balance, then calls `PlayerBuyGold`, which closes the popup
 * once the server confirms.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;

public class Popup_BuyGold : GamePanel
{
	public GameObject closeBtn;
	public GameObject mainInfoObj;
	public GameObject bottomInfoObj;
	public GameObject chargeOneBtn;
	public GameObject chargeMultipleBtn;
	public Text titleText;

	/// <summary>
	/// Caps the bulk purchase count, even when more charges remain today.
	/// </summary>
	private const int MAX_CHARGE_TIME = 10;
	private int chargeOneTimeCost;
	private int chargeOneTimeGetGold;
	private int dayAlreadyChargeTimes;
	private int dayChargeMaxTimes;
	/// <summary>
	/// Example: a daily max of 15 with 3 used gives 12, which is capped to 10; a daily max of 8
	/// with 3 used gives 5.
	/// </summary>
	private int chargeMultipleTimes; //day max time - already time, max is MAX_CHARGE_TIME
	private int vipLv;
	/// <summary>
	/// True when the server reports `first_buy_free` as 0. While false, the left button buys
	/// without the quartz and cap checks.
	/// </summary>
	private bool freeChargeUsed;
	/// <summary>
	/// Format string filled with a purchase count, e.g. `string.Format(CHARGE_STRING, 1)`; it is
	/// loaded in `SetUILocalizationLabel` and reused by `ResetUI`.
	/// </summary>
	private string CHARGE_STRING;

	private int playerQuartz
	{
		get
		{
			return ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz ();
		}
	}

	/// <summary>
	/// True only when the used count exactly equals the daily max. Both buttons then show the
	/// capped label and route clicks to the VIP tips popup.
	/// </summary>
	private bool outOfDayChargeMaxTimes
	{
		get
		{
			return dayAlreadyChargeTimes == dayChargeMaxTimes;
		}
	}

	/// <summary>
	/// Colour for the remaining-count hint when the daily cap is reached; despite its name, it is
	/// chosen by `outOfDayChargeMaxTimes`, not by `freeChargeUsed`.
	/// </summary>
	private readonly Color FREE_CHARGE_USED_COLOR = new Color(0.84313726f, 0.27058825f, 0.16470589f);
	private readonly Color FREE_CHARGE_UNUSED_COLOR = new Color(0.9764706f, 0.91764706f, 0.7411765f);




	/// <summary>
	/// Registers handlers and sets the static labels once; `ResetUI` overwrites both button texts
	/// with state-dependent ones.
	/// </summary>
	private void Awake ()
	{
		RegisterBtnEvent ();
		SetUILocalizationLabel ();
	}

	private void SetUILocalizationLabel ()
	{
		CHARGE_STRING = ElneRo.Localization.GetString ("018000002");
		titleText.text = ElneRo.Localization.GetString ("018000004");
		mainInfoObj.GetComponent <Text> ("Exchange/Hint/Text").text = ElneRo.Localization.GetString ("018000008");
		mainInfoObj.GetComponent <Text> ("Title_Text").text = ElneRo.Localization.GetString ("018000007");

		bottomInfoObj.GetComponent <Text> ("Right/Hint/Title_Text").text = ElneRo.Localization.GetString ("018000006");
		bottomInfoObj.GetComponent <Text> ("Left/Charge_Btn/Text").text = string.Format (CHARGE_STRING, 1);
		bottomInfoObj.GetComponent <Text> ("Right/Charge_Btn/Text").text = string.Format (CHARGE_STRING, MAX_CHARGE_TIME);
	}


	private void RegisterBtnEvent ()
	{
		EventListener.Get (closeBtn).onClick = OnClickFunction;
		EventListener.Get (chargeOneBtn).onClick = OnClickFunction;
		EventListener.Get (chargeMultipleBtn).onClick = OnClickFunction;
	}


	/// <summary>
	/// The panel is shown (`base.In`) only after the query succeeds. `ResetUI` reads the reply that
	/// this call caches, so it must not run first. On failure, the error code is shown as a
	/// localized toast and the panel stays hidden.
	/// </summary>
	public override void In ()
	{
		ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Buy_Gold (
			(bool isSuccess, int errorCode, object userData) =>
			{
				if (isSuccess)
				{
					ResetUI ();
					base.In ();
				}
				else
				{
					ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (ElneRo.Localization.GetString (errorCode.ToString ()));
				}
			}, true);
	}

	/// <summary>
	/// Copies the cached query reply into the fields. The price and gold amount come from the
	/// master-data row for the next purchase: with 2 buys done today, row "3" is read.
	/// </summary>
	private void SetBuyGoldRelatedVarible ()
	{
		var _buyGoldInfo = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Buy_Gold ();
		// buy_gold_count is the already charge times today, +1 means the next buy
		var buyGoldData = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().money_charge_data.GetData ((_buyGoldInfo.buy_gold_count.buy_gold_count + 1).ToString ());
		vipLv = ElneRo.Utility.LoadInt (_buyGoldInfo.buy_gold_count.vip_level);
		freeChargeUsed = _buyGoldInfo.buy_gold_count.first_buy_free == 0;
		dayAlreadyChargeTimes = _buyGoldInfo.buy_gold_count.buy_gold_count;
		dayChargeMaxTimes = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().vip_data.GetData (vipLv.ToString ()).gold_buy_count;
		chargeOneTimeCost = buyGoldData.cost_dia;
		chargeOneTimeGetGold = buyGoldData.money;
		// Remaining charges, limited to `MAX_CHARGE_TIME`.
		chargeMultipleTimes = (dayChargeMaxTimes - dayAlreadyChargeTimes >= MAX_CHARGE_TIME) ? MAX_CHARGE_TIME : dayChargeMaxTimes - dayAlreadyChargeTimes;
	}


	/// <summary>
	/// Refreshes the fields, then the labels, so every label reflects the latest query reply.
	/// </summary>
	private void ResetUI ()
	{
		SetBuyGoldRelatedVarible ();
		mainInfoObj.GetComponent<Text> ("Exchange/Quartz/Text").text = chargeOneTimeCost.ToString ();
		mainInfoObj.GetComponent<Text> ("Exchange/Gold/Text").text = chargeOneTimeGetGold.ToString ();

		// Left label priority: the capped text first, then the single-charge text once the free
		// charge is used, otherwise the free-charge text.
		bottomInfoObj.GetComponent <Text> ("Left/Charge_Btn/Text").text = outOfDayChargeMaxTimes ? ElneRo.Localization.GetString ("015000001") : freeChargeUsed ? string.Format (CHARGE_STRING, 1) : ElneRo.Localization.GetString ("018000011");
		bottomInfoObj.GetComponent <Text> ("Right/Hint/Title_Text").color = bottomInfoObj.GetComponent <Text> ("Right/Hint/Value_Text").color = outOfDayChargeMaxTimes ? FREE_CHARGE_USED_COLOR : FREE_CHARGE_UNUSED_COLOR;
		// Shows remaining over max, e.g. "5/8" when 3 of 8 are used.
		bottomInfoObj.GetComponent <Text> ("Right/Hint/Value_Text").text = (dayChargeMaxTimes - dayAlreadyChargeTimes) + "/" + dayChargeMaxTimes;

		// Bulk price is the per-charge cost times `chargeMultipleTimes`, e.g. 10 × 50 = 500. The
		// price row is hidden below once the cap is reached.
		bottomInfoObj.GetComponent <Text> ("Right/CostQuartz/Text").text = (chargeMultipleTimes * chargeOneTimeCost).ToString ();
		bottomInfoObj.GetComponent <Text> ("Right/Charge_Btn/Text").text = outOfDayChargeMaxTimes ? ElneRo.Localization.GetString ("015000001") : string.Format (CHARGE_STRING, chargeMultipleTimes);
		bottomInfoObj.transform.Find ("Right/CostQuartz").gameObject.SetActive (dayAlreadyChargeTimes >= dayChargeMaxTimes ? false : true);

		CheckChargeOneBtn ();
	}


	/// <summary>
	/// Switches the left button between its free layout (offset smaller text, a taller image, and
	/// the `GetGold` badge) and its paid layout (centred text, size 50). The badge amount comes
	/// from master-data row "0".
	/// </summary>
	private void CheckChargeOneBtn ()
	{
		bottomInfoObj.transform.Find ("Left/Charge_Btn/Text").localPosition = freeChargeUsed ? Vector3.zero : new Vector3 (19, 25, 0);
		bottomInfoObj.GetComponent <Text> ("Left/Charge_Btn/Text").fontSize = freeChargeUsed ? 50 : 30;
		bottomInfoObj.GetComponent <Image> ("Left/Charge_Btn/Image").sprite = freeChargeUsed ? ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite ("common_button_yellow2") : ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite (CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
		bottomInfoObj.transform.Find ("Left/Charge_Btn/Image").GetComponent <RectTransform> ().sizeDelta = freeChargeUsed ? new Vector2 (300, 100) : new Vector2 (305, 138);
		bottomInfoObj.transform.Find ("Left/Charge_Btn/GetGold").gameObject.SetActive (!freeChargeUsed);
		bottomInfoObj.GetComponent <Text> ("Left/Charge_Btn/GetGold/Text").text = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().money_charge_data.GetData ("0").money.ToString ();
	}


	private void OnClickFunction(GameObject go)
	{
		if (go == closeBtn)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
			ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.BuyGold);
		}
		else if (go == chargeOneBtn)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// A free charge skips the cap and quartz checks and goes straight to the server.
			if (freeChargeUsed)
			{
				if (outOfDayChargeMaxTimes) //Over Daily Max Charge Times
				{
					// Passed to the VIP tips popup, which runs it after its confirm button opens
					// the purchase screen, so this popup closes as well.
					UnityEngine.Events.UnityAction close_IAP = delegate
					{
						ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
						ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.BuyGold);
					};
					ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (PopPanelType.VIPTips, ElneRo.Localization.GetString ("018000004"), close_IAP);
					ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel (PopPanelType.VIPTips);
				}
				else if (playerQuartz < chargeOneTimeCost) //Qualtz Not enough
				{
					ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage (Localization.GetString ("016000012"), CONST.GO_TO_BUY_QUARTZ_HINT, ElneRo.MessageType.GotoBuyQuartz);
				}
				else
				{
					PlayerBuyGold (1);
				}
			}
			else
			{
				PlayerBuyGold (1);
			}
		}
		else if (go == chargeMultipleBtn)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			if (outOfDayChargeMaxTimes) //Over Daily Max Charge Times
			{
				UnityEngine.Events.UnityAction close_IAP = delegate
				{
					ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
					ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.BuyGold);
				};
				ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (PopPanelType.VIPTips, ElneRo.Localization.GetString ("018000004"), close_IAP);
				ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel (PopPanelType.VIPTips);
			}
			else if (playerQuartz < (chargeOneTimeCost * chargeMultipleTimes)) //Qualtz Not enough
			{
				ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage (Localization.GetString ("016000012"), CONST.GO_TO_BUY_QUARTZ_HINT, ElneRo.MessageType.GotoBuyQuartz);
			}
			else
			{
				PlayerBuyGold (chargeMultipleTimes);
			}
		}
	}


	/// <summary>
	/// Buys `buyCount` charges on the server. On success it refreshes the player and quartz data,
	/// shows an obtain popup built from the reply's `buy_gold.cost`, and closes this popup; on
	/// failure the callback does nothing and the popup stays open.
	/// </summary>
	public void PlayerBuyGold (int buyCount)
	{
		ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Gold (buyCount, 
			(bool isSuccess, int errorCode, object userData) =>
			{
				if (isSuccess)
				{
         			ElneRo.MonoBehaviourSingleton<GameManager>.Instance.Player_Me(null);
					ElneRo.MonoBehaviourSingleton<GameManager>.Instance.Player_Query_Quartz(null);
					CLASS.ItemInfo[] itemInfo = new CLASS.ItemInfo[1]{new CLASS.ItemInfo ("1", ItemOneSlotType.Currency, ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Buy_Gold ().buy_gold.cost)};
					ElneRo.MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain (itemInfo, false);

					ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.BuyGold);
				}
			}, true);
	}
}
