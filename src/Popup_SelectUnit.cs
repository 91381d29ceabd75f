/*
 * Lists the player's units so one can be picked as leader or toggled in a party. SetInfo must run
 * before In, because In builds one pooled Unit_OneSlot per owned unit from the stored party index
 * and select type. Each tap comes back through OnSelect. Explore and SP parties change only
 * locally and go to the SP stage bottom bar; other parties are saved with Player_Set_Party and
 * copied into the cache once the server accepts them.
 */
using System.Collections.Generic;
using APIClass;
using ElneRo;
using ENUM;
using UnityEngine;

/// <summary>
/// Pop panel that lists the player's units in Unit_OneSlot rows, to pick the leader or the members
/// of a party. SetInfo takes the SelectType and, from the SP stage bar, the party array it edits.
/// </summary>
public class Popup_SelectUnit : GamePanel
{
    public GameObject unit_Obj;
    public GameObject close_Btn;

    private readonly string UNIT_OBJ = "Popup_SelectUnit_Unit";

    private List<GameObject> m_UnitList = new List<GameObject>();

    private SelectType selectType;

    /// <summary>
    /// Working copy of the party; 0 marks an empty slot.
    /// </summary>
    private int[] partyList = new int[5];

    private int partyIndex;

    private void Start()
    {
        EventListener.Get(close_Btn).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        selectType = (SelectType)_data[0];
        Player_Party party = GameAPI.Instance.GetPlayer_Party();
        // An array passed from the SP stage bar is used as it is, so edits land in the caller's
        // array; an explore party always uses index 0.
        if (_data.Length > 1 && _data[1] is int[])
        {
            partyList = (int[])_data[1];
            partyIndex = selectType == SelectType.Explore ? 0 : party.use_party;
        }
        else
        {
            partyIndex = party.use_party;
            // Cloned so edits stay out of the cached party until the server accepts them in
            // OnSetParty.
            partyList = (int[])party.party_data[partyIndex.ToString()].Clone();
        }
    }

    public override void In()
    {
        PoolManager.Instance.DespawnList(UNIT_OBJ, m_UnitList);
        foreach (string key in GameAPI.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
        {
            GameObject go = PoolManager.Instance.SpawnInList(UNIT_OBJ, unit_Obj, m_UnitList);
            // Refresh reads the unit id back from this name.
            go.name = key;
            go.SetActive(true);
            go.GetComponent<Unit_OneSlot>().SetInfo(Utility.LoadInt(key), partyIndex, selectType, OnSelect);
        }
        base.In();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(UNIT_OBJ, m_UnitList);
    }

    /// <summary>
    /// The slot the unit holds in the party being edited, or -1.
    /// </summary>
    public int CheckUnitInParty(int unitId)
    {
        // Id 0 returns -1 at once, since 0 marks empty slots and would otherwise match the first
        // one.
        return unitId == 0 ? -1 : System.Array.IndexOf(partyList, unitId);
    }

    public bool CheckIsExploring(int unitId)
    {
        Explore_Get_Explore_List explore = GameAPI.Instance.GetExplore_Get_Explore_List();
        if (explore == null || explore.unit_id_list == null)
        {
            return false;
        }
        // The explore list holds ids as strings, hence the ToString compare; with no list loaded,
        // no unit counts as exploring.
        return System.Array.IndexOf(explore.unit_id_list, unitId.ToString()) != -1;
    }

    private void OnSelect(int unitId)
    {
        if (selectType == SelectType.Leader)
        {
            // The unit id is passed as user data so OnSetLeader can read it back.
            GameAPI.Instance.Player_Set_Leader(unitId, OnSetLeader, true, unitId);
            return;
        }
        if (selectType == SelectType.Explore && CheckIsExploring(unitId))
        {
            return;
        }

        // A member is taken out of the party; another goes into the first empty slot.
        int index = CheckUnitInParty(unitId);
        // For partyList {3,0,7,0,0}, picking 7 gives {3,0,0,0,0}, and picking 9 fills index 1,
        // giving {3,9,7,0,0}; a full party shows a toast and stays unchanged.
        if (index != -1)
        {
            partyList[index] = 0;
        }
        else
        {
            int empty = System.Array.IndexOf(partyList, 0);
            if (empty == -1)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("026000046"), 1f);
                return;
            }
            partyList[empty] = unitId;
        }

        // These parties live only on the client and are handed to the SP stage bottom bar; other
        // parties are saved on the server first.
        if (selectType == SelectType.SPParty || selectType == SelectType.Explore)
        {
            PanelManager.Instance.GetPanelScript<SPStage_Bottom>(GamePanelType.SPStage, PanelType.Bottom).UpdateParty(partyIndex, partyList);
            Refresh();
        }
        else
        {
            GameAPI.Instance.Player_Set_Party(partyIndex, partyList, OnSetParty);
        }
    }

    private void Refresh()
    {
        foreach (GameObject go in m_UnitList)
        {
            go.GetComponent<Unit_OneSlot>().SetInfo(Utility.LoadInt(go.name), partyIndex, selectType);
        }
    }

    private void OnSetLeader(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            int unitId = (int)userData;
            // The cached player data is updated here; the user info is touched only when it has
            // been loaded.
            GameAPI.Instance.GetPlayer_Me().user_data.leader_unit = unitId;
            if (GameAPI.Instance.GetPlayer_User_Info() != null)
            {
                GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit = unitId.ToString();
            }
            Refresh();
        }
        else
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
        }
    }

    private void OnSetParty(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // A clone is stored so later edits to partyList do not reach the cache before the next
            // save.
            GameAPI.Instance.GetPlayer_Party().party_data[partyIndex.ToString()] = (int[])partyList.Clone();
            Refresh();
        }
        else
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            GamePanelManager.Instance.ClosePopup(PopPanelType.SelectUnit);
        }
    }
}
