/*
 * Shows a message for a set time and then closes itself: SetInfo takes the text and a duration in
 * seconds, and OnIn starts a timer that closes the popup when it ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using ElneRo;

public class Popup_ToastMessage : GamePanel
{
    public Text message_Text;

    private float m_duration;

    public override void SetInfo(params object[] data)
    {
        // Stopping earlier coroutines keeps an old timer from closing a toast whose content was
        // just replaced.
        StopAllCoroutines();

        string message = Utility.LoadString(data[0]);
        m_duration = Utility.LoadFloat(data[1]);

        message_Text.text = message;
    }

    protected override void OnIn()
    {
        StartCoroutine(Showing());
    }

    private IEnumerator Showing()
    {
        yield return new WaitForSeconds(m_duration);

        Close();
    }

    private void Close()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ToastMessage);
    }
}
