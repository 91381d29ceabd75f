/*
 * Shows the arena challenge rewards in two mission tabs beside a block for the reward of the
 * current rank. In refreshes the ranking list and then the arena mission list; only when both
 * succeed does it fill the title and rank reward block, open the DailyChallenge tab and call
 * base.In, and either failure shows an error message instead. Each tab change returns the mission
 * rows to the pool and spawns one ArenaMission_OneSlot row per mission key of that tab. The scroll
 * view and slider move together, and OnOut returns all pooled objects.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ArenaChallengeReward : GamePanel
{
    /// <summary>
    /// Values match ArenaMission_OneSlot's mission types and the refresh_type keys "1" and "2", so
    /// the int is passed straight to each row.
    /// </summary>
    private enum MissionType
    {
        DailyChallenge = 1,
        HighestReward = 2
    }

    public GameObject closeBtnObj;

    public GameObject keepRankRewardObj;

    public Text titleText;
    public Text titleRankText;

    public GameObject dailyChallengeTabObj;
    public GameObject highestRewardTabObj;

    public GameObject keepRankRewardItemObj;

    public ScrollRect missionScrollRect;
    public Slider slider;

    public GameObject missionObj;

    private const string SHOW_TAB_SPRITENAME = "common_tab_horizontal02";
    private const string HIDE_TAB_SPRITENAME = "common_tab_horizontal01";

    readonly string KEEP_RANK_REWARD_OBJ_TAG = "ArenaChallengeReward_KEEP_RANK_REWARD_OBJ_TAG";
    List<GameObject> m_KeepRankRewardObjList = new List<GameObject>();

    readonly string MISSION_OBJ_TAG = "ArenaChallengeReward_MISSION_OBJ_TAG";
    List<GameObject> m_MissionObjList = new List<GameObject>();

    /// <summary>
    /// Tab text colours from 0 to 255 RGB values scaled to 0 to 1, e.g. 216 / 255 is about 0.847;
    /// onColor is for the selected tab.
    /// </summary>
    private Color offColor = new Color(216 / 255f, 171 / 255f, 147 / 255f);

    private Color onColor = new Color(250 / 255f, 248 / 255f, 217 / 255f);

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(dailyChallengeTabObj).onClick = OnClickFunction;
        EventListener.Get(highestRewardTabObj).onClick = OnClickFunction;

        // Scroll and slider mirror each other with inverted values, since vertical position 1 is
        // the top: a scroll position of 0.25 sets the slider to 0.75.
        missionScrollRect.onValueChanged.AddListener( ( Vector2 a ) => { ChangeScrollPos(); } );
        slider.onValueChanged.AddListener( ( float a ) => { ChangeSliderPos(); } );
    }
    public void ChangeScrollPos()
    {
        slider.value = 1 - missionScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        missionScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("025000038");

        //KeepRankReward
        Utility.GetComponent<Text>(keepRankRewardObj ,"RankingTimes/Title_Text").text = Localization.GetString("025000017");
        // The hint text is wrapped in a rich text colour tag.
        Utility.GetComponent<Text>(keepRankRewardObj, "RankingTimes/Hint_Text").text = "<color=#c3300fff>" + Localization.GetString("025000018") + "</color>";

        //ProgressTextType
        Utility.GetComponent<Text>(missionObj, "ProgressTextType/TargetRank/Title_Text").text = Localization.GetString("025000039");
        Utility.GetComponent<Text>(missionObj, "ProgressTextType/NowRank/Title_Text").text = Localization.GetString("025000014");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if ( clickedObj == closeBtnObj )
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ArenaChallengeReward);
        }
        else if ( clickedObj == dailyChallengeTabObj )
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            // ChangeTab then calls SetTabSibling, which sets the final order with the selected tab
            // last.
            dailyChallengeTabObj.transform.SetAsFirstSibling();
            highestRewardTabObj.transform.SetAsLastSibling();
            ChangeTab(MissionType.DailyChallenge);
        }
        else if ( clickedObj == highestRewardTabObj )
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            highestRewardTabObj.transform.SetAsFirstSibling();
            dailyChallengeTabObj.transform.SetAsLastSibling();
            ChangeTab(MissionType.HighestReward);
        }
    }

    public override void In()
    {
        // Two requests run in order: the mission list is fetched only after the ranking list
        // succeeds.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Refresh_Ranking_Realtime_List( ( _isSuccess , _errorCode , _userData ) =>
        {
            if ( _isSuccess )
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Arena_Mission_List( ( _isSuccessMission , _errorCodeMission , _userDataMission ) =>
                {
                    if ( _isSuccessMission )
                    {
                        // The panel is built only after both requests succeed, and base.In is
                        // called only then, so on any failure the panel is not shown.
                        RefreshUI();
                        ChangeTab( MissionType.DailyChallenge );
                        base.In();
                    }
                    else
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage( Localization.GetString("016000012") , Localization.GetString(_errorCodeMission.ToString()), MessageType.Confirm);
                    }
                } , true );
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage( Localization.GetString("016000012") , Localization.GetString(_errorCode.ToString()), MessageType.Confirm);
            }
        } , true );
    }

    protected override void OnIn()
    {
        // Each time the panel comes in, the mission list starts at the top.
        missionScrollRect.verticalNormalizedPosition = 1f;
    }

    protected override void OnOut()
    {
        // Both pools are emptied on close, so the next In rebuilds rows and reward slots from
        // fresh data.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList( MISSION_OBJ_TAG, m_MissionObjList );
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList( KEEP_RANK_REWARD_OBJ_TAG, m_KeepRankRewardObjList );
    }

    private void RefreshUI()
    {
        SetTitleRank();
        SetKeepRankRewardObj();
    }

    private void ChangeTab( MissionType rewardTabType)
    {
        SetTabSibling(rewardTabType);
        ChangeTabIamge(rewardTabType);
        // Rows from the previous tab are returned to the pool before the new tab's rows are made.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList( MISSION_OBJ_TAG, m_MissionObjList );
        CreateMissionObjAndSetInfo(rewardTabType);
        // Each tab change scrolls the list back to the top.
        missionScrollRect.verticalNormalizedPosition = 1f;
    }

    private void SetTabSibling(MissionType rewardTabType)
    {
        if ( rewardTabType == MissionType.DailyChallenge )
        {
            // The last sibling draws on top, so the selected tab covers the other.
            dailyChallengeTabObj.transform.SetAsLastSibling();
            highestRewardTabObj.transform.SetAsFirstSibling();
        }
        else
        {
            dailyChallengeTabObj.transform.SetAsFirstSibling();
            highestRewardTabObj.transform.SetAsLastSibling();
        }
    }

    private void CreateMissionObjAndSetInfo(MissionType rewardTabType)
    {
        // Rows follow the key order of the tab's mission dictionary; the tab enum's int, as a
        // string, picks the entry.
        foreach ( string missionKey in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type.GetData( ( ( int ) rewardTabType ).ToString() ).mission_data.data_Dict.Keys )
        {
            GameObject missionObjNode = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(MISSION_OBJ_TAG, missionObj, m_MissionObjList);

            // The row object is named after its mission key.
            missionObjNode.name = missionKey;
            missionObjNode.GetComponent<ArenaMission_OneSlot>().SetInfo( missionKey , ( int )rewardTabType );
            missionObjNode.SetActive(true);
        }
    }

    private void ChangeTabIamge(MissionType rewardTabType)
    {
        Utility.GetComponent<Image>(dailyChallengeTabObj, "Image").sprite = (rewardTabType == MissionType.DailyChallenge) ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(SHOW_TAB_SPRITENAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(HIDE_TAB_SPRITENAME);
        Utility.GetComponent<Text>( dailyChallengeTabObj , "Text" ).color = (rewardTabType == MissionType.DailyChallenge) ? onColor : offColor;
        Utility.GetComponent<Image>(highestRewardTabObj, "Image").sprite = (rewardTabType == MissionType.HighestReward) ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(SHOW_TAB_SPRITENAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(HIDE_TAB_SPRITENAME);
        Utility.GetComponent<Text>(highestRewardTabObj, "Text").color = (rewardTabType == MissionType.HighestReward) ? onColor : offColor;
    }
    #region SetTitle
    private void SetTitleRank()
    {
        int arena_max_rank = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_max_rank;
        int arena_rank = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_rank;

        titleRankText.text = string.Format(Localization.GetString("025000013"), arena_max_rank.ToString(),arena_rank.ToString());
    }
    #endregion

    #region SetRankReward
    private void SetKeepRankRewardObj()
    {
        SetRankTimes();
        SetKeepRankReward();
    }

    private void SetRankTimes()
    {
        int fulltimes = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().game_settings_table_data.pk_times_max;
        // Used count is bought plus maximum minus remaining, e.g. maximum 5, bought 2 and 3
        // remaining gives "4 / 5".
        int allTimes = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Refresh_Ranking_Realtime_List().buy_arena_count + fulltimes - MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_remaining_count;

        Utility.GetComponent<Text>(keepRankRewardObj, "RankingTimes/Value_Text").text = allTimes + " / " + fulltimes;
    }

    private void SetKeepRankReward()
    {
        int arena_rank = 0;
        APIClass.Master_Data.Pk_Reward_Data.Rank_Data rankData = null;

        arena_rank = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_rank;

        // Scans the rank ranges of reward table "2"; a range holds the rank when rank_max ≤ rank ≤
        // rank_min, e.g. rank 15 falls in 11 to 20, and break keeps rankData on that range.
        foreach ( string rankDataKey in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().pk_reward_data.GetData(2.ToString()).rank_data.data_Dict.Keys )
        {
            rankData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().pk_reward_data.GetData(2.ToString()).rank_data.GetData(rankDataKey);

            if ( arena_rank >= rankData.rank_max && arena_rank <= rankData.rank_min )
            {
                break;
            }
        }

        // Equal bounds show one rank, e.g. "1"; otherwise the range is shown as "11~20".
        string rankStr = (rankData.rank_max == rankData.rank_min)? rankData.rank_max.ToString() : rankData.rank_max + "~" +rankData.rank_min;

        Utility.GetComponent<Text>(keepRankRewardObj, "MissionTitle/Text").text = string.Format(Localization.GetString("025000015"), rankStr);

        // The range's reward_id keys a stage drop entry, and one pooled slot is spawned for each
        // drop in its list.
        APIClass.Master_Data.Drop_List[] drop_dataList = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_drop_data.GetData(rankData.reward_id).drop_list;

        foreach( APIClass.Master_Data.Drop_List _data in drop_dataList )
        {
            GameObject rewardItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(KEEP_RANK_REWARD_OBJ_TAG, keepRankRewardItemObj , m_KeepRankRewardObjList);

            // The drop type is cast to int and then to ItemOneSlotType for the slot.
            rewardItem.GetComponent<Item_OneSlot2>().SetInfo(_data.item_id, _data.count, (ENUM.ItemOneSlotType)(int)_data.type);
            rewardItem.SetActive(true);
        }
    }
    #endregion
}
