/*
 * Shows a title, a message and up to three buttons whose actions and labels come from a preset
 * MessageType or from a caller's action array. SetInfo hides the texts, shrinks the title bar and
 * picks a preset; SetType builds the actions and labels; SetButtonInfo decides which buttons
 * appear, where and with which sprite; OnIn plays the opening tween. Clicks are ignored until that
 * tween ends, and each click closes the popup before running its action.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using ElneRo;

public class Popup_CommonMessage : GamePanel
{
    public Text title_Text;
    public TextPic message_Text;
    public RectTransform title_Rect;
    public Image title_Image;
    public GameObject left_Button;
    public GameObject middle_Button;
    public GameObject right_Button;

    /// <summary>
    /// Horizontal offsets of the side buttons from center: 215 when only two buttons show, 300 when
    /// the middle one sits between them.
    /// </summary>
    private const float TWO_BUTTONS = 215;
    private const float THREE_BUTTONS = 300;

    private const string SHORT = "1";
    private const string AVERAGE = "2";

    /// <summary>
    /// Number of actions last passed to SetButtonInfo; it decides the button layout.
    /// </summary>
    private int m_Length;
    /// <summary>
    /// Gate for OnClicked: false from SetInfo until the OnIn tween finishes, so buttons cannot fire
    /// while the popup is still opening.
    /// </summary>
    private bool m_CanClick;

    private UnityAction m_LeftAction;
    private UnityAction m_MiddleAction;
    private UnityAction m_RightAction;

    private void Start()
    {
        EventListener.Get(left_Button).onClick = OnClicked;
        EventListener.Get(middle_Button).onClick = OnClicked;
        EventListener.Get(right_Button).onClick = OnClicked;
    }

    /// <summary>
    /// data[0] is the title and data[1] the message. A third entry that is a MessageType picks a
    /// preset; any other type makes the rest a Custom payload; with only two entries the popup gets
    /// a single Confirm button.
    /// </summary>
    public override void SetInfo(params object[] data)
    {
        // Fail safe.
        if (data == null || data.Length < 2)
        {
            Debug.LogError("CommonMessage params data cannot be null or less than 2 objects");
            return;
        }

        m_CanClick = false;

        // Set title and message text.
        title_Text.text = Utility.LoadString(data[0]);
        message_Text.text = Utility.LoadString(data[1]);

        // Set title background size to minimum size.
        title_Rect.sizeDelta = new Vector2(150, 129);

        // Set alpha of title and message.
        Utility.SetAlpha(title_Text.transform, 0);
        Utility.SetAlpha(message_Text.transform, 0);

        // Set button actions and text.
        if (data.Length > 2)
        {
            if (data[2].GetType() == typeof(MessageType))
            {
                SetType((MessageType)data[2]);
            }
            else
            {
                // Everything from index 2 on is copied, e.g. (title, message, an array {a, b})
                // gives objs of length 1 holding that array.
                object[] objs = new object[data.Length - 2];
                // copy all data except the already set first two elements
                System.Array.Copy(data, 2, objs, 0, data.Length - 2);
                SetType(MessageType.Custom, objs);
            }
        }
        else // set as default button data
        {
            SetType(MessageType.Confirm);
        }
    }

    protected override void OnIn()
    {
        // Expand title background size and message alpha.
        float alpha = 0;

        // Title width grows from 150 to 745 over 0.25 s with an overshooting ease while the joined
        // tween fades both texts from 0 to 1 in the same time; the callback enabling clicks runs
        // after both.
        Sequence mySequence = DOTween.Sequence();

        mySequence.Append(title_Rect.DOSizeDelta(new Vector2(745, 129), 0.25f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f)
            .OnUpdate(() =>
            {
                Utility.SetAlpha(title_Text.transform, alpha);
                Utility.SetAlpha(message_Text.transform, alpha);
            }))
            .AppendCallback(() =>
            {
                m_CanClick = true;
            });
    }

    /// <summary>
    /// Each case passes one or two actions and labels only the buttons that will show: one action
    /// uses the middle button, two use left and right.
    /// </summary>
    private void SetType(MessageType type, object[] objs = null)
    {
        switch (type)
        {
            case MessageType.Confirm:
                // Confirm.
                UnityAction confirmAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                };
                SetButtonInfo(confirmAction);

                // If GetTrans_Data() is null or its trans_data is null, the label falls back to a
                // fixed literal instead of a localized string; Update and RestartGame do the same.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() == null ||
                    (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data().trans_data == null))
                {
                    SetButtonText(middle_Button, "確定");
                }
                else
                {
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }
                break;

            case MessageType.ExitGame:
                // Exit game.
                UnityAction exitgameAction = () =>
                {
                    // Left quits the application; right only closes the popup.
                    Application.Quit();
                };
                
                // Close Popup.
                UnityAction closeAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                };

                SetButtonInfo(exitgameAction, closeAction);
                // Exit.
                SetButtonText(left_Button, Localization.GetString("016000005"));
                // Cancel.
                SetButtonText(right_Button, Localization.GetString("016000006"));
                break;
            case MessageType.GotoBuyQuartz:
                // Go to shop.
                UnityAction gotoconfirmAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, 0);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0);
                    // After the shop panel opens, every popup is closed, not only this one.
                    MonoBehaviourSingleton<PanelManager>.Instance.CloseAllPopPanel();
                };

                // Close Popup.
                UnityAction gotocloseAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                };

                SetButtonInfo(gotoconfirmAction, gotocloseAction);
                // Go.
                SetButtonText(left_Button, Localization.GetString("016000008"));
                // Cancel.
                SetButtonText(right_Button, Localization.GetString("016000006"));
                break;
            case MessageType.GotoBuyGold:
                // Open buy gold popup.
                UnityAction goldgoAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
                };

                // Close Popup.
                UnityAction goldcloseAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                };

                SetButtonInfo(goldgoAction, goldcloseAction);
                // Go.
                SetButtonText(left_Button, Localization.GetString("016000008"));
                // Cancel.
                SetButtonText(right_Button, Localization.GetString("016000006"));
                break;
            case MessageType.ExitGameplay:
                // Exit gameplay.
                UnityAction exitAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                    // The scene load runs as a coroutine on this component. Cancel only resumes
                    // gameplay, since ExecuteAction already closes the popup.
                    StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
                };
                // Close Popup.
                UnityAction closeAction2 = () =>
                {
                    MonoBehaviourSingleton<GameplayManager>.Instance.Pause(false);
                };

                SetButtonInfo(exitAction, closeAction2);
                // Exit.
                SetButtonText(left_Button, Localization.GetString("016000069"));
                // Cancel.
                SetButtonText(right_Button, Localization.GetString("016000068"));
                break;

            case MessageType.Custom:
                // Custom handling.
                UnityAction[] actions = (UnityAction[])objs[0];
                SetButtonInfo(actions);

                // Text to reflect button action.
                // Exit.
                SetButtonText(left_Button, Localization.GetString("016000005")); 
                // Cancel.
                SetButtonText(right_Button, Localization.GetString("016000006"));
                break;
            case MessageType.Update:
                UnityAction updateAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                    // Device 0 opens apple_store_url; any other value opens google_store_url, both
                    // from the master version data.
                    string url = (MonoBehaviourSingleton<GameManager>.Instance.Device == 0) ? MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().apple_store_url : MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().google_store_url;
                    Application.OpenURL(url);
                };
                SetButtonInfo(updateAction);
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() == null ||
                    (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data().trans_data == null))
                {
                    SetButtonText(middle_Button, "確定");
                }
                else
                {
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }
                break;
            case MessageType.RestartGame:
                //強制重開
                UnityAction restartAction = () =>
                {
                    // A single middle button whose only action quits the application.
                    Application.Quit();
                };
                SetButtonInfo(restartAction);
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() == null ||
                    (MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data().trans_data == null))
                {
                    SetButtonText(middle_Button, "確定");
                }
                else
                {
                    SetButtonText(middle_Button, Localization.GetString("016000005"));
                }
                break;
            case MessageType.BackPanel:
                // Back UI
                UnityAction backAction = () =>
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    // Closes this popup, then returns to the previous panel.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
                };
                SetButtonInfo(backAction);
                SetButtonText(middle_Button, Localization.GetString("016000005"));
                break;
        }
    }

    private void SetButtonInfo(params UnityAction[] actions)
    {
        // Layout by action count: 1 shows only the middle button, 2 left and right, 3 all; 0 or
        // more than 3 show none. Actions map in order, e.g. three go to left, middle and right.
        m_Length = actions.Length;

        #region Show/Hide buttons and set button position.
        left_Button.SetActive(m_Length == 2 || m_Length == 3);
        middle_Button.SetActive(m_Length == 1 || m_Length == 3);
        right_Button.SetActive(m_Length == 2 || m_Length == 3);
        #endregion

        #region Set button action.
        m_LeftAction = m_Length >= 2 ? actions[0] : null;
        m_MiddleAction = (m_Length == 1 || m_Length == 3) ? (m_Length == 1 ? actions[0] : actions[1]) : null;
        m_RightAction = (m_Length == 2 || m_Length == 3) ? (m_Length == 2 ? actions[1] : actions[2]) : null;
        #endregion

        #region Set button state sprite and position.
        // Sprites are set only on active buttons: with two buttons left gets the green and right
        // the red name; the middle passes green for a lone button and blue when it sits among
        // three.
        SetButtonState(left_Button, m_Length == 2, CONST.COMMON_BUTTON_GREEN_TYPE_ONE);
        SetButtonState(middle_Button, m_Length == 1, CONST.COMMON_BUTTON_GREEN_TYPE_ONE, CONST.COMMON_BUTTON_BLUE_TYPE_ONE);
        SetButtonState(right_Button, m_Length == 2, CONST.COMMON_BUTTON_RED_TYPE_ONE);
        // Only the side buttons move, all at y -268; the middle keeps its own position.
        SetButtonPos(left_Button, m_Length == 2, -TWO_BUTTONS, -THREE_BUTTONS);
        SetButtonPos(right_Button, m_Length == 2, TWO_BUTTONS, THREE_BUTTONS);
        #endregion
    }

    private void SetButtonState(GameObject target, bool condition, string colorName_1, string colorName_2 = "")
    {
        if (target.activeSelf)
        {
            // A second name that fails Utility.StringCheck falls back to the first, so the
            // condition then makes no difference.
            colorName_2 = Utility.StringCheck(colorName_2) ? colorName_2 : colorName_1;
            string colorName = condition ? colorName_1 : colorName_2;
            target.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(colorName);
        }
    }

    private void SetButtonPos(GameObject target, bool condition, float twoButtons, float threeButtons)
    {
        target.GetComponent<RectTransform>().anchoredPosition = condition ? new Vector2(twoButtons, -268f) : new Vector2(threeButtons, -268f);
    }

    private void SetButtonText(GameObject target, string text)
    {
        Utility.GetComponent<Text>(target, "Text").text = text;
    }

    /// <summary>
    /// The popup closes before the action runs, so panels or popups an action opens appear after
    /// this one is gone.
    /// </summary>
    private void ExecuteAction(UnityAction action)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);

        if (action != null)
        {
            action();
            action = null;
        }
    }

    #region Event Listener.
    private void OnClicked(GameObject go)
    {
        // Clicks before the opening tween completes are dropped.
        if (m_CanClick == false) return;

        if (go == left_Button) ExecuteAction(m_LeftAction);
        else if (go == middle_Button) ExecuteAction(m_MiddleAction);
        else if (go == right_Button) ExecuteAction(m_RightAction);
    }
    #endregion
}
