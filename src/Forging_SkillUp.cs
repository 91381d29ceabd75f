/*
 * Fills the skill-upgrade page for the character chosen on main. It shows the name in its quality
 * color with a star suffix, the level, power, skill buttons and the skill-point balance against
 * the VIP cap. SetInfo must run first, because it loads the VIP cap and recovery time that Update
 * then reads every frame through TimeCount. TimeCount shows the countdown to the next point and
 * adds that point locally when it comes due. ShowLevelUp plays the tween and particle feedback
 * after a skill rises.
 */
using System;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Forging_SkillUp:MonoBehaviour {

    public Forging_Main main;
    public Text name_text;
    public Text skillCoolTime_text;
    public GameObject lv_obj;
    public GameObject power_obj;
    public GameObject skill_obj;
    /// <summary>
    /// Each entry must hold a SkillUp_Btn. SetInfo walks all of them and reads skill_data at the
    /// same index, so skill_data needs at least as many entries as there are buttons.
    /// </summary>
    public GameObject[] skills_btn = new GameObject[5];
    public GameObject star_obj;
    public String[] skill_data = new String[5];
    /// <summary>
    /// Cap read from the VIP table for the player's VIP level. It is shown as the denominator of
    /// the balance, and TimeCount compares against it to hide the countdown once the balance
    /// reaches it.
    /// </summary>
    int maxSkillPoint;
    /// <summary>
    /// Time to recover one point at the player's VIP level, loaded by SetInfo. TimeCount takes the
    /// elapsed timer modulo this value.
    /// </summary>
    float preSPRecoverTime;
    int m;
    int s;
    private float countDown;
    public ParticleSystem levelUp_Particle;
    /// <summary>
    /// Latch that limits the local increment to one while the countdown reads zero over several
    /// frames. It is cleared as soon as any other time shows.
    /// </summary>
    bool isalreadyplus;

    void Start () {

    }

    void Update () {
        TimeCount();
    }

    /// <summary>
    /// Order matters here. The button loop reads skill_data right after it is replaced, and
    /// SetSkillPoint at the end needs maxSkillPoint from the VIP lookup above.
    /// </summary>
    public void SetInfo() {
        skill_data = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkill(main.char_id.ToString());

        for(int i = 0; i < skills_btn.Length; i++) {
            SetSkillInfo(i);
        }
        maxSkillPoint = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).sp_max;
        countDown = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point_countdown;
        preSPRecoverTime = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).sp_cd_time;
        MonoBehaviourSingleton<ObjValueManager>.Instance.ResetStarSlot();

        int lv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv;
        // The color comes from the equip_frame of the quality display row for the unit's
        // quality_lv, mapped through CONST.characterQualityDic.
        name_text.color = CONST.characterQualityDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv.ToString()).equip_frame];
        int plus = main.masterData.quality_disp_data.GetData(lv.ToString()).quality_star;
        // The suffix appears only for a star count above zero: quality_star 2 gives " + 2" after
        // the localized name, and 0 gives nothing.
        string Plus = plus > 0 ? " +" + " " + plus : string.Empty;
        name_text.text = Localization.GetString(main.char_data.name.ToString()) + Plus;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetStarSlot(main.char_id.ToString(), star_obj);
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(lv_obj, "Lv.", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv.ToString());

        SetPower();
        SetSkillPoint();
    }

    public void SetSkillInfo(int index) {
        SkillUp_Btn script = skills_btn[index].GetComponent<SkillUp_Btn>();
        script.skill_data = MonoBehaviourSingleton<DataManager>.Instance.GetSkillData(skill_data[index]);
        script.SetInfo(index);
    }

    void SetLv() {
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(lv_obj, "Lv.", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv.ToString());
    }

    void SetPower() {
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(power_obj, Localization.GetString("036000033"), MonoBehaviourSingleton<CharacterStatManager>.Instance.Power(MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(main.char_id, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(main.char_id))).ToString());
    }

    void SetSkillPoint() {
        // A balance of 0 is wrapped in a red rich-text tag, so 0/20 shows the 0 in red. Any other
        // balance, such as 7/20, is plain.
        String skill_point = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point == 0 ? "<color=#FF0000FF>" + MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point + "</color>" + "/" + maxSkillPoint : MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point + "/" + maxSkillPoint;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(skill_obj, Localization.GetString("036000056"), skill_point);
    }

    void TimeCount() {
        // The countdown shows only while the SP timer reports a positive elapsed interval;
        // otherwise the text is hidden.
        if(Utility.GetTimerInterval(CONST.SPTIMEKEY)>0) {
            // This is the part of the current recovery cycle: an interval of 650 with a recovery
            // time of 300 leaves 50.
            double CountdownTime = Utility.GetTimerInterval(CONST.SPTIMEKEY) % preSPRecoverTime;
            // A remainder of exactly 0, or a balance at or above the VIP max, hides the countdown.
            if(CountdownTime > 0&&MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point<maxSkillPoint) {
                // Copies the whole elapsed interval, converted by Utility.LoadInt, into the
                // player's skill_point_countdown on every frame.
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point_countdown = Utility.LoadInt(Utility.GetTimerInterval(CONST.SPTIMEKEY));
                skillCoolTime_text.gameObject.SetActive(true);
                skillCoolTime_text.text = Localization.GetString("036000057", Utility.GetCountdownTimeSpan(CountdownTime).Minutes.ToString("00"), Utility.GetCountdownTimeSpan(CountdownTime).Seconds.ToString("00"));
                // When the span reads zero minutes and zero seconds, one point is added locally
                // and the label is refreshed. isalreadyplus blocks further increments on later
                // frames inside that same zero window and resets once a nonzero time shows.
                if(Utility.GetCountdownTimeSpan(CountdownTime).Minutes == 0) {
                    if(Utility.GetCountdownTimeSpan(CountdownTime).Seconds == 0) {
                        if(!isalreadyplus) {
                            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.skill_point++;
                            SetSkillPoint();
                            isalreadyplus = true;
                        }
                    } else
                        isalreadyplus = false;
                } else {
                    isalreadyplus = false;
                }

            } else {
                skillCoolTime_text.gameObject.SetActive(false);
            }
        } else {
            skillCoolTime_text.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs two phases of 0.3 each: the target skill's level object and power_obj grow to 1.2
    /// together, then shrink back to 1. At 0.1 the power gradient and skill level text turn green;
    /// after the shrink they go back to the red-bottomed gradient and white text. The particle is
    /// moved to mobj and played at once, without waiting for the sequence.
    /// </summary>
    public void ShowLevelUp (GameObject mobj ,GameObject targetskillBtn) {
        var sequence = DOTween.Sequence();
        sequence.Append(DOTween.To(() => targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.transform.localScale, x => targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.transform.localScale = x, new Vector3(1.2f, 1.2f, 1f), 0.3f));
        sequence.Join(DOTween.To(() => power_obj.transform.localScale, x => power_obj.transform.localScale = x, new Vector3(1.2f, 1.2f, 1f), 0.3f));
        sequence.InsertCallback(0.1f, () => {
            power_obj.SetActive(false);
            Utility.GetComponent<TextGradient>(power_obj, "Title_Text").topColor = new Color(255 / 255f, 240 / 255f, 1 / 255f);
            Utility.GetComponent<TextGradient>(power_obj, "Title_Text").bottomColor = new Color(150 / 255f, 255 / 255f, 93 / 255f);
            Utility.GetComponent<TextGradient>(power_obj, "Value_Text").topColor = new Color(255 / 255f, 240 / 255f, 1 / 255f);
            Utility.GetComponent<TextGradient>(power_obj, "Value_Text").bottomColor = new Color(150 / 255f, 255 / 255f, 93 / 255f);
            Utility.GetComponent<Text>(targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj, "SkillLevel_Text").color = new Color(126 / 255f, 255 / 255f, 100 / 255f); ;
            power_obj.SetActive(true);
        });
        sequence.Append(DOTween.To(() => targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.transform.localScale, x => targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj.transform.localScale = x, new Vector3(1f, 1f, 1f), 0.3f));
        sequence.Join(DOTween.To(() => power_obj.transform.localScale, x => power_obj.transform.localScale = x, new Vector3(1f, 1f, 1f), 0.3f));
        sequence.AppendCallback(() => {
            power_obj.SetActive(false);
            Utility.GetComponent<TextGradient>(power_obj, "Title_Text").topColor = new Color(255 / 255f, 240 / 255f, 1 / 255f);
            Utility.GetComponent<TextGradient>(power_obj, "Title_Text").bottomColor = new Color(238 / 255f, 48 / 255f, 61 / 255f);
            Utility.GetComponent<TextGradient>(power_obj, "Value_Text").topColor = new Color(255 / 255f, 240 / 255f, 1 / 255f);
            Utility.GetComponent<TextGradient>(power_obj, "Value_Text").bottomColor = new Color(238 / 255f, 48 / 255f, 61 / 255f);
            Utility.GetComponent<Text>(targetskillBtn.GetComponent<SkillUp_Btn>().skillLevel_Obj, "SkillLevel_Text").color = Color.white;
            power_obj.SetActive(true);
        });
        levelUp_Particle.gameObject.transform.position = mobj.transform.position;
        levelUp_Particle.gameObject.SetActive(true);
        levelUp_Particle.Play();
    }
}
