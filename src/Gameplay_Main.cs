/*
 * Shows the battle HUD and keeps it in step with GameplayManager and AIManager. Refresh runs on In
 * and every frame, rewriting the wave, timer, speed, auto and support views from their state. It
 * also clones one skill button per new party unit, recorded in m_SkillButtons. Clicks come through
 * EventListener into OnClickFunction, which matches the clicked object against the fixed buttons
 * first and the cloned skill buttons last, then calls the matching manager.
 */
using System.Collections.Generic;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle HUD: wave and timer, one ultimate button per party unit (with its energy), the
/// support friend's button, speed,
/// auto and pause, the casting mask and the boss warning.
/// </summary>
public class Gameplay_Main : GamePanel
{
    public Text wave_Text;
    public Text time_Text;
    public GameObject speed_Obj;
    public Text speed_Text;
    public GameObject auto_Obj;
    public Text auto_Text;
    public GameObject pause_Obj;
    public GameObject mask_Obj;
    public GameObject warning_Obj;
    public Text warning_Text;
    public GameObject skill_Obj;
    public GameObject support_Obj;

    private const float WARNING_TIME = 2f;
    /// <summary>
    /// The speed button cycles through these values in order and wraps back to the first.
    /// </summary>
    private static readonly float[] SPEEDS = { 1f, 2f };

    /// <summary>
    /// Each cloned skill button maps to the party unit it casts for. Refresh adds entries as units
    /// appear, and a dead unit keeps its button.
    /// </summary>
    private Dictionary<GameObject, BasicAI> m_SkillButtons = new Dictionary<GameObject, BasicAI>();
    private int m_SpeedIndex = 0;

    private void Awake()
    {
        EventListener.Get(speed_Obj).onClick = OnClickFunction;
        EventListener.Get(auto_Obj).onClick = OnClickFunction;
        EventListener.Get(pause_Obj).onClick = OnClickFunction;
        EventListener.Get(support_Obj).onClick = OnClickFunction;
        warning_Obj.SetActive(false);
        // skill_Obj is only the template that Refresh clones, so it stays hidden itself.
        skill_Obj.SetActive(false);
    }

    public override void In()
    {
        base.In();
        m_SpeedIndex = 0;
        var typeData = GameplayManager.Instance.StageTypeData;
        // With no stage type data, both the speed and auto buttons are shown; otherwise the stage
        // type's flags decide.
        speed_Obj.SetActive(typeData == null || (bool)typeData.accelerator);
        auto_Obj.SetActive(typeData == null || !(bool)typeData.lock_auto);
        Refresh();
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == speed_Obj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // For example, index 1 gives (1 + 1) % 2 = 0, so speed goes back to 1x.
            m_SpeedIndex = (m_SpeedIndex + 1) % SPEEDS.Length;
            GameplayManager.Instance.SetSpeed(SPEEDS[m_SpeedIndex]);
        }
        else if (obj == auto_Obj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameplayManager.Instance.SetAuto(!GameplayManager.Instance.IsAuto);
        }
        else if (obj == pause_Obj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The battle is paused before the exit message opens, so nothing moves behind it.
            GameplayManager.Instance.Pause(true);
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000069"), string.Empty, MessageType.ExitGameplay);
        }
        else if (obj == support_Obj)
        {
            // The support friend comes in once, for its ultimate, while the fight is on.
            if (AIManager.Instance.Support_AI != null && GameplayManager.Instance.GameState == GameplayManager.State.Start && !GameplayManager.Instance.IsCasting)
            {
                // Hidden at once; Refresh then keeps it hidden while the support unit's ultimate
                // runs.
                support_Obj.SetActive(false);
                AIManager.Instance.CastSupport();
            }
        }
        else if (m_SkillButtons.ContainsKey(obj))
        {
            // Checked last because the clones are never one of the fixed buttons above.
            SkillManager.Instance.CastSkill2(m_SkillButtons[obj]);
        }
    }

    /// <summary>The boss of the wave is coming: its name and the wave's power, for a moment.</summary>
    public void Warning(string bossId, int wavePower)
    {
        var data = DataManager.Instance.GetCharacterData(bossId);
        warning_Text.text = "WARNING " + (data != null ? Localization.GetString((string)data.name) : bossId) + " " + wavePower;
        warning_Obj.SetActive(true);
        AudioManager.Instance.PlayEffect("boss_sound");
        // Hides the warning after WARNING_TIME (2 seconds). The null check covers the object being
        // destroyed before the callback fires.
        DOTween.Sequence().AppendInterval(WARNING_TIME).AppendCallback(() =>
        {
            if (warning_Obj != null) warning_Obj.SetActive(false);
        });
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        var gm = GameplayManager.Instance;
        // Empty when the stage has no waves; Min keeps the text from showing a wave past the last.
        wave_Text.text = gm.MaxWave > 0 ? "Wave " + Mathf.Min(gm.Wave, gm.MaxWave) + "/" + gm.MaxWave : string.Empty;
        // For example, 125.7 seconds gives 02:05.
        time_Text.text = Mathf.FloorToInt(gm.GameTimer / 60f).ToString("00") + ":" + (Mathf.FloorToInt(gm.GameTimer) % 60).ToString("00");
        speed_Text.text = "x" + gm.TimeScale;
        auto_Text.text = gm.IsAuto ? "AUTO ON" : "AUTO OFF";
        mask_Obj.SetActive(gm.IsMask);
        // Shown only while the support unit is active, not in its ultimate, and the fight has
        // started.
        support_Obj.SetActive(AIManager.Instance.Support_AI != null && AIManager.Instance.Support_AI.gameObject.activeSelf && !AIManager.Instance.Support_AI.IsSkill_2 && gm.GameState == GameplayManager.State.Start);

        foreach (var ai in AIManager.Instance.PlayerAI_List)
        {
            if (ai != null && !m_SkillButtons.ContainsValue(ai))
            {
                // The clone goes under the template's parent, so it joins the same layout.
                var button = Instantiate(skill_Obj, skill_Obj.transform.parent);
                button.name = "Skill_" + ai.ID;
                button.SetActive(true);
                EventListener.Get(button).onClick = OnClickFunction;
                m_SkillButtons.Add(button, ai);
            }
        }
        foreach (var pair in m_SkillButtons)
        {
            var ai = pair.Value;
            var text = pair.Key.GetComponent<Text>();
            if (ai == null || text == null) continue;
            // Energy is floored: 35.8 of cost 100 shows as "EP 35/100", and a dead unit shows its
            // ID and a dash.
            text.text = ai.IsDead ? ai.ID + " -" : ai.ID + " EP " + Mathf.FloorToInt(ai.Energy) + "/" + ai.Cost;
        }
    }
}
