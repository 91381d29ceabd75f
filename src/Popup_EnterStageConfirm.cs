/*
 * Fills a stage-detail popup from the stage key given to SetInfo and handles every button on it.
 * SetInfo stores the key and calls ResetEnterPopupStageUI. That method first runs
 * CalculateVariable to cache player, VIP and stage values in fields, then has each Set* method
 * draw one section from those fields. All buttons route through OnClickFunction: sweeps and
 * sweep-count refreshes go to GameManager or GameAPI and redraw the sweep section in their
 * callbacks, the arrows step to another three-star stage of the same area, and entering the stage
 * closes this popup in favour of the friend-support popup. OnOut clears sprites, textures and
 * pooled reward slots when the popup leaves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using APIClass;

/// <summary>
/// Popup_EnterStageConfirm.cs
/// 
/// Purpose:
/// The script is for showing the detail of a stage when the player tap in a stage
/// </summary>

public class Popup_EnterStageConfirm : GamePanel
{

    /// <summary>
    /// Scene references assigned in the Inspector. Several are read through GetComponent with a
    /// string argument such as "Title_Text", so those strings must keep matching what that lookup
    /// expects on each object.
    /// </summary>
    public GameObject closeBtnObj;
    /// <summary>
    /// Must hold at least MAX_STAGE_STAR_COUNT entries, because SetStars and OnOut index 0 to 2
    /// without checking the length.
    /// </summary>
    public Image[] starImageArray;
    public Text stageNameLabel;
    public Text chapterNameLabel;
    /// <summary>
    /// SetRank indexes entries 0, 1 and 2 directly, so at least three images are required.
    /// </summary>
    public Image[] rankImageArray;
    public Text stageDescriptionLabel;
    public GameObject sssRewardItemObj;
    public GameObject sweepRemainingTimesObj;
    public GameObject sweepOnceBtnObj;
    public GameObject sweepMultipleBtnObj;
    public GameObject enterStageBtnObj;
    public GameObject apCostObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject helpBtnObj;
    public GameObject rankObj;
    public GameObject ruleRestrictionBtnObj;
    public GameObject sweepBtnNodeObj;
    public GameObject refreshSweepTimesBtnObj;
    public GameObject alreadyReceiveObj;
    public RawImage leftCharacterRawImage;
    public RawImage leftCharacterNameRawImage;
    public Text leftCharacterDescriptionText;
    /// <summary>
    /// Templates handed to PoolManager. Layout clones are parented to the template layout's parent,
    /// and item clones are parented into the current layout clone.
    /// </summary>
    public GameObject itemObj;
    public GameObject itemLayoutObj;

    public Text SSSReward_Title_Text;
	public Text attachment_Text;


    /// <summary>
    /// Three stars means a full clear. This count sizes the star row and is the filter for which
    /// stages the arrows can move to.
    /// </summary>
    private const int MAX_STAGE_STAR_COUNT = 3;

    /// <summary>
    /// Pool tags. Spawn and despawn must use the same tag, or clones are returned to the wrong
    /// pool.
    /// </summary>
    private readonly string ITEM_LAYOUT_OBJ_TAG = "EnterStageConfirm_ITEM_LAYOUT_OBJ_TAGTAG";
    private readonly string ITEM_OBJ_TAG = "EnterStageConfirm_ITEM_OBJ_TAG";
    /// <summary>
    /// Reward slots per layout row. With 4, six rewards give two rows holding 4 and 2 slots.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 4;

    /// <summary>
    /// Records every pooled clone so that OnOut and CreateAttachmentAndSetInfo can despawn them all
    /// before reuse.
    /// </summary>
    private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// The stage shown now. CalculateVariable overwrites it when the arrows switch stages.
    /// </summary>
    private string stageKey;
    /// <summary>
    /// Three-star stages of the current stage's area, in the key order of that area's stage
    /// dictionary. It is null when there are none and is rebuilt in SetArrows.
    /// </summary>
    private string[] canSweepStagesArrayInThisChap;

    //calculate value
    private bool stageArriveThreeStar;
    /// <summary>
    /// VIP level that unlocks the multi-sweep button. The three-times limit applies to non-Normal
    /// areas and the ten-times limit to Normal areas. Both are -1 until found in the VIP master
    /// data.
    /// </summary>
    private int openSweepThreeTimesVipLimit;
    private int openSweepTenTimesVipLimit;
    private int playerVipLv;
    /// <summary>
    /// Copies of charge_sweep_count and sweep_count from the player's stage record. They drive the
    /// refresh cost and the Elite entry checks.
    /// </summary>
    private int playerSweepRefreshTimes;
    private int playerSweepTimes;
    /// <summary>
    /// elite_refresh_count from the VIP master entry of the player's current VIP level.
    /// </summary>
    private int playerSweepRefreshMaxTimes;
    private int stageSweepMaxTimes;
    private ENUM.AreaType areaType;
    private Master_Data.Stage_Data stageData;

    //====================
    //Accessor
    //====================
    private int playerAp { get { return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap; } }
    /// <summary>
    /// Read live from DataManager rather than from the cached fields. Normal stages report the full
    /// max count; other areas report max minus already swept, so max 3 with 1 done gives 2.
    /// </summary>
    private int stageSweepRemainingTimes
    {
        get
        {
            int times = MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey) == ENUM.AreaType.Normal ? MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey) : MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey) - MonoBehaviourSingleton<DataManager>.Instance.GetStageAreadySweepTimes(stageKey);
            return times;
        }
    }

	/// <summary>
	/// Resets everything a stage filled in, so the next opening does not briefly show the previous
	/// stage's stars, ranks, boss art or rewards.
	/// </summary>
	protected override void OnOut()
	{
        for(int i = 0 ; i < MAX_STAGE_STAR_COUNT ; i ++)
        {
            starImageArray[i].sprite = null;
        }

        for (int i = 0; i< rankImageArray.Length;i++)
        { 
            rankImageArray[i].sprite = null;
        }

        // Alpha zero keeps the boss images invisible until the load callbacks in SetLeftCharacter
        // set it back to 1.
        Utility.SetAlpha(leftCharacterRawImage.transform, 0.0f);
        Utility.SetAlpha(leftCharacterNameRawImage.transform, 0.0f);
        leftCharacterRawImage.texture = null;
        leftCharacterNameRawImage.texture = null;

        // Returns all pooled reward slots and rows so the lists can be filled again on the next
        // SetInfo.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
    }

    /// <summary>
    /// Runs once per instance, so button handlers and static labels are set a single time, not on
    /// every SetInfo.
    /// </summary>
    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
		sweepRemainingTimesObj.GetComponent<Text>("Title_Text").text = Localization.GetString("027000011");
		sweepOnceBtnObj.GetComponent<Text>("Text").text = Localization.GetString("010000046");
		enterStageBtnObj.GetComponent<Text>("Text").text = Localization.GetString("010000055");
		apCostObj.GetComponent<Text>("Title_Text").text = Localization.GetString("010000054");
		refreshSweepTimesBtnObj.GetComponent<Text>("Text").text = Localization.GetString("010000056");
		SSSReward_Title_Text.text = Localization.GetString("010000053");
		attachment_Text.text = Localization.GetString("010000052");

    }

    private void RegisterBtnsEvent()
    {
        // Every button shares OnClickFunction, which tells them apart by comparing the clicked
        // object with each field.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(sweepOnceBtnObj).onClick = OnClickFunction;
        EventListener.Get(sweepMultipleBtnObj).onClick = OnClickFunction;
        EventListener.Get(enterStageBtnObj).onClick = OnClickFunction;
        EventListener.Get(leftArrowObj).onClick = OnClickFunction;
        EventListener.Get(rightArrowObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        EventListener.Get(ruleRestrictionBtnObj).onClick = OnClickFunction;
        EventListener.Get(refreshSweepTimesBtnObj).onClick = OnClickFunction;
        
    }
    
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
        }
        else if (clickedObj == sweepOnceBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Asks DataManager how many sweeps of one requested run the player can do. A result of
            // -1 closes the popup without sweeping.
            int couldSweepOnceCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerCouldSweepCount(stageKey, 1);

            if (couldSweepOnceCount == -1)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
                return;
            }

            // Sweep request. Its callback opens the result popup with the stage key and 1. Only
            // Elite stages redraw the sweep section here, because only their remaining count is
            // shown.
            MonoBehaviourSingleton<GameManager>.Instance.Player_Stage_sweep(stageKey, couldSweepOnceCount, () =>
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageSweepResult, new object[]{stageKey,1});
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.StageSweepResult);
                    if (areaType == ENUM.AreaType.Elite) RefreshSweepUI();
                });
        }
        else if (clickedObj == sweepMultipleBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // VIP gate. Normal areas compare against the ten-times limit and other areas against
            // the three-times limit. The toast shows the required level and the stage's max sweep
            // count.
            if (areaType == ENUM.AreaType.Normal)
            {
                if (playerVipLv < openSweepTenTimesVipLimit)
                {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format(Localization.GetString("010000044"), openSweepTenTimesVipLimit, MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey)), 1f);
                    return;
                }
            }
            else
            {
                if (playerVipLv < openSweepThreeTimesVipLimit)
                {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format(Localization.GetString("010000044"), openSweepThreeTimesVipLimit, MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey)), 1f);
                    return;
                }
            }

            // Requests a sweep of the stage's full max count. The count DataManager allows is the
            // one passed to the server and to the result popup.
            int couldSweepOnceCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerCouldSweepCount(stageKey, MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey));

            if (couldSweepOnceCount == -1)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
                return;
            }

            MonoBehaviourSingleton<GameManager>.Instance.Player_Stage_sweep(stageKey, couldSweepOnceCount, () =>
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageSweepResult, new object[] { stageKey, couldSweepOnceCount });
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.StageSweepResult);
                if (areaType == ENUM.AreaType.Elite) RefreshSweepUI();
            });
        }
        else if (clickedObj == enterStageBtnObj)
        {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The AP check comes first. If AP is short, BuyAp opens on top and this popup stays
            // open.
            if (playerAp < MonoBehaviourSingleton<DataManager>.Instance.GetStageApCost(stageKey))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
                return;
            }

            // An Elite stage whose sweep count is used up blocks entry. The toast differs by
            // whether the player still has refreshes left at their VIP level.
            if (areaType == ENUM.AreaType.Elite && playerSweepTimes >= stageSweepMaxTimes)
            {
                if (playerSweepRefreshTimes >= playerSweepRefreshMaxTimes)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000066"), 1f);
                    return;
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000067"), 1f);
                    return;
                }
            }

            // This popup closes before the friend-support popup receives the stage key and opens.
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectedFriendSupport, stageKey);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SelectedFriendSupport);
        }

        else if (clickedObj == leftArrowObj)
        {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            int currentStageIndex = Array.IndexOf(canSweepStagesArrayInThisChap, stageKey);
            // Adding Length keeps the dividend non-negative, because C# % keeps the sign. Index 0
            // of 4 gives (0-1+4)%4 = 3, the last stage.
            int targetIndex = (currentStageIndex - 1 + canSweepStagesArrayInThisChap.Length) % canSweepStagesArrayInThisChap.Length;

            ResetEnterPopupStageUI(canSweepStagesArrayInThisChap[targetIndex]);
        }
        else if (clickedObj == rightArrowObj)
        {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            int currentStageIndex = Array.IndexOf(canSweepStagesArrayInThisChap, stageKey);
            // Wraps forward, so index 3 of 4 gives (3+1)%4 = 0.
            int targetIndex = (currentStageIndex + 1) % canSweepStagesArrayInThisChap.Length;
            
            ResetEnterPopupStageUI(canSweepStagesArrayInThisChap[targetIndex]);
        }
        else if (clickedObj == helpBtnObj)
        {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        }
        else if (clickedObj == ruleRestrictionBtnObj)
        {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        }
        else if (clickedObj == refreshSweepTimesBtnObj)
        {
            // With no refreshes left, only a toast is shown and no dialog opens.
            if (playerSweepRefreshTimes >= playerSweepRefreshMaxTimes)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000066"), 1f);
                return;
            }

            // The cost rises by 5 for each refresh already bought: 0 done costs 30, 2 done costs
            // 40.
            int quartzCost = ((playerSweepRefreshTimes * 5) + 30);
            // Quartz is read at click time and captured by the yes callback, so that callback
            // compares the cost against this value, not a value read at confirmation.
            int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();

            // The cost is wrapped in a rich-text colour tag and inserted into the localized
            // template.
            string message = string.Format(Localization.GetString("015000068"),
                                            "<color=#60fdfbff>" + quartzCost + "</color>");

            UnityAction NoBtnClickCallBack = new UnityAction(() =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                });

            UnityAction YesBtnClickCallBack = new UnityAction(() =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

                    // With enough quartz the server request is sent. Otherwise a common message of
                    // type GotoBuyQuartz is shown and nothing is charged.
                    if (playerQuartz >= quartzCost)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage_Charge_Sweep_Count(stageKey, (isSuccess, errorCode, userData) =>
                            {
                                if (isSuccess)
                                {
                                    // Copies the new counts from the response into the locally
                                    // held stage record, so the CalculateVariable call below reads
                                    // the updated values before SetSweep redraws.
                                    MonoBehaviourSingleton<DataManager>.Instance.GetPlayerStageData(stageKey).sweep_count = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Charge_Sweep_Count().sweep_count;
                                    MonoBehaviourSingleton<DataManager>.Instance.GetPlayerStageData(stageKey).charge_sweep_count = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Charge_Sweep_Count().charge_sweep_count;
                                    CalculateVariable(stageKey);
                                    SetSweep();
                                }
                                else
                                {
                                    // The returned error code is used as a localization key for
                                    // the message body.
                                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), ElneRo.MessageType.Confirm);
                                }
                            }, true, null);
                    }
                    else
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                    }
					
                });



            // Nothing is sent until the yes callback runs; the no callback only plays a sound.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), message, YesBtnClickCallBack, NoBtnClickCallBack);
        }
    }
    
    //====================
    //Main function
    //====================
    public override void SetInfo(params object[] _data)
    {
        // _data[0] must be the stage key as a string; the cast throws on any other type. Other
        // entries are ignored.
        stageKey = (string)_data[0];
        ResetEnterPopupStageUI(stageKey);
    }

    public void ResetEnterPopupStageUI(string _stageKey)
    {
        // Must run first, because every Set* method below reads the fields it fills, especially
        // stageData, stageKey and areaType.
        CalculateVariable(_stageKey);

        //show detail
        SetMainTitle();
        SetStageDescription();
        SetSSSReward();
        CreateAttachmentAndSetInfo();
        SetExtraAddition();


        //set sweep button
        SetSweep();

        //ap cost
        SetApCost();
        SetArrows();

        //Left Character 
        SetLeftCharacter();

        //Preload Avater
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(null, true);

    }

    /// <summary>
    /// Redraws only the sweep section after reloading the cached values for the current stage.
    /// Sweep callbacks use it for Elite stages.
    /// </summary>
    public void RefreshSweepUI()
    {
        CalculateVariable(stageKey);
        SetSweep();
    }

    /// <summary>
    /// Caches everything the Set* methods and click handlers read. It also switches stageKey, which
    /// is how the arrows change stage.
    /// </summary>
    private void CalculateVariable(string _stageKey)
    {
        stageKey = _stageKey;

        Player_Me playerMe = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        Player_Stage.Stage_Data.Stage playerStageData = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerStageData(stageKey);
        Master_Data masterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data();
        
        // Reset to -1 so the loop below records only the first matching key.
        openSweepThreeTimesVipLimit = -1;
        openSweepTenTimesVipLimit = -1;
        stageSweepMaxTimes = MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey);


        stageData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.GetData(stageKey);
        // Three-star status gates the sweep button colours in SetSweep.
        stageArriveThreeStar = MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageKey) == 3;
        playerVipLv = playerMe.user_data.vip_level;

        areaType = MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey);

        playerSweepRefreshTimes = playerStageData.charge_sweep_count;
        playerSweepTimes = playerStageData.sweep_count;

        // The VIP master data is keyed by the VIP level written as a string.
        playerSweepRefreshMaxTimes = masterData.vip_data.GetData(playerVipLv.ToString()).elite_refresh_count;

        // The first key in the dictionary's enumeration order that has the flag set is parsed with
        // LoadInt(-1). If no key has the flag, the limit stays -1, and every VIP level of 0 or
        // more then counts as enough.
        foreach (var item in masterData.vip_data.data_Dict.Keys)
        {
            if (masterData.vip_data.GetData(item).stage_sweep_10 && openSweepTenTimesVipLimit == -1)
            {
                openSweepTenTimesVipLimit = item.LoadInt(-1);
            }
            if (masterData.vip_data.GetData(item).elite_sweep_3 && openSweepThreeTimesVipLimit == -1)
            {
                openSweepThreeTimesVipLimit = item.LoadInt(-1);
            }
        }
    }

    private string[] GetCanSweepStagesArrayInThisChap(string _stageId)
    {
        Master_Data masterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data();

        // The area comes from area_of_stage. All stages of that area are then checked for three
        // stars.
        string chapId = masterData.area_data.area_of_stage[_stageId];

        List<string> stageList = new List<string>();

        string[] canSweepStagesOfArray = null;

        foreach (var item in masterData.area_data.area.GetData(chapId).stages.Keys)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(item) == MAX_STAGE_STAR_COUNT)
            {
                stageList.Add(item);
            }
        }

        // Returns null rather than an empty array when no stage qualifies. SetArrows treats null
        // as "hide both arrows".
        if(stageList.Count > 0)
        {
            canSweepStagesOfArray = new string[stageList.Count];
            canSweepStagesOfArray = stageList.ToArray();
        }

        return canSweepStagesOfArray;
    }

    private void SetLeftCharacter()
    {
        // Both raw images are shown only when boss_img passes StringCheck. The textures load
        // asynchronously, and only the callbacks raise alpha to 1.
        leftCharacterRawImage.gameObject.SetActive(stageData.boss_img.StringCheck());
        leftCharacterNameRawImage.gameObject.SetActive(stageData.boss_img.StringCheck());
        if (stageData.boss_img.StringCheck())
        {

            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(stageData.boss_img, leftCharacterRawImage, true, () =>
                {
					Utility.SetAlpha(leftCharacterRawImage.transform, 1.0f);
                });
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(stageData.boss_img, leftCharacterNameRawImage, true, () =>
                {
				    // The name image takes its texture's native size before becoming visible.
				    leftCharacterNameRawImage.SetNativeSize();
                    Utility.SetAlpha(leftCharacterNameRawImage.transform, 1.0f);
                });
        }

        // The description's parent panel is hidden when boss_info fails StringCheck. The text is
        // only replaced when it passes.
        leftCharacterDescriptionText.transform.parent.gameObject.SetActive(stageData.boss_info.StringCheck());
        if (stageData.boss_info.StringCheck())
        {
			leftCharacterDescriptionText.text = Localization.GetString(stageData.boss_info);
        }
    }

    private void SetArrows()
    {
        CaculateCanSweepStagesArrayInThisChap();

        // Arrows need at least two qualifying stages. The left arrow hides on the first and the
        // right arrow on the last, so with three stages index 1 shows both.
        if (canSweepStagesArrayInThisChap != null && canSweepStagesArrayInThisChap.Length > 1)
        {
            int currentStageIndex = Array.IndexOf(canSweepStagesArrayInThisChap, stageKey);

            leftArrowObj.SetActive(true);
            rightArrowObj.SetActive(true);

            if (currentStageIndex == 0)
            {
                leftArrowObj.SetActive(false);
            }

            if (currentStageIndex == canSweepStagesArrayInThisChap.Length - 1)
            {
                rightArrowObj.SetActive(false);
            }
        }
        else
        {
            leftArrowObj.SetActive(false);
            rightArrowObj.SetActive(false);
        }
    }

    private void CaculateCanSweepStagesArrayInThisChap()
    {
        canSweepStagesArrayInThisChap = GetCanSweepStagesArrayInThisChap(stageKey);
    }

    private void SetApCost()
    {
        // Shows ap_cost from the stage's master data.
        apCostObj.GetComponent<Text>("Sushi/Cost_Text").text = stageData.ap_cost.ToString();
    }

    private void SetSweep()
    {
        Player_Stage playerStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();

        // The same VIP split as the multi-sweep click: the ten-times limit for Normal areas, the
        // three-times limit otherwise.
        bool vipLvEnough = areaType == ENUM.AreaType.Normal ? playerVipLv >= openSweepTenTimesVipLimit : playerVipLv >= openSweepThreeTimesVipLimit;

        sweepRemainingTimesObj.GetComponent<Text>("Value_Text").text = stageSweepRemainingTimes.ToString();

        // The sweep-once button is grey until three stars. The multi-sweep button also needs the
        // VIP level.
        sweepOnceBtnObj.GetComponent<Image>("Image").color = stageArriveThreeStar ? Color.white : Color.gray;
        sweepMultipleBtnObj.GetComponent<Image>("Image").color = stageArriveThreeStar && vipLvEnough ? Color.white : Color.gray;
	    sweepMultipleBtnObj.GetComponent<Text>("Text").text =string.Format(Localization.GetString("010000061"),MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey).ToString());
        sweepRemainingTimesObj.SetActive(areaType != ENUM.AreaType.Normal);
        // Normal areas lift the sweep buttons 28 units, since their remaining-times row is hidden.
        sweepBtnNodeObj.transform.localPosition = MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey) == ENUM.AreaType.Normal ? new Vector2(0f, 28f) : new Vector2(0f, 0f);
        sweepRemainingTimesObj.SetActive(MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey) != ENUM.AreaType.Normal);
        // The refresh button appears only outside Normal areas, when sweep_count equals the
        // stage's max.
        refreshSweepTimesBtnObj.SetActive(MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey) != ENUM.AreaType.Normal && playerSweepTimes == stageSweepMaxTimes);
		// This assignment comes last, so its text, built with the remaining count, is what the
		// button keeps.
		sweepMultipleBtnObj.GetComponent<Text>("Text").text = Localization.GetString("010000061", stageSweepRemainingTimes.ToString());
    }

    private void SetExtraAddition()
    { }

    private void SetSSSReward()
    {
        bool rewardGot = MonoBehaviourSingleton<DataManager>.Instance.SSSRewardGot(stageKey);
        // The reward slot shows the stage's sss_reward id, count and type, with long-press detail
        // enabled.
        sssRewardItemObj.GetComponent<Item_OneSlot2>().SetInfo(stageData.sss_reward.id, stageData.sss_reward.count, stageData.sss_reward.type, null).EnableLongPressShowItemDetail().UsePreload();
        alreadyReceiveObj.SetActive(rewardGot);

        // Once the reward is claimed, the slot's "Collider" child is disabled and its image is
        // tinted grey.
        sssRewardItemObj.transform.Find("Collider").gameObject.SetActive(!rewardGot);
        sssRewardItemObj.GetComponent<RawImage>("Item_RawImage").color = rewardGot ? Color.gray : Color.white;
        alreadyReceiveObj.GetComponent<Text>("Text").text = Localization.GetString("010000059");
    }

    private void SetStageDescription()
    {
        Trans_Data transData = MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data();


        // drama_info is used as a localization key for the description text.
        string path = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.GetData(stageKey).drama_info.ToString();

		        stageDescriptionLabel.text = Localization.GetString(path);

    }

    private void SetMainTitle()
    {
        SetStageNameLabel();
        SetStageChapterLabel();
        SetStars();
        SetRank();
    }

    private void SetRank()
    {
        int rankOBJPosX = 423;
        int midX =120;
        int start = 0;
        ENUM.StageRank rank = MonoBehaviourSingleton<DataManager>.Instance.GetStageRank(stageKey);

        // The visible count follows the rank: one image always, a second for ss or sss, a third
        // only for sss.
        rankImageArray[0].gameObject.SetActive(true);
        rankImageArray[1].gameObject.SetActive(rank == ENUM.StageRank.ss || rank == ENUM.StageRank.sss);
        rankImageArray[2].gameObject.SetActive(rank == ENUM.StageRank.sss);


        for (int i = 0; i < rankImageArray.Length; i++)
        { 
            // Concatenating an enum uses its name, so each image gets the base sprite name plus
            // the rank's name.
            rankImageArray[i].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME + rank);
        }

        // The x position shifts by rank using integer maths. For b, 423 - 120*2/4 = 363; for ss,
        // 423 - 120/4 = 393; any other rank stays at 423.
        if (rank == ENUM.StageRank.b)
        {
            start = rankOBJPosX - midX * 2 / 4;
        }
        else if (rank == ENUM.StageRank.ss)
        {
            start = rankOBJPosX - midX / 4;
        }
        else
        {
            start = rankOBJPosX - midX * 0 / 4;
        }

        // Only x changes; y is kept and z is set to 0.
        rankObj.transform.localPosition = new Vector3(start, rankObj.transform.localPosition.y, 0);
    }

    private void SetStageNameLabel()
    {
        stageNameLabel.text = MonoBehaviourSingleton<DataManager>.Instance.GetStageName(stageKey);
    }

    private void SetStageChapterLabel()
    {
        chapterNameLabel.text = MonoBehaviourSingleton<DataManager>.Instance.GetStageSubTitle(stageKey);
    }

    private void SetStars()
    {
        int count = 0;

        // Lit stars fill from the left. A count of 2 lights indices 0 and 1 and darkens index 2.
        count = MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageKey);

        for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++)
        {
            starImageArray[i].sprite = i < count ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
        }
    }

    private void CreateAttachmentAndSetInfo()
    {
        GameObject itemLayout = null;
        // The previous stage's slots are despawned first, so switching stages with the arrows does
        // not pile up rows.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);

        for (int i = 0; i < stageData.primary_item.Length; i++)
        {
            // Create group
            if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
            {
                // A new row starts at every fourth item: i = 0, 4 and so on.
                itemLayout = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                itemLayout.transform.SetParent(itemLayoutObj.transform.parent);
                itemLayout.SetActive(true);
            }

            // Create single slot item
            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, this.itemObj, m_ItemObjList);
            // itemLayout is never null here, because i = 0 always spawns a row first.
            itemObj.transform.SetParent(itemLayout.transform);
            // Slots are shrunk to 70% so that four fit in one row.
            itemObj.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
            // Each primary item is shown with count 1, and the count text is hidden.
            itemObj.GetComponent<Item_OneSlot2>().SetInfo(stageData.primary_item[i], 1, ENUM.ItemOneSlotType.Item, null).HideCountText().EnableLongPressShowItemDetail().UsePreload();
            itemObj.SetActive(true);
        }

    }

}
