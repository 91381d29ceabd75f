/*
 * Shows one arena mission row and lets the player claim it. SetInfo stores the mission key and
 * type, copies the player's value and status from the arena mission list cached in GameAPI, then
 * fills the title, button, progress and reward slots from master data. SetInfo must run before a
 * click, because OnClickFunction relies on missionKey, missionStatus and itemInfoArray. A click on
 * a Complete mission calls Mission_Complete, and on success the cached entry becomes Received and
 * the button is rebuilt. A click on a Going mission shows the mission's link_to text as a toast.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArenaMission_OneSlot : MonoBehaviour, IReset
{
    /// <summary>
    /// Positions inside each int[] of cmn_reward_data: index 0 is the item type, 1 the item id and
    /// 2 the count.
    /// </summary>
    private enum CmnRewardIndex
    {
        itemType = 0,
        itemId = 1,
        itemCount = 2
    }

    /// <summary>
    /// The int value, turned into a string, is the key into refresh_type, so DailyChallenge reads
    /// entry "1" and HighestReward reads entry "2".
    /// </summary>
    private enum MissionType
    {
        DailyChallenge = 1,
        HighestReward = 2
    }

    /// <summary>
    /// Compared against the raw int status from player data, so Complete is 1, Going is 2 and
    /// Received is 3.
    /// </summary>
    private enum MissionStatus
    {
        Complete=1,
        Going,
        Received
    }

    public Text titleText;
    public GameObject redPointObj;
    public GameObject confirmBtn;
    public GameObject progressObj;
    public GameObject progressBarObj;
    public GameObject progressTextTypeObj;
    public Image progressFilledImage;

    private string missionKey;
    private int missionValue;
    private int missionStatus;
    private MissionType missionType;

    private string linkTo;

    private const string BUTTON_GO_BG_SPRITE_NAME = "patron_saint_button_yellow";
    private const string BUTTON_RECIVE_BG_SPRITE_NAME = "patron_saint_button_red";

    public GameObject rewardObj;
    /// <summary>
    /// Filled by CreateRewardAndSetInfo and reused after a successful claim, where it is the list
    /// passed to ShowCommonObtain.
    /// </summary>
    private CLASS.ItemInfo[] itemInfoArray;
    readonly string REWARD_OBJ_TAG = "REWARD_OBJ_TAG";
    /// <summary>
    /// Pooled reward slots of this row, returned to the pool before each rebuild so a row set up
    /// again does not stack old slots.
    /// </summary>
    List<GameObject> m_RewardObjList = new List<GameObject>();

    public void Reset()
    {
    }

    void Awake()
    {
        EventListener.Get(confirmBtn).onClick = OnClickFunction;
    }

    /// <summary>
    /// May be called again on a row taken back from the pool; each call re-reads player data and
    /// rebuilds every part of the UI.
    /// </summary>
    public void SetInfo( string _missionKey ,int _missionType )
    {
        missionKey = _missionKey;
        missionType = (MissionType) _missionType;

        RefreshPlayerMissionVariable();
        RefreshUI();
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

        // Status is compared as an int, so a value outside 1 to 3 matches no case and the click
        // only plays the sound.
        switch ( missionStatus )
        {
            case ( int )MissionStatus.Complete:
                // The callback runs when the request finishes, so the row keeps its Complete state
                // until success comes back.
                MonoBehaviourSingleton<GameAPI>.Instance.Mission_Complete( missionKey , ( _isSuccess , _errorCode , _userData ) =>
                {
                    if ( _isSuccess )
                    {
                        API.EventLog( "Mission" , new string[ ] { "1" , "1" } );

                        // On success the status is set to Received in the arena mission list held
                        // by GameAPI, so the row shows as claimed without another fetch.
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type.GetData( ((int) missionType).ToString() ).mission_data.GetData( missionKey ).status = ( int )MissionStatus.Received;

                        // Re-reading gives missionStatus 3 (Received), so SetButton hides the
                        // button and red point; progress and rewards are not rebuilt.
                        RefreshPlayerMissionVariable();
                        SetButton();

                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su02");
                        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoArray, true);
                        
                    }
                    else
                    {
                        // The error code, turned into a string, is used as the localization key of
                        // the message body.
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(_errorCode.ToString()), MessageType.Confirm);
                    }
                } , true );

                break;

            case ( int )MissionStatus.Going:

                // Going missions are not claimable; the link_to text of the master mission entry
                // is shown as a toast instead.
                string link_to = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().mission_data.GetData( missionKey ).link_to;

                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage( link_to ,1f );
                break;

            case ( int )MissionStatus.Received:
                break;
        }
    }

    private void RefreshPlayerMissionVariable()
    {
        // Looks up the type entry first, e.g. HighestReward reads refresh_type "2", and then the
        // mission by missionKey inside it.
        APIClass.Player_Arena_Mission_List.Refresh_Type.Mission_Data missionData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type.GetData( ( ( int ) missionType ).ToString() ).mission_data.GetData( missionKey );

        missionValue = missionData.mission_value;
        missionStatus = missionData.status;
    }

    private void RefreshUI()
    {
        SetTitle();
        SetButton();
        SetProgress();
        CreateRewardAndSetInfo();
    }

    private void SetTitle()
    {
        APIClass.Master_Data.Mission_Data missionData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().mission_data.GetData(missionKey);

        // The localized mission name is used as a format string, with the master threshold filling
        // its first placeholder.
        titleText.text = string.Format(Localization.GetString( MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().mission_data.GetData( missionKey ).name) , missionData.threshold);
    }

    private void SetButton()
    {
        // Only Going gets the first sprite; Complete and Received both get the second.
        Utility.GetComponent<Image>(confirmBtn, "Bg_Image").sprite = (missionStatus == (int)MissionStatus.Going) ?  MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BUTTON_GO_BG_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BUTTON_RECIVE_BG_SPRITE_NAME);

        // Only Complete shows the button and red point; Going and Received hide both, though the
        // label is still set.
        switch ( missionStatus )
        {
            case ( int )MissionStatus.Complete:
                confirmBtn.SetActive(true);
                redPointObj.SetActive(true);
                Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("005000026");
                break;

            case ( int )MissionStatus.Going:
                confirmBtn.SetActive(false);
                redPointObj.SetActive(false);
                Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("016000008");
                break;

            case ( int )MissionStatus.Received:
                confirmBtn.SetActive(false);
                redPointObj.SetActive(false);
                Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("019000050");
                break;
        }
    }

    private void SetProgress()
    {
        APIClass.Master_Data.Mission_Data missionData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().mission_data.GetData(missionKey);
        int arenaRank = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_rank;

        // show_volume picks one of two layouts, and exactly one of them is active: a filled bar
        // with counts, or target rank beside current rank.
        progressObj.SetActive(missionData.show_volume);
        progressTextTypeObj.SetActive(!missionData.show_volume);

        if ( missionData.show_volume )
        {
            // Fill is value over threshold, e.g. a value of 3 with threshold 5 gives 0.6.
            progressFilledImage.fillAmount = missionValue.LoadFloat() / missionData.threshold.LoadFloat();
            Utility.GetComponent<Text>(progressObj, "Progress_Text").text = string.Format(Localization.GetString("025000045"), missionValue, missionData.threshold);
        }
        else
        {
            // Rank layout: the threshold is the target rank, shown next to the player's current
            // arena rank from the ranking list.
            Utility.GetComponent<Text>( progressTextTypeObj ,"TargetRank/Value_Text" ).text = missionData.threshold.ToString();
            Utility.GetComponent<Text>( progressTextTypeObj ,"NowRank/Value_Text" ).text = arenaRank.ToString();
        }
    }

    private void CreateRewardAndSetInfo()
    {
        // Old slots go back to the pool before new ones are spawned, so the list holds only the
        // current mission's rewards.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_OBJ_TAG, m_RewardObjList);
        itemInfoArray = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().cmn_reward_data[missionKey].Length];

        for ( int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().cmn_reward_data[missionKey].Length; i++ )
        {
            int[] cmnRewardArray = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().cmn_reward_data[missionKey][i];

            // Each entry is read by CmnRewardIndex, e.g. {2, 1001, 5} becomes id "1001", type 2
            // and count 5.
            itemInfoArray[i] = new CLASS.ItemInfo(cmnRewardArray[(int)CmnRewardIndex.itemId].ToString(), (ENUM.ItemOneSlotType)cmnRewardArray[(int)CmnRewardIndex.itemType], cmnRewardArray[(int)CmnRewardIndex.itemCount]);

            GameObject rewardItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_OBJ_TAG, rewardObj, m_RewardObjList);

            rewardItem.GetComponent<Item_OneSlot2>().SetInfo(itemInfoArray[i].id, itemInfoArray[i].count, itemInfoArray[i].type);

            rewardItem.SetActive(true);
        }
    }
}
