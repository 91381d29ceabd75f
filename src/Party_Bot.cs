/*
 * Shows the slots of the player's current party as pooled character frames, lets the arrow buttons
 * step the party number around 1 to 5, and saves the party setup before the panel really closes.
 * The chosen number lives in the string field useParty, while slot contents and use_party are read
 * from and written straight into the object returned by GameAPI's GetPlayer_Party(). OnIn seeds
 * useParty from that object and draws the frames. Out sends every party, and only the success
 * callback calls base.Out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class Party_Bot : GamePanel
{
    //角色的格子  
    public GameObject character_Obj;
    public Text power_text;
    public Text partyNumber_Text;

    //Party左右切換按鈕
    public GameObject ArrowR_Btn;
    public GameObject ArrowL_Btn;

    /// <summary>
    /// Pool key under which frames spawned from character_Obj are tracked, so spawning and
    /// despawning must use the same key.
    /// </summary>
    private readonly string CHARACTER_OBJ = "Party_Bottom";

    private List<GameObject> m_CharacterList = new List<GameObject>();

    //目前使用的Party
    private string useParty;

    public Text Party_Title_Text;

    private void Start()
    {
        Party_Title_Text.text = Localization.GetString("036000116");

        EventListener.Get(ArrowR_Btn).onClick = OnClickFunction;
        EventListener.Get(ArrowL_Btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// Player_Set_Party_All gets the whole party_data, useParty as a number and the caller's action
    /// as extra data; OnPlayer_Set_Party_All passes that action to base.Out only on success, so a
    /// failed save leaves the panel open.
    /// </summary>
    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        //儲存目前的PartyUse
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Set_Party_All(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data, Utility.LoadInt(useParty), OnPlayer_Set_Party_All,true,action);

    }


    protected override void OnIn()
    {
        useParty = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString();
        partyNumber_Text.text = Localization.GetString("025000036", useParty);
        PopulatePartyHead(useParty);

    }

    // Shared with the unit-select screen, the bar stays shown there; coming back it shows the party as changed.
    public override void OnUpdated()
    {
        PopulatePartyHead(useParty);
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);
    }

    //更新部隊顯示
    private void PopulatePartyHead(string UseParty)
    {
        // Slots are read for the field useParty, not the parameter. Old frames go back to the pool
        // first so repeated redraws do not stack frames.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);

        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty].Length; i++)
        {
            GameObject temp_Obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);
            // Frames are named after their slot index so click handlers can recover the slot from
            // the object name.
            temp_Obj.name = i.ToString();
            temp_Obj.SetActive(true);

            // A slot value of 0 means empty and gets string.Empty, which OnCharClick later uses to
            // tell empty frames from filled ones.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty][i] != 0)
            {
                temp_Obj.GetComponent<CharacterFrame>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty][i].ToString());
            }
            else
            {
                temp_Obj.GetComponent<CharacterFrame>().SetInfo(string.Empty);
            }
            temp_Obj.GetComponent<CharacterFrame>().onClick = OnCharClick;

            EventListener.Get(temp_Obj).onClick += OnClick;

        }

        

        // Power is looked up by party number, so useParty must hold a numeric string here.
        power_text.text = Localization.GetString("021000017") + MonoBehaviourSingleton<DataManager>.Instance.GetPartyPower(int.Parse(useParty));
        partyNumber_Text.text =Localization.GetString("025000036", useParty);

    }

    /// <summary>
    /// Returns the slot holding the given unit id, or -1 if none; with duplicates the last match
    /// wins. E.g. slots {12,0,7,0,0} and id "7" give 2.
    /// </summary>
    private int getIndex(string id)
    {
        int Ind = -1;
        for(int i=0;i< MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty].Length; i++)
        {
            if(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useParty][i] == Utility.LoadInt(id))
            {
                Ind = i;
            }
        }
        return Ind;
    }
    #region Event Listener.
    /// <summary>
    /// A filled frame sends its unit and slot to the party main panel; an empty one tells the
    /// unit-select panel which slot to fill, parsed from the frame name, then opens it.
    /// </summary>
    private void OnCharClick(string id, GameObject obj)
    {
        if (!string.IsNullOrEmpty(id))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main>(ENUM.GamePanelType.Party, ENUM.PanelType.Main).SetAllInfo(id, getIndex(id)); //更新pannel的角色編號
        }
        else
        {
            //設定角色對象
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main, Utility.LoadInt(obj.name));
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitSelect);
        }
        
    }

    private void OnClick(GameObject btn)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main, btn.name);
    }

    private void OnClickFunction(GameObject btn)
    {
        
        if (btn == ArrowR_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            int temp = Utility.LoadInt(useParty);
            // Wraps around: 5 becomes 1, otherwise add 1; the left arrow below does the reverse, 1
            // becomes 5.
            if (temp + 1 > 5) { temp = 1; } else { temp = temp + 1; }
            useParty = temp.ToString();
            // The party entry must exist before redrawing, because PopulatePartyHead indexes
            // party_data by useParty.
            checkPartyExist(useParty);
            PopulatePartyHead(temp.ToString());
        } else if(btn == ArrowL_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            int temp = Utility.LoadInt(useParty);
            if (temp - 1 < 1) { temp = 5; } else { temp = temp - 1; }
            useParty = temp.ToString();
            checkPartyExist(useParty);
            PopulatePartyHead(temp.ToString());
        }
    }
    #endregion

    #region Network Listener.
    /// <summary>
    /// mobj carries the action given to Out; on failure the error code is used as a localization
    /// key for a one-second toast.
    /// </summary>
    private void OnPlayer_Set_Party_All(bool isSuccess, int errorCode,object mobj)
    {
        if (isSuccess)
        {
            base.Out((UnityEngine.Events.UnityAction)mobj);
            
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
        }
    }
    #endregion

    //若不存在此Party則增加該部隊
    private void checkPartyExist(string partyuse)
    {
        // A missing party is created with the player's leader_unit first and four empty slots,
        // e.g. party "4" becomes {leader, 0, 0, 0, 0}. use_party is updated either way, so it
        // tracks the arrows before Out saves it.
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.ContainsKey(partyuse))
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.Add(partyuse, new int[] { MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.leader_unit, 0, 0, 0, 0 });
        }
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party = Utility.LoadInt(partyuse);
    }
}
