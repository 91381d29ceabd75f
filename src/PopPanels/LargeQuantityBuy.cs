using UnityEngine;
using UnityEngine.UI;
using APIClass;
using ElneRo;

namespace PopPanels
{
	/// <summary>
	/// Script of the "LargeQuantityBuy" pop panel that a time-limited shop bundle (Event_TimeLimitShop_OneSlot)
	/// opens with (event id, bundle key, the slot, count the quartz and stock allow): the bundle's name, the
	/// count (stepping between 1 and that count) and its quartz price; buy sends event/shop_sale_receive
	/// for the count. As the slot's single buy does, the bought count rises locally, the slot redraws and
	/// what came back is shown in the obtained-items popup.
	/// </summary>
	public class LargeQuantityBuy : GamePanel
	{
		public Text name_Text;
		public Text count_Text;
		public Text price_Text;
		public GameObject plus_Btn;
		public GameObject dec_Btn;
		public GameObject buy_Btn;
		public GameObject close_Btn;

		string eventId;
		string activityKey;
		Event_TimeLimitShop_OneSlot slot;
		int canBuyCount;
		int buyCount;

		Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List shopData { get {
				return GameAPI.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data.activity_reward_list.GetData(activityKey);
			} }

		void Start()
		{
			EventListener.Get(plus_Btn).onClick = OnClickFunction;
			EventListener.Get(dec_Btn).onClick = OnClickFunction;
			EventListener.Get(buy_Btn).onClick = OnClickFunction;
			EventListener.Get(close_Btn).onClick = OnClickFunction;
		}

		public override void SetInfo(params object[] _data)
		{
			eventId = Utility.LoadString(_data[0]);
			activityKey = Utility.LoadString(_data[1]);
			slot = (Event_TimeLimitShop_OneSlot)_data[2];
			canBuyCount = Utility.LoadInt(_data[3]);
			name_Text.text = shopData.name;
			SetCount(1);
		}

		void SetCount(int count)
		{
			buyCount = Mathf.Clamp(count, 1, Mathf.Max(1, canBuyCount));
			count_Text.text = buyCount.ToString();
			price_Text.text = (buyCount * shopData.amount).ToString();
		}

		void OnClickFunction(GameObject btn)
		{
			if (btn == close_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_clo");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.LargeQuantityBuy);
			}
			else if (btn == plus_Btn)
			{
				SetCount(buyCount + 1);
			}
			else if (btn == dec_Btn)
			{
				SetCount(buyCount - 1);
			}
			else if (btn == buy_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_con02");
				GameAPI.Instance.Event_Shop_Sale_Receive(eventId, activityKey, buyCount, OnShopSaleReceive);
			}
		}

		void OnShopSaleReceive(bool isSuccess, int errorCode, object mobj)
		{
			if (!isSuccess)
			{
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
				return;
			}
			Event_Shop_Sale_Receive.Receive_List[] receiveList = GameAPI.Instance.GetEvent_Shop_Sale_Receive().receive_list;
			CLASS.ItemInfo[] itemInfos = new CLASS.ItemInfo[receiveList.Length];
			for (int i = 0; i < receiveList.Length; i++)
			{
				itemInfos[i] = new CLASS.ItemInfo(receiveList[i].reward_id, (ENUM.ItemOneSlotType)receiveList[i].reward_type, receiveList[i].quantity, receiveList[i].reward_lv);
			}
			shopData.buy_count += buyCount;
			slot.RefreshUI();
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.LargeQuantityBuy);
			GameManager.Instance.ShowCommonObtain(itemInfos, true);
		}
	}
}
