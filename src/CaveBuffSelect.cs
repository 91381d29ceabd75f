using System.Collections.Generic;
using ElneRo;
using UnityEngine;

/// <summary>
/// The buffs a won cave floor gave (Cave_Fight_End's get_buff_list), opened by Cave_Main.In: one
/// row per buff (CaveBuffList.SetBuff). Confirm takes them: the list is emptied, so entering the
/// cave again does not show it once more.
/// </summary>
public class CaveBuffSelect : GamePanel
{
    public GameObject buff_Obj;
    public GameObject confirm_Btn;

    private const string BUFF_TAG = "CAVE_BUFF_SELECT_TAG";
    private List<GameObject> m_BuffList = new List<GameObject>();

    private void Awake()
    {
        buff_Obj.SetActive(false);
        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        PoolManager.Instance.DespawnList(BUFF_TAG, m_BuffList);
        foreach (var buff in GameAPI.Instance.GetCave_Fight_End().get_buff_list)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(BUFF_TAG, buff_Obj, m_BuffList);
            CaveBuffList.SetBuff(obj, buff.Key, buff.Value);
        }
        base.In();
    }

    private void OnClickFunction(GameObject obj)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        GameAPI.Instance.GetCave_Fight_End().get_buff_list.Clear();
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveBuffSelect);
    }
}
