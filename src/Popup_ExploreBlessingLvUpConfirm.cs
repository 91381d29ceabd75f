/*
 * Raises one exploration area's blessing level, paid either with the level-up item or with quartz.
 * SetInfo receives the area key and the calling slot. CalculateData then reads the player's
 * current level and the master data, and RefreshUI shows either the next level's costs and bonus
 * change or a grayed max-level view. A successful upgrade request bumps the cached level locally,
 * recalculates, and refreshes both this popup and the calling slot. waitingServerResponse blocks
 * every button while a request is open.
 */
using ElneRo;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ExploreBlessingLvUpConfirm : GamePanel
{
    #region Variables
    public GameObject closeBtnObj, itemCostConfrimBtnObj, quartzCostConfrimBtnObj, arrowImageObj, infoObj;

    public Image blessingImage;

    public Text titleText, choiceTitleText, itemCostPlayerHaveAmountText, blessingLvText, nextLvTitleText,
        blessingTitleText, beforeAdditionText, afterAdditionText, finalAdditionText;
    #endregion

    #region Variables – Game data
    /// <summary>
    /// Area key into both the player's exploration list and the master explore and level tables.
    /// </summary>
    private string fieldAreaKey;
    /// <summary>
    /// Slot that opened this popup; refreshed after each successful upgrade so the list view
    /// matches.
    /// </summary>
    private FieldArea_OneSlot targetOneSlotScript;

    /// <summary>
    /// Set by CalculateData; when true, both cost buttons only play their sound.
    /// </summary>
    private bool isMaxLv;

    private APIClass.Master_Data.Explore_Data explore_data;
    /// <summary>
    /// explore_level_data is the row for the current level; nextLv_explore_level_data, for the
    /// current level plus one, is filled only by RefreshUI when not at max level.
    /// </summary>
    private APIClass.Master_Data.Explore_Level_Data explore_level_data, nextLv_explore_level_data;
    private APIClass.Explore_Get_Explore_List.Explore_Data player_explore_data;
    /// <summary>
    /// True from sending an upgrade request until its callback runs, whether it succeeds or fails.
    /// </summary>
    private bool waitingServerResponse;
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
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the area key and _data[1] must be the FieldArea_OneSlot, or the cast throws.
        fieldAreaKey = _data[0].LoadString(string.Empty);
        targetOneSlotScript = (FieldArea_OneSlot)_data[1];

        // Cleared on each SetInfo so the popup starts with its buttons enabled.
        waitingServerResponse = false;

        // CalculateData must run first, because RefreshUI reads isMaxLv and the level rows it
        // sets.
        CalculateData();

        RefreshUI();
    }
    #endregion Overrides

    #region Event recipient functions
    /// <summary>
    /// Register buttons event.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        // On button clicked.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(itemCostConfrimBtnObj).onClick = OnClickFunction;
        EventListener.Get(quartzCostConfrimBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Set UI localization label.
    /// </summary>
    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("034000026");
        choiceTitleText.text = Localization.GetString("034000027");
        nextLvTitleText.text = Localization.GetString("034000045");
    }
    #endregion

    #region On button clicked
    /// <summary>
    /// On button clicked – for the button object that only clicked handler.
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickFunction(GameObject clickedObj)
    {
        // Every button, close included, is ignored while an upgrade request is open.
        if (waitingServerResponse)
        {
            return;
        }

        if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ExploreBlessingLvUpConfirm);
        }
        else if (clickedObj == itemCostConfrimBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (!isMaxLv)
            {
                // nextLv_explore_level_data is valid here because RefreshUI ran for the same
                // non-max level. Example: holding 5 items against a cost of 5 sends the request;
                // holding 4 opens the item source popup instead.
                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID) >= nextLv_explore_level_data.item_cost)
                {
                    waitingServerResponse = true;
                    // true selects payment by item; the quartz branch passes false.
                    MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Lv_Up(fieldAreaKey, true, (_isSuccess, _errorCode, _userData) =>
                    {
                        if (_isSuccess)
                        {
                            // Mirrors the level change into the cached list by adding one, then
                            // rebuilds this popup and the slot from that cached value.
                            MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey).map_lv++;
                            CalculateData();
                            RefreshUI();
                            targetOneSlotScript.RefreshUI();
                        }
                        else
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("" + _errorCode), MessageType.Confirm);
                        }

                        // Reset after either outcome so the buttons work again.
                        waitingServerResponse = false;
                    });
                }
                else
                {
                    // Not enough items: shows where the level-up item can be obtained instead of
                    // sending a request.
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, CONST.EXPLORE_LV_UP_ITEM_ID, false);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                }
            }
        }
        else if (clickedObj == quartzCostConfrimBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (!isMaxLv)
            {
                // Compares against the player's total quartz; when short, a message with the
                // buy-quartz type is shown instead.
                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= nextLv_explore_level_data.quartz_cost)
                {
                    waitingServerResponse = true;
                    MonoBehaviourSingleton<GameAPI>.Instance.Explore_Explore_Lv_Up(fieldAreaKey, false, (_isSuccess, _errorCode, _userData) =>
                    {
                        if (_isSuccess)
                        {
                            MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey).map_lv++;
                            CalculateData();
                            RefreshUI();
                            targetOneSlotScript.RefreshUI();
                        }
                        else
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("" + _errorCode), MessageType.Confirm);
                        }

                        waitingServerResponse = false;
                    });
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            }
        }
    }
    #endregion On button clicked
    #endregion

    #region Custom functions
    private void CalculateData()
    {
        player_explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey);
        explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().explore_data.GetData(fieldAreaKey);

        // The level table is keyed by the level number as text, so map_lv 3 reads row "3".
        explore_level_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().explore_level_data.GetData(player_explore_data.map_lv.ToString());

        int currentLv = player_explore_data.map_lv;
        // The highest level is taken as the last key in the level table's enumeration order,
        // parsed to int.
        int lastLv = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().explore_level_data.data_Dict.Keys.Last().LoadInt();

        // Example: with a last key of "10", a map_lv of 10 or above counts as max and hides the
        // next-level view.
        isMaxLv = currentLv >= lastLv;
    }

    private void RefreshUI()
    {
        // At max level only the final bonus is shown; otherwise the next-level title, before and
        // after bonuses, and arrow are shown.
        finalAdditionText.gameObject.SetActive(isMaxLv);
        nextLvTitleText.gameObject.SetActive(!isMaxLv);
        beforeAdditionText.gameObject.SetActive(!isMaxLv);
        afterAdditionText.gameObject.SetActive(!isMaxLv);
        arrowImageObj.SetActive(!isMaxLv);

        // The held item count is refreshed on every call, so it shows the new amount after an item
        // upgrade.
        itemCostPlayerHaveAmountText.text = string.Format(Localization.GetString("030000033"), MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(CONST.EXPLORE_LV_UP_ITEM_ID));

        if (isMaxLv)
        {
            // The grayed info area marks that no further level exists.
            infoObj.transform.SetColor(Color.gray);

            blessingImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(explore_data.blessing_img);
            blessingLvText.text = "Lv." + player_explore_data.map_lv;
            blessingTitleText.text = Localization.GetString(explore_data.name);

            finalAdditionText.text = string.Format(Localization.GetString("034000015"), explore_level_data.addition_value);
        }
        else
        {
            infoObj.transform.SetColor(Color.white);

            // Looked up on every non-max refresh, so after an upgrade it moves to the new next
            // level. Example: map_lv 3 shows Lv.4, the level 3 bonus as before and the level 4
            // bonus as after, with level 4's item and quartz costs on the buttons.
            nextLv_explore_level_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().explore_level_data.GetData((player_explore_data.map_lv + 1).ToString());

            blessingImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(explore_data.blessing_img);

            blessingLvText.text = "Lv." + (player_explore_data.map_lv + 1);
            blessingTitleText.text = Localization.GetString(explore_data.name);
            beforeAdditionText.text = string.Format(Localization.GetString("034000015"), explore_level_data.addition_value);
            afterAdditionText.text = string.Format(Localization.GetString("034000015"), nextLv_explore_level_data.addition_value);

            // Each button label shows the next level's cost for that payment type.
            Utility.GetComponent<Text>(itemCostConfrimBtnObj, "Text").text = Localization.GetString("036000066") + "\n" + nextLv_explore_level_data.item_cost;
            Utility.GetComponent<Text>(quartzCostConfrimBtnObj, "Text").text = Localization.GetString("036000066") + "\n" + nextLv_explore_level_data.quartz_cost;
        }
    }
    #endregion
}
