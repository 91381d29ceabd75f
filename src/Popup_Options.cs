using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby's system menu (系統選單): the settings the game reads from its prefs. Music and sound
/// effects (the title applies "BGM"/"Effect" on start), battery saving ("BatterySaving", the frame
/// rate GameManager.SetFPS sets) and notifications ("Notification", which System_Set_Setting sends
/// the server with the language). Each toggle is kept in the prefs at once; close shuts it.
/// </summary>
public class Popup_Options : GamePanel
{
    public Toggle bgm_Toggle;
    public Toggle effect_Toggle;
    public Toggle batterySaving_Toggle;
    public Toggle notification_Toggle;
    public GameObject close_Obj;

    private void Awake()
    {
        bgm_Toggle.isOn = ObscuredPrefs.GetBool("BGM", true);
        effect_Toggle.isOn = ObscuredPrefs.GetBool("Effect", true);
        batterySaving_Toggle.isOn = MonoBehaviourSingleton<GameManager>.Instance.IsBatterySaving;
        notification_Toggle.isOn = MonoBehaviourSingleton<GameManager>.Instance.IsNotificationOn;
        bgm_Toggle.onValueChanged.AddListener(OnBGM);
        effect_Toggle.onValueChanged.AddListener(OnEffect);
        batterySaving_Toggle.onValueChanged.AddListener(OnBatterySaving);
        notification_Toggle.onValueChanged.AddListener(OnNotification);
        EventListener.Get(close_Obj).onClick = OnClickFunction;
    }

    private void OnBGM(bool isOn)
    {
        ObscuredPrefs.SetBool("BGM", isOn);
        MonoBehaviourSingleton<AudioManager>.Instance.EnableBGM(isOn);
    }

    private void OnEffect(bool isOn)
    {
        ObscuredPrefs.SetBool("Effect", isOn);
        MonoBehaviourSingleton<AudioManager>.Instance.EnableEffect(isOn);
    }

    private void OnBatterySaving(bool isOn)
    {
        ObscuredPrefs.SetBool("BatterySaving", isOn);
        MonoBehaviourSingleton<GameManager>.Instance.SetFPS();
    }

    private void OnNotification(bool isOn)
    {
        ObscuredPrefs.SetBool("Notification", isOn);
        MonoBehaviourSingleton<GameAPI>.Instance.System_Set_Setting((isSuccess, errorCode, userData) =>
        {
            if (!isSuccess)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }
        });
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == close_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Options);
        }
    }
}
