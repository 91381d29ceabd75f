using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using UnityEngine;
using APIClass;

/// <summary>
/// The units' skills in battle. A character's skill list (Char_Skill_Data.skill_list, in order) is
/// index 0 the attack, 1 skill_1, 2 skill_2 (the ultimate, cast on energy), 3 skill_3, and from 4 the
/// passives; the unit's skill_info levels start at index 1. Skills with a cool-down (their first
/// effect's skill_cd, shortened by cd_reduction_rate %) are used instead of the attack when ready.
/// A skill's effects (Effect_Data) are applied on its animation events: damage and heal through
/// HPManager, statuses through StatusManager, to the targets TargetManager picks.
/// </summary>
public class SkillManager : MonoBehaviourSingleton<SkillManager>
{
    public enum SkillCastType
    {
        Normal = 0,
        Contains_1 = 1,
        Contains_2 = 2,
        Contains_3 = 3,
        Contains_4 = 4,
    }

    /// <summary>Effect_Data.skill_type values besides the status kinds of StatusManager.StatusType.</summary>
    public const int EFFECT_DAMAGE = 1;
    public const int EFFECT_HEAL = 2;
    /// <summary>Effect_Data.value_type 2 is magical, anything else physical.</summary>
    public const int VALUE_MAGICAL = 2;
    public const int SKILL_2_INDEX = 2;
    private const int FIRST_PASSIVE_INDEX = 4;
    /// <summary>Energy a unit gets per second of fight (player side); HPManager adds one per hit landed.</summary>
    private const float ENERGY_PER_SECOND = 1f;

    private Dictionary<BasicAI, float[]> m_CoolDown = new Dictionary<BasicAI, float[]>();
    private Dictionary<BasicAI, List<int>> m_Passive = new Dictionary<BasicAI, List<int>>();

    #region Master data
    public static string AnimationName(int index)
    {
        return index <= 0 ? "attack" : "skill_" + index;
    }

    public ApiGenerator.Dict<Master_Data.Char_Skill_Data.Skill_List> GetCharSkill(string charId)
    {
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        if (master == null || master.char_skill_data == null || !Utility.StringCheck(charId) || !master.char_skill_data.ContainsKey(charId))
        {
            return null;
        }
        return master.char_skill_data.GetData(charId).skill_list;
    }

    public Master_Data.Char_Skill_Data.Skill_List GetSkillByIndex(string charId, int index)
    {
        var list = GetCharSkill(charId);
        return list != null && index >= 0 && index < list.Count ? list.GetDataByIndex(index) : null;
    }

    public Master_Data.Char_Skill_Data.Skill_List GetCharAttackSkill(string charId)
    {
        return GetSkillByIndex(charId, 0);
    }

    public Master_Data.Skill_Data GetSkillData(string skillId)
    {
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        if (master == null || master.skill_data == null || !Utility.StringCheck(skillId) || !master.skill_data.ContainsKey(skillId))
        {
            return new Master_Data.Skill_Data();
        }
        return master.skill_data.GetData(skillId);
    }

    public Master_Data.Effect_Data GetAttackEffect(string effectId)
    {
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        if (master == null || master.effect_data == null || !Utility.StringCheck(effectId) || !master.effect_data.ContainsKey(effectId))
        {
            return null;
        }
        return master.effect_data.GetData(effectId);
    }

    private Master_Data.Effect_Data FirstEffect(BasicAI ai, int index)
    {
        var skill = GetSkillByIndex(ai.ID, index);
        if (skill == null) return null;
        var data = GetSkillData((string)skill.skill_id);
        return data.skill_effect_id != null && data.skill_effect_id.Length > 0 ? GetAttackEffect((string)data.skill_effect_id[0]) : null;
    }

    /// <summary>Level of skill i of the list (the attack takes level 1).</summary>
    public int SkillLevel(BasicAI ai, int index)
    {
        var levels = ai.SkillLevel;
        if (index <= 0 || levels == null || index - 1 >= levels.Length) return 1;
        return Mathf.Max(1, (int)levels[index - 1]);
    }
    #endregion

    #region Register and cool-down
    /// <summary>The ultimate's energy cost: its first effect's skill_cost.</summary>
    public int GetSkill2Cost(BasicAI ai)
    {
        var effect = FirstEffect(ai, SKILL_2_INDEX);
        return effect == null ? 0 : Mathf.RoundToInt(effect.skill_cost);
    }

    public void RegisterSkill(BasicAI ai)
    {
        var list = GetCharSkill(ai.ID);
        m_CoolDown[ai] = new float[list == null ? 0 : list.Count];
    }

    public void RegisterPassiveSkill(BasicAI ai)
    {
        var list = GetCharSkill(ai.ID);
        var passives = new List<int>();
        for (int i = FIRST_PASSIVE_INDEX; list != null && i < list.Count; i++)
        {
            passives.Add(i);
        }
        m_Passive[ai] = passives;
    }

    /// <summary>Every skill with a cool-down starts it now (the start of the fight or the spawn).</summary>
    public void StartSkillCD(BasicAI ai)
    {
        if (!m_CoolDown.ContainsKey(ai)) RegisterSkill(ai);
        var cd = m_CoolDown[ai];
        for (int i = 1; i < cd.Length; i++)
        {
            cd[i] = CoolDown(ai, i);
        }
    }

    private float CoolDown(BasicAI ai, int index)
    {
        var effect = FirstEffect(ai, index);
        if (effect == null) return 0f;
        var reduction = CharacterStatManager.Instance.SkillRate(CharacterStatManager.Instance.ConvertToData(ai),
            StatusManager.Instance.GetBuffRate(ai, ENUM.StatType.cd_reduction_rate, false), ENUM.StatType.cd_reduction_rate);
        return Mathf.Max(0f, (int)effect.skill_cd * (1f - reduction / 100f));
    }

    /// <summary>skill_1 or skill_3 when its cool-down is over, else the attack.</summary>
    public int NextSkillIndex(BasicAI ai)
    {
        if (m_CoolDown.ContainsKey(ai))
        {
            var cd = m_CoolDown[ai];
            foreach (var i in new[] { 1, 3 })
            {
                if (i < cd.Length && cd[i] <= 0f && FirstEffect(ai, i) != null && (int)FirstEffect(ai, i).skill_cd > 0)
                {
                    cd[i] = CoolDown(ai, i);
                    return i;
                }
            }
        }
        return 0;
    }

    /// <summary>The ultimate is ready when the unit's energy reaches its cost.</summary>
    public bool IsSkill2Ready(BasicAI ai)
    {
        return ai != null && !ai.IsDead && ai.Cost > 0 && ai.Energy >= ai.Cost && !ai.IsSkill_2 && !ai.IsCasting
            && !StatusManager.Instance.HasDisableStatus(ai);
    }

    /// <summary>Casts the ultimate: a player-side cast pauses the fight (GameplayManager.Casting).</summary>
    public void CastSkill2(BasicAI ai)
    {
        if (!IsSkill2Ready(ai) || GameplayManager.Instance.IsCasting) return;
        if (ai.IsPlayer)
        {
            GameplayManager.Instance.Casting(ai);
        }
        PreCastSkill2(ai);
    }

    /// <summary>Plays the ultimate; its effects land on its events.</summary>
    public void PreCastSkill2(BasicAI ai)
    {
        ai.ClearEnergy();
        var effect = FirstEffect(ai, SKILL_2_INDEX);
        if (effect != null)
        {
            var targets = TargetManager.Instance.GetTarget(ai, effect);
            if (targets != null && targets.Length > 0) ai.SetTargetAI(targets);
        }
        ai.CastSkill_2();
    }

    private void Update()
    {
        if (GameplayManager.Instance.GameState != GameplayManager.State.Start || GameplayManager.Instance.IsPause)
        {
            return;
        }
        var dt = Time.deltaTime * GameplayManager.Instance.TimeScale;
        foreach (var pair in m_CoolDown)
        {
            if (pair.Key == null || pair.Key.IsDead) continue;
            if (!GameplayManager.Instance.IsCasting)
            {
                for (int i = 0; i < pair.Value.Length; i++) pair.Value[i] -= dt;
                if (pair.Key.IsCDStarted)
                {
                    pair.Key.AddEnergy(ENERGY_PER_SECOND * dt * (1f + EnergyRegen(pair.Key) / 100f));
                }
            }
        }
        // Ultimates go off by themselves while auto is on (enemies always).
        foreach (var ai in new List<BasicAI>(m_CoolDown.Keys))
        {
            if (ai == null || !ai.gameObject.activeSelf || ai == AIManager.Instance.Support_AI) continue;
            if ((!ai.IsPlayer || GameplayManager.Instance.IsAuto) && IsSkill2Ready(ai) && ai.IsReady)
            {
                CastSkill2(ai);
            }
        }
    }

    private float EnergyRegen(BasicAI ai)
    {
        return CharacterStatManager.Instance.SkillRate(CharacterStatManager.Instance.ConvertToData(ai),
            StatusManager.Instance.GetBuffRate(ai, ENUM.StatType.energy_regen_rate, false), ENUM.StatType.energy_regen_rate);
    }

    public void RemoveAI(BasicAI ai)
    {
        m_CoolDown.Remove(ai);
        m_Passive.Remove(ai);
    }
    #endregion

    #region Effects
    /// <summary>The "hit" event of the playing skill: its effects land.</summary>
    public void CheckOnHitEffect(BasicAI ai)
    {
        CastSkillEffects(ai, ai.SkillIndex);
    }

    /// <summary>Any other event of the playing skill: its effects land when the skill names that event.</summary>
    public void CheckEffect(BasicAI ai, string eventName)
    {
        var skill = GetSkillByIndex(ai.ID, ai.SkillIndex);
        if (skill != null && skill.event_name != null)
        {
            foreach (var name in skill.event_name)
            {
                if ((string)name == eventName)
                {
                    CastSkillEffects(ai, ai.SkillIndex);
                    return;
                }
            }
        }
    }

    /// <summary>Passives that act on the own side when the side is placed.</summary>
    public void CheckEntryPassiveSkill(BasicAI ai)
    {
        CastPassive(ai, false);
    }

    /// <summary>Passives that weaken the other side when the side is placed.</summary>
    public void CheckBattleDebuffSkill(BasicAI ai)
    {
        CastPassive(ai, true);
    }

    /// <summary>Passives whose passive_condition is the given one act again (after a death on the side).</summary>
    public void CheckPassiveSkill(BasicAI ai, SkillCastType type)
    {
        if (ai == null || ai.IsDead || !m_Passive.ContainsKey(ai)) return;
        foreach (var index in m_Passive[ai])
        {
            var skill = GetSkillByIndex(ai.ID, index);
            if (skill == null) continue;
            var data = GetSkillData((string)skill.skill_id);
            if ((int)data.passive_condition == (int)type && data.passive_effect_id != null)
            {
                foreach (var effectId in data.passive_effect_id)
                {
                    var effect = GetAttackEffect((string)effectId);
                    if (effect != null) ApplyEffect(ai, effect, SkillLevel(ai, index));
                }
            }
        }
    }

    private void CastPassive(BasicAI ai, bool enemyFaction)
    {
        if (ai == null || ai.IsDead || !m_Passive.ContainsKey(ai)) return;
        foreach (var index in m_Passive[ai])
        {
            var skill = GetSkillByIndex(ai.ID, index);
            if (skill == null) continue;
            var data = GetSkillData((string)skill.skill_id);
            if (data.skill_effect_id == null) continue;
            foreach (var effectId in data.skill_effect_id)
            {
                var effect = GetAttackEffect((string)effectId);
                if (effect != null && ((int)effect.target_faction == TargetManager.FACTION_ENEMY) == enemyFaction)
                {
                    ApplyEffect(ai, effect, SkillLevel(ai, index));
                }
            }
        }
    }

    private void CastSkillEffects(BasicAI ai, int index)
    {
        if (ai == null || ai.IsDead) return;
        var skill = GetSkillByIndex(ai.ID, index);
        if (skill == null) return;
        var data = GetSkillData((string)skill.skill_id);
        if (data.skill_effect_id == null) return;
        foreach (var effectId in data.skill_effect_id)
        {
            var effect = GetAttackEffect((string)effectId);
            if (effect != null) ApplyEffect(ai, effect, SkillLevel(ai, index));
        }
    }

    /// <summary>One effect on its targets (the unit's own target first for an attack on the other side).</summary>
    public void ApplyEffect(BasicAI from, Master_Data.Effect_Data effect, int level)
    {
        var targets = TargetManager.Instance.GetTarget(from, effect);
        if ((targets == null || targets.Length == 0) && (int)effect.target_faction == TargetManager.FACTION_ENEMY
            && from.TargetAIs != null && from.TargetAIs.Length > 0 && from.TargetAIs[0] != null && !from.TargetAIs[0].IsDead)
        {
            targets = new[] { from.TargetAIs[0] };
        }
        if (targets == null) return;
        foreach (var target in targets)
        {
            if (target == null || target.IsDead) continue;
            switch ((int)effect.skill_type)
            {
                case EFFECT_DAMAGE:
                    HPManager.Instance.Attack(from, target, effect, level);
                    break;
                case EFFECT_HEAL:
                    HPManager.Instance.Heal(target, HPManager.Instance.HealValue(from, target, effect, level));
                    break;
                default:
                    AddStatuses(from, target, effect, level);
                    break;
            }
        }
    }

    /// <summary>
    /// The effect's statuses with the payload StatusManager reads for its kind: Buff/Debuff/Passive
    /// [rate c, value b × level, statValue a, duration d], DOT [value (a × attack + b × level), tick c,
    /// duration d], removal [rate a, count b, duration d].
    /// </summary>
    private void AddStatuses(BasicAI from, BasicAI target, Master_Data.Effect_Data effect, int level)
    {
        if (effect.status == null) return;
        foreach (var id in effect.status)
        {
            if (!Utility.StringCheck((string)id)) continue;
            switch ((StatusManager.StatusType)(int)effect.skill_type)
            {
                case StatusManager.StatusType.Buff:
                case StatusManager.StatusType.Passive:
                case StatusManager.StatusType.Entry:
                    StatusManager.Instance.AddBuffStatus(id, effect, from, target, new object[] { (float)effect.parameter_c, effect.parameter_b * level, (float)effect.parameter_a, (float)effect.parameter_d });
                    break;
                case StatusManager.StatusType.Debuff:
                    StatusManager.Instance.AddDebuffStatus(id, effect, from, target, new object[] { (float)effect.parameter_c, effect.parameter_b * level, (float)effect.parameter_a, (float)effect.parameter_d });
                    break;
                case StatusManager.StatusType.DOTDmg:
                    StatusManager.Instance.AddDOTDmg(id, effect, from, target, new object[] { HPManager.Instance.AttackValue(from, effect) * effect.parameter_a + effect.parameter_b * level, (float)effect.parameter_c, (float)effect.parameter_d });
                    break;
                case StatusManager.StatusType.DOTHeal:
                    StatusManager.Instance.AddDOTHeal(id, effect, from, target, new object[] { HPManager.Instance.AttackValue(from, effect) * effect.parameter_a + effect.parameter_b * level, (float)effect.parameter_c, (float)effect.parameter_d });
                    break;
                case StatusManager.StatusType.DOTRemoveStatusN:
                case StatusManager.StatusType.DOTRemoveStatusP:
                    StatusManager.Instance.AddDOTRemoveStatus(id, effect, from, target, new object[] { (float)effect.parameter_a, (float)effect.parameter_b, (float)effect.parameter_d });
                    break;
            }
        }
    }
    #endregion
}
