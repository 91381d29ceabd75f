/*
 * Shows the rewards just received from an exploration. SetInfo stores the area key and the calling
 * slot. Each time the panel comes in it rebuilds the difficulty label table, writes two
 * description lines from the player's exploration entry, and lays out the rewards from the cached
 * receive-award response in pooled pages of six. A light image under lightTransform spins every
 * frame while its parent is active. Closing or confirming refreshes the calling slot and closes
 * the popup, and leaving returns every pooled reward object.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Popup_ReceiveExploreReward : GamePanel
{
    #region Variables
    public GameObject closeBtnObj, confirmBtnObj;

    public Text titleText, descript1Text, descript2Text;

    public Transform lightTransform;
    /// <summary>
    /// The child "ImageNode" of lightTransform, found once in Awake; this is the object that spins.
    /// </summary>
    private Transform rotateLightTransform;

    public UnityEngine.UI.Extensions.ScrollSnap itemSnap;
    public GameObject leftArrowBtnObj, rightArrowBtnObj, exploreRewardItemObj, exploreRewardItemLayoutObj;
    #endregion

    #region Variables – Game data
    private string fieldAreaKey;
    private FieldArea_OneSlot targetOneSlotScript;

    #region Variables – Flyweight pool keys
    /// <summary>
    /// Rewards per layout page; a new layout starts when the index is a multiple of this.
    /// </summary>
    private readonly int MAX_EXPLORE_REWARD_ITEM_IN_ONE_GROUP = 6;
    private readonly string EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG = "EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG", EXPLORE_REWARD_ITEM_OBJ_TAG = "EXPLORE_REWARD_ITEM_OBJ_TAG";
    private List<GameObject> m_ExploreRewardItemLayoutObjList = new List<GameObject>(), m_ExploreRewardItemObjList = new List<GameObject>();
    #endregion
    /// <summary>
    /// Maps a difficulty enum value, as its int in text, to its display string; rebuilt by
    /// CalculateData.
    /// </summary>
    private Dictionary<string, string> difficultyDisplayStrDic = new Dictionary<string, string>();
    #endregion

    #region Custom functions
    #region Overrides
    // Use this for initialization
    private void Awake()
    {
        // Register buttons event
        RegisterBtnsEvent();

        // Set all localization string
        SetUILocalizationLabel();
        // Looked up once here for use in every Update; Transform.Find returns null if no such
        // child exists.
        rotateLightTransform = lightTransform.Find("ImageNode");

        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000005");

    }

    /// <summary>
    /// Register buttons event.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        // On button clicked.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;

        itemSnap.onPageChange += OnPageChange;
    }

    private void OnPageChange(int page)
    {
        leftArrowBtnObj.SetActive(page != 0);
        rightArrowBtnObj.SetActive(page != itemSnap.MaxPage - 1);
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("016000019");
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    private void Update()
    {
        CheckRotateLightEffect();
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXPLORE_REWARD_ITEM_OBJ_TAG, m_ExploreRewardItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, m_ExploreRewardItemLayoutObjList);
    }

    protected override void OnIn()
    {
        // Order matters: SetDescriptionTexts looks up the difficulty label in the table
        // CalculateData has just filled.
        CalculateData();

        SetDescriptionTexts();

        CreateRewardItemsAndSetInfo();
    }

    public override void SetInfo(params object[] _data)
    {
        fieldAreaKey = _data[0].LoadString(string.Empty);
        targetOneSlotScript = (FieldArea_OneSlot)_data[1];
    }
    #endregion Overrides

    #region On button clicked
    /// <summary>
    /// On button clicked – for the button object that only clicked handler.
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj || clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Both buttons refresh the calling slot before closing the popup.
            targetOneSlotScript.RefreshUI();
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ReceiveExploreReward);
        }
    }
    #endregion On button clicked

    #region On get JSON file data and set info

    /// <summary>
    /// Use to deal with the data that this panel need before set data to UI.
    /// </summary>
    private void CalculateData()
    {
        // Cleared first because Dictionary.Add throws on a duplicate key, and this runs on every
        // OnIn.
        difficultyDisplayStrDic.Clear();

        // Set difficulty display string dictionary
        difficultyDisplayStrDic.Add(((int)CONST.ExploreDifficultyTypeEnum.None).ToString(), Localization.GetString("026000006"));
        difficultyDisplayStrDic.Add(((int)CONST.ExploreDifficultyTypeEnum.Easy).ToString(), Localization.GetString("026000007"));
        difficultyDisplayStrDic.Add(((int)CONST.ExploreDifficultyTypeEnum.Normal).ToString(), Localization.GetString("026000008"));
        difficultyDisplayStrDic.Add(((int)CONST.ExploreDifficultyTypeEnum.Hard).ToString(), Localization.GetString("034000031"));
    }

    private void SetDescriptionTexts()
    {
        APIClass.Explore_Get_Explore_List.Explore_Data player_explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey);
        APIClass.Master_Data.Explore_Data explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().explore_data.GetData(fieldAreaKey);

        // A difficulty_type with no entry in the table makes the indexer throw
        // KeyNotFoundException.
        descript1Text.text = string.Format(Localization.GetString("034000024"),
            Localization.GetString(explore_data.name), difficultyDisplayStrDic[player_explore_data.difficulty_type.ToString()]);

        // The second line shows the area's current level and its blessing name.
        descript2Text.text = string.Format(Localization.GetString("034000025"), player_explore_data.map_lv.ToString(), Localization.GetString(explore_data.blessing_name));
    }

    /// <summary>
    /// Check light effect should rotate or not.
    /// </summary>
    private void CheckRotateLightEffect()
    {
        // Spins only while the light's parent object is active.
        if (lightTransform.parent.gameObject.activeSelf)
        {
            // Turns 0.5 degrees around negative Z once per frame, so the speed follows the frame
            // rate: at 60 frames per second it turns 30 degrees each second.
            rotateLightTransform.Rotate(new Vector3(0, 0, -1), 0.5f);
        }
    }

    private void CreateRewardItemsAndSetInfo()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXPLORE_REWARD_ITEM_OBJ_TAG, m_ExploreRewardItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, m_ExploreRewardItemLayoutObjList);

        GameObject layoutGameObject = null;
        // Rewards come from the latest receive-award response held by GameAPI; an empty list
        // spawns nothing. Example: 13 rewards give layouts at indexes 0, 6 and 12 holding 6, 6 and
        // 1 items.
        for (int index = 0; index < MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Explore_Receive_Award().receive_list.Length; ++index)
        {
            APIClass.Explore_Explore_Receive_Award.Receive_List receive_list = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Explore_Receive_Award().receive_list[index];

            if (index % MAX_EXPLORE_REWARD_ITEM_IN_ONE_GROUP == 0)
            {
                layoutGameObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, exploreRewardItemLayoutObj, m_ExploreRewardItemLayoutObjList);
                layoutGameObject.transform.SetParent(exploreRewardItemLayoutObj.transform.parent);
                layoutGameObject.SetActive(true);
            }

            GameObject exploreRewardItemObjClone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EXPLORE_REWARD_ITEM_OBJ_TAG, exploreRewardItemObj, m_ExploreRewardItemObjList);

            exploreRewardItemObjClone.transform.SetParent(layoutGameObject.transform);

            exploreRewardItemObjClone.SetActive(true);

            // reward_type is cast directly to the slot type enum, so both must use the same
            // numbering.
            exploreRewardItemObjClone.GetComponentInChildren<Item_OneSlot2>().SetInfo(receive_list.reward_id, receive_list.quantity, (ENUM.ItemOneSlotType)receive_list.reward_type);
        }
    }
    #endregion
    #endregion
}
