/*
 * Drives a pop-up menu of actions on one guild row, either a current member or a pending
 * applicant. A caller first calls SetInfo to load that player's data and decide which buttons
 * show, then SetPosition to place the menu beside the row and animate it open. Every button feeds
 * one click handler. Position changes and kicks go through a confirmation dialog, while accept and
 * reject go straight to the server. Server callbacks show a message and update joinedView by the
 * stored list index.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Guild_Option : MonoBehaviour
{
    public Guild_JoinedView joinedView;

    public GameObject playerInfo_btn;
    public GameObject changeLeader_btn;
    public GameObject changeViceLeader_btn;
    public GameObject changeElite_btn;
    public GameObject changeMember_btn;
    public GameObject kick_btn;
    public GameObject add_btn;
    public GameObject cancel_btn;
    public GameObject mask_btn;

    /// <summary>
    /// Filled only when SetInfo is given a member; the change and kick handlers read its nickname,
    /// and those buttons are shown only for members.
    /// </summary>
    APIClass.System_Corps_Query_Member.Corps_Member_Data member_Data;
    APIClass.System_Corps_Application_Query.WaitingList_Data waitingList_Data;
    /// <summary>
    /// Rank number where 1 is highest, matching positionName index plus one. It is refreshed only
    /// for members, so applicants keep the previous value, which is harmless because SetButtons
    /// hides every rank button for them.
    /// </summary>
    public int myPosition = 4;   //目前玩家的位置

    bool isMember = false;
    string playerUID = string.Empty;
    int playerID;
    /// <summary>
    /// Row index inside joinedView, used by the callbacks to update or remove that row.
    /// </summary>
    int listIndex;
    /// <summary>
    /// Set by the click handler before the confirmation dialog opens, then read by ChangePosition
    /// when the dialog calls it.
    /// </summary>
    int newPosition;
    string[] positionName = { "024000101", "024000092", "024000093", "024000094" };

    void Start()
    {
        // All nine buttons share one handler, which tells them apart by comparing the clicked
        // object against each field.
        EventListener.Get(mask_btn).onClick = OnClickFunction;
        EventListener.Get(playerInfo_btn).onClick = OnClickFunction;
        EventListener.Get(changeLeader_btn).onClick = OnClickFunction;
        EventListener.Get(changeViceLeader_btn).onClick = OnClickFunction;
        EventListener.Get(changeElite_btn).onClick = OnClickFunction;
        EventListener.Get(changeMember_btn).onClick = OnClickFunction;
        EventListener.Get(kick_btn).onClick = OnClickFunction;
        EventListener.Get(add_btn).onClick = OnClickFunction;
        EventListener.Get(cancel_btn).onClick = OnClickFunction;
    }

    public void SetInfo(bool isJoined, string uid, int index)
    {
        ButtonsInit();
        isMember = isJoined;
        listIndex = index;
        playerUID = uid;

        // For applicants the id arrives as a string and int.Parse throws if it is not numeric.
        if (isMember)   //已加入
        {
            myPosition = GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(GameAPI.Instance.GetLogin().uid).position;
            member_Data = GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(uid);
            playerID = member_Data.id;
            SetButtons(true, member_Data.position);
        }
        else
        {
            waitingList_Data = GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.GetData(uid);
            playerID = int.Parse(waitingList_Data.id);
            SetButtons(false);
        }
    }

    /// <summary>
    /// targetPos defaults to 0 for applicants, and every rank button also needs isJoined, so only
    /// add and cancel can appear.
    /// </summary>
    void SetButtons(bool isJoined, int targetPos = 0)
    {
        ButtonsInit();
        playerInfo_btn.SetActive(true);

        if (myPosition == 1)    //團長能看到所有人的
        {
            // Example for a leader viewing an elite (3): leader, vice, member and kick show. The
            // elite button is hidden because it would be the current rank.
            changeLeader_btn.SetActive(targetPos > 1 && isJoined);
            changeViceLeader_btn.SetActive(targetPos > 2 && isJoined);
            Utility.GetComponent<Text>(changeViceLeader_btn, "Btn_Text").text = GetMemberPosition(targetPos, 2);
            // For a target of 2 this label reads as a demotion; for a target of 4 it reads as a
            // promotion.
            changeElite_btn.SetActive(targetPos != 1 && targetPos != 3 && isJoined);
            Utility.GetComponent<Text>(changeElite_btn, "Btn_Text").text = GetMemberPosition(targetPos, 3);
            changeMember_btn.SetActive(targetPos != 1 && targetPos != 4 && isJoined);
            Utility.GetComponent<Text>(changeMember_btn, "Btn_Text").text = GetMemberPosition(targetPos, 4);
            kick_btn.SetActive(targetPos != 1 && isJoined);
        }
        else if (myPosition == 2)   //副團長能看到 菁英和成員
        {
            // The two conditions leave only targetPos 4 or higher, so a vice-leader can promote
            // members but cannot act on another vice-leader or the leader.
            changeElite_btn.SetActive(targetPos >= 3 && targetPos != 3 && isJoined);
            Utility.GetComponent<Text>(changeElite_btn, "Btn_Text").text = GetMemberPosition(targetPos, 3);
            changeMember_btn.SetActive(targetPos >= 3 && targetPos != 4 && isJoined);
            Utility.GetComponent<Text>(changeMember_btn, "Btn_Text").text = GetMemberPosition(targetPos, 4);
            kick_btn.SetActive(targetPos >= 3 && isJoined);
        }

        add_btn.SetActive(!isJoined);
        cancel_btn.SetActive(!isJoined);
    }

    /// <summary>
    /// Lower numbers rank higher, so a current pos above the target rank uses the promotion format.
    /// For example, pos 4 and targetPos 3 gives that format with positionName[2]. Equal ranks give
    /// an empty label.
    /// </summary>
    string GetMemberPosition(int pos, int targetPos)
    {
        if (pos > targetPos)
            return string.Format(ElneRo.Localization.GetString("024000078"), ElneRo.Localization.GetString(positionName[targetPos - 1]));  //升為
        else if (pos < targetPos)
            return string.Format(ElneRo.Localization.GetString("024000079"), ElneRo.Localization.GetString(positionName[targetPos - 1]));  //降為
        else
            return string.Empty;
    }

    /// <summary>
    /// Parenting to the row first lets the zero local y line the menu up vertically with that row.
    /// It is then moved under mask_btn, keeping its world position, and made the last sibling so it
    /// draws above the mask.
    /// </summary>
    public void SetPosition(Transform target)
    {
        transform.SetParent(target);
        transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
        transform.SetParent(mask_btn.transform);
        transform.SetAsLastSibling();
        // World y above zero anchors the frame by its top-left and shifts it 67 up. Otherwise it
        // is anchored bottom-left and shifted 67 down.
        if (transform.position.y > 0)
        {
            Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").pivot = new Vector2(0, 1);
            Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").localPosition = new Vector3(
                Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").localPosition.x, 67, 0);
        }
        else
        {
            Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").pivot = new Vector2(0, 0);
            Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").localPosition = new Vector3(
                Utility.GetComponent<RectTransform>(gameObject, "Frame_Image").localPosition.x, -67, 0);
        }
        ShowOption();
    }

    /// <summary>
    /// Scale and alpha tweens run together for 0.5s. The mask is switched on at once, so a click
    /// outside the menu reaches the mask button and closes it.
    /// </summary>
    void ShowOption()
    {
        var sequence = DOTween.Sequence();
        int alpha = 0;

        sequence.Append(GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack)).Join(
            DOTween.To(() => alpha, x => alpha = x, 1, 0.5f).SetEase(Ease.Linear).OnUpdate(() =>
            {
                Utility.SetAlpha(transform, alpha);
            }));

        mask_btn.SetActive(true);
    }

    /// <summary>
    /// Mirrors ShowOption, shrinking to zero with InBack and fading to 0, and turns the mask off
    /// straight away rather than after the tween.
    /// </summary>
    void CloseOption()
    {
        var sequence = DOTween.Sequence();
        int alpha = 1;

        sequence.Append(GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.InBack)).Join(
            DOTween.To(() => alpha, x => alpha = x, 0, 0.5f).SetEase(Ease.Linear).OnUpdate(() =>
            {
                Utility.SetAlpha(transform, alpha);
            }));

        mask_btn.SetActive(false);
    }


    void KickMember()
    {
        GameAPI.Instance.System_Corps_Kick_Member(playerID, OnSystem_Corps_Kick_Member, true);
    }

    void ChangePosition()
    {
        // newPosition is sent both as the request value and as userData, so the callback gets back
        // the rank it asked for.
        GameAPI.Instance.System_Corps_Edit_Position(playerID.ToString(), newPosition, OnSystem_Corps_Edit_Position, false, newPosition);
    }

    void OnSystem_Corps_Edit_Position(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("024000114"), MessageType.Confirm);  //修改成功
            // Keeps the cached member record in line with the server, so reopening this menu
            // without a new SetInfo builds buttons from the new rank.
            member_Data.position = Utility.LoadInt(userData);
            joinedView.UpdatePosition(listIndex, Utility.LoadInt(userData));
        }
        else
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString(errorCode.ToString()), MessageType.Confirm);  //修改失敗
    }

    void OnSystem_Corps_Kick_Member(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("024000116"), MessageType.Confirm);  //修改成功
            // The row is removed before the guild head count is refreshed.
            joinedView.RemoveMember(listIndex);
            joinedView.UpdateGuildPersons();
        }
        else
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString(errorCode.ToString()), MessageType.Confirm); //修改失敗
    }

    void OnSystem_Corps_Approved(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Only the waiting-list row is removed here; no member list is refreshed by this
            // callback.
            joinedView.RemoveWaitingPlayer(listIndex);
            CloseOption();
        }
        else
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString(errorCode.ToString()), MessageType.Confirm); //修改失敗
    }

    /// <summary>
    /// Called at the start of both SetInfo and SetButtons, so no button from a previously shown
    /// player stays visible.
    /// </summary>
    void ButtonsInit()
    {
        //保证默认的按钮状态
        playerInfo_btn.SetActive(true);
        changeLeader_btn.SetActive(false);
        changeViceLeader_btn.SetActive(false);
        changeElite_btn.SetActive(false);
        changeMember_btn.SetActive(false);
        kick_btn.SetActive(false);
        add_btn.SetActive(false);
        cancel_btn.SetActive(false);
    }


    void OnClickFunction(GameObject btn)
    {
        if (btn == mask_btn)
        {
            CloseOption();
        }
        else if (btn == playerInfo_btn)//玩家信息
        {
            CloseOption();
            // Uses the uid from SetInfo, so it works for applicants as well as members.
            GameManager.Instance.ShowPlayerInfoPanel(playerUID);
        }
        else if (btn == changeLeader_btn)//更变为团长
        {
            CloseOption();
            // Every rank button first closes the menu, stores the target rank, then opens a
            // confirmation dialog with ChangePosition as its callback. Nothing is sent until that
            // dialog calls it.
            newPosition = 1;
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
                ElneRo.Localization.GetString("024000117", DataManager.Instance.GetNickName(member_Data.nickname), ElneRo.Localization.GetString(positionName[0])), 
                ChangePosition, null);  //更变职位//您确定要将公会成员的{0}更变职位为{1}?
        }
        else if (btn == changeViceLeader_btn)//更变为副团长
        {
            CloseOption();
            newPosition = 2;
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
                ElneRo.Localization.GetString("024000117", DataManager.Instance.GetNickName(member_Data.nickname), ElneRo.Localization.GetString(positionName[1])),
                ChangePosition, null);  //您确定要将公会成员的{0}更变职位为{1}?
        }
        else if (btn == changeElite_btn)//更变为菁英
        {
            CloseOption();
            newPosition = 3;
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
                ElneRo.Localization.GetString("024000117", DataManager.Instance.GetNickName(member_Data.nickname), ElneRo.Localization.GetString(positionName[2])),
                ChangePosition, null);  //您确定要将公会成员的{0}更变职位为{1}?
        }
        else if (btn == changeMember_btn)//更变为成员
        {
            CloseOption();
            newPosition = 4;
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
                ElneRo.Localization.GetString("024000117", DataManager.Instance.GetNickName(member_Data.nickname), ElneRo.Localization.GetString(positionName[3])),
                ChangePosition, null);  //您确定要将公会成员的{0}更变职位为{1}?
        }
        else if (btn == kick_btn)//移除会员
        {
            CloseOption();
            // Same confirmation pattern as the rank buttons, with KickMember as the callback, so
            // the kick request goes out only through the dialog.
            PanelManager.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"),
                ElneRo.Localization.GetString("024000115", DataManager.Instance.GetNickName(member_Data.nickname)),
                KickMember, null);  //您确定要将成员{0}踢出公会?
        }
        else if (btn == add_btn)//通过
        {
            CloseOption();
            // Type 1 is sent for accept, 2 for reject. There is no confirmation step; the result
            // arrives in OnSystem_Corps_Approved.
            GameAPI.Instance.System_Corps_Approved(playerID, 1, OnSystem_Corps_Approved, true);
        }
        else if (btn == cancel_btn)//拒绝
        {
            CloseOption();
            GameAPI.Instance.System_Corps_Approved(playerID, 2, OnSystem_Corps_Approved, true);
        }
    }
}
