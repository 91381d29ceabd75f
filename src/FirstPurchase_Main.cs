/*
 * Shows the first-purchase event panel: two fixed characters with CV names and detail buttons, a
 * banner, and the rewards of the first and last activity entries in a left and a right container.
 * The bottom button's label, sprite and action come from the server's received_status. A player
 * who has not paid is sent to the store panel, and one with a reward waiting is sent to the event
 * panel. RefreshUI rebuilds the content on each In, and Reset on Out returns pooled rewards and
 * hides the banner until it loads again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using ElneRo;

public class FirstPurchase_Main : GamePanel
{
	/// <summary>
	/// Mirrors received_status: 0 opens the store and 1 opens the event panel to claim. Status 2
	/// has no case, so the button keeps its previous look and does nothing.
	/// </summary>
	private enum BUTTON_RECEVIE_STATUS
	{
		WAIT_FOR_RECEIVE = 1,
		GOTO_PURCHASE = 0,
		RECEIVED = 2
	}

	public GameObject helpBtnObj;
	public GameObject confirmBtnObj;
	public Text titleText;
	public RawImage bannerRawImage;
	public GameObject leftCharDetailInfoBtnObj;
	public Text leftCVNameText;
	public Text leftHintText;
	public GameObject rightCharDetailInfoBtnObj;
	public Text rightCVNameText;
	public Text rightHintText;
	public GameObject leftRewardItemObj;
	public GameObject rightRewardItemObj;

	/// <summary>
	/// Character ids read from master data for the CV labels and passed to the detail panel.
	/// </summary>
	private const string LEFT_CHAR_ID = "115";
	private const string RIGHT_CHAR_ID = "114";

	/// <summary>
	/// Shared by both reward containers, so one DespawnList clears the left and right sides
	/// together.
	/// </summary>
	private List<GameObject> m_FirstPurchaseRewardList = new List<GameObject>();
	private readonly string FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG = "FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG";

	private readonly string BANNER_BASE_NAME = "lobby_first_purchase_banner_";

	private void Awake()
	{
		RegisterBtnsEvent();

		SetUILocalizationLabel();
	}

	/// <summary>
	/// Clearing the texture and alpha keeps the previous banner from showing before the next load
	/// completes.
	/// </summary>
	private void Reset()
	{
		PoolManager.Instance.DespawnList(FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_FirstPurchaseRewardList);
		bannerRawImage.texture = null;
		Utility.SetAlpha(bannerRawImage.transform, 0f);
	}

	private void RegisterBtnsEvent()
	{
		EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
		EventListener.Get(leftCharDetailInfoBtnObj).onClick = OnClickFunction;
		EventListener.Get(rightCharDetailInfoBtnObj).onClick = OnClickFunction;
	}

	/// <summary>
	/// Runs in Awake, so master data must already hold both character ids when the panel is
	/// created.
	/// </summary>
	private void SetUILocalizationLabel()
	{
		leftHintText.text = Localization.GetString("041000019");

		string cvKey = GameAPI.Instance.GetMaster_Data().char_info_data.GetData(LEFT_CHAR_ID).cv;
		leftCVNameText.text = Localization.GetString(cvKey);

		cvKey = GameAPI.Instance.GetMaster_Data().char_info_data.GetData(RIGHT_CHAR_ID).cv;
		rightCVNameText.text = Localization.GetString(cvKey);

		titleText.text = Localization.GetString("041000021");
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == leftCharDetailInfoBtnObj)
		{
			ShowCharInfo(LEFT_CHAR_ID);
		}
		else if (clickedObj == rightCharDetailInfoBtnObj)
		{
			ShowCharInfo(RIGHT_CHAR_ID);
		}
		else if (clickedObj == helpBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
		}
		else if (clickedObj == confirmBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			// A RECEIVED status matches no case, so the click only plays the sound.
			switch ((BUTTON_RECEVIE_STATUS)GameAPI.Instance.GetEvent_First_Transaction().received_status)
			{
				case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
					PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
					PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
					break;
				case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
					// The event panel receives the activity id as a string, which selects that
					// activity.
					PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Event, ENUM.PanelType.Main, GameAPI.Instance.GetEvent_First_Transaction().activity_id.ToString());
					PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Event);
					break;
			}
		}
	}

	protected override void OnOut()
	{
		Reset();
	}

	public override void In()
	{
		RefreshUI();
		base.In();
	}

	/// <summary>
	/// The banner stays transparent until its asset loads. The right hint shows buy_quartz from the
	/// last activity entry, the same entry whose rewards appear on the right.
	/// </summary>
	private void RefreshUI()
	{
		string tempKey = GameAPI.Instance.GetEvent_First_Transaction().first_activity_data.data_Dict.Keys.Last();
		AssetBundleManager.Instance.LoadUI(BANNER_BASE_NAME + "tw", bannerRawImage, false, delegate
		{
			Utility.SetAlpha(bannerRawImage.transform, 1f);
		});
		rightHintText.text = string.Format(Localization.GetString("041000020"), GameAPI.Instance.GetEvent_First_Transaction().first_activity_data.GetData(tempKey).buy_quartz);
		CreateRewardItemAndSetInfo();
		SetBottomButton();
	}

	private void SetBottomButton()
	{
		switch ((BUTTON_RECEVIE_STATUS)GameAPI.Instance.GetEvent_First_Transaction().received_status)
		{
			case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
				Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("041000014");
				Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
				break;
			case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
				Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
				Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_ONE);
				break;
		}
	}

	private void CreateRewardItemAndSetInfo()
	{
		PoolManager.Instance.DespawnList(FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_FirstPurchaseRewardList);

		// With a single activity entry, first and last are the same key, so both sides show
		// identical rewards.
		string tempKeyFirst = GameAPI.Instance.GetEvent_First_Transaction().first_activity_data.data_Dict.Keys.First();
		string tempKeyLast = GameAPI.Instance.GetEvent_First_Transaction().first_activity_data.data_Dict.Keys.Last();
		CreateItems(tempKeyFirst, leftRewardItemObj);
		CreateItems(tempKeyLast, rightRewardItemObj);
	}
	private void CreateItems(string activityKey, GameObject targetRewardObj)
	{
		foreach (APIClass.Event_First_Transaction.First_Activity_Data.Reward_List data in GameAPI.Instance.GetEvent_First_Transaction().first_activity_data.GetData(activityKey).reward_list)
		{
			GameObject tempObj = PoolManager.Instance.SpawnInList(FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, targetRewardObj, m_FirstPurchaseRewardList);

			Item_OneSlot2 itemObj = tempObj.GetComponentInChildren<Item_OneSlot2>(true);
			// Type 2 rewards get long-press detail and also pass reward_lv when the item type is 6
			// or 4. Type 3 is filled without detail, and other types are activated without
			// SetInfo.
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
	/// Both character buttons use this to play the click sound and open the unit info panel for
	/// charId.
	/// </summary>
	public void ShowCharInfo(string charId)
	{
		AudioManager.Instance.PlayEffect("sys_ui_con02");
		PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, charId);
		PanelManager.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo);
	}
}
