using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The news (公告): the title's and the lobby's news buttons and the lobby banner that moves to the
/// marquee (move 5) open it without info. It asks the server for the notices (System_Get_Marquee)
/// and shows one row per system notice, its text as the lobby marquee shows it; close shuts it.
/// </summary>
public class Popup_News : GamePanel
{
    public GameObject news_Obj;
    public GameObject close_Obj;

    private const string NEWS_OBJ_TAG = "NEWS_OBJ_TAG";
    private List<GameObject> m_NewsObjList = new List<GameObject>();

    private void Awake()
    {
        news_Obj.SetActive(false);
        EventListener.Get(close_Obj).onClick = OnClickFunction;
    }

    public override void In()
    {
        base.In();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(NEWS_OBJ_TAG, m_NewsObjList);
        MonoBehaviourSingleton<GameAPI>.Instance.System_Get_Marquee(OnSystem_Get_Marquee, true, null);
    }

    private void OnSystem_Get_Marquee(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            return;
        }
        var systemMarquee = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Marquee().system_marquee;
        foreach (string key in systemMarquee.data_Dict.Keys)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(NEWS_OBJ_TAG, news_Obj, m_NewsObjList);
            obj.name = "News_" + key;
            obj.SetActive(true);
            Utility.GetComponent<Text>(obj, "News_Text").text = Localization.GetString(systemMarquee.GetData(key).str_id);
        }
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == close_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.News);
        }
    }
}
