using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// The big banner the lobby shows on its first entry of the day (GameLobby_Main.CheckNextPopupState,
/// CHECK_BIG_BANNER). Closing it lets the lobby go on to its next popup (sign-in, IAP), as the
/// sign-in and IAP panels do when they close.
/// </summary>
public class Popup_BigBanner : GamePanel
{
    public Image banner_Image;
    public GameObject close_btn;

    void Start()
    {
        EventListener.Get(close_btn).onClick = OnClick;
    }

    protected override void OnOut()
    {
        PanelManager.Instance.GetPanelScript<GameLobby_Main>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Main).CheckNextPopupState();
    }

    void OnClick(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_clo");
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.BigBanner);
    }
}
