using UnityEngine;
using ElneRo;

namespace PopPanels
{
	/// <summary>
	/// Script of the "ExchangeConfirm" pop panel that Popup_UniversalExchange opens with (item id, count,
	/// currency id, total price): the items given and the currency got; confirm sells them through
	/// player/item_sell. The bag's count falls, the currency got is shown in the obtained-items popup
	/// (the top bar follows the reply's refresh_notification) and both exchange popups close.
	/// </summary>
	public class ExchangeConfirm : GamePanel
	{
		public Item_OneSlot2 item_Slot;
		public Item_OneSlot2 currency_Slot;
		public GameObject confirm_Btn;
		public GameObject close_Btn;

		string itemId;
		int count;
		string currencyId;
		int price;

		void Start()
		{
			EventListener.Get(confirm_Btn).onClick = OnClickFunction;
			EventListener.Get(close_Btn).onClick = OnClickFunction;
		}

		public override void SetInfo(params object[] _data)
		{
			itemId = Utility.LoadString(_data[0]);
			count = Utility.LoadInt(_data[1]);
			currencyId = Utility.LoadString(_data[2]);
			price = Utility.LoadInt(_data[3]);
			item_Slot.SetInfo(itemId, count, ENUM.ItemOneSlotType.Item);
			currency_Slot.SetInfo(currencyId, price, ENUM.ItemOneSlotType.Currency);
		}

		void OnClickFunction(GameObject btn)
		{
			if (btn == close_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_clo");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeConfirm);
			}
			else if (btn == confirm_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_con02");
				GameAPI.Instance.Player_Item_Sell(itemId, count, OnItemSell);
			}
		}

		void OnItemSell(bool isSuccess, int errorCode, object mobj)
		{
			if (!isSuccess)
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
				return;
			}
			DataManager.Instance.DeductPlayerItem(itemId, count);
			if (PanelManager.Instance.ContainsPanel(ENUM.GamePanelType.Bag, ENUM.PanelType.Main))
			{
				PanelManager.Instance.GetPanelScript<Bag_Main>(ENUM.GamePanelType.Bag).UpdateItemCount(itemId, -count);
			}
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeConfirm);
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.UniversalExchange);
			GameManager.Instance.ShowCommonObtain(new CLASS.ItemInfo[] { new CLASS.ItemInfo(currencyId, ENUM.ItemOneSlotType.Currency, price) });
		}
	}
}
