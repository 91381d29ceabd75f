/*
 * Shows one message, with data[0] used as a localization key, and closes itself when its close
 * button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_Information : GamePanel
{
    public Text text = null;
    public GameObject closeBtnObj = null;

    private void Awake()
    {
        EventListener.Get(closeBtnObj).onClick = (go) =>
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Information);
        };
    }

    public override void SetInfo(params object[] _data)
    {
        text.text = Localization.GetString(Utility.LoadString(_data[0]));
    }
}
