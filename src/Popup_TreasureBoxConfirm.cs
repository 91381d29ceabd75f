/*
 * Holds the box key, sprite name and calling slot from SetInfo, which must run before In. In then
 * builds the whole view from master data. Rewards() reads the drop table and is used twice: once
 * to fill the list and again to fill the obtain popup after a claim. The kind of box is never
 * passed in; BoxType works it out from which slot reference is set.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A treasure box of the stage map: StarBox_OneSlot and AreaBox_OneSlot open it with { box key, area type,
/// the box sprite's name, the AreaBox_OneSlot or null, the StarBox_OneSlot or null }. Shows the box and the
/// rewards of its drop table (stage_drop_data, by the star_box_data or area_box_data drop_id), with what it
/// needs (the area's stars against star_cost, or the area box's condition). The confirm button is there only
/// while the box can be opened: it claims the box (Player_Accept_Stage_Treasure), refreshes the slot and
/// shows what came in the obtain popup.
/// </summary>
public class Popup_TreasureBoxConfirm : GamePanel
{
    public Image box_Image;
    public Text condition_Text;
    public GameObject item_Obj;
    public GameObject confirm_Obj;
    public GameObject close_Obj;

    /// <summary>
    /// Pool tag under which the reward slots cloned from item_Obj are spawned and returned.
    /// </summary>
    private const string ITEM_OBJ_TAG = "TREASURE_BOX_ITEM_OBJ_TAG";
    /// <summary>
    /// Slots spawned by the last In, returned to the pool at the start of the next one.
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();
    private string m_BoxKey;
    private string m_SpriteName;
    private AreaBox_OneSlot m_AreaBox;
    private StarBox_OneSlot m_StarBox;

    private void Awake()
    {
        // item_Obj is only the template; each clone is switched on in In.
        item_Obj.SetActive(false);
        EventListener.Get(confirm_Obj).onClick = OnClickFunction;
        EventListener.Get(close_Obj).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] data)
    {
        // data[1] is not read; the kind of box comes from data[3] and data[4] through BoxType.
        m_BoxKey = Utility.LoadString(data[0], string.Empty);
        m_SpriteName = Utility.LoadString(data[2], string.Empty);
        // The as casts leave a field null when its entry is null or of another type.
        m_AreaBox = data[3] as AreaBox_OneSlot;
        m_StarBox = data[4] as StarBox_OneSlot;
    }

    public override void In()
    {
        base.In();
        APIClass.Master_Data masterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data();
        box_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(m_SpriteName);
        // An opened box shows its fixed text first, whatever its kind, ahead of either condition.
        ENUM.BoxOpenType openType = MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(m_BoxKey);
        if (openType == ENUM.BoxOpenType.Opened)
        {
            condition_Text.text = Localization.GetString("010000059");
        }
        else if (m_AreaBox != null)
        {
            // The area box's conditions value is a localization key, not display text.
            condition_Text.text = Localization.GetString(masterData.area_box_data.GetData(m_BoxKey).conditions);
        }
        else
        {
            APIClass.Master_Data.Star_Box_Data starBox = masterData.star_box_data.GetData(m_BoxKey);
            // For example, 7 stars earned in the area against a star_cost of 9 reads "7/9".
            condition_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetAreaStarCount(starBox.area_id) + "/" + starBox.star_cost;
        }
        // Any state but CanOpen hides the button, so Opened and still-locked boxes cannot be
        // claimed.
        confirm_Obj.SetActive(openType == ENUM.BoxOpenType.CanOpen);
        Utility.GetComponent<Text>(confirm_Obj, "Text").text = Localization.GetString("016000005");

        // Returning the old slots first keeps a reopened popup from stacking a second reward list.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        foreach (CLASS.ItemInfo info in Rewards())
        {
            GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, item_Obj, m_ItemObjList);
            item.SetActive(true);
            item.GetComponent<Item_OneSlot2>().SetInfo(info.id, info.count, info.type);
        }
    }

    private ENUM.TreasureBoxType BoxType
    {
        // A null m_AreaBox means Star, so a popup opened with both slots null reads star_box_data.
        get { return m_AreaBox != null ? ENUM.TreasureBoxType.Area : ENUM.TreasureBoxType.Star; }
    }

    private CLASS.ItemInfo[] Rewards()
    {
        APIClass.Master_Data masterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data();
        // A key missing from either table, or a drop_id missing from stage_drop_data, is not
        // guarded here.
        string dropId = BoxType == ENUM.TreasureBoxType.Area ? masterData.area_box_data.GetData(m_BoxKey).drop_id : masterData.star_box_data.GetData(m_BoxKey).drop_id;
        APIClass.Master_Data.Drop_List[] dropList = masterData.stage_drop_data.GetData(dropId).drop_list;
        CLASS.ItemInfo[] rewards = new CLASS.ItemInfo[dropList.Length];
        for (int i = 0; i < dropList.Length; i++)
        {
            // The drop entry's type goes through int into ItemOneSlotType. The constructor takes
            // id, type, count, while Item_OneSlot2.SetInfo takes id, count, type.
            rewards[i] = new CLASS.ItemInfo(dropList[i].item_id, (ENUM.ItemOneSlotType)(int)dropList[i].type, dropList[i].count);
        }
        return rewards;
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == close_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
        }
        else if (obj == confirm_Obj)
        {
            // The callback refreshes whichever slot opened the popup before closing it. The obtain
            // popup then gets the rewards rebuilt from the master drop table.
            MonoBehaviourSingleton<GameManager>.Instance.Player_Accept_Stage_Treasure(m_BoxKey, BoxType, delegate
            {
                if (m_AreaBox != null)
                {
                    m_AreaBox.RefreshAreaBoxUI();
                }
                if (m_StarBox != null)
                {
                    m_StarBox.RefreshStarBoxUI();
                }
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
                MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(Rewards(), false);
            });
        }
    }
}
