/*
 * Shows the support friends for one stage. SetInfo stores the stage id, and each In asks the
 * server for the helpers. The callback then fills a pooled list with one card per friend, each
 * given its friend key and the stage id.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;

/// <summary>
/// Pick a support friend for the stage: asks the server for the helpers (Player_Stage_Support) and
/// shows one SelectedFriend_OneSlot per friend; tapping a card enters the stage with it.
/// </summary>
public class Popup_SelectedFriendSupport : GamePanel
{
    public GameObject friend_Obj;
    public GameObject close_Obj;

    private const string FRIEND_OBJ_TAG = "SELECTED_FRIEND_OBJ_TAG";
    private List<GameObject> m_FriendObjList = new List<GameObject>();
    private string m_StageId;

    private void Awake()
    {
        // The template stays hidden; only its pooled copies are shown.
        friend_Obj.SetActive(false);
        EventListener.Get(close_Obj).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] data)
    {
        m_StageId = Utility.LoadString(data[0], string.Empty);
    }

    public override void In()
    {
        base.In();
        // The helpers are requested again on every opening rather than reused from an earlier
        // call.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage_Support(OnPlayer_Stage_Support, true, null);
    }

    private void OnPlayer_Stage_Support(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            // On failure nothing changes, and the rows from the last opening stay.
            return;
        }
        // Old rows are despawned only after a successful reply, so a reopened panel rebuilds the
        // list instead of adding to it.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);
        var supportData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Support().support_data;
        foreach (string key in supportData.data_Dict.Keys)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friend_Obj, m_FriendObjList);
            obj.name = "Friend_" + key;
            obj.SetActive(true);
            obj.GetComponent<SelectedFriend_OneSlot>().SetInfo(key, m_StageId);
        }
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == close_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SelectedFriendSupport);
        }
    }
}
