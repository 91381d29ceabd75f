using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

namespace PopPanels
{
	/// <summary>
	/// Script of the "ItemGetWay" pop panel: where to get an item the player lacks. Forging_UpGrade,
	/// Equip_Upgrade, PartyUnitInfo_Wiki, Practice_Main and Popup_ExploreBlessingLvUpConfirm open it with
	/// (item id[, can go]). It shows the item, its owned count and description, one row per stage that
	/// drops it (the item's stages) and one per source in its get_way. With can go (the default) a stage
	/// row leads to that stage's enter popup, as a stage slot on the map does; the practice and
	/// exploration callers pass false, and the rows only tell.
	/// </summary>
	public class ItemGetWay : GamePanel
	{
		public Item_OneSlot2 item_Slot;
		public Text name_Text;
		public Text count_Text;
		public Text description_Text;
		public GameObject way_Obj;
		public GameObject close_Btn;

		const string WAY_OBJ_TAG = "ITEM_GET_WAY_OBJ_TAG";
		List<GameObject> wayObjList = new List<GameObject>();
		string itemId;
		bool canGo;

		void Awake()
		{
			way_Obj.SetActive(false);
			EventListener.Get(close_Btn).onClick = OnClickFunction;
		}

		public override void SetInfo(params object[] _data)
		{
			itemId = Utility.LoadString(_data[0]);
			canGo = _data.Length < 2 || Utility.LoadBool(_data[1], true);
		}

		public override void In()
		{
			base.In();
			APIClass.Master_Data.Item_Data itemData = DataManager.Instance.GetItemData(itemId);
			int count = DataManager.Instance.GetPlayerItem(itemId);
			item_Slot.SetInfo(itemId, count, ENUM.ItemOneSlotType.Item);
			name_Text.text = DataManager.Instance.GetItemName(itemId);
			count_Text.text = count.ToString("N0");
			description_Text.text = itemData == null ? string.Empty : Localization.GetString(itemData.description_1);

			PoolManager.Instance.DespawnList(WAY_OBJ_TAG, wayObjList);
			if (itemData == null)
				return;
			if (itemData.stages != null)
			{
				foreach (string[] stageIds in itemData.stages.Values)
				{
					foreach (string stageId in stageIds)
						AddWay(stageId, DataManager.Instance.GetStageName(stageId), canGo);
				}
			}
			if (itemData.get_way != null)
			{
				foreach (string source in itemData.get_way.Keys)
					AddWay(source, Localization.GetString(source), false);
			}
		}

		void AddWay(string name, string text, bool go)
		{
			GameObject row = PoolManager.Instance.SpawnInList(WAY_OBJ_TAG, way_Obj, wayObjList);
			row.name = name;
			row.SetActive(true);
			Utility.GetComponent<Text>(row, "Way_Text").text = text;
			EventListener.Get(row).onClick = go ? (EventListener.VoidDelegate)OnClickStage : null;
		}

		/// <summary>
		/// A stage row: the player's stages are read again, then the stage opens as its slot on the map
		/// would (its enter popup, or the toast telling why it is not open yet).
		/// </summary>
		void OnClickStage(GameObject row)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			string stageId = row.name;
			GameAPI.Instance.Player_Stage((isSuccess, errorCode, userData) =>
			{
				if (!isSuccess)
				{
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
					return;
				}
				string notOpenTip = GameManager.Instance.OpenStageConfirm(stageId);
				if (Utility.StringCheck(notOpenTip))
				{
					PanelManager.Instance.ShowToastMessage(notOpenTip, 1f);
					return;
				}
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemGetWay);
				PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EnterStageConfirm, stageId);
				PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EnterStageConfirm);
			});
		}

		void OnClickFunction(GameObject btn)
		{
			if (btn == close_Btn)
			{
				AudioManager.Instance.PlayEffect("sys_ui_clo");
				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemGetWay);
			}
		}
	}
}
