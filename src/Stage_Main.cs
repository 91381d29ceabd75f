/*
 * Shows one chapter map of story mode: the background, stage slots, area reward boxes, title and
 * the arrows to step between chapters. GetTargetAreaId re-derives the shown area on each refresh
 * from ObscuredPrefs keyed by the player uid, falling back to the area of the player's latest
 * stage. The arrows and Stage_Bottom's area buttons therefore change the view by writing those
 * prefs and then refreshing. In fetches stage progress from the server, and the map only appears,
 * with base.In run, after the first-entry preload finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using ENUM;
using ElneRo;
public class Stage_Main : GamePanel {
	public RawImage mapRawImage;

	public Image chapterIconImage;
	public Image chapterFrameImage;
	public Text chapterText;

	public GameObject leftArrowObj;
	public GameObject rightArrowObj;

	public GameObject stageOneSlotObj;
	readonly string STAGE_ONESLOT_OBJ_TAG = "STAGE_ONESLOT_OBJ_TAG";
	List<GameObject> m_StageOneSlotObjList = new List<GameObject>();

	public GameObject areaBoxSlotObj;
	readonly string AREA_BOX_OBJ_TAG = "AREA_BOX_OBJ_TAG";
	List<GameObject> m_AreaBoxOneSlotObjList = new List<GameObject>();

	/// <summary>
	/// This is the area currently displayed; every builder in RefreshUI reads it, so
	/// GetTargetAreaId must set it first.
	/// </summary>
	private string nowAreaId;
	/// <summary>
	/// This is the area holding the player's latest stage, and its chapter is the upper bound for
	/// the right arrow.
	/// </summary>
	private string lastOpeningAreaId;
	/// <summary>
	/// This is the latest stage in the player's data for the shown type, and it is also used to
	/// look up the stage story event.
	/// </summary>
	private string lastOpeningStageId;
	
	/// <summary>
	/// 註冊按鈕
	/// </summary>
	private void Awake()
	{
		RegisterBtnsEvent();
	}
	
	/// <summary>
	/// 註冊按鈕事件
	/// </summary>
	private void RegisterBtnsEvent()
	{
		//area切換
		EventListener.Get(leftArrowObj).onClick = OnClickFunction;
		EventListener.Get(rightArrowObj).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == leftArrowObj)
		{
			APIClass.Master_Data.Area nowAreaData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(nowAreaId);

			// The previous area id is built by replacing the text of the current chapter number
			// inside the current id with the chapter minus one, e.g. chapter 3 becomes "2".
			string thisParameter = (nowAreaData.chapter - 1).ToString();
			string lastArea = nowAreaId.Replace(nowAreaData.chapter.ToString(), thisParameter);

			//自動模式判斷
			if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
			{
				switch ((ENUM.AreaType)(ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid)))
				{
				case AreaType.Normal:
					ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, lastArea);
					break;
				case AreaType.Elite:
					ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid, lastArea);
					break;
				}
			}
			else
			{
				ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, (int)MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId));
				ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, lastArea);
			}

			// RefreshUI reads the area back from prefs, so the write above is what moves the view.
			// PreloadResources runs without firstIn, so base.In is not called again.
			RefreshUI();
			PreloadResources();
		}
		else if (clickedObj == rightArrowObj)
		{
			APIClass.Master_Data.Area nowAreaData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(nowAreaId);
			
			// This works the same as the left arrow but with the chapter plus one. SetArrow hides
			// this arrow at the latest opened chapter.
			string thisParameter = (nowAreaData.chapter + 1).ToString();
			string nextArea = nowAreaId.Replace(nowAreaData.chapter.ToString(), thisParameter);

			//自動模式判斷
			if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
			{
				switch ((ENUM.AreaType)(ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid)))
				{
				case AreaType.Normal:
					ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, nextArea);
					break;
				case AreaType.Elite:
					ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid, nextArea);
					break;
				}
			}
			else
			{
				ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, (int)MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId));
				ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, nextArea);
			}
			RefreshUI();
			PreloadResources();
		}
	}

    protected override void OnOut()
    {
        // Leaving the panel hides the map and returns all pooled stage and box slots.
        Reset();
    }

    public override void SetInfo(params object[] _data)
	{
		// The data array is ignored; the area comes from the saved prefs and the player's stage
		// data.
		RefreshUI();
		PreloadResources();
	}

	public override void In()
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", true, false);

		// Stage progress is fetched first because GetTargetAreaId reads the player's stage data.
		// On failure only the error message is shown and base.In is never reached.
		MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage((bool isSuccess, int errorCode, object userData) =>
		{
			if (isSuccess)
			{
				RefreshUI();
				PreloadResources(true);
			}
			else
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
					Localization.GetString("016000012"),
					Localization.GetString(errorCode.ToString()), ElneRo.MessageType.Confirm);
			}
		}, true, null);
	}

	private void Reset()
	{
		// Alpha 0 keeps the map invisible until a first-entry preload sets it back to 1.
		Utility.SetAlpha(mapRawImage.transform, 0);

		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);

		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
	}

	private void PreloadResources(bool firstIn = false)
	{
		string bgImg = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(nowAreaId).area_img;

		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(bgImg, mapRawImage);

		MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => {
			// Only the firstIn path reveals the map and calls base.In. Arrow clicks and SetInfo
			// refresh a panel that is already visible.
			if (firstIn)
			{
				Utility.SetAlpha(mapRawImage.transform, 1);
				base.In();
			}
		});

	}

	protected override void OnIn()
	{
		CheckAreaEvent();
	}
	
	private void CheckAreaEvent()
	{
		string storyId = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Area, nowAreaId);
		// CheckStageEvent is handed over as the completion callback of the area story check.
		MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Area, storyId, CheckStageEvent);
	}
	
	private void CheckStageEvent()
	{
		string storyId = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Stage, lastOpeningStageId);
		MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Stage, storyId, null);
	}
	
	private void RefreshUI()
	{
		// This call must come first, because every later step reads nowAreaId or
		// lastOpeningAreaId.
		GetTargetAreaId();
		SetTopText();
		SetTitle();
		SetArrow();
		CreateStagesAndSetInfo();
		CreateAreaBoxsAndSetInfo();
		SetStageBottomInfo();
	}

	private void SetTopText()
	{
		// The top bar script is fetched under the Equip panel group and given the area type as an
		// int.
		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top).CheckTitleWrod((int)MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId));
	}
	
	/// <summary>
	/// Stage_Main 設置Stage_Bottom資訊
	/// </summary>
	private void SetStageBottomInfo()
	{
		// Stage_Main傳參數給Stage_Bottom 讓他直接OnIn
		MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Stage, ENUM.PanelType.Bottom, new object[]{nowAreaId});
	}

	/// <summary>
	/// 創建該chapter的區域宝箱&設置資訊
	/// </summary>
	private void CreateAreaBoxsAndSetInfo()
	{
		APIClass.Master_Data.Area areaMasterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(nowAreaId);

		// The previous chapter's boxes are returned before spawning, so each refresh shows only
		// this area's boxes.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
		
		// 生成每個关卡 &给定义&關卡位置
		foreach(string areaBoxKey in areaMasterData.area_box.Keys)
		{
			GameObject areaBoxSlotObjInst = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(AREA_BOX_OBJ_TAG, areaBoxSlotObj, m_AreaBoxOneSlotObjList);

			areaBoxSlotObjInst.GetComponent<AreaBox_OneSlot>().SetInfo(MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId), areaBoxKey);
			
			// Each box's position comes from the x and y entries in the area's master data, cast
			// to float.
			areaBoxSlotObjInst.transform.localPosition = new Vector3((float)areaMasterData.area_box[areaBoxKey]["x"], (float)areaMasterData.area_box[areaBoxKey]["y"]);
			
			areaBoxSlotObjInst.SetActive(true);
		}
	}

	/// <summary>
	/// 創建該chapter的所有stage&設置stage資訊
	/// </summary>
	private void CreateStagesAndSetInfo()
	{
		APIClass.Master_Data.Area areaMasterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(nowAreaId);

		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
		
		// 生成每個关卡 &给定义&關卡位置
		foreach(string stageKey in areaMasterData.stages.Keys)
		{
			GameObject stageObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAGE_ONESLOT_OBJ_TAG, stageOneSlotObj, m_StageOneSlotObjList);

			stageObj.GetComponent<Stage_OneSlot>().SetStageInfo(stageKey);
			
			// Each stage slot is placed from the x and y entries that the area's master data
			// stores under that stage key.
			stageObj.transform.localPosition = new Vector3((float)areaMasterData.stages[stageKey]["x"], (float)areaMasterData.stages[stageKey]["y"]);
			
			stageObj.SetActive(true);
		}
	}
	
	/// <summary>
	/// 已開啟最大area時隱藏右箭頭 最小area時隱藏左箭頭
	/// </summary>
	private void SetArrow()
	{
		APIClass.Master_Data.Area nowAreaMatserData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(nowAreaId);
		APIClass.Master_Data.Area lastOpeningAreaMasterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(lastOpeningAreaId);
		
		// Chapter 1 hides the left arrow. With chapter 3 shown and chapter 5 opened, both arrows
		// appear, and at chapter 5 the right one hides.
		leftArrowObj.SetActive(nowAreaMatserData.chapter > 1);
		rightArrowObj.SetActive(nowAreaMatserData.chapter < lastOpeningAreaMasterData.chapter);
	}
	
	/// <summary>
	/// 不同類型有不同的顏色與圖標
	/// </summary>
	private void SetTitle()
	{
		// Only Normal and Elite set an icon and a tint; any other type keeps the previous sprite
		// and colour, while the chapter name is always updated.
		switch (MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId))
		{
		case AreaType.Normal:
			chapterIconImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("story_icon_sotry01");
			chapterFrameImage.color = new Color(1.0f, 0f, 58f / 255f);
			break;
		case AreaType.Elite:
			chapterIconImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("story_icon_sotry02");
			chapterFrameImage.color = new Color(94f / 255f, 175f / 255f, 231f / 255f);
			break;
		}
		
		chapterText.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_data.area.GetData(nowAreaId).name);
	}
	
	/// <summary>
	/// 取得area ID
	/// </summary>
	private void GetTargetAreaId()
	{
		APIClass.Master_Data masterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data();
		
		if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
		{
			// A saved type other than Normal or Elite matches no case and leaves all three fields
			// as they were.
			switch ((ENUM.AreaType)(ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid)))
			{
			case AreaType.Normal:
				// The latest stage is the last key in the player's Normal stage dictionary, mapped
				// to its area through area_of_stage.
				lastOpeningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)AreaType.Normal).ToString()).stage.data_Dict.Keys.Last();
				lastOpeningAreaId = masterData.area_data.area_of_stage[lastOpeningStageId];

				if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid))
				{
					// An area id saved by the arrows takes priority over the latest opened area.
					nowAreaId = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid);
				}
				else
				{
					nowAreaId = lastOpeningAreaId;
				}
				break;
			case ENUM.AreaType.Elite:
				lastOpeningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)AreaType.Elite).ToString()).stage.data_Dict.Keys.Last();
				lastOpeningAreaId = masterData.area_data.area_of_stage[lastOpeningStageId];

				if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid))
				{
					nowAreaId = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid);
				}
				else
				{
					nowAreaId = lastOpeningAreaId;
				}
				break;
			}
		}
		else
		{
			// With no saved type the Normal group is used and any saved area ids are ignored, so
			// the view opens at the latest Normal area.
			lastOpeningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)AreaType.Normal).ToString()).stage.data_Dict.Keys.Last();
			nowAreaId = lastOpeningAreaId = masterData.area_data.area_of_stage[lastOpeningStageId];
		}
	}
}
