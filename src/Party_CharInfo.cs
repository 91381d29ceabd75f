/*
 * Fills a detail card for one unit id: SetChar stores the id, looks up the player's unit and the
 * master character and fate records, then writes level, attack, HP, defense and power texts with
 * their icons and colors the fate labels. Stat values come from CharacterStatManager applied to
 * DataManager's unit data rather than from raw fields.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Party_CharInfo : MonoBehaviour
{	
    APIClass.Master_Data masterData;
    APIClass.Master_Data.Character_Data char_data;
    APIClass.Master_Data.Trans_Name_Data name_data;
    APIClass.Master_Data.Char_Quality_Data quality_data;
    APIClass.Master_Data.Char_Rarity_Data rarity_data;
    APIClass.Master_Data.Char_Fate_Data charFate_data;
    APIClass.Player_Unit.Unit_Data playerUnit;

    public Text power_Text;
    public Text level_Text;
    public Text attack_Text;
    public Text hp_Text;
    public Text pDef_Text;
    public Text mDef_Text;

    public Image power_Image;
    public Image level_Image;
    public Image attack_Image;
    public Image hp_Image;
    public Image pDef_Image;
    public Image mDef_Image;

    public GameObject fate_Obj;

    private string m_ID;
    /// <summary>
    /// Order matters: the lookups must run first, because SetLv reads playerUnit and SetFate reads
    /// charFate_data and masterData.
    /// </summary>
    public void SetChar(string charId)
    {
        m_ID = charId;
        GetOneLineMasterData();
        SetCharInfo();
    }
	
    /// <summary>
    /// Each call replaces the cached records, so the card always follows the id from the latest
    /// SetChar.
    /// </summary>
    private void GetOneLineMasterData(){
        masterData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data();
        playerUnit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_ID);
        char_data = masterData.character_data.GetData(m_ID);
        charFate_data = masterData.char_fate_data.GetData(m_ID);

    }
    
    private int CheckValue(float grow1, float initValue, float grow2, float grow3){
        return (int)Mathf.Round((grow1 * (playerUnit.lv - 1) + initValue * grow2) * (1 + grow3));
    }
	
    private void SetCharInfo(){
        CharacterStatManager.Data playerStatTemp = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(m_ID, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(m_ID));
		
        SetLv();
		
        // Physical careers show physical attack with icon 1; any other career type shows magical
        // attack with icon 2.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(m_ID) == ENUM.CareerType.physical)
        {
            attack_Text.text = Localization.GetString("036000034") + MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalAtk(playerStatTemp);
            attack_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 1);
        }
        else
        {
            attack_Text.text = Localization.GetString("036000035") + MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalAtk(playerStatTemp);
            attack_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 2);
        }

        hp_Text.text = Localization.GetString("036000036") + MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(playerStatTemp, ENUM.StatType.hp);
        hp_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 3);

        pDef_Text.text = Localization.GetString("036000037") + MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalDef(playerStatTemp);
        pDef_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 4);

        mDef_Text.text = Localization.GetString("036000038") + MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalDef(playerStatTemp);
        mDef_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 5);
		
        SetPower();
		
        SetFate();

        power_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_0");
        level_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("remaining_icon_fightingValue06");
    }
    private void SetPower()
    {
        // Power comes from DataManager's own calculation, not from the stat data used above.
        int power = MonoBehaviourSingleton<DataManager>.Instance.GetUnitPower(m_ID);
        power_Text.text = Localization.GetString("036000033") + power;
    }

    private void SetLv()
    {
        level_Text.text = Localization.GetString("021000002") + playerUnit.lv;
    }
	
    private void SetFate(){
        // Labels are found by name under fate_Obj, one per fate, e.g. three fates fill Fate0_Text
        // to Fate2_Text. Unlocked fates are white and locked ones grey.
        for(int i = 0; i < charFate_data.fates.Length; i++){
            bool unlocked = MonoBehaviourSingleton<DataManager>.Instance.CheckFateOpen(m_ID,charFate_data.fates[i]);
            Text temp_Text = Utility.GetComponent<Text>(fate_Obj, "Fate" + i + "_Text");
            temp_Text.text = Localization.GetString(masterData.fate_data.GetData(charFate_data.fates[i]).name);
            temp_Text.color = unlocked ? Color.white : Color.grey;
        }
    }
}
