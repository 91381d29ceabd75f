/*
 * Draws the character summary panel for main.char_id. SetChar sets gradient colours on the power
 * labels, has main load master data for the key, then redraws through SetCharInfo. SetCharInfo
 * reads the player's unit record and fills the coloured name with a quality suffix, stars, level,
 * five stat rows, power, experience bar and talent image. SetPower also writes the computed power
 * back into the unit record. The data reads use main.char_id rather than the key passed in, so
 * callers pass that same id as a string.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;
using APIClass;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class Forging_CharInfo : MonoBehaviour
{
    public Forging_Main main;
    public Text name_text;
    public Text exp_text;
    public Image exp_slider;
    public Image rarity_Image;
    public GameObject lv_obj;
    public GameObject power_obj;
    public GameObject attack_obj;
    public GameObject hp_obj;
    public GameObject pDef_obj;
    public GameObject mDef_obj;
    public StarControl mStarControl;

    private APIClass.Master_Data.Char_Quality_Data quality_data;

    int[] point_Posi = new int[] { -137, 231 };

    public void SetChar(string key)
    {
        // The title and value texts get the same top and bottom gradient colours on every call.
        Utility.GetComponent<TextGradient>(power_obj, "Title_Text").topColor = new Color(1, 0.9411765f, 0.003921569f);
        Utility.GetComponent<TextGradient>(power_obj, "Title_Text").bottomColor = new Color(0.93333334f, 0.1882353f, 0.23921569f);
        Utility.GetComponent<TextGradient>(power_obj, "Value_Text").topColor = new Color(1, 0.9411765f, 0.003921569f);
        Utility.GetComponent<TextGradient>(power_obj, "Value_Text").bottomColor = new Color(0.93333334f, 0.1882353f, 0.23921569f);

        // This must come before SetCharInfo, which reads main.masterData and main.char_data.
        main.GetMasterData(key);
        SetCharInfo();
    }

    static List<GameObject> m_starObjects = new List<GameObject>();

    void SetCharInfo()
    {
        // Star slots are cleared before the star count is set again.
        ObjValueManager.Instance.ResetStarSlot();

        quality_data = main.masterData.char_quality_data.GetData(GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv.ToString());

        int nowLimit = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv;
        // The colour column is stored without '#', so it is prefixed for
        // ColorUtility.TryParseHtmlString. If parsing fails, the name keeps its previous colour
        // and only a log line is written.
        string code = "#" + main.masterData.quality_disp_data.GetData(nowLimit.ToString()).color;
        Color newCol;
        if (ColorUtility.TryParseHtmlString(code, out newCol))
        {
            name_text.color = newCol;

        }
        else
        {
            Debug.Log("色碼錯誤");
        }

        var disp_data = main.masterData.quality_disp_data.GetData(nowLimit.ToString());
        // The suffix appears only when quality_star > 0; for example, 2 gives " + 2", and 0 leaves
        // the plain name.
        string name_limit = disp_data.quality_star > 0 ? (" + " + disp_data.quality_star.ToString()) : string.Empty;
        name_text.text = Localization.GetString(main.char_data.name.ToString()) + name_limit;

        mStarControl.SetAmount(GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv);

        SetLv();

        // One stat snapshot serves all five stat rows; SetPower builds its own from the same
        // inputs.
        CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(main.char_id, DataManager.Instance.GetUnitData(main.char_id));
        //基礎戰鬥力
        if (DataManager.Instance.GetCharCareerType(main.char_id.ToString()) == 0)
        {
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(1) + "：";
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = DataManager.Instance.GetValueString(1, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.p_atk));
            Utility.GetComponent<Image>(attack_obj, "type_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 1);
        }
        else
        {
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(2) + "：";
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = DataManager.Instance.GetValueString(2, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.m_atk));
            Utility.GetComponent<Image>(attack_obj, "type_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 2);
        }
        Utility.GetComponent<Text>(hp_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(3) + "：";
        Utility.GetComponent<Text>(hp_obj, "Value_Text").text = DataManager.Instance.GetValueString(3, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.hp));
        Utility.GetComponent<Image>(hp_obj, "type_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 3);

        Utility.GetComponent<Text>(pDef_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(4) + "：";
        Utility.GetComponent<Text>(pDef_obj, "Value_Text").text = DataManager.Instance.GetValueString(4, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.p_def));
        Utility.GetComponent<Image>(pDef_obj, "type_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 4);
        Utility.GetComponent<Text>(mDef_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString(5) + "：";
        Utility.GetComponent<Text>(mDef_obj, "Value_Text").text = DataManager.Instance.GetValueString(5, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.m_def));
        Utility.GetComponent<Image>(mDef_obj, "type_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 5);

        SetPower();

        // Shows current exp over the amount needed for the next level.
        exp_text.text = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp.ToString() + "/" + main.GetCharNextExp(main.char_data).ToString();
        // Multiplying by 1.0f forces float division, so 120 of 400 fills 0.3 of the bar.
        exp_slider.fillAmount = 1.0f * GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp / main.GetCharNextExp(main.char_data);
        rarity_Image.sprite = SpriteManager.Instance.GetTalentImage(main.char_id);
    }

    void SetPower()
    {
        int power = CharacterStatManager.Instance.Power(CharacterStatManager.Instance.ConvertToData(main.char_id, DataManager.Instance.GetUnitData(main.char_id)));
        // The unit record's power is overwritten, so later readers of that record see this value.
        GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).power = power;

        // "N0" formats with group separators and no decimals for the current culture, for example
        // 12345 as "12,345".
        ObjValueManager.Instance.SetText(power_obj, Localization.GetString("010000062"), power.ToString("N0"));
        Utility.GetComponent<Image>(power_obj, "type_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_0");
    }

    void SetLv()
    {
        ObjValueManager.Instance.SetText(lv_obj, "Lv.", GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv.ToString());
    }
}
