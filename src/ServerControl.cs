/*
 * Shows one server entry in the server-choice popup and lets the player pick it. SetInfo stores
 * the key, renames the GameObject to it and fetches that server's record from the GameAPI server
 * list. It then fills the status sprite, number, tag and name, and starts a looping bounce of the
 * status tab. A click plays a sound, sends the shown number and name to the Title panel's
 * UpdateServerInfo, and closes the ChoiceServer popup.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ServerControl : MonoBehaviour, ElneRo.IReset
{
    public Image statusImage;
    public Text  serverNumText;
    public Text  serverNameText;
    public Image tagImage;
    public Text  tagText;
    public GameObject serverStatusTabObj;

    String serverKey;
    APIClass.Server_List.Server_List_Data serverListData;
    /// <summary>
    /// Resting local position of the status tab. The bounce loop and Reset both put the tab back
    /// here.
    /// </summary>
    Vector3 defaultPos = new Vector3(3.5f, 26.5f, 0);
    #region -- Animation

    Sequence sequence;

    #endregion

	#region MonoBehaviour
    
    void Awake()
    {
        EventListener.Get(this.gameObject).onClick = (_) =>
        {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02"); 
            // Passes the displayed texts, so the name is already localized and the number equals
            // the key given to SetInfo.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Title_Main>(ENUM.GamePanelType.Title, ENUM.PanelType.Main).UpdateServerInfo(serverNumText.text, serverNameText.text);
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceServer); 
        };
    }

    #endregion

    #region 

    /// <summary>
    /// Clears both sprites, returns the tab to defaultPos and kills whichever bounce sequence is
    /// currently stored in the field.
    /// </summary>
    public void Reset()
    {
        statusImage.sprite = null;
        tagImage.sprite    = null;
        serverStatusTabObj.transform.localPosition = defaultPos;
        sequence.Kill();
    }

    #endregion
    
    /// <summary>
    /// 設置伺服器資訊
    /// </summary> 
    public void SetInfo(String _serverKey)
    {
        serverKey = _serverKey;
        name      = serverKey;

        serverListData = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data.GetData(serverKey);

        SetServerObj();
    }

    void SetServerObj()
    {
        SetStatusImage();
        serverNumText.text = serverKey;
        SetTagImageAndText();
        SetServerNameText(); 
        SetMoveAnimation();
    }
     
    void SetMoveAnimation()
    {
        if (serverStatusTabObj != null)
        {
            Vector3 moveUpValue = serverStatusTabObj.transform.localPosition;
            moveUpValue.y += 3;
            // Jumps 3 units up (power 30, one jump, 0.5 s), waits 2 s, then snaps back to
            // defaultPos and calls itself. Each 2.5 s cycle builds a new sequence and stores it in
            // the field. From the second cycle on, the target is defaultPos.y + 3 = 29.5.
            sequence = DOTween.Sequence()
                              .Append(serverStatusTabObj.transform.DOLocalJump(moveUpValue, 30, 1, 0.5f).SetEase(Ease.InOutCirc))
                              .AppendInterval(2)
                              .AppendCallback(() =>
                               {
                                   serverStatusTabObj.transform.localPosition = defaultPos;
                                   SetMoveAnimation();
                               });
        }
    }

    void SetTagImageAndText()
    {
        string statusDesc = serverListData.desc_text_status;
        // The status key also serves as the localization key for the tag text. Only the two keys
        // below get a coloured tag; any other value hides the tag image object.
        switch (statusDesc)
        {
            case "017000004":
                tagImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.GREEN_BG_SPRITE_NAME);
                tagText.text    = ElneRo.Localization.GetString(statusDesc);
                tagText.color   = ElneRo.Utility.HexToColor("#355113FF");
                break;
            case "017000005":
                tagImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.RED_BG_SPRITE_NAME);
                tagText.text    = ElneRo.Localization.GetString(statusDesc);
                tagText.color   = ElneRo.Utility.HexToColor("#511313FF");
                break;
           default:
                tagImage.gameObject.SetActive(false);
                break;
        } 

    }

    void SetServerNameText()
    {
        string servername = serverListData.server_name;
        serverNameText.text = ElneRo.Localization.GetString(servername);
    }

    void SetStatusImage()
    {
        statusImage.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.statusImageDic[serverListData.server_status]);
    }
}
