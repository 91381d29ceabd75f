/*
 * Shows a player's profile popup, either the player's own, with an editable signature and rename
 * and leader buttons, or another player's, as chosen by command strings sent to SetInfo. SetInfo
 * also accepts update commands from other popups and refreshes the cached user info that
 * SetInfomation reads. In makes sure unit data is cached, fills the texts and leader icon, and
 * builds a five-slot party row from pooled icons. It then queues each unit head for loading and
 * runs base.In only once the preload calls back. Out returns the pooled icons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using ElneRo;
using ENUM;

public class Popup_PlayerInfo : GamePanel
{
    /// <summary>
    /// Being static, this one list of spawned slot icons is shared by every instance of the panel.
    /// Both party builders and Out return its contents to the pool under ICON_OBJ_NAME.
    /// </summary>
    public static List<GameObject> m_slotObjects = new List<GameObject>();
    readonly string ICON_OBJ_NAME = "UNIT_OBJ";
    public GameObject unitIcon_obj = null;
    public GameObject stateRoot_obj = null;
    public GameObject power_obj = null;
    public GameObject guild_obj = null;
    public GameObject stage_obj = null;
    public GameObject playerId_obj = null;
    public GameObject lv_obj = null;
    public GameObject party_obj = null;
    public GameObject changeLeader_btn = null;
    public GameObject changeName_btn = null;
    public GameObject back_btn = null;

    public CharacterFrame leaderIcon_image = null;
    public Text title_text = null;
    public Text name_text = null;
    public Text signatureTip_text = null;
    public InputField signature_text = null;
    /// <summary>
    /// Combined with _byte, this gives a signature byte limit of 3 * 30 = 90.
    /// </summary>
    int max_textCount = 30;

    int maxPartyMember = 5;

    string unitId;
    bool isSelf = false;

    int maxIllegalLength = 642;
    int _byte = 3;

    APIClass.Player_User_Info userInfo;
    
    void Start()
    {
        EventListener.Get(back_btn).onClick += OnClickFunction;
        EventListener.Get(changeName_btn).onClick += OnClickFunction;
        EventListener.Get(changeLeader_btn).onClick += OnClickFunction;
        signature_text.onEndEdit.AddListener(s => SendSignature(signature_text.textComponent));
    }

    public override void In()
    {
        if (GameAPI.Instance.GetPlayer_Unit() == null)
        {
            // Without cached unit data, the panel waits for the server, and OnGetPlayerUnit then
            // repeats the else branch. A failed request never reaches base.In.
            GameAPI.Instance.Player_Unit(OnGetPlayerUnit, true, null);
        }
        else
        {
            Utility.GetComponent<Text>(changeLeader_btn, "Btn_Text").text = Localization.GetString("021000013");
            SetInfomation();
            foreach (var a in GameAPI.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
            {
                AssetBundleManager.Instance.LoadCharacterHead(a, null);
            }
            // base.In runs inside the preload callback, so the panel opens only after Preload
            // reports back on the head loads queued above.
            AssetBundleManager.Instance.Preload(()=>{
                base.In();
            }, true);
        }
    }


    public override void Out(UnityAction action = null)
    {
        // Pooled icons go back before base.Out, so the next opening starts from an empty list.
        PoolManager.Instance.DespawnList(ICON_OBJ_NAME, m_slotObjects);
        base.Out(action);
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is a command string. Only "UpdateNickName" and "UpdateLeader" read _data[1],
        // and an unknown command changes nothing except reloading userInfo below.
        if (Utility.LoadString(_data[0], string.Empty) == "UpdateNickName")
        {
            UpdateNickName(Utility.LoadString(_data[1], string.Empty));
        }

        else if (Utility.LoadString(_data[0], string.Empty) == "GetFriendInfo")
        {
            isSelf = false;
        }
        else if (Utility.LoadString(_data[0], string.Empty) == "GetMyInfo")
        {
            isSelf = true;
        }

        else if (Utility.LoadString(_data[0], string.Empty) == "UpdateLeader")
        {
            leaderIcon_image.SetInfo(Utility.LoadString(_data[1], string.Empty));
        }

        // Runs for every command, so userInfo holds the latest cached user info before
        // SetInfomation reads it.
        userInfo = GameAPI.Instance.GetPlayer_User_Info();
    }

    void SetInfomation()
    {
        string nicknameTitle = string.Empty;
        string signatureStr = string.Empty;


        // isSelf comes from the last "GetMyInfo" or "GetFriendInfo" command. It decides whether
        // the id line shows and whether the signature can be edited.
        if (isSelf)
        {
            //self
            nicknameTitle = Localization.GetString("021000001");
            ObjValueManager.Instance.SetText(playerId_obj, Localization.GetString("032000008"), GameAPI.Instance.GetLogin().uid);
            playerId_obj.SetActive(true);
            signature_text.readOnly = false;

        }
        else
        {
            //others
            nicknameTitle = Localization.GetString("021000014");
            playerId_obj.SetActive(false);
            signature_text.readOnly = true;
        }

        // An empty signature shows a localized default in the tip text, while the input field
        // below receives the raw, possibly empty, value.
        signatureStr = userInfo.userinfo_data.signature == string.Empty ? Localization.GetString("021000016") : (string)userInfo.userinfo_data.signature;

        title_text.text = nicknameTitle;
        name_text.text = DataManager.Instance.GetNickName(GameAPI.Instance.GetPlayer_User_Info().userinfo_data.nickname);//伺服器依照使用者選的語系，不同語系。
        signatureTip_text.text = signatureStr;

        // The rename and change-leader buttons appear only on the player's own profile.
        changeLeader_btn.SetActive(isSelf);
        stateRoot_obj.SetActive(true);
        changeName_btn.SetActive(isSelf);

        stateRoot_obj.transform.localPosition = new Vector3(0, 0.0f, 0.0f);

        if (isSelf)
        {
            // The own profile takes power from the local party and level from the player data;
            // another player's values come from the fetched user info.
            ObjValueManager.Instance.SetText(power_obj, Localization.GetString("021000017"), DataManager.Instance.GetPartyPower(null) + "");
            ObjValueManager.Instance.SetText(lv_obj, Localization.GetString("021000002"), GameAPI.Instance.GetPlayer_Me().user_data.level + "");
        }
        else
        {
            ObjValueManager.Instance.SetText(power_obj, Localization.GetString("021000017"), userInfo.userinfo_data.unit_total_power + "");
            ObjValueManager.Instance.SetText(lv_obj, Localization.GetString("021000002"), userInfo.userinfo_data.level + "");
        }
        signature_text.text = userInfo.userinfo_data.signature;
        var guildStr = string.Empty;
        // An empty guild name is replaced by a localized placeholder.
        guildStr = userInfo.userinfo_data.guild_name == string.Empty ? Localization.GetString("021000015") : (string)userInfo.userinfo_data.guild_name;
        ObjValueManager.Instance.SetText(guild_obj, Localization.GetString("021000003"), guildStr);
        ObjValueManager.Instance.SetText(stage_obj, Localization.GetString("021000004"), GetStageName());

        signature_text.text = userInfo.userinfo_data.signature;
        leaderIcon_image.SetInfo(userInfo.userinfo_data.leader_unit, (int)userInfo.userinfo_data.leader_unit_lv,
                              (int)userInfo.userinfo_data.leader_unit_star_lv, (int)userInfo.userinfo_data.leader_unit_quality_lv);

        // Both builders first return the previous icons, so repeated calls do not stack slots.
        if (isSelf)
            SetSelfParty();
        else
            SetOtherPlayerParty();
    }

    string GetStageName()
    {
        //userinfo_data.main_stage:mian_0102
        var mainStageStr = userInfo.userinfo_data.main_stage == string.Empty ? "main_0101" : (string)userInfo.userinfo_data.main_stage;
        // An empty main stage falls back to "main_0101". The id must exist in the master stage
        // table, and its name and subtitle are themselves localization keys.
        var questRow = GameAPI.Instance.GetMaster_Data().stage_data.GetData(mainStageStr);
        var stageName = questRow.name;//主線關卡名稱
        var stageSubTitle = questRow.sub_title;//主線副標
        var normalArea = string.Empty;
        //如果是普通關卡要多顯示level
        if (DataManager.Instance.GetStageAreaType(mainStageStr) == AreaType.Normal)
        {
            normalArea = Localization.GetString("010000047");
        }

        // The result is prefix + name + space + subtitle. A Normal-area stage gets the level label
        // as prefix, and other area types get an empty prefix.
        return normalArea + Localization.GetString(stageName) + " " + Localization.GetString(stageSubTitle);
    }
    void SetSelfParty()
    {
        PoolManager.Instance.DespawnList(ICON_OBJ_NAME, m_slotObjects);
        // Always spawns exactly maxPartyMember (5) icons. For example, unit_list [A, 0, B] fills
        // slots 0 and 2, leaves 1, 3 and 4 as empty frames, and ignores any entry past index 4.
        for (int i = 0; i < maxPartyMember; i++)
        {
            if (i < userInfo.userinfo_data.unit_list.Length && (int)userInfo.userinfo_data.unit_list[i] != 0)
            {
                GameObject unitItem = PoolManager.Instance.SpawnInList(ICON_OBJ_NAME, unitIcon_obj, m_slotObjects);
                // The list holds numeric ids, so the int form is turned into the string key
                // DataManager.GetUnitData takes. Level, star and quality come from the player's
                // own unit data.
                var unitId = ((int)userInfo.userinfo_data.unit_list[i]).ToString();
                unitItem.GetComponent<CharacterFrame>().SetInfo(unitId, (int)DataManager.Instance.GetUnitData(unitId).lv, (int)DataManager.Instance.GetUnitData(unitId).star_lv, (int)DataManager.Instance.GetUnitData(unitId).quality_lv);
                unitItem.SetActive(true);
            }
            else
            {
                GameObject unitItem = PoolManager.Instance.SpawnInList(ICON_OBJ_NAME, unitIcon_obj, m_slotObjects);
                unitItem.GetComponent<CharacterFrame>().SetInfo(string.Empty);
                unitItem.SetActive(true);
            }
        }
    }

    void SetOtherPlayerParty()
    {
        PoolManager.Instance.DespawnList(ICON_OBJ_NAME, m_slotObjects);
        // Another player's units come from the cached team info instead. The first five entries
        // fill slots in order, and any remaining slots of the five become empty frames.
        var teamInfo = GameAPI.Instance.GetPlayer_User_Teaminfo();

        for (int i = 0; i < maxPartyMember; i++)
        {
            if (i < teamInfo.teaminfo_data.Length)
            {
                GameObject unitItem = PoolManager.Instance.SpawnInList(ICON_OBJ_NAME, unitIcon_obj, m_slotObjects);
                unitItem.GetComponent<CharacterFrame>().SetInfo(teamInfo.teaminfo_data[i].unit_id, (int)teamInfo.teaminfo_data[i].lv, (int)teamInfo.teaminfo_data[i].star_lv, (int)teamInfo.teaminfo_data[i].quality_lv);
                unitItem.SetActive(true);
            }
            else
            {
                GameObject unitItem = PoolManager.Instance.SpawnInList(ICON_OBJ_NAME, unitIcon_obj, m_slotObjects);
                unitItem.GetComponent<CharacterFrame>().SetInfo(string.Empty);
                unitItem.SetActive(true);
            }
        }
    }
    public void SendSignature(Text text)
    {
        Debug.Log("EnterEnd:" + text.text);
        //setSignatureContent
        if (text.text == string.Empty)
        {
            // An empty signature is replaced in the text component by the localized default before
            // the checks, so that default is what gets checked and sent.
            text.text = Localization.GetString("021000016");
        }

        // The limit is _byte * max_textCount = 90. Text that fails shows an error, and nothing is
        // sent.
        if (!GameManager.Instance.CheckTextBytes(text.text, _byte * max_textCount))
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("021000012"), MessageType.Confirm);
        }
        else if (GameManager.Instance.CheckTextLegal(text.text) == true)
        {
            // The text travels as user_data, so the callback can write back exactly the value the
            // server accepted.
            GameAPI.Instance.Player_Set_Signature(text.text, OnPlayerSetSignature, false, text.text);
        }
        else
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                                                            Localization.GetString("024000036"), MessageType.Confirm);
        }
    }

    public void UpdateNickName(string nickName)
    {
        name_text.text = nickName;
    }


    void OnPlayerSetSignature(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            // Only success updates the field; a failed save is ignored without any message.
            signature_text.text = Utility.LoadString(user_data, string.Empty);
        } 
    }
    void OnGetPlayerUnit(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            // Repeats the cached branch of In, running once the unit data has arrived.
            Utility.GetComponent<Text>(changeLeader_btn, "Btn_Text").text = Localization.GetString("021000013");
            SetInfomation();
            foreach (var a in GameAPI.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
            {
                AssetBundleManager.Instance.LoadCharacterHead(a, null);
            }
            AssetBundleManager.Instance.Preload(()=>{
                base.In();
            }, true);
        }
    }
    void OnClickFunction(GameObject btn)
    {
        if (btn == back_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            GamePanelManager.Instance.ClosePopup(PopPanelType.PlayerInfo);
        }

        else if (btn == changeName_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Player is passed as the panel info, the value Popup_ChangeName.SetInfo reads as
            // _data[0] to choose the nickname mode.
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.ChangeName, ChangeNameType.Player);
            PanelManager.Instance.ShowPopPanel(PopPanelType.ChangeName);
        }

        else if (btn == changeLeader_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.SelectUnit, SelectType.Leader);
            PanelManager.Instance.ShowPopPanel(PopPanelType.SelectUnit);
        }
    }
}
