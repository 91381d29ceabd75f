/*
 * Drives the bottom strip of the stage screen: the Normal/Elite area buttons, the row of star
 * reward boxes and the star progress bar for the area being shown. Stage_Main pushes the current
 * area id through SetInfo, which works out the area type and calls ResetBottomAreaByAreaId. That
 * call respawns the boxes, updates the progress text and bar, and refreshes how locked the Elite
 * button looks. The boxes must be built before the bar, because building them sets totalNeedStar.
 * An area button saves the chosen type to ObscuredPrefs and re-sets Stage_Main, which reads that
 * type when it picks its area.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;

public class Stage_Bottom : GamePanel {
	public GameObject humanAreaBtnObj;
	public GameObject heavenAreaBtnObj;

	public GameObject starBoxOneSlotObj;
	readonly string STAR_BOX_OBJ_TAG = "STAR_BOX_OBJ_TAG";
	/// <summary>
	/// Every box spawned from the pool goes into this list, and the whole list is returned to the
	/// pool on each rebuild and when the panel goes out.
	/// </summary>
	List<GameObject> m_StarBoxOneSlotObjList = new List<GameObject>();
	
	public Image progressBarImgae;
	public Text conditionStarText;
	// 星數/總星數

	public ENUM.AreaType areaTypeSelected = ENUM.AreaType.Normal;

	private string nowAreaId;
	private int totalNeedStar;

	/// <summary>
	/// This width is shared out evenly among the star boxes; the last box sits this far to the
	/// right of the template box.
	/// </summary>
	private const float ProgressBarTotalLength = 636f;

	private void Awake()
	{
		RegisterBtnsEvent();
		SetUILocalizationLabel();
	}

	private const string STAR_BOX_SPRITE_BASE_NAME = "story_button_starpoint";

	private void RegisterBtnsEvent()
	{
		//區域
		EventListener.Get(humanAreaBtnObj).onClick = OnClickFunction;
		EventListener.Get(heavenAreaBtnObj).onClick = OnClickFunction;
	}

	protected override void OnOut()
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_BOX_OBJ_TAG, m_StarBoxOneSlotObjList);
	}

	/// <summary>
	/// 設置文字
	/// </summary>
	private void SetUILocalizationLabel()
	{
		Utility.GetComponent<Text>(humanAreaBtnObj, "Text").text = Localization.GetString("010000047");
		Utility.GetComponent<Text>(heavenAreaBtnObj, "Text").text = Localization.GetString("010000048");
	}

	/// <summary>
	/// Both buttons play the click sound even when their type is already shown; in that case the
	/// method returns early without a rebuild.
	/// </summary>
	public void OnClickFunction(GameObject obj)
	{
		if(obj == humanAreaBtnObj)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			if (areaTypeSelected == ENUM.AreaType.Normal)
				return ;
			ResetStageMainByAreaType(ENUM.AreaType.Normal);
		}
		else if(obj == heavenAreaBtnObj)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			if (areaTypeSelected == ENUM.AreaType.Elite)
				return ;
			// The Elite button stays clickable while locked, but then it only shows which areas
			// must be cleared.
			if(HeavenAreaLocked())
			{
				ShowCondictionHint();
				return;
			}
			ResetStageMainByAreaType(ENUM.AreaType.Elite);
		}
	}

	// 區域開啟提示
	private void ShowCondictionHint()
	{
		// Takes the first Elite-group area whose chapter equals CONST.areaStartIndex. Each area id
		// under its area_clear condition then becomes one localized requirement line.
		string string_area_id = string.Empty;
		foreach (string areaId in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.data_Dict.Keys)
		{
			if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(areaId).group == ((int)ENUM.AreaType.Elite))
			{
				if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(areaId).chapter == CONST.areaStartIndex)
				{
					string_area_id = areaId;
					break;
				}
			}
		}

		APIClass.Master_Data.Area area = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(string_area_id);

		string condition = string.Empty;
		if (area.conditions.ContainsKey("area_clear"))
		{
			string string_condition = string.Empty;
			{
				foreach (string areaId in area.conditions["area_clear"])
				{
					APIClass.Master_Data.Area caa = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(areaId);
					string_condition = string.Format(Localization.GetString("010000070"), Localization.GetString(caa.name));

					// Lines are joined with newlines, so two required areas give a two-line
					// message.
					condition = condition == string.Empty ? string_condition : condition + "\n" + string_condition;
				}
			}

		}
		// With no area_clear condition the message stays empty and no toast is shown.
		if (condition != string.Empty)
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(condition, 1);
		}

	}
	
	/// <summary>
	/// 轉換area類型
	/// </summary>
	private void ResetStageMainByAreaType(ENUM.AreaType areaType)
	{
		// The type is saved under a key suffixed with the player uid, and
		// Stage_Main.GetTargetAreaId reads it to choose which area to open. An empty data array is
		// enough because Stage_Main.SetInfo ignores its arguments.
		ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, (int)areaType);
		MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Stage, ENUM.PanelType.Main, new object[]{});
	}

	private void Reset()
	{
		areaTypeSelected = ENUM.AreaType.Normal;
		totalNeedStar = 0;
	}
	public override void SetInfo (params object[] _data)
	{
		// Element 0 must be the area id string, which Stage_Main.SetStageBottomInfo passes.
		nowAreaId = (string)_data[0];
		areaTypeSelected = MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId);
		ResetBottomAreaByAreaId(nowAreaId);
	}
	
	/// <summary>
	/// Stage_Main傳Area_Id 刷新底下的星星進度資訊
	/// </summary>
	public void ResetBottomAreaByAreaId(string areaId)
	{
		CreateStarBoxsAndSetInfo (areaId);
		SetConditionStarTextAndProgressBar ();
		
		CheckHeavenAreaLockStatus();
	}
	
	private void CheckHeavenAreaLockStatus()
	{
		// HeavenAreaLocked is evaluated twice, once for the lock icon and once for the grey tint,
		// so both always agree with the current stage data.
		heavenAreaBtnObj.transform.Find("Lock_Image").gameObject.SetActive(HeavenAreaLocked());
		GrayOutHeavenBtn(HeavenAreaLocked());
	}
	
	private void GrayOutHeavenBtn(bool grayOut)
	{
		Utility.GetComponent<Image>(heavenAreaBtnObj, "Image").color = grayOut ? Color.gray : Color.white;
	}
	
	private bool HeavenAreaLocked()
	{
		bool result;
		APIClass.Player_Stage areaInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
		// Elite counts as unlocked once the player's stage data has an entry keyed by the Elite
		// enum's integer value as text. Stage_Main uses the same key to read Elite progress.
		result = !areaInfo.stage_data.ContainsKey(((int)ENUM.AreaType.Elite).ToString());
		
		return result;
	}

	private void SetConditionStarTextAndProgressBar()
	{
		int gotStarCountThisArea = MonoBehaviourSingleton<DataManager>.Instance.GetAreaStarCount (nowAreaId);
		
		// The count is capped at the requirement: 25 stars against 20 gives 20, while 12 stays 12.
		gotStarCountThisArea = gotStarCountThisArea>= totalNeedStar ? totalNeedStar : gotStarCountThisArea;
		
		conditionStarText.text = gotStarCountThisArea + "/" + totalNeedStar;
		// For 12 of 20 the text reads "12/20" and the bar is 0.6 full.
		progressBarImgae.fillAmount = (float)gotStarCountThisArea / totalNeedStar;
	}

	/// <summary>
	/// 創建該chapter的所有星數獎勵箱子&設置資訊
	/// </summary>
	/// 位置會先根據ProgressBarTotalLength的長度均分後設置
	private void CreateStarBoxsAndSetInfo(string areaId)
	{
		APIClass.Master_Data.Area areaMasterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(areaId);

		// The old boxes go back to the pool first, so switching area never leaves boxes from two
		// areas on screen.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_BOX_OBJ_TAG, m_StarBoxOneSlotObjList);

		// 生成每個星數獎勵箱子OneSlot &給定義&設置OneSlot位置
		for(int boxIndex = 0; boxIndex < areaMasterData.star_box.Length; boxIndex++)
		{
			string starBoxId = areaMasterData.star_box[boxIndex];
			
			GameObject starBoxOneSlotObjInst = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAR_BOX_OBJ_TAG, starBoxOneSlotObj, m_StarBoxOneSlotObjList);
			starBoxOneSlotObjInst.GetComponent<StarBox_OneSlot>().SetInfo(areaTypeSelected, starBoxId, GetBoxSpriteBaseName(boxIndex, areaMasterData.star_box.Length));
			
			// Boxes are spaced evenly to the right of the template: with 3 boxes the step is 636/3
			// = 212, so they sit at +212, +424 and +636.
			starBoxOneSlotObjInst.transform.localPosition = new Vector3(starBoxOneSlotObj.transform.localPosition.x + (ProgressBarTotalLength/areaMasterData.star_box.Length)
			                                                            * (boxIndex+1), starBoxOneSlotObj.transform.localPosition.y ,starBoxOneSlotObj.transform.localPosition.z);
			
			starBoxOneSlotObjInst.SetActive(true);
			
			//最後一個宝箱，存入进度条条件上限
			if (boxIndex == areaMasterData.star_box.Length - 1)
			{
				// The last box's star_cost becomes the progress bar's maximum, so
				// SetConditionStarTextAndProgressBar must run after this method.
				totalNeedStar = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().star_box_data.GetData(starBoxId).star_cost;
			}
		}
	}

	private string GetBoxSpriteBaseName(int boxIndex, int boxTotalCounts)
	{
		string baseName = string.Empty;
		
		// Index 0 gets "10_", index 1 gets "30_" when there are only two boxes and "20_"
		// otherwise, and later indices get "30_". So 3 boxes use 10_, 20_ and 30_, and 2 boxes use
		// 10_ and 30_.
		if(boxIndex == 0)
		{
			baseName = STAR_BOX_SPRITE_BASE_NAME + "10_";
		}else if(boxIndex == 1){
			if (boxTotalCounts == 2)
			{
				baseName = STAR_BOX_SPRITE_BASE_NAME +"30_";
			}else{
				baseName = STAR_BOX_SPRITE_BASE_NAME + "20_";
			}
		}else {
			baseName = STAR_BOX_SPRITE_BASE_NAME + "30_";		}
		
		return baseName;
	}
}
