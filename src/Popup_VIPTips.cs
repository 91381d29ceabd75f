/*
 * Shows a tip popup whose confirm button opens the main purchase screen. Callers pass a title and,
 * optionally, a callback that runs after confirm, letting the calling popup close itself too.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;

public class Popup_VIPTips : GamePanel
{
	public GameObject closeBtn;
	public GameObject confirmBtn;
	public Text titleText;
	public Text UpText;
	public Text BotText;
	private UnityEngine.Events.UnityAction close_PopupPanel;



	void Awake ()
	{
		RegisterBtnEvent ();
		SetUILocalizationLabel ();
	}

	private void SetUILocalizationLabel ()
	{
		titleText.text = ElneRo.Localization.GetString ("018000004");
		UpText.text = ElneRo.Localization.GetString ("015000001");
		BotText.text = ElneRo.Localization.GetString ("015000002");
		confirmBtn.GetComponent <Text> ("Text").text = ElneRo.Localization.GetString ("016000011");
	}

	/// <summary>
	/// The title replaces the localized one from `Awake`. The callback is read only when a second
	/// element is present.
	/// </summary>
	public override void SetInfo (params object[] _data)
	{
		titleText.text = (string)_data [0];
		if (_data.Length > 1)
		{
			close_PopupPanel = (UnityEngine.Events.UnityAction)_data [1];
		}
	}

	private void RegisterBtnEvent ()
	{
		EventListener.Get (closeBtn).onClick = OnClickFunction;
		EventListener.Get (confirmBtn).onClick = OnClickFunction;
	}

	/// <summary>
	/// Closing does not run the callback; confirming opens the purchase panel with argument 1,
	/// closes this popup, then runs it.
	/// </summary>
	private void OnClickFunction (GameObject go)
	{
		if (go == closeBtn)
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.VIPTips);
		}
		else if (go == confirmBtn)
		{
			MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo (GamePanelType.IAP, PanelType.Main, 1);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel (GamePanelType.IAP);
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.VIPTips);
			if (close_PopupPanel != null)
			{
				close_PopupPanel ();
			}
		}
	}
}
