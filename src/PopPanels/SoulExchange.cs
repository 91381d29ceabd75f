using UnityEngine;
using UnityEngine.UI;
using ElneRo;

namespace PopPanels
{
	/// <summary>
	/// Script of the "SoulExchange" pop panel that Popup_SoulCombine's universal button opens with (soul item
	/// id, star): the soul's fragments (items of the same id) are mixed into souls of that star through
	/// player/soul_frag_mixing, frag_ex_rate fragments a soul. The count steps between 1 and what the
	/// fragments owned allow; the souls made are shown in the obtained-items popup, the soul list is read
	/// again and the combine and select popups redraw from it.
	/// </summary>
	public class SoulExchange : GamePanel
	{
		public Item_OneSlot2 frag_Slot;
		public Item_OneSlot2 soul_Slot;
		public Text count_Text;
		public GameObject plus_Btn;
		public GameObject dec_Btn;
		public GameObject exchange_Btn;
		public GameObject close_Btn;

		string itemId;
		int star;
		int rate;
		int maxNum;
		int number;

		void Start()
		{
			EventListener.Get(plus_Btn).onClick = OnClickFunction;
			EventListener.Get(dec_Btn).onClick = OnClickFunction;
			EventListener.Get(exchange_Btn).onClick = OnClickFunction;
			EventListener.Get(close_Btn).onClick = OnClickFunction;
		}

		public override void SetInfo(params object[] _data)
		{
			itemId = Utility.LoadString(_data[0]);
			star = Utility.LoadInt(_data[1]);
			rate = Mathf.Max(1, DataManager.Instance.GetItemData(itemId).frag_ex_rate);
			maxNum = DataManager.Instance.GetPlayerItem(itemId) / rate;
			SetNumber(1);
		}

		void SetNumber(int value)
		{
			number = Mathf.Clamp(value, 1, Mathf.Max(1, maxNum));
			count_Text.text = number.ToString();
			frag_Slot.SetInfo(itemId, number * rate, ENUM.ItemOneSlotType.Item);
			soul_Slot.SetInfo(itemId, number, star, ENUM.ItemOneSlotType.Item);
		}

		void OnClickFunction(GameObject btn)
		{
			if (btn == close_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_clo");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SoulExchange);
			}
			else if (btn == plus_Btn)
			{
				SetNumber(number + 1);
			}
			else if (btn == dec_Btn)
			{
				SetNumber(number - 1);
			}
			else if (btn == exchange_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_con02");
				if (maxNum < number)
				{
					PanelManager.Instance.ShowToastMessage(Localization.GetString("030000036"), 1f);
					return;
				}
				GameAPI.Instance.Player_Soul_Frag_Mixing(itemId, number, star, OnSoulFragMixing);
			}
		}

		void OnSoulFragMixing(bool isSuccess, int errorCode, object mobj)
		{
			if (!isSuccess)
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
				return;
			}
			DataManager.Instance.DeductPlayerItem(itemId, number * rate);
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SoulExchange);
			GameManager.Instance.ShowCommonObtain(new CLASS.ItemInfo[] { new CLASS.ItemInfo(itemId, ENUM.ItemOneSlotType.Item, number, star) });
			GameAPI.Instance.Player_Get_Soul_List(OnRefresh);
		}

		void OnRefresh(bool isSuccess, int errorCode, object mobj)
		{
			if (isSuccess)
			{
				PanelManager.Instance.GetPopPanelScript<Popup_SoulCombine>(ENUM.PopPanelType.SoulCombine).SetSoulInfo(new APIClass.Player_Get_Soul_List.Soul_Data { item_id = itemId, star = star });
				PanelManager.Instance.GetPopPanelScript<Popup_SoulSelect>(ENUM.PopPanelType.SoulSelect).PopulateSoul();
			}
		}
	}
}
