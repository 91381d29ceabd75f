/*
 * Server-choice popup: on each In it refills a pooled list of server slots, one per key in
 * GameAPI's server list data, shows the first last-login server key in a separate slot and sets
 * localized status labels, then opens the base panel. On Out the pooled slots go back to the pool,
 * and the close button plays a sound and closes this popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using APIClass;
using ElneRo;

public class Popup_ChoiceServer : GamePanel
{
	#region UI member

	public GameObject closeBtn;

    public Text titleText;
    public Text lastLoginText;
    public Text recommandText;

	public GameObject lastServer;

	public GameObject server_obj;

    public Text serverStatusText_0;
    public Text serverStatusText_1;
    public Text serverStatusText_2;

	/// <summary>
	/// Pool key shared by every spawn and despawn on m_ServerObjList; both sides must use the same
	/// key for the slots to be returned correctly.
	/// </summary>
	private readonly string SERVER_ONE_SLOT_OBJ_TAG = "SERVER_ONE_SLOT_OBJ_TAG";

	List<GameObject> m_ServerObjList = new List<GameObject>();

	#endregion




    #region Monobehaviour functions

    void Start()
	{
		RegisterBtnEvent();
		SetUILocalizationLabel();
	}

	#endregion




	#region Private functions
	
	void RegisterBtnEvent()
	{
		EventListener.Get(closeBtn).onClick += onClickFunc;
	}

	void SetUILocalizationLabel()
	{
		titleText.text = Localization.GetString("017000014");
		lastLoginText.text = Localization.GetString("017000015");
		recommandText.text = Localization.GetString("017000016");
	}

    public override void In()
	{
		PopulateRecommandServerListAndSetInfo();
		SetLastLoginServerInfo();
		SetStatusText();

		base.In();
	}

	protected override void OnOut()
	{
		// Returns the slots spawned in the last In, so closed popups do not keep them.
		PoolManager.Instance.DespawnList(SERVER_ONE_SLOT_OBJ_TAG, m_ServerObjList);
    }

    void SetStatusText()
    {
        string key = "017000006";
        serverStatusText_0.text = Localization.GetString(key);

		key = "017000007";
        serverStatusText_1.text = Localization.GetString(key);

		key = "017000008";
        serverStatusText_2.text = Localization.GetString(key);
    }

	void SetLastLoginServerInfo()
	{
		string serverName = string.Empty;
		// Only the first key of the last-login dictionary is used; if the dictionary is empty,
		// SetInfo receives an empty string.
		foreach (var d in MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_last_login.data_Dict.Keys)
		{
			serverName = d;
			break;
		}

		lastServer.GetComponent<ServerControl>().SetInfo(serverName);
	}

	void PopulateRecommandServerListAndSetInfo()
	{
		// Slots from an earlier opening are returned first, so repeated In calls do not pile up
		// duplicates.
		PoolManager.Instance.DespawnList(SERVER_ONE_SLOT_OBJ_TAG, m_ServerObjList);

        foreach (var d in MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data.data_Dict.Keys)
		{
			var go = PoolManager.Instance.SpawnInList(SERVER_ONE_SLOT_OBJ_TAG, server_obj, m_ServerObjList);
			ServerControl tempServerControl = go.GetComponent<ServerControl>();
			tempServerControl.SetInfo(d);
			go.SetActive(true);
		}
	}

	void onClickFunc(GameObject btn)
	{
		if(btn == closeBtn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceServer);
		}
	}

	#endregion
}
