/*
 * Fills a skill detail popup from a level string and a skill master record. It shows the icon,
 * name, level, use cost, skill type, target, range and a description. The description is one or
 * two localized templates whose placeholders are values scaled by level. SetInfo does all the
 * filling, and SwitchValue computes each placeholder from effect master data.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 技能Info
/// </summary>
public class Popup_SkillInfo : GamePanel
{
    public Text name_text;
    public GameObject type_obj;
    public GameObject target_obj;
    public GameObject range_obj;
    public GameObject lv_obj;
    public GameObject useCost_obj;
    public Text description_text;
    public Image icon_image;
    public GameObject close_btn;

    /// <summary>
    /// Not assigned anywhere in this class.
    /// </summary>
    private APIClass.Master_Data.Trans_Skill_Data trans_skill_data;
    /// <summary>
    /// The displayed level, also read by SwitchValue for its scaling, so it must be set before the
    /// descriptions are built.
    /// </summary>
    private string lv;

    private void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
    }

    public override void In()
    {
        base.In();
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the level, where "0" is shown and computed as "1". _data[1] must be the
        // skill's Skill_Data record.
        lv = Utility.LoadString(_data[0], string.Empty) == "0" ? "1" : Utility.LoadString(_data[0], string.Empty);
        APIClass.Master_Data.Skill_Data data = (APIClass.Master_Data.Skill_Data)_data[1];

        //icon
        icon_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((string)data.skill_icon);

        //名稱
        name_text.text = GetInfoString(data.name.ToString());

        //等級
        lv_obj.GetComponent<Text>("SkillLevelTitle_Text").text = Localization.GetString("033000004");
        lv_obj.GetComponent<Text>("SkillLevel_Text").text = lv.ToString();

        //耗用數值
        useCost_obj.GetComponent<Text>("SkillUseCostTitle_Text").text = Localization.GetString("036000066");
        // Only the first effect id decides the cost. With no effect ids, cost_type stays 0 and key
        // stays empty.
        string key = string.Empty;
        int cost_type = 0;
        if (data.skill_effect_id != null && data.skill_effect_id.Length > 0)
        {
            key = (string)data.skill_effect_id[0];
            cost_type = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().effect_data.GetData(key).cost_type;
        }
        // Point and percent costs use different localized templates with the same skill_cost. The
        // none type hides the whole cost row, and other values leave its text unchanged.
        switch (cost_type)
        {
            case (int)ENUM.EffectCostType.none:
                useCost_obj.SetActive(false);
                break;
            case (int)ENUM.EffectCostType.point:
                useCost_obj.GetComponent<Text>("SkillUseCost_Text").text =
                    Localization.GetString("036000068", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().effect_data.GetData(key).skill_cost);
                break;
            case (int)ENUM.EffectCostType.per:
                useCost_obj.GetComponent<Text>("SkillUseCost_Text").text =
                    Localization.GetString("036000067", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().effect_data.GetData(key).skill_cost);
                break;
        }

        //技能類型
        type_obj.GetComponent<Text>("Title_Text").text = Localization.GetString("036000060");
        // A skill type with no matching case keeps whatever Value_Text already held.
        switch ((int)data.skill_type)
        {
            case (int)ENUM.SkillType.active:
                type_obj.GetComponent<Text>("Value_Text").text = Localization.GetString("036000065");
                break;
            case (int)ENUM.SkillType.normalPassive:
                type_obj.GetComponent<Text>("Value_Text").text = Localization.GetString("036000145");
                break;
            case (int)ENUM.SkillType.normalPlayer:
                type_obj.GetComponent<Text>("Value_Text").text = Localization.GetString("036000064");
                break;
            case (int)ENUM.SkillType.normalWar:
                type_obj.GetComponent<Text>("Value_Text").text = Localization.GetString("036000063");
                break;
        }

        //目標
        target_obj.GetComponent<Text>("Title_Text").text = Localization.GetString("036000061");
        target_obj.GetComponent<Text>("Value_Text").text = Localization.GetString((string)data.target_type_text);

        //攻撃範囲
        range_obj.GetComponent<Text>("Title_Text").text = Localization.GetString("036000062");
        range_obj.GetComponent<Text>("Value_Text").text = Localization.GetString((string)data.target_count_text);


        //資訊text
        string[] sk_desc = new string[data.skill_desc_type_1.Length];
        for (int i = 0; i < data.skill_desc_effectid_1.Length; i++)
        {
            sk_desc[i] = SwitchValue(data.skill_desc_type_1[i], data.skill_desc_effectid_1[i]);
        }

        string description = Localization.GetString(data.description_1.ToString(), sk_desc) + "\n";
        // The second description is optional. It is added only when its type array exists, after a
        // line break.
        if (data.skill_desc_type_2 != null)
        {
            string[] sk_desc2 = new string[data.skill_desc_type_2.Length];
            for (int i = 0; i < data.skill_desc_effectid_2.Length; i++)
            {
                sk_desc2[i] = SwitchValue(data.skill_desc_type_2[i], data.skill_desc_effectid_2[i]);
            }
            description += Localization.GetString(data.description_2.ToString(), sk_desc2);
        }
        description_text.text = description;

    }

    /// <summary>
    /// 依照技能/效果類型判斷相對數值
    /// </summary>
    private string SwitchValue(int type, int effectKey)
    {
        // Looks up the effect by key, then scales its parameters by level as base + (level − 1) ×
        // step. For example, at level 3 with parameter_a 10 and parameter_b 2, effectValue1 gives
        // 10 + 2 × 2 = 14.
        APIClass.Master_Data.Effect_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().effect_data.GetData(effectKey.ToString());
        float returnString = 0;
        switch (type)
        {
            case (int)ENUM.SkillValue.effectValue1:
                returnString = (float)data.parameter_a + ((Utility.LoadInt(lv, 0) - 1) * (float)data.parameter_b);
                break;
            case (int)ENUM.SkillValue.effectValue2:
                returnString = (float)data.parameter_f + ((Utility.LoadInt(lv, 0) - 1) * (float)data.parameter_g);
                break;
            case (int)ENUM.SkillValue.effectProbability:
                returnString = (float)data.parameter_c + ((Utility.LoadInt(lv, 0) - 1) * (float)data.parameter_e);
                break;
            case (int)ENUM.SkillValue.skillCd:
                // Cooldown does not change with level. A type with no matching case returns "0".
                returnString = (int)data.skill_cd;
                break;
        }
        return returnString.ToString();
    }

    private string GetInfoString(string key)
    {
        return Localization.GetString(key);
    }

    private void OnClickFunction(GameObject btn)
    {
        // The same close action runs for any tap routed here.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
        MonoBehaviourSingleton<GamePanelManager>.Instance.ClosePopup(ENUM.PopPanelType.SkillInfo);
    }
}
