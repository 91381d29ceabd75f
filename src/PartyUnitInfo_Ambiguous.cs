/*
 * Shows one party unit's favorite level and exp, and lets the player spend the items listed for
 * that unit to raise them. SetInfo reads the unit, its item list and the exp thresholds from
 * GameAPI data. It derives a bracket with GetAmbiguousLevel, then fills the exp bar, base markers,
 * item buttons and story buttons. An item button click goes through OnClickFunction to
 * SetUnitAmbiguous, which adds exp, takes one item from the player's stock and calls
 * AmbiguousLevelUp, and that calls SetInfo again to redraw. The fields unit, item_list, exp_list
 * and m_id are set by SetInfo, so it must run before any item click is handled.
 */
using UnityEngine.UI;
using UnityEngine;
using ElneRo;

public class PartyUnitInfo_Ambiguous : MonoBehaviour
{
    public Text title_text;
    public Text ambiguousExp_text;
    public Image ambiguousBar_image;
    public GameObject statusOpen_obj;

    public GameObject base1_obj;
    public GameObject base2_obj;
    public GameObject base3_obj;
    public GameObject base4_obj;

    public GameObject about_btn;

    public GameObject[] items_btn;
    public GameObject[] storys_btn;

    /// <summary>
    /// Player-side record of the unit on show; favorite_lv and favorite_exp are changed in place by
    /// SetUnitAmbiguous and AmbiguousLevelUp.
    /// </summary>
    private APIClass.Player_Unit.Unit_Data unit;
    private string[] item_list;
    /// <summary>
    /// Exp thresholds indexed by the current level: entry lv is the exp needed to leave level lv,
    /// and the array length is the level cap.
    /// </summary>
    private int[] exp_list;
    /// <summary>
    /// Unit id kept so AmbiguousLevelUp can re-run SetInfo and the story buttons can build their
    /// resource path.
    /// </summary>
    string m_id;
    APIClass.Master_Data.Item_Data item_data;

    // Use this for initialization
    void Start()
    {
        // about_btn shares the click handler with the item buttons, and OnClickFunction tells them
        // apart by reference.
        EventListener.Get(about_btn).onClick += OnClickFunction;
    }

    public void SetInfo(string id)
    {
        m_id = id;
        APIClass.Player_Unit playerUnit = GameAPI.Instance.GetPlayer_Unit();
        APIClass.Master_Data Mdata = GameAPI.Instance.GetMaster_Data();
        unit = playerUnit.unit_data.GetData(id);
        item_list = Mdata.role_ambiguous_item_data[id];
        exp_list = Mdata.role_ambiguous_level_data;
        // Degree data is keyed by the level bracket rather than the raw level, so every level in
        // one bracket shares its title, opened story count and base markers.
        APIClass.Master_Data.Role_Ambiguous_Degree_Data data = Mdata.role_ambiguous_degree_data.GetData(GetAmbiguousLevel(unit.favorite_lv).ToString());
        string temp = string.Empty;
        for (int i = 0; i < data.numbers_open; i++)
        {
        }
        ObjValueManager.Instance.SetText(statusOpen_obj, "屬性加成：", temp);
        int favorite_exp = unit.favorite_exp;
        // At or past the cap the last threshold is reused so the index stays in range. Example:
        // with 5 entries, level 5 reads exp_list[4], while level 2 reads exp_list[2].
        int needExp = unit.favorite_lv >= exp_list.Length ? exp_list[unit.favorite_lv - 1] : exp_list[unit.favorite_lv];
        ambiguousExp_text.text = favorite_exp.ToString() + "/" + needExp.ToString();
        // Fill is exp over threshold, e.g. 30 of 120 gives 0.25.
        ambiguousBar_image.fillAmount = (float)favorite_exp / (float)needExp;

        // open_story_lv drives both the base markers here and which story buttons unlock in
        // SetUnitStory.
        GetBaseStatus(data.open_story_lv);
        title_text.text = data.title_id.ToString();
        SetItemButton();
        SetUnitStory();
    }

    void SetItemButton()
    {
        APIClass.Master_Data Mdata = GameAPI.Instance.GetMaster_Data();
        APIClass.Master_Data.Item_Data item_data = new APIClass.Master_Data.Item_Data();
        APIClass.Player_Item player_item = new APIClass.Player_Item();
        // items_btn is indexed in step with item_list, so it needs at least as many entries as the
        // unit's item list.
        for (int i = 0; i < item_list.Length; i++)
        {
            item_data = Mdata.item_data.GetData(item_list[i].ToString());
            Utility.GetComponent<Text>(items_btn[i], "Name_Text").text = Localization.GetString(item_data.name.ToString());
            item_data = Mdata.item_data.GetData(item_list[i].ToString());
            player_item = GameAPI.Instance.GetPlayer_Item();
            Utility.GetComponent<Text>(items_btn[i], "Amount_Text").text = "x" + DataManager.Instance.GetPlayerItem(item_list[i].ToString());
            // A count of zero or less greys the icon and turns the amount red, but the button
            // still receives clicks; SetUnitAmbiguous handles the empty case.
            if (DataManager.Instance.GetPlayerItem(item_list[i].ToString()) <= 0)
            {
                SetButtonColor(i, Color.grey, Color.red);
            }
            else
            {
                SetButtonColor(i, Color.white, Color.white);
            }
            // Removing before adding keeps exactly one subscription per button, however many times
            // SetInfo redraws.
            EventListener.Get(items_btn[i]).onClick -= OnClickFunction;
            EventListener.Get(items_btn[i]).onClick += OnClickFunction;
        }
    }

    void SetUnitStory()
    {
        APIClass.Master_Data Mdata = GameAPI.Instance.GetMaster_Data();
        APIClass.Master_Data.Role_Ambiguous_Degree_Data data = Mdata.role_ambiguous_degree_data.GetData(GetAmbiguousLevel(unit.favorite_lv).ToString());
        // Story buttons with an index below open_story_lv get an active Play button and a click
        // handler. The others show the tip text and a greyed icon.
        for (int i = 0; i < storys_btn.Length; i++)
        {
            // The head icon is loaded from Resources under Character/<unit id>/head.
            Utility.GetComponent<RawImage>(storys_btn[i], "Icon_Image").texture = Resources.Load("Character/" +m_id + "/head") as Texture2D;
            Utility.GetComponent<Text>(storys_btn[i], "StoryTitle_Text").text = GetStoryTitle(i);
            if (i < data.open_story_lv)
            { 
                GameObject obj = Utility.GetGameObject(storys_btn[i], "Play_Btn");
                obj.SetActive(true);
                Utility.GetGameObject(storys_btn[i], "Tip_Text").SetActive(false);
                EventListener.Get(obj).onClick += OnOpenStoryClickFunction;
            }
            else
            {
                Utility.GetGameObject(storys_btn[i], "Play_Btn").SetActive(false);
                Utility.GetGameObject(storys_btn[i], "Tip_Text").SetActive(true);
                Utility.GetComponent<RawImage>(storys_btn[i], "Icon_Image").color = Color.grey;
            }
        }
    }

    string GetStoryTitle(int index)
    {
        APIClass.Master_Data Mdata = GameAPI.Instance.GetMaster_Data();
        APIClass.Master_Data.Role_Story_Data data = Mdata.role_story_data.GetData(m_id);
        APIClass.Master_Data.Trans_Ro_Story_Data story_data = new APIClass.Master_Data.Trans_Ro_Story_Data();

        string story_id = string.Empty;
        // Indexes 0 to 3 pick the first id of story1 to story4; the title comes from localizing
        // that id.
        switch (index)
        {
            case 0:
                story_id = data.story1[0].ToString();
                story_data = Mdata.trans_ro_story_data.GetData(story_id);
                break;
            case 1:
                story_id = data.story2[0].ToString();
                story_data = Mdata.trans_ro_story_data.GetData(story_id);
                break;
            case 2:
                story_id = data.story3[0].ToString();
                story_data = Mdata.trans_ro_story_data.GetData(story_id);
                break;
            case 3:
                story_id = data.story4[0].ToString();
                story_data = Mdata.trans_ro_story_data.GetData(story_id);
                break;
        }
        return Localization.GetString(story_id);
    }

    #region 交誼
    /// <summary>
    /// Maps a level to a bracket of 20 levels by rounding up: 1 to 20 give 1, 21 gives 2 (21 / 20 =
    /// 1.05), 40 gives 2, and 0 gives 0.
    /// </summary>
    int GetAmbiguousLevel(int lv)
    {
        return Mathf.CeilToInt(lv / 20f);
    }

    /// <summary>
    /// Markers are cumulative: a value of 2 shows base1 and base2 and hides base3 and base4; 0 or
    /// less hides all four.
    /// </summary>
    void GetBaseStatus(int lv)
    {
        base1_obj.SetActive(lv >= 1);
        base2_obj.SetActive(lv >= 2);
        base3_obj.SetActive(lv >= 3);
        base4_obj.SetActive(lv >= 4);
    }

    /// <summary>
    /// Turns a stat id from 0 to 9 into its fixed label; any other id yields an empty string.
    /// </summary>
    string GetStatus(int id)
    {
        switch (id)
        {
            case 0:
                return "生命值";
            case 1:
                return "物攻";
            case 2:
                return "魔攻";
            case 3:
                return "物防";
            case 4:
                return "魔抗";
            case 5:
                return "抗暴率";
            case 6:
                return "暴擊率";
            case 7:
                return "命中率";
            case 8:
                return "閃避率";
            case 9:
                return "技能覺醒";
            default:
                return string.Empty;
        }
    }

    void AmbiguousLevelUp()
    {
        // Uses the same threshold rule as SetInfo, so the bar and the level-up check agree.
        int needExp = unit.favorite_lv >= exp_list.Length ? exp_list[unit.favorite_lv - 1] : exp_list[unit.favorite_lv]; 
        // Raises the level by at most one per call, and only below the cap. Example: at exp 125
        // with a threshold of 120 the level rises by one; at the cap the exp keeps growing and the
        // level stays.
        if (unit.favorite_exp >= needExp && unit.favorite_lv < exp_list.Length)
        {
            unit.favorite_lv++;
            // Exp goes to zero on level-up, so any amount above the threshold is not carried into
            // the next level.
            unit.favorite_exp = 0;
        }
        // Redraws the whole panel from the changed unit record, including a new bracket, title and
        // unlocked stories.
        SetInfo(m_id);
    }

    /// <summary>
    /// Only the icon tint and the amount text colour change; the name text keeps its colour.
    /// </summary>
    void SetButtonColor(int index, Color btn_color, Color text_color)
    {
        Utility.GetComponent<Image>(items_btn[index], "Icon_Image").color = btn_color;
        Utility.GetComponent<Image>(items_btn[index], "Icon_Image").color = btn_color;
        Utility.GetComponent<Text>(items_btn[index], "Amount_Text").color = text_color;
    }

    void SetUnitAmbiguous(int index)
    {
        APIClass.Master_Data Mdata = GameAPI.Instance.GetMaster_Data();
        item_data = Mdata.item_data.GetData(item_list[index].ToString());
        APIClass.Player_Item player_item = GameAPI.Instance.GetPlayer_Item();
        // The held count comes from DataManager, but the decrement below writes into the GameAPI
        // player item dictionary.
        if (DataManager.Instance.GetPlayerItem(item_list[index].ToString()) > 0)
        {
            // Example: an item with common_value 10 takes exp from 115 to 125 before the level-up
            // check.
            unit.favorite_exp += item_data.common_value;
            player_item.item_data[item_list[index].ToString()]--;
            AmbiguousLevelUp();
        }
        else
        {
            Debug.Log("顯示獲得提示");
        }
    }
    #endregion
    void OnClickFunction(GameObject btn)
    {
        // Only the first three item buttons are wired to a use; a click from any other button does
        // nothing here.
        if (btn == items_btn[0])
        {
            SetUnitAmbiguous(0);
        }
        else if(btn == items_btn[1])
        {
            SetUnitAmbiguous(1);
        }
        else if (btn == items_btn[2])
        {
            SetUnitAmbiguous(2);
        }
        else if (btn == about_btn)
        {
        }
    }

    /// <summary>
    /// Story play buttons only log for now; no story is started.
    /// </summary>
    void OnOpenStoryClickFunction(GameObject btn)
    {
        Debug.Log("銜接故事模式");
    }
}
