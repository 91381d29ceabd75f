using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

namespace PopPanels
{
	/// <summary>
	/// Script of the "ItemExchange" pop panel that Forging_Awake opens with (target fragment's Item_Data,
	/// owned count of the item paid, id of the item paid, target fragment id): one paid item gives one
	/// target fragment, through player/item_use with the exchange id. The count steps between 1 and the
	/// owned count; what came back is shown in the obtained-items popup and the forging screen re-reads
	/// its fragment counts.
	/// </summary>
	public class ItemExchange : GamePanel
	{
		public Item_OneSlot2 cost_Slot;
		public Item_OneSlot2 target_Slot;
		public Text count_Text;
		public GameObject plus_Btn;
		public GameObject dec_Btn;
		public GameObject exchange_Btn;
		public GameObject close_Btn;

		int ownCount;
		string itemId;
		string exchangeItemId;
		int exchangeCount;

		void Start()
		{
			EventListener.Get(plus_Btn).onClick = OnClickFunction;
			EventListener.Get(dec_Btn).onClick = OnClickFunction;
			EventListener.Get(exchange_Btn).onClick = OnClickFunction;
			EventListener.Get(close_Btn).onClick = OnClickFunction;
		}

		public override void SetInfo(params object[] _data)
		{
			ownCount = Utility.LoadInt(_data[1]);
			itemId = Utility.LoadString(_data[2]);
			exchangeItemId = Utility.LoadString(_data[3]);
			cost_Slot.SetInfo(itemId, ownCount, ENUM.ItemOneSlotType.Item);
			Utility.GetComponent<Text>(exchange_Btn, "Text").text = Localization.GetString("030000018");
			SetCount(1);
		}

		void SetCount(int count)
		{
			exchangeCount = Mathf.Clamp(count, 1, Mathf.Max(1, ownCount));
			count_Text.text = exchangeCount.ToString();
			target_Slot.SetInfo(exchangeItemId, exchangeCount, ENUM.ItemOneSlotType.Item);
		}

		void OnClickFunction(GameObject btn)
		{
			if (btn == close_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_clo");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
			}
			else if (btn == plus_Btn)
			{
				SetCount(exchangeCount + 1);
			}
			else if (btn == dec_Btn)
			{
				SetCount(exchangeCount - 1);
			}
			else if (btn == exchange_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_con02");
				if (ownCount < exchangeCount)
				{
					PanelManager.Instance.ShowToastMessage(Localization.GetString("030000036"), 1f);
					return;
				}
				GameAPI.Instance.Player_Item_Use(itemId, exchangeItemId, exchangeCount.ToString(), OnItemUse);
			}
		}

		void OnItemUse(bool isSuccess, int errorCode, object mobj)
		{
			if (!isSuccess)
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
				return;
			}
			DataManager.Instance.DeductPlayerItem(itemId, exchangeCount);
			List<CLASS.ItemInfo> gained = new List<CLASS.ItemInfo>();
			APIClass.Player_Item_Use reply = GameAPI.Instance.GetPlayer_Item_Use();
			if (reply != null && reply.receive_list != null)
			{
				foreach (APIClass.Player_Item_Use.Receive_List receive in reply.receive_list)
				{
					gained.Add(new CLASS.ItemInfo(receive.reward_id, (ENUM.ItemOneSlotType)receive.reward_type, receive.quantity));
					if (receive.reward_type == (int)ENUM.ItemOneSlotType.Item)
					{
						DataManager.Instance.AddPlayerItem(receive.reward_id, receive.quantity);
					}
				}
			}
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemExchange);
			GameManager.Instance.ShowCommonObtain(gained.ToArray());
			if (PanelManager.Instance.ContainsPanel(ENUM.GamePanelType.Forging, ENUM.PanelType.Main))
			{
				PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging).UpdateAwakeData();
			}
		}
	}
}
