/*
 * Confirms a single shop purchase for an item chosen in a shop list. The caller must pass the
 * entry, its master data, the list slot, an event flag, the index and the store type through
 * `SetInfo`, which fills the item, cost and sold-out views. On buy, the player's balance of the
 * item's currency is compared with the price. Only then is the server asked, and on success the
 * cached stock and the list slot are both decremented.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using CLASS;

public class Popup_ShopBuy : GamePanel
{
	public GameObject closeBtn;
	public GameObject buyBtn;
	public GameObject itemObj;
	public Text itemNameText;
	public Text soldOutText;
	public Text costTitleText;
	public Image costImage;
	public Text costValueText;
	public Text desc1Text;
	public Text desc2Text;

	public APIClass.Player_Shop_Info.Item_List shopItemInfo = new APIClass.Player_Shop_Info.Item_List ();
	private APIClass.Master_Data.Item_Data itemDetailInfo;
	private ShopItem_OneSlot targetShopItemScript;
	private bool isEventItem;
	private int itemIndex;
	private SHOP_STORE_TYPE shopStoreType;




	private void Awake ()
	{
		RegisterBtnEvent ();
		SetUILocalizationLabel ();
	}


	private void SetUILocalizationLabel ()
	{
		soldOutText.text = ElneRo.Localization.GetString ("001000005");
		costTitleText.text = ElneRo.Localization.GetString ("001000055");
	}

	/// <summary>
	/// Requests fresh quartz and player data before showing, since the buy check reads those cached
	/// values.
	/// </summary>
	public override void In ()
	{
		MonoBehaviourSingleton<GameManager>.Instance.Player_Query_Quartz (null);
		MonoBehaviourSingleton<GameManager>.Instance.Player_Me (null);
		base.In ();
	}

	/// <summary>
	/// Expects exactly this order in `_data`: item entry, master item data, list slot, event flag,
	/// item index and store type. The order of the three setup calls does not matter, since each
	/// reads only the fields set here.
	/// </summary>
	public override void SetInfo (params object[] _data)
	{
		shopItemInfo = (APIClass.Player_Shop_Info.Item_List)_data [0];
		itemDetailInfo = (APIClass.Master_Data.Item_Data)_data [1];
		targetShopItemScript = (ShopItem_OneSlot)_data [2];
		isEventItem = ElneRo.Utility.LoadBool (_data [3]);
		itemIndex = ElneRo.Utility.LoadInt (_data [4]);
		shopStoreType = (SHOP_STORE_TYPE)_data [5];
		SetItem ();
		SetCost ();
		CheckSoldOut ();
	}

	private void SetCost ()
	{
		costImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite (CONST.currencySpriteMapDic [(ENUM.Currency)shopItemInfo.currency_type]);
		costValueText.text = shopItemInfo.price.ToString ();
	}

	/// <summary>
	/// With a stock of 0 or less, the buy button is replaced by the sold-out label.
	/// </summary>
	private void CheckSoldOut ()
	{
		buyBtn.SetActive (shopItemInfo.item_stock > 0);
		soldOutText.gameObject.SetActive (shopItemInfo.item_stock <= 0);
	}

	private void SetItem ()
	{
		desc1Text.text = ElneRo.Localization.GetString (itemDetailInfo.description_1);
		desc2Text.text = ElneRo.Localization.GetString (itemDetailInfo.description_2);
		itemNameText.text = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemName (shopItemInfo.item_id);
		itemObj.GetComponent<Item_OneSlot2>().SetInfo(shopItemInfo.item_id, shopItemInfo.item_count, ItemOneSlotType.Item);
	}

	private void RegisterBtnEvent ()
	{
		EventListener.Get (closeBtn).onClick = OnClickFunction;
		EventListener.Get (buyBtn).onClick = OnClickFunction;
	}
		
	private void OnClickFunction (GameObject go)
	{
		if (go == closeBtn)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
			ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.ShopBuy);
		}
		else if (go == buyBtn)
		{
			ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			int currencyNumber;
			int itemPrice = shopItemInfo.price;
			// The store's `refresh_time` is sent with the purchase alongside the index, event flag
			// and store type.
			int shopStoreRefreshTime = MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos () [shopStoreType].refresh_time;

			if (shopItemInfo.currency_type == (int)ENUM.Currency.quartz)
			{
				currencyNumber = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz ();
			}
			else
			{
				// A non-quartz currency is read from `user_data` by reflection, using the enum
				// name as the member name.
				currencyNumber = ElneRo.Utility.GetValue<int> (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data, ((ENUM.Currency)shopItemInfo.currency_type).ToString ());
			}

			// An insufficient balance shows a toast naming the currency and closes the popup
			// without contacting the server.
			if (currencyNumber < itemPrice)
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (string.Format (ElneRo.Localization.GetString ("023000030"), ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCurrencyName(shopItemInfo.currency_type)));
				MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.ShopBuy);
			}
			else
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Buy_Shop_Item ((int)shopStoreType, itemIndex, isEventItem, shopStoreRefreshTime, 
					(bool isSuccess, int errorCode, object userData) =>
					{
						if (isSuccess)
						{
							// Grants the item locally, then decrements stock in both the slot
							// script and the cached shop info so they agree. It then lets the slot
							// refresh its sold-out state.
							ElneRo.MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem (shopItemInfo.item_id, shopItemInfo.item_count);

							targetShopItemScript.shopItemInfo.item_stock--;
							ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos () [shopStoreType].item_list [itemIndex].item_stock--;
							targetShopItemScript.CheckSoldOut ();
						}
						else
						{
							// A failure shows a message whose type is `RestartGame`; in both cases
							// the popup closes afterwards.
							ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage (Localization.GetString ("016000012"), ElneRo.Localization.GetString (errorCode.ToString ()), ElneRo.MessageType.RestartGame);
						}

						ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.ShopBuy);
					}, true);
			}
		}
	}
}
