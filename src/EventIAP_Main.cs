/*
 * Shows a panel of limited event in-app purchase offers and runs their purchase. On In, the store
 * is queried for the product ids of every activity, and only when that succeeds are the selectable
 * slots built, a selection chosen and base.In() called. Selecting a slot redraws the large banner,
 * reward list, prices and remaining count from the activity data found by targetIapKey; each
 * slot's GameObject name holds its activity key. Buying creates a server order, passes it to the
 * store purchase, then polls the server for the result every two seconds, logs payment events and
 * shows the rewards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class EventIAP_Main : GamePanel
{
	/// <summary>
	/// Compared with an activity's integer sale_type: 1 shows the slot's New badge and 2 its Fan
	/// badge, and any other value shows neither.
	/// </summary>
	private enum SALE_TYPE
	{
		New = 1,
		Limit = 2
	}

	public GameObject confirmBtnObj;
	public GameObject helpBtnObj;
	public GameObject remainingTimeObj;
	public GameObject scrollViewContentObj;
	public Image bannerImage;
	public Text originalPriceText;
	public Text realPriceText;
	public Text remainingCountText;
	public GameObject eventIAPOneSlotObj;
	public GameObject eventIAPRewardObj;

	/// <summary>
	/// Checked first in OnClickFunction, where true makes every click return early.
	/// </summary>
	private bool buyingIAP = false;
	/// <summary>
	/// Stays false until a selection exists, so Update's time check does nothing before then.
	/// </summary>
	private bool startCheckTimeLeft = false;
	private string tempplatform;
	/// <summary>
	/// Passed both to the product query and to the store purchase.
	/// </summary>
	private readonly string PUBLICKEY = "YOUR_STORE_PUBLIC_KEY";

	private List<GameObject> m_eventIAPRewardObjList = new List<GameObject>();
	private readonly string EVENT_IAP_REWARD_OBJECT_TAG = "EVENT_IAP_REWARD_OBJECT_TAG";

	private List<GameObject> m_eventIAPObjList = new List<GameObject>();
	private readonly string EVENT_IAP_ONE_SLOT_OBJECT_TAG = "EVENT_IAP_ONE_SLOT_OBJECT_TAG";
	/// <summary>
	/// Activity key of the selected offer, empty when none is chosen. SetInfo can preset it, and
	/// slot GameObjects carry the same keys as names so a click can be matched to it.
	/// </summary>
	private string targetIapKey = string.Empty;

	private List<string> bigBannerLoadedList = new List<string>();
	/// <summary>
	/// Big banners cached by image url. Each value is an Image on a new GameObject that receives
	/// the download, so reselecting an offer reuses its sprite instead of downloading again.
	/// </summary>
	private Dictionary<string, Image> bigBannerLoadedDic = new Dictionary<string, Image>();

	/// <summary>
	/// Looked up again on every access, so it follows the current targetIapKey. Code that runs
	/// later, such as download or server callbacks, sees whichever offer is selected at that
	/// moment.
	/// </summary>
	private APIClass.Event_Get_Iap_List.Iap_Activity_Data tarGetIapActivityData
	{
		get
		{
			return GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey);
		}
	}

	private void Awake()
	{
		RegisterBtnsEvent();

		SetUILocalizationLabel();
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
		EventListener.Get(helpBtnObj).onClick = OnClickFunction;
	}

	private void SetUILocalizationLabel()
	{
		Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000007");
		Utility.GetComponent<Text>(eventIAPOneSlotObj, "Fan/Text").text = Localization.GetString("041000040");
		Utility.GetComponent<Text>(remainingTimeObj, "Title_Text").text = Localization.GetString("041000039");
	}

	/// <summary>
	/// Buttons and slots all route here. Confirm buys only while the offer has a remaining count
	/// above zero and its end time has not passed. Any other object is treated as a slot whose name
	/// is an activity key.
	/// </summary>
	public void OnClickFunction(GameObject clickedObj)
	{
		if (buyingIAP)
		{
			return;
		}

		if (clickedObj == confirmBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			if (tarGetIapActivityData.remaining_count <= 0)
			{
				return;
			}

			CLASS.TimeLeftInfo tempTimeLeftInfo = GameManager.Instance.CheckTimeLeft(tarGetIapActivityData.activity_end_at, true);
			if (tempTimeLeftInfo.timeOut)
			{
				return;
			}
			BuyIAP();
		}
		else if (clickedObj == helpBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
		}
		else
		{
			// Reselecting the current slot is ignored, so the page is not rebuilt.
			if (targetIapKey != clickedObj.name)
			{
				ChangeIAPOneSlot(clickedObj.name);
			}
		}
	}

	/// <summary>
	/// The first argument, read as a string with empty as the fallback, becomes the offer shown
	/// first.
	/// </summary>
	public override void SetInfo(params object[] _data)
	{
		targetIapKey = _data[0].LoadString(string.Empty);
	}

	/// <summary>
	/// Panel opening waits for the store query, because base.In() is called from OnQueryProductInfo
	/// only on success.
	/// </summary>
	public override void In()
	{
		InitIAPInfo();
	}

	protected override void OnOut()
	{
		Reset();

		PanelManager.Instance.GetPanelScript<GameLobby_Main>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Main).CheckNextPopupState();
	}

	private void Reset()
	{
		targetIapKey = string.Empty;
		startCheckTimeLeft = false;
		remainingTimeObj.SetActive(false);

		bigBannerLoadedDic.Clear();

		// Returns every slot and reward object to its pool, so the next In rebuilds them from
		// fresh data.
		PoolManager.Instance.DespawnList(EVENT_IAP_ONE_SLOT_OBJECT_TAG, m_eventIAPObjList);
		PoolManager.Instance.DespawnList(EVENT_IAP_REWARD_OBJECT_TAG, m_eventIAPRewardObjList);
	}

	private void Update()
	{
		CheckTimeLeft();
	}

	/// <summary>
	/// When SetInfo gave no key, the first key of the activity dictionary is shown, which needs at
	/// least one activity. The timer is enabled only here, so Update never reads data before an
	/// offer is chosen.
	/// </summary>
	private void CheckFirstDisplayIAPKey()
	{
		if (targetIapKey == string.Empty)
		{
			targetIapKey = GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.data_Dict.Keys.First();
		}

		startCheckTimeLeft = true;
		remainingTimeObj.SetActive(true);
	}

	/// <summary>
	/// Collects the store product id of every activity in dictionary order and queries them in one
	/// call. Setup continues in OnQueryProductInfo.
	/// </summary>
	private void InitIAPInfo()
	{
		List<string> productIds = new List<string>();
		foreach (string activityKey in GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.data_Dict.Keys)
		{
			productIds.Add(GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(activityKey).product_id);
		}

		string[] newArrString = new string[productIds.Count];
		newArrString = productIds.ToArray();
		API.Instance.QueryProductInfo(newArrString, PUBLICKEY, OnQueryProductInfo);
	}

	private void CreateIAPObjs()
	{
		foreach (string activityKey in GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.data_Dict.Keys)
		{
			APIClass.Event_Get_Iap_List.Iap_Activity_Data tempData = GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(activityKey);

			// Each spawned slot joins m_eventIAPObjList, which ChangeClickedEffect walks to mark
			// the selection and Reset despawns.
			GameObject tempObj = PoolManager.Instance.SpawnInList(EVENT_IAP_ONE_SLOT_OBJECT_TAG, eventIAPOneSlotObj, m_eventIAPObjList);
			EventListenerScroll.Get(tempObj).onClick = OnClickFunction;
			// Naming the slot with its activity key lets OnClickFunction and ChangeClickedEffect
			// match it to targetIapKey.
			tempObj.name = activityKey;
			DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(tempData.activity_small_img_url, Utility.GetComponent<Image>(tempObj, "Banner_Image"));

			tempObj.transform.Find("Fan").gameObject.SetActive(tempData.sale_type == (int)SALE_TYPE.Limit);
			tempObj.transform.Find("New").gameObject.SetActive(tempData.sale_type == (int)SALE_TYPE.New);

			Utility.GetComponent<Text>(tempObj, "Text").text = tempData.activity_name;
			tempObj.SetActive(true);
		}
	}

	private void OnQueryProductInfo(bool isSuccess, object userData)
	{
		if (isSuccess)
		{
			// Slots must exist before ChangeIAPOneSlot runs so that ChangeClickedEffect can
			// highlight the selected one.
			CreateIAPObjs();
			CheckFirstDisplayIAPKey();
			ChangeIAPOneSlot(targetIapKey);

			base.In();
		}
		else
		{
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.BackPanel);
		}
	}

	/// <summary>
	/// Makes the given key the selection and redraws the banner, rewards, highlight, count and
	/// prices. The loop keeps the last product whose id equals the activity's product_id. If none
	/// matches, the prices use a default-constructed Product.
	/// </summary>
	private void ChangeIAPOneSlot(string _targetIapKey)
	{
		targetIapKey = _targetIapKey;

		API.Product tempProduct = new API.Product();

		foreach (API.Product product in API.Instance.GetProductInfo().products)
		{
			if (product.id == GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).product_id)
			{
				tempProduct = product;
			}
		}

		ChangeBigBanner();
		CreateRewardItemAndSetInfo();
		ChangeClickedEffect();
		RefreshRemainingCountText();

		// The struck price is the real price times 1.5. For example, a price of 100 shows 150 here
		// and 100 on the line below.
		originalPriceText.text = string.Format(Localization.GetString("041000036"), tempProduct.currencySymbol, tempProduct.price.LoadFloat(0f) * 1.5f);
		realPriceText.text = string.Format(Localization.GetString("041000037"), tempProduct.currencySymbol, tempProduct.price.LoadFloat(0f));
	}

	private void RefreshRemainingCountText()
	{
		remainingCountText.text = string.Format(Localization.GetString("041000038"), tarGetIapActivityData.remaining_count, tarGetIapActivityData.limited_count);
		// Red marks an offer with zero left.
		remainingCountText.color = tarGetIapActivityData.remaining_count == 0 ? Color.red : Color.white;
	}

	private void ChangeClickedEffect()
	{
		foreach (GameObject iapOneSlot in m_eventIAPObjList)
		{
			iapOneSlot.transform.Find("Selected_Image").gameObject.SetActive(iapOneSlot.name == targetIapKey);
		}
	}

	/// <summary>
	/// A cached url copies the stored sprite at once. A new url first adds a holder Image to the
	/// cache, then copies that holder's sprite when the download callback runs.
	/// </summary>
	private void ChangeBigBanner()
	{
		if (bigBannerLoadedDic.ContainsKey(tarGetIapActivityData.activity_img_url))
		{
			bannerImage.sprite = bigBannerLoadedDic[tarGetIapActivityData.activity_img_url].sprite;
		}
		else
		{
			GameObject tempObj = new GameObject();
			Image tempLoadImg = tempObj.AddComponent<Image>();
			bigBannerLoadedDic.Add(tarGetIapActivityData.activity_img_url, tempLoadImg);
			DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(tarGetIapActivityData.activity_img_url, bigBannerLoadedDic[tarGetIapActivityData.activity_img_url], delegate
			{
				if (bigBannerLoadedDic != null)
				{
					// The url is read again when the download finishes. If the selection changed
					// in the meantime, this shows the banner cached for the current selection.
					bannerImage.sprite = bigBannerLoadedDic[tarGetIapActivityData.activity_img_url].sprite;
				}
			});
		}
	}

	/// <summary>
	/// Clears the previous offer's rewards first, then spawns one pooled slot for each reward.
	/// </summary>
	private void CreateRewardItemAndSetInfo()
	{
		PoolManager.Instance.DespawnList(EVENT_IAP_REWARD_OBJECT_TAG, m_eventIAPRewardObjList);

		foreach (APIClass.Event_Get_Iap_List.Iap_Activity_Data.Reward_List data in tarGetIapActivityData.reward_list)
		{
			GameObject tempObj = PoolManager.Instance.SpawnInList(EVENT_IAP_REWARD_OBJECT_TAG, eventIAPRewardObj, m_eventIAPRewardObjList);

			Item_OneSlot2 itemObj = tempObj.GetComponentInChildren<Item_OneSlot2>(true);
			// Type 2 rewards of item type 6 or 4 also pass reward_lv, and all type 2 rewards get
			// long-press detail. Type 3 is filled without it, and any other type activates the
			// slot without calling SetInfo.
			if (data.reward_type == 2)
			{
				if (DataManager.Instance.GetItemType(data.reward_id) == 6 ||
					DataManager.Instance.GetItemType(data.reward_id) == 4)
				{
					itemObj.SetInfo(data.reward_id, data.quantity, data.reward_lv, (ENUM.ItemOneSlotType)data.reward_type).EnableLongPressShowItemDetail();
				}
				else
				{
					itemObj.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type).EnableLongPressShowItemDetail();
				}
			}
			else if (data.reward_type == 3)
			{
				itemObj.SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type);
			}

			tempObj.SetActive(true);
		}
	}

	/// <summary>
	/// Locks buttons for the purchase. The server order must succeed before the store purchase
	/// starts, because the purchase carries the gameorder and server number from that order's
	/// response.
	/// </summary>
	private void BuyIAP()
	{
		GameManager.Instance.SetButtonLock(true);
		GameAPI.Instance.Player_Buy_Quartz_Order(tarGetIapActivityData.id, delegate (bool isSuccess, int errorCode, object userData)
		{
			if (isSuccess)
			{
				string serverNumber = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.server_number;
				string gameorder = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
				API.Instance.Purchase(
					tarGetIapActivityData.product_id,
					gameorder,
					serverNumber,
					GameAPI.Instance.PlatformID,
					PUBLICKEY,
					OnPurchase);
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						tempplatform = "1";
						break;
				}
			}
			else
			{
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
				// If order creation fails, the lock is released so the player can try again.
				GameManager.Instance.SetButtonLock(false);
			}
		});
	}

	/// <summary>
	/// A successful store purchase starts server verification with a retry count of 0.
	/// </summary>
	private void OnPurchase(bool isSuccess, object userData)
	{
		if (isSuccess)
		{
			ResultCheck(0);
		}
		else
		{
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
			GameManager.Instance.SetButtonLock(false);
		}
	}

	/// <summary>
	/// Decrements the cached remaining count locally so the text updates without reloading the
	/// list. It then builds one ItemInfo per reward of the selected offer for the obtain display.
	/// </summary>
	private void BuySuccessAction()
	{
		tarGetIapActivityData.remaining_count--;
		RefreshRemainingCountText();

		CLASS.ItemInfo[] itemInfo = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).reward_list.Length];
		for (int i = 0; i < GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).reward_list.Length; i++)
		{
			APIClass.Event_Get_Iap_List.Iap_Activity_Data.Reward_List tempRewardData = GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).reward_list[i];
			itemInfo[i] = new CLASS.ItemInfo(tempRewardData.reward_id, (ENUM.ItemOneSlotType)tempRewardData.reward_type, tempRewardData.quantity, tempRewardData.reward_lv);
		}

		GameManager.Instance.ShowCommonObtain(itemInfo);
	}

	/// <summary>
	/// Asks the server for the result of the last created order. On success it logs a first-pay
	/// event when the server flags a first top-up, logs a store event with the product's currency
	/// code and price, then shows the rewards. On failure it passes the incremented retry count to
	/// CheckOrder.
	/// </summary>
	private void ResultCheck(int retry)
	{
		API.Product mProduct = new API.Product();
		foreach (API.Product product in API.Instance.GetProductInfo().products)
		{
			if (product.id == GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).product_id)
			{
				mProduct = product;
			}
		}

		// Read from the last order response, so it refers to the order that BuyIAP created.
		string gameorder = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
		GameAPI.Instance.Player_Buy_Quartz_Result(gameorder, delegate (bool isSuccess, int errorCode, object userData)
		{
			if (isSuccess)
			{
				//首次付費
				if (GameAPI.Instance.GetPlayer_Buy_Quartz_Result().is_first_topup)
				{
					API.EventLog("FIRST_PAY", new[] {
					"0",
					mProduct.currencyCode,
					mProduct.price.LoadFloat(0f).ToString()
					});
				}
				//每次付費
				string platformID = string.Empty;
				// The platform id is 1 on Android and stays empty on other platforms.
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						platformID = "1";
						break;
				}
				API.EventLog("STORE_COIN",
					new[] { platformID,
					"0",
					mProduct.currencyCode,
					mProduct.price.LoadFloat(0f).ToString()
					});

				BuySuccessAction();
			}
			else
			{
				retry++;
				CheckOrder(retry);
			}
		});
	}

	/// <summary>
	/// While retry is below 15, schedules another ResultCheck after a two-second DOTween interval.
	/// Starting from ResultCheck(0), this allows 15 checks (retry 0 to 14) with 14 waits, about 28
	/// seconds, before the lock is released and an error is shown.
	/// </summary>
	private void CheckOrder(int retry)
	{
		if (retry < 15)
		{
			Sequence s = DOTween.Sequence();
			s.AppendInterval(2);
			s.AppendCallback(delegate ()
			{
				ResultCheck(retry);
			});
		}
		else
		{
			GameManager.Instance.SetButtonLock(false);
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
		}
	}

	/// <summary>
	/// Runs every frame from Update. It needs a selection, existing activity data and a nonzero end
	/// time. Once the time is out, the label keeps its last value.
	/// </summary>
	private void CheckTimeLeft()
	{
		if (startCheckTimeLeft && tarGetIapActivityData != null && tarGetIapActivityData.activity_end_at != 0)
		{
			CLASS.TimeLeftInfo tempTimeLeftInfo = GameManager.Instance.CheckTimeLeft(tarGetIapActivityData.activity_end_at, true);
			if (tempTimeLeftInfo.timeOut)
			{
				//到期
			}
			else
			{
				Utility.GetComponent<Text>(remainingTimeObj, "Value_Text").text = tempTimeLeftInfo.displayString;
			}
		}
	}
}
