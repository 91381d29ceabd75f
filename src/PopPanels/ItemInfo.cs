using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

namespace PopPanels
{
	/// <summary>
	/// Script of the "ItemInfo" pop panel that Bag_Main opens for an item slot with (Item_Data, owned
	/// count, item id): the item's name, count and description; a usable item (the bag's Use tab) is
	/// used one at a time through player/item_use, the count falls in the bag and what it gave is shown
	/// in the obtained-items popup; the sell button hands the same data to Popup_UniversalExchange.
	/// It lives in a namespace of its own because CLASS.ItemInfo is imported by name elsewhere.
	/// </summary>
	public class ItemInfo : GamePanel
	{
		public Item_OneSlot2 item_Slot;
		public Text name_Text;
		public Text count_Text;
		public Text description_Text;
		public GameObject use_Btn;
		public GameObject sell_Btn;
		public GameObject close_Btn;

		APIClass.Master_Data.Item_Data itemData;
		int itemCount;
		string itemId;

		void Start()
		{
			EventListener.Get(use_Btn).onClick = OnClickFunction;
			EventListener.Get(sell_Btn).onClick = OnClickFunction;
			EventListener.Get(close_Btn).onClick = OnClickFunction;
		}

		public override void SetInfo(params object[] _data)
		{
			itemData = (APIClass.Master_Data.Item_Data)_data[0];
			itemCount = Utility.LoadInt(_data[1]);
			itemId = Utility.LoadString(_data[2]);
			ShowItem();
		}

		void ShowItem()
		{
			item_Slot.SetInfo(itemId, itemCount, ENUM.ItemOneSlotType.Item);
			name_Text.text = Localization.GetString(itemData.name);
			count_Text.text = itemCount.ToString("N0");
			description_Text.text = Localization.GetString(itemData.description_1);
			use_Btn.SetActive(itemData.type == (int)ENUM.BAG_TAB_TYPE.Use);
			sell_Btn.SetActive(itemData.abandon == 1);
			Utility.GetComponent<Text>(use_Btn, "Text").text = Localization.GetString("020000002");
		}

		void OnClickFunction(GameObject btn)
		{
			if (btn == close_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_clo");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemInfo);
			}
			else if (btn == use_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_con02");
				if (itemCount < 1)
				{
					PanelManager.Instance.ShowToastMessage(Localization.GetString("015000043"), 1f);
					return;
				}
				GameAPI.Instance.Player_Item_Use(itemId, string.Empty, "1", OnItemUse);
			}
			else if (btn == sell_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_con02");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemInfo);
				PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.UniversalExchange, itemData, itemCount, itemId);
				PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.UniversalExchange);
			}
		}

		void OnItemUse(bool isSuccess, int errorCode, object mobj)
		{
			if (!isSuccess)
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
				return;
			}
			DataManager.Instance.DeductPlayerItem(itemId, 1);
			itemCount--;
			PanelManager.Instance.GetPanelScript<Bag_Main>(ENUM.GamePanelType.Bag).UpdateItemCount(itemId, -1);
			List<CLASS.ItemInfo> gained = new List<CLASS.ItemInfo>();
			APIClass.Player_Item_Use reply = GameAPI.Instance.GetPlayer_Item_Use();
			if (reply != null && reply.receive_list != null)
			{
				foreach (APIClass.Player_Item_Use.Receive_List receive in reply.receive_list)
				{
					gained.Add(new CLASS.ItemInfo(receive.reward_id, (ENUM.ItemOneSlotType)receive.reward_type, receive.quantity));
				}
			}
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemInfo);
			GameManager.Instance.ShowCommonObtain(gained.ToArray(), true);
		}
	}
}
