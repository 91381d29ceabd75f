/*
 * Lists the cave's strong enemies and starts a fight with one of them. In builds one pooled row
 * per key of enemy_list: the stage row "cave_" + key gives its first enemy group, whose
 * battle_value and first enemy's head fill the row. Update rewrites each row's timer text every
 * frame. A fight click keeps the row's cave id in m_CaveId, which OnFightStart then reads when the
 * server answers.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cave's strong enemies (Cave_Current's enemy_list), opened by Cave_Main's enemy button: one
/// row per enemy with its power, fights left and the time left on its timer (scheduled under its
/// key by Cave_Current). Fight starts Cave_Special_Fight_Start for its cave id; the fight's stage is
/// "cave_" + that id and it ends as a cave fight (Cave_Fight_End, CaveFinish, back to the cave).
/// </summary>
public class CaveStrongEnemy : GamePanel
{
    public GameObject enemy_Obj;
    public GameObject close_Btn;

    private const string ENEMY_TAG = "CAVE_STRONG_ENEMY_TAG";
    private List<GameObject> m_EnemyList = new List<GameObject>();
    private string m_CaveId;

    private void Awake()
    {
        enemy_Obj.SetActive(false);
        EventListener.Get(close_Btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        // Each opening sets Cave_Main's seen flag.
        PanelManager.Instance.GetPanelScript<Cave_Main>(ENUM.GamePanelType.Cave).isAlreadySeeEnemy = true;
        PoolManager.Instance.DespawnList(ENEMY_TAG, m_EnemyList);
        var enemies = GameAPI.Instance.GetCave_Current().enemy_list;
        // Each key is a cave id and becomes the row's name, which Update and the fight button read
        // back.
        foreach (string key in enemies.data_Dict.Keys)
        {
            // Example: key "1001" reads stage "cave_1001" and the group named by its first
            // ene_group entry.
            var group = GameAPI.Instance.GetMaster_Data().enemy_group_data.GetData((string)GameAPI.Instance.GetMaster_Data().stage_data.GetData("cave_" + key).ene_group[0]);
            GameObject obj = PoolManager.Instance.SpawnInList(ENEMY_TAG, enemy_Obj, m_EnemyList);
            obj.name = key;
            AssetBundleManager.Instance.LoadCharacterHead((string)group.enemy_list[0].id, Utility.GetComponent<RawImage>(obj, "Head_RawImage"));
            Utility.GetComponent<Text>(obj, "Power_Text").text = group.battle_value.ToString();
            Utility.GetComponent<Text>(obj, "Count_Text").text = enemies.GetData(key).last_fight_count.ToString();
            // The fight button shares the close handler, which tells them apart by which object
            // was clicked.
            EventListener.Get(obj.transform.Find("Fight_Btn").gameObject).onClick = OnClickFunction;
            obj.SetActive(true);
        }
        // One call up front fills the timers before the first frame.
        Update();
        base.In();
    }

    private void Update()
    {
        foreach (GameObject obj in m_EnemyList)
        {
            Utility.GetComponent<Text>(obj, "Time_Text").text = GameManager.Instance.CheckTimeLeft(Utility.GetTimerInterval(obj.name)).displayString;
        }
    }

    private void OnClickFunction(GameObject obj)
    {
        if (obj == close_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveStrongEnemy);
            return;
        }
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        // The clicked button's parent is the row, so its name is the cave id.
        m_CaveId = obj.transform.parent.name;
        GameAPI.Instance.Cave_Special_Fight_Start(int.Parse(m_CaveId), OnFightStart);
    }

    private void OnFightStart(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            // CaveFinish later reads this stage id and shows the strong enemy's loot when the id
            // is above 1000.
            DataManager.Instance.SetStageID("cave_" + m_CaveId);
            DataManager.Instance.SetLastEnteredStageInfo("cave_" + m_CaveId, ENUM.StageType.Cave);
            // After the fight the game returns to the cave panel.
            GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.Cave);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CaveStrongEnemy);
            GameManager.Instance.LoadScenes("Gameplay");
        }
        else
        {
            // The error code is used as a localization key.
            PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
        }
    }
}
