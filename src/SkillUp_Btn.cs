/*
 * Drives one skill slot of the forging skill-upgrade list. SetInfo(index) reads the character's
 * skill level from player unit data and master data, then shows the name and icon plus either a
 * locked state or the next-level gold cost, usage cost and current level. Clicking the info area
 * opens the skill info popup. Clicking the upgrade button checks gold, character level and skill
 * points before sending the upgrade request. On success the reply callback raises the local skill
 * level, spends a skill point, extends the skill-point countdown and redraws this slot and the
 * parent skill panel.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using ElneRo;
using ENUM;


public class SkillUp_Btn : MonoBehaviour
{
    public Forging_Main main;

    public Text name_text;
    public Text tipBot_text;
    public Text tipTop_text;
    public Text goldCost_text;

    public GameObject skillLevel_Obj;
    public Image skill_image;
    public GameObject skill_info;
    public GameObject unLock_obj;
    public GameObject up_btn;

    List<GameObject> m_slotObjects = new List<GameObject>();

    /// <summary>
    /// Passed unchanged, with skill_lv, to the SkillInfo popup when the info area is clicked.
    /// </summary>
    public APIClass.Master_Data.Skill_Data skill_data;
    public APIClass.Master_Data.Trans_Skill_Data trans_skill_data;

    /// <summary>
    /// Slot position, 0 to 4. It selects the unlock tip, the gold cost column in skill level data
    /// and the entry in the unit's skill_info.
    /// </summary>
    private int skill_index;
    /// <summary>
    /// Gold needed for the next level, cached by SetInfo. It is only set for unlocked skills with
    /// index 0 to 4.
    /// </summary>
    private int goldCost;
    private int skill_lv;

    private Color statusTextColor = new Color(0.95f, 0f, 0.95f, 0f);
    private float duration = 0.5f;
    private float delayTime = 2.0f;
    public int status_count;
    private float spacingTime = 0.2f;
    private float spacingPos = -37f;
    private float twSpacingPos = 0.2f;
    public GameObject lock_obj;
    public GameObject costRect_Obj;
    public Text skillUseCost_Text;

    /// <summary>
    /// Character id fetched from the Forging main panel on each SetInfo. The click checks and the
    /// success callback use it for unit lookups.
    /// </summary>
    private string char_ID;

    void Start()
    {
        EventListener.Get(up_btn).onClick += OnClickFunction;
        EventListener.Get(skill_info).onClick += OnClickFunction;        
    }

    public void SetInfo(int index)
    {
        char_ID = PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).char_id;
        skill_index = index;
        name_text.text = Localization.GetString((string)GameAPI.Instance.GetMaster_Data().skill_data.GetData(main.charSkillUp.skill_data[skill_index]).name);
        skill_lv = (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).skill_info[skill_index];
        skill_image.sprite = SpriteManager.Instance.LoadSprite((string)GameAPI.Instance.GetMaster_Data().skill_data.GetData(main.charSkillUp.skill_data[skill_index]).skill_icon);

        // Level 0 means locked. The slot shows the unlock hints, greys the info area, and hides
        // the costs, upgrade button and level display.
        if (skill_lv == 0)
        {            
            tipBot_text.gameObject.SetActive(true);
            // Each index passes its own argument to the same localization key. Indices outside 0
            // to 4 leave the previous tip text.
            switch (skill_index)
            {
                case 0:
                    tipBot_text.text = Localization.GetString("036000059", 1);
                    break;
                case 1:
                    tipBot_text.text = Localization.GetString("036000059", 2);
                    break;
                case 2:
                    tipBot_text.text = Localization.GetString("036000059", 1);
                    break;
                case 3:
                    tipBot_text.text = Localization.GetString("036000059", 3);
                    break;
                case 4:
                    tipBot_text.text = Localization.GetString("036000059", 4);
                    break;
            }            
            tipTop_text.gameObject.SetActive(true);
            tipTop_text.text = Localization.GetString("036000058");            
            Utility.SetColor(skill_info.transform, Color.gray);
            lock_obj.SetActive(true);
            costRect_Obj.SetActive(false);
            skillUseCost_Text.gameObject.SetActive(false);
            up_btn.SetActive(false);
            skillLevel_Obj.SetActive(false);
        }
        else
        {
            tipTop_text.gameObject.SetActive(false);
            tipBot_text.gameObject.SetActive(false);            
            Utility.SetColor(skill_info.transform, Color.white);
            lock_obj.SetActive(false);
            costRect_Obj.SetActive(true);
            skillUseCost_Text.gameObject.SetActive(true);

            string effectId = string.Empty;
            int getCostType = 0;
            // Only the first effect id of the skill decides the usage cost type. A skill with no
            // effects keeps type 0, which hides the cost text.
            if (GameAPI.Instance.GetMaster_Data().skill_data.GetData(DataManager.Instance.GetCharacterSkill(char_ID)[skill_index]).skill_effect_id != null &&
                GameAPI.Instance.GetMaster_Data().skill_data.GetData(DataManager.Instance.GetCharacterSkill(char_ID)[skill_index]).skill_effect_id.Length > 0)
            {
                effectId = GameAPI.Instance.GetMaster_Data().skill_data.GetData(DataManager.Instance.GetCharacterSkill(char_ID)[skill_index]).skill_effect_id[0];
                getCostType = GameAPI.Instance.GetMaster_Data().effect_data.GetData(effectId).cost_type;
            }

            // Types 1 and 2 format the effect's skill_cost with different localization keys. Any
            // other type leaves the text as it was.
            switch (getCostType)
            {
                case 0:                    
                    skillUseCost_Text.gameObject.SetActive(false);
                    break;
                case 1:
                    skillUseCost_Text.text = Localization.GetString("036000068", GameAPI.Instance.GetMaster_Data().effect_data.GetData(effectId).skill_cost);
                    break;
                case 2:
                    skillUseCost_Text.text = Localization.GetString("036000067", GameAPI.Instance.GetMaster_Data().effect_data.GetData(effectId).skill_cost);
                    break;
            }

            // Cost comes from the next level's row and the column for this slot. For example,
            // skill level 3 at index 2 reads row "4", gold_cost_sk2.
            switch (skill_index)
            {
                case 0:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk0.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk0;
                    break;
                case 1:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk1.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk1;
                    break;
                case 2:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk2.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk2;
                    break;
                case 3:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk3.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk3;
                    break;
                case 4:
                    goldCost_text.text = GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk4.ToString();
                    goldCost = (int)GameAPI.Instance.GetMaster_Data().skill_level_data.GetData((skill_lv + 1).ToString()).gold_cost_sk4;
                    break;
            }

            up_btn.SetActive(true);
            skillLevel_Obj.SetActive(true);
            Utility.GetComponent<Text>(skillLevel_Obj, "SkillLevelTitle_Text").text = Localization.GetString("033000004");
            Utility.GetComponent<Text>(skillLevel_Obj, "SkillLevel_Text").text = skill_lv.ToString();
        }
    }

    /// <summary>
    /// Sends a seven-slot delta array with 1 at this slot's index, keyed by character id. For
    /// example, index 2 sends {0,0,1,0,0,0,0}.
    /// </summary>
    private void SkillUp()
    {
        Dictionary<string, int[]> infoDict = new Dictionary<string, int[]>();
        int[] skillInfo = new int[7];
        skillInfo[skill_index]++;
        infoDict.Add(main.char_id.ToString(), skillInfo);       
        GameAPI.Instance.Player_Unit_Skill_Up(infoDict, OnPlayerUnitSkillUp, true, null);
    }

    /// <summary>
    /// Runs the same three checks as the upgrade click, in the same order, and reports only the
    /// first that fails. It uses main.char_id instead of char_ID.
    /// </summary>
    private void ShowErrorMessage()
    {
        if (GameAPI.Instance.GetPlayer_Me().user_data.gold < goldCost)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("1009")
              , 1f);
        }
        else if ((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv <= skill_lv)
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000022")
              , 1f);
        }
        else if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point <= 0)
        {
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuySkillPoint);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == skill_info)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SkillInfo,
                skill_lv,
                skill_data);           
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SkillInfo);
        }
        else
        {
            // The click sound plays before the checks, so rejected clicks also play it.
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Checks run in this order: gold, then the skill level must stay below the character
            // level (character level 5 with skill level 5 is refused), then skill points. Running
            // out of points opens the purchase popup instead of a toast. The request is sent only
            // when all three checks pass.
            if (GameAPI.Instance.GetPlayer_Me().user_data.gold < goldCost)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("1009"), 1f);                  
            }
            else if ((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).lv  <= skill_lv)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000022"), 1f);                    
            }
            else if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point <= 0)
            {
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuySkillPoint);                
            }
            else
            {          
                SkillUp();         
            }           
        }
    }

    void OnPlayerUnitSkillUp(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {                              
                // Local unit data is raised only after the server confirms, and skill_lv is
                // re-read from it so the redraw below shows the new level and next cost.
                GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).skill_info[skill_index]++;
                skill_lv = (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_ID).skill_info[skill_index];
                main.charSkillUp.SetSkillInfo(skill_index);
                // The level-up effect is shown on this slot's skill icon.
                main.charSkillUp.ShowLevelUp(skill_image.gameObject, this.gameObject);
                GameAPI.Instance.GetPlayer_Me().user_data.skill_point--;
                SetInfo(skill_index);
                main.charSkillUp.SetInfo();
                // The countdown grows by the cooldown set for the player's current VIP level. The
                // shared timer is then rescheduled with the new total.
                GameAPI.Instance.GetPlayer_Me().user_data.skill_point_countdown += GameAPI.Instance.GetMaster_Data().vip_data.GetData(
                   GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()).sp_cd_time;
                Utility.ScheduleTimer(CONST.SPTIMEKEY, GameAPI.Instance.GetPlayer_Me().user_data.skill_point_countdown);
        }
        else
        {
            // The server error code itself is used as the localization key for the toast.
            PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);                        
        }
    }

    /// <summary>
    /// Reply handler for a player data refresh. On success it redraws this slot and the parent
    /// skill panel; otherwise it shows the error code's localized text.
    /// </summary>
    void OnPlayerMe(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            SetInfo(skill_index);
            main.charSkillUp.SetInfo();
        }
        else
        {
            PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
        }
    }
}
