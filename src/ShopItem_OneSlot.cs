/*
 * Shows one entry of the shop, holding a copy of its list data plus the flags and position it was
 * given. On a tap it hands all of that, with itself, to the buy popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;

/// <summary>
/// One item of a shop page: the item, its price and stock. A tap opens Popup_ShopBuy for it.
/// </summary>
public class ShopItem_OneSlot : MonoBehaviour
{
	public GameObject itemObj;
	public Text itemNameText;
	public Image costImage;
	public Text costValueText;
	public GameObject soldOutObj;

	public APIClass.Player_Shop_Info.Item_List shopItemInfo;
	private bool isEventItem;
	/// <summary>
	/// Position of the entry in the store's item_list, passed on to Popup_ShopBuy.
	/// </summary>
	private int itemIndex;
	private SHOP_STORE_TYPE shopStoreType;

	private void Awake ()
	{
		EventListener.Get (gameObject).onClick = OnClickFunction;
	}

	public void SetInfo (APIClass.Player_Shop_Info.Item_List _shopItemInfo, bool _isEventItem, int _itemIndex, SHOP_STORE_TYPE _shopStoreType)
	{
		// The slot keeps its own copy: a purchase lowers the stock of both this copy and the cached store list.
		shopItemInfo = new APIClass.Player_Shop_Info.Item_List ();
		shopItemInfo.item_id = _shopItemInfo.item_id;
		shopItemInfo.item_count = _shopItemInfo.item_count;
		shopItemInfo.item_stock = _shopItemInfo.item_stock;
		shopItemInfo.price = _shopItemInfo.price;
		shopItemInfo.currency_type = _shopItemInfo.currency_type;
		isEventItem = _isEventItem;
		itemIndex = _itemIndex;
		shopStoreType = _shopStoreType;
		itemNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName (shopItemInfo.item_id);
		itemObj.GetComponent<Item_OneSlot2> ().SetInfo (shopItemInfo.item_id, shopItemInfo.item_count, ItemOneSlotType.Item);
		// currency_type becomes the Currency enum and picks its sprite name; a currency with no
		// entry in the map throws KeyNotFoundException.
		costImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite (CONST.currencySpriteMapDic [(Currency)shopItemInfo.currency_type]);
		costValueText.text = shopItemInfo.price.ToString ();
		CheckSoldOut ();
	}

	public void CheckSoldOut ()
	{
		// Zero or negative stock shows the sold-out mark; the slot still opens the buy popup when
		// tapped.
		soldOutObj.SetActive (shopItemInfo.item_stock <= 0);
	}

	private void OnClickFunction (GameObject go)
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");
		// Popup_ShopBuy gets the copied entry, its item data, this slot, the event flag, the index
		// and the store type, in that order.
		MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (PopPanelType.ShopBuy, shopItemInfo, MonoBehaviourSingleton<DataManager>.Instance.GetItemData (shopItemInfo.item_id), this, isEventItem, itemIndex, shopStoreType);
		MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel (PopPanelType.ShopBuy);
	}
}
