/*
 * Runs the guild panel, which shows either a joined view or a not-joined view depending on a query
 * for the player's own guild. In() loads the background, shows the loading indicator and starts
 * that query. Its callback activates one view, moves the indicator under it, then either fetches
 * members or fetches the full guild list. Each of those callbacks fills its view and waits for the
 * preload to finish, then hides the indicator and calls base.In(), so the panel enters only after
 * the queries return. Create, join and exit successes reset a view and rerun the same query chain.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Guild_Main : GamePanel
{
    public GameObject help_btn;
    public GameObject loading_obj;
    public RawImage background_rawImage;

    public Guild_NotJoinView noJoinView_obj;
    public Guild_JoinedView joinedView_obj;

    /// <summary>
    /// SetInfo's SetSetting branch writes this and newLimitLevel, and both are passed to the joined
    /// view.
    /// </summary>
    public ENUM.GuildSetting newGuildType = ENUM.GuildSetting.Free;
    public string guildIconID = "1";

    private int newLimitLevel;
    private string newGuildName = string.Empty;

    private bool isJoined;
    /// <summary>
    /// Selects the help text; it starts at 0 until a member query or SetPageType sets it.
    /// </summary>
    private int pageType;

    void Start()
    {
        EventListener.Get(help_btn).onClick = this.OnClickFunction;
    }

    public override void In()
    {
        AssetBundleManager.Instance.LoadBackground("lobby_bg", background_rawImage, true);
        loading_obj.SetActive(true);
        GameAPI.Instance.System_Corps_Query(ENUM.SearchType.SELF.ToString(), ENUM.SearchType.SELF.ToString(), OnSystem_Corps_Query);
    }

    public override void Out(UnityAction action = null)
    {
        // Both views are reset before leaving, whichever one was shown.
        noJoinView_obj.Init();
        joinedView_obj.Init();
        base.Out(action);
    }

    /// <summary>
    /// _data[0] picks the action. For SelectIcon, _data[1] is the icon ID. For SetSetting, _data[1]
    /// is the new setting and _data[2] the level limit. Any other value does nothing.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        if ((ENUM.GuildSetting)_data[0] == ENUM.GuildSetting.SelectIcon)
        {
            guildIconID = Utility.LoadString(_data[1]);
            SelectIcon();
        }
        else if ((ENUM.GuildSetting)_data[0] == ENUM.GuildSetting.SetSetting)
        {
            newGuildType = (ENUM.GuildSetting)_data[1];
            newLimitLevel = Utility.LoadInt(_data[2]);
            UpdateGuildSetting();
        }
    }

    public void CreateGuildSuccess(string guildName)
    {
        noJoinView_obj.Init();
        newGuildName = guildName;
        // Unlike In and JoinSuccess, the second argument here is the newly created guild's name.
        GameAPI.Instance.System_Corps_Query(ENUM.SearchType.SELF.ToString(), newGuildName, OnSystem_Corps_Query);
    }

    public void ExitGuildSuccess()
    {
        joinedView_obj.Init();
        // After leaving a guild, the second argument is an empty string.
        GameAPI.Instance.System_Corps_Query(ENUM.SearchType.SELF.ToString(), string.Empty, OnSystem_Corps_Query);
    }

    public void JoinSuccess()
    {
        noJoinView_obj.Init();
        GameAPI.Instance.System_Corps_Query(ENUM.SearchType.SELF.ToString(), ENUM.SearchType.SELF.ToString(), OnSystem_Corps_Query);
    }

    public void UpdateIcon(string iconID)
    {
        guildIconID = iconID;
        joinedView_obj.UpdateIcon(guildIconID);
    }

    public void SetPageType(int type_id)
    {
        pageType = type_id;
    }

    private void SelectIcon()
    {
        noJoinView_obj.GetComponent<Guild_NotJoinView>().SelectIcon();
    }

    public void ChangeGuildName(string newName)
    {
        newGuildName = newName;
        joinedView_obj.UpdateName(newGuildName);
    }

    private void UpdateGuildSetting()
    {
        joinedView_obj.UpdateSetting(newGuildType, newLimitLevel);
    }

    private void OnSystem_Corps_Query(bool isSuccess, int errorCode, object userData)
    {
        // Any failed self query is treated as not joined, whatever the errorCode.
        isJoined = isSuccess;

        joinedView_obj.gameObject.SetActive(isJoined);
        noJoinView_obj.gameObject.SetActive(!isJoined);

        if (isJoined)
        {
            // Setting the indicator as last sibling makes it draw above that view's other UI
            // children.
            loading_obj.transform.SetParent(joinedView_obj.transform);
            loading_obj.transform.SetAsLastSibling();

            GameAPI.Instance.System_Corps_Query_Member(OnSystem_Corps_Query_Member);
        }
        else
        {
            loading_obj.transform.SetParent(noJoinView_obj.transform);
            loading_obj.transform.SetAsLastSibling();

            // The not-joined view then shows the full guild list.
            GameAPI.Instance.System_Corps_Query(ENUM.SearchType.ALL.ToString(), ENUM.SearchType.ALL.ToString(), OnSystemCorpsQueryALL);
        }
    }

    //加入失敗(未加入)
    private void OnSystemCorpsQueryALL(bool isSuccess, int errorCode, object userData)
    {
        // The view is filled whether or not the list query succeeded.
        noJoinView_obj.SetNotJoinViewInfo();
        AssetBundleManager.Instance.Preload(delegate ()
        {
            loading_obj.SetActive(false);
            base.In();
        });
    }

    //取得已加入公會之會員資料
    private void OnSystem_Corps_Query_Member(bool isSuccess, int errorCode, object userData)
    {
        // pageType is overwritten here: 5 when members load, 1 on failure. This decides which help
        // text opens next.
        if (isSuccess)
        {
            pageType = 5;
            joinedView_obj.SetJoinedViewInfo();
            AssetBundleManager.Instance.Preload(delegate ()
            {
                loading_obj.SetActive(false);
                base.In();
            });
        }
        else
        {
            pageType = 1;
            noJoinView_obj.SetNotJoinViewInfo();
            AssetBundleManager.Instance.Preload(delegate ()
            {
                loading_obj.SetActive(false);
                base.In();
            });
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == help_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            string desc_id = string.Empty;
            // A pageType outside 1 to 7, such as the initial 0, leaves desc_id empty.
            if (pageType == 1)
                desc_id = "024000031";
            else if (pageType == 2)
                desc_id = "024000032";
            else if(pageType == 3)
                desc_id = "024000033";
            else if (pageType == 4)
                desc_id = "024000034";
            else if (pageType == 5)
                desc_id = "024000045";
            else if(pageType == 6)
                desc_id = "024000046";
            else if(pageType == 7)
                desc_id = "024000047";

            // The pop-up's text is set before it is shown.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, desc_id);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }

    }

}
