/*
 * Asks the server for the mission list when the panel comes in, and shows the panel only after the
 * reply succeeds and preloading finishes. The reply builds one pooled tab per refresh type.
 * ChangeTab then rebuilds the mission rows of one type, sorted by each mission's order in the
 * master data.
 */
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mission panel: one tab per refresh type in the mission list, and one MissionObj row per mission
/// of the open tab, in the master data's order.
/// </summary>
public class Mission_Main : GamePanel
{
    public GameObject tab_Obj;
    public GameObject mission_Obj;

    /// <summary>
    /// The refresh type of the open tab (a key of mission/list's refresh_type).
    /// </summary>
    public string nowType = string.Empty;

    private const string MISSION_TAG = "MISSION_OBJ";
    private const string TAB_TAG = "MISSION_TAB_OBJ";
    private List<GameObject> mission_list = new List<GameObject>();
    private List<GameObject> tab_list = new List<GameObject>();

    public override void In()
    {
        // base.In is not called here; OnMission_List calls it after the preload.
        GameAPI.Instance.Mission_List(OnMission_List, true);
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(MISSION_TAG, mission_list);
        PoolManager.Instance.DespawnList(TAB_TAG, tab_list);
    }

    private void OnMission_List(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            // On failure the panel never comes in; only the error popup shows.
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            return;
        }
        // Only the tabs are rebuilt here; ChangeTab rebuilds the mission rows.
        PoolManager.Instance.DespawnList(TAB_TAG, tab_list);
        foreach (string type in GameAPI.Instance.GetMission_List().refresh_type.data_Dict.Keys)
        {
            GameObject tab = PoolManager.Instance.SpawnInList(TAB_TAG, tab_Obj, tab_list);
            // The tab's name holds its type, which OnClickTab reads back.
            tab.name = type;
            Utility.GetComponent<Text>(tab, "Text").text = type;
            EventListener.Get(tab).onClick = OnClickTab;
            tab.SetActive(true);
        }
        // The open tab is kept across refreshes while its type still exists. Otherwise it falls
        // back to the first type, or to empty when there is none, and then ChangeTab shows no
        // rows.
        if (!GameAPI.Instance.GetMission_List().refresh_type.data_Dict.ContainsKey(nowType))
            nowType = GameAPI.Instance.GetMission_List().refresh_type.data_Dict.Keys.FirstOrDefault() ?? string.Empty;
        ChangeTab(nowType);
        AssetBundleManager.Instance.Preload(delegate ()
        {
            base.In();
        });
    }

    private void OnClickTab(GameObject tab)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        ChangeTab(tab.name);
    }

    public void ChangeTab(string type)
    {
        nowType = type;
        PoolManager.Instance.DespawnList(MISSION_TAG, mission_list);
        if (!GameAPI.Instance.GetMission_List().refresh_type.data_Dict.ContainsKey(type))
            return;
        // Every key must exist in the master mission_data, since its order is read without a
        // check.
        foreach (string key in GameAPI.Instance.GetMission_List().refresh_type.GetData(type).mission_data.data_Dict.Keys
            .OrderBy(k => GameAPI.Instance.GetMaster_Data().mission_data.GetData(k).order))
        {
            GameObject row = PoolManager.Instance.SpawnInList(MISSION_TAG, mission_Obj, mission_list);
            row.name = key;
            row.SetActive(true);
            // Each row gets a MissionInfo built from its mission key and the open type.
            row.GetComponent<MissionObj>().SetInfo(new CLASS.MissionInfo(key, type));
        }
    }
}
