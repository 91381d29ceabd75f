/*
 * Drives the card for one exploration area. SetInfo stores the area key, and RefreshUI works out
 * the card's state from the cached player explore list and the master explore row, then shows only
 * the matching part. Button taps call the server through GameAPI. On success the handler first
 * updates the same cached list, so the RefreshUI that follows shows the new state without
 * reloading it. The difficulty buttons and the blessing button pass the area key on to popups.
 */
using System.Linq;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One exploration area of FieldExploration_Main: locked (unlock with quartz), idle (pick a
/// difficulty to start), exploring (finish now with quartz) or done (receive the reward); its
/// blessing button opens the blessing level-up popup.
/// </summary>
public class FieldArea_OneSlot : MonoBehaviour
{
    /// <summary>The difficulty buttons under FieldArea/Explore/Difficulty, named by difficulty key.</summary>
    private static readonly string[] DIFFICULTY_KEYS = { "1", "2", "3" };

    /// <summary>
    /// Key into both the player explore_data and the master explore_data. SetInfo must set it
    /// before RefreshUI or any tap handler runs, since each of them looks it up.
    /// </summary>
    private string areaKey;

    private void Awake()
    {
        // The four function buttons share one handler, which tells them apart by comparing the
        // tapped object with the same child paths.
        EventListener.Get(Child("FieldArea/BlessingLv/Btn")).onClick = OnClickFunction;
        EventListener.Get(Child("FieldArea/Lock/Unlock_Btn")).onClick = OnClickFunction;
        EventListener.Get(Child("FieldArea/Exploring/Finish_Btn")).onClick = OnClickFunction;
        EventListener.Get(Child("FieldArea/Receive_Btn")).onClick = OnClickFunction;
        // Each difficulty button is named by its key, so OnClickDifficulty passes btn.name on as
        // the chosen difficulty.
        foreach (string key in DIFFICULTY_KEYS)
            EventListener.Get(Child("FieldArea/Explore/Difficulty/" + key)).onClick = OnClickDifficulty;
    }

    private GameObject Child(string path)
    {
        // Every path must exist under this object: Find returns null for a missing one, and
        // reading gameObject from null then throws.
        return transform.Find(path).gameObject;
    }

    public void SetInfo(string _areaKey)
    {
        areaKey = _areaKey;
        gameObject.name = _areaKey;
        RefreshUI();
    }

    public void RefreshUI()
    {
        APIClass.Explore_Get_Explore_List.Explore_Data player_explore_data = GameAPI.Instance.GetExplore_Get_Explore_List().explore_data.GetData(areaKey);
        APIClass.Master_Data.Explore_Data explore_data = GameAPI.Instance.GetMaster_Data().explore_data.GetData(areaKey);

        Utility.GetComponent<Text>(gameObject, "FieldArea/Name_Text").text = Localization.GetString(explore_data.name);
        Utility.GetComponent<Text>(gameObject, "FieldArea/BlessingLv/Lv_Text").text = "Lv." + player_explore_data.map_lv;

        // The state is read from the cache in this order: map_unlock 0 is locked; unlocked with
        // end_at 0 is idle; a future end_at is exploring; a past or current end_at is done. For
        // example, with end_at 90 seconds ahead, remain is 90 and the timer shows; with end_at 5
        // seconds past, remain is -5 and Receive_Btn shows.
        bool locked = player_explore_data.map_unlock == 0;
        bool idle = !locked && player_explore_data.end_at == 0;
        long remain = player_explore_data.end_at - Utility.GetUtcTimestamp();
        bool exploring = !locked && !idle && remain > 0;

        Child("FieldArea/Lock").SetActive(locked);
        Utility.GetComponent<Text>(gameObject, "FieldArea/Lock/Unlock_Btn/Text").text = explore_data.act_quartz_cost.ToString();
        Child("FieldArea/Explore").SetActive(idle);
        Child("FieldArea/Exploring").SetActive(exploring);
        if (exploring)
            Utility.GetComponent<Text>(gameObject, "FieldArea/Exploring/Time_Text").text = Utility.GetCountdownTimeSpan(remain).ToString();
        Child("FieldArea/Receive_Btn").SetActive(!locked && !idle && !exploring);
        Child("FieldArea/Hint_Text").SetActive(locked);
    }

    private void OnClickDifficulty(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        // The party in use goes exploring, less the units already out on another area.
        string[] exploring = GameAPI.Instance.GetExplore_Get_Explore_List().unit_id_list ?? new string[0];
        // Zero ids are skipped as empty party slots. For example, party [12, 0, 34] with unit 34
        // already out on another area gives ["12"].
        string[] unitIds = GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()]
            .Where(id => id != 0 && !exploring.Contains(id.ToString())).Select(id => id.ToString()).ToArray();
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectExploreTime, areaKey, btn.name, unitIds);
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectExploreTime);
    }

    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        if (btn == Child("FieldArea/BlessingLv/Btn"))
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExploreBlessingLvUpConfirm, areaKey, this);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ExploreBlessingLvUpConfirm);
        }
        else if (btn == Child("FieldArea/Lock/Unlock_Btn"))
        {
            // Quartz is checked locally first; when the player is short, the message offers to buy
            // quartz and no request is sent.
            if (DataManager.Instance.GetPlayerTotalQuartz() >= GameAPI.Instance.GetMaster_Data().explore_data.GetData(areaKey).act_quartz_cost)
                GameAPI.Instance.Explore_Explore_Id_Unlock(areaKey, (_isSuccess, _errorCode, _userData) =>
                {
                    if (_isSuccess)
                        GameAPI.Instance.GetExplore_Get_Explore_List().explore_data.GetData(areaKey).map_unlock = 1;
                    OnAreaChanged(_isSuccess, _errorCode);
                });
            else
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
        }
        else if (btn == Child("FieldArea/Exploring/Finish_Btn"))
        {
            GameAPI.Instance.Explore_Explore_Finish_Quartz(areaKey, (_isSuccess, _errorCode, _userData) =>
            {
                if (_isSuccess)
                    GameAPI.Instance.GetExplore_Get_Explore_List().explore_data.GetData(areaKey).end_at = (int)Utility.GetUtcTimestamp();
                OnAreaChanged(_isSuccess, _errorCode);
            });
        }
        else if (btn == Child("FieldArea/Receive_Btn"))
        {
            GameAPI.Instance.Explore_Explore_Receive_Award(areaKey, (_isSuccess, _errorCode, _userData) =>
            {
                if (_isSuccess)
                {
                    APIClass.Explore_Get_Explore_List.Explore_Data player_explore_data = GameAPI.Instance.GetExplore_Get_Explore_List().explore_data.GetData(areaKey);
                    // Setting end_at to 0 returns the area to idle. Its units also leave the
                    // global exploring list, so a later OnClickDifficulty can send them again.
                    player_explore_data.end_at = 0;
                    GameAPI.Instance.GetExplore_Get_Explore_List().unit_id_list = (GameAPI.Instance.GetExplore_Get_Explore_List().unit_id_list ?? new string[0])
                        .Except(player_explore_data.unit_id_list ?? new string[0]).ToArray();
                    player_explore_data.unit_id_list = new string[0];
                    PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ReceiveExploreReward, areaKey, this);
                    PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ReceiveExploreReward);
                }
                else
                    OnAreaChanged(false, _errorCode);
            });
        }
    }

    private void OnAreaChanged(bool isSuccess, int errorCode)
    {
        // On failure, the error code itself is used as the localization key of the message shown.
        if (isSuccess)
        {
            // Quartz was spent: the top bar shows the new amount.
            GameManager.Instance.Player_Query_Quartz();
            RefreshUI();
        }
        else
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("" + errorCode), MessageType.Confirm);
    }
}
