/*
 * Shows a five-member party at the bottom of the special stage screen with its combined power, and
 * opens unit selection from its change button. In requests the player's party data and shows the
 * panel only when that request succeeds, filling the frames and power then. UpdateParty replaces
 * the shown party and refreshes only the frames that changed.
 */
using ElneRo;
using UnityEngine;

public class SPStage_Bottom : GamePanel
{
    public GameObject change_btn;
    public GameObject[] party = new GameObject[5];
    public UnityEngine.UI.Text tip_text;
    public UnityEngine.UI.Text power_text;

    ENUM.SelectType partyType = ENUM.SelectType.SPParty;

    /// <summary>
    /// Unit id per slot, 0 for an empty slot; replaced with zeros whenever the panel is disabled.
    /// </summary>
    private int[] partyList = new int[5];
    /// <summary>
    /// 0 stands for the explore party and skips the party_data lookup; any other value is used as a
    /// key into party_data.
    /// </summary>
    private int nowPartyIndex = 1;


    private void OnDisable()
    {
        partyList = new int[5];
    }

    private void Start()
    {
        EventListener.Get(change_btn).onClick += OnClickFunction;
    }

    public override void In()
    {
        GameAPI.Instance.Player_Party(OnPlayerParty);
    }

    public override void SetInfo(params object[] _data)
    {
        partyType = (ENUM.SelectType)_data[0];
    }

    private void SetParty()
    {
        for (int i = 0; i < party.Length; i++)
        {
            // With index 0 every slot gets unit id 0.
            int unitId = nowPartyIndex != 0 ? GameAPI.Instance.GetPlayer_Party().party_data[nowPartyIndex.ToString()][i] : 0;
            partyList[i] = unitId;
            party[i].GetComponent<CharacterFrame>().SetInfo(unitId.ToString());
        }
    }


    private void SetPartyPower()
    {

        int totalPower = 0;
        // Explore parties add up the computed power of each nonzero unit; every other type uses
        // the stored power of the party index.
        if (partyType == ENUM.SelectType.Explore)
        {
            for (int i = 0; i < GetNowParty().Length; i++)
            {
                if (GetNowParty()[i] != 0)
                {
                    totalPower += CharacterStatManager.Instance.Power(CharacterStatManager.Instance.ConvertToData(GetNowParty()[i].ToString(), DataManager.Instance.GetUnitData(GetNowParty()[i].ToString()))); ;
                }
            }
        }
        else
        {
            totalPower = DataManager.Instance.GetPartyPower(nowPartyIndex);
        }
        power_text.text = Localization.GetString("021000017") + totalPower;
    }

    public void UpdateParty(int partyIndex, int[] nowParty)
    {
        nowPartyIndex = partyIndex;
        // Stores the caller's array itself, so later changes to it are seen through GetNowParty.
        partyList = nowParty;
        for (int i = 0; i < partyList.Length; i++)
        {
            // Only frames whose ID differs from the new id are refreshed; GetPartyUnitID turns a 0
            // id into an empty string.
            if (partyList[i].ToString() != party[i].GetComponent<CharacterFrame>().ID)
            {
                party[i].GetComponent<CharacterFrame>().SetInfo(GetPartyUnitID(i));
            }
        }
        SetPartyPower();
    }

    public int[] GetNowParty()
    {
        return partyList;
    }

    public int GetNowPartyIndex()
    {
        return nowPartyIndex;
    }

    private string GetPartyUnitID(int index)
    {
        string result;

        result = partyList[index] != 0 ? partyList[index].ToString() : string.Empty;

        return result;
    }

    private void OnPlayerParty(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // On failure nothing happens and the base In is never called, so the panel stays
            // hidden.
            nowPartyIndex = partyType == ENUM.SelectType.Explore ? 0 : GameAPI.Instance.GetPlayer_Party().use_party;
            SetParty();
            SetPartyPower();
            base.In();
        }
        else
        {
        }
    }


    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        // Passes the selection type and the current slot array to the SelectUnit popup before
        // showing it.
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, partyType, partyList);
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
    }
}
