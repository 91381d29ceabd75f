using ElneRo;
using UnityEngine;
using APIClass;

/// <summary>
/// HP changes in battle. An attack (Effect_Data skill_type 1):
///   hit chance = clamp(hit_base + hit, 0, hit_max) - clamp(dodge_base + dodge, 0, dodge_max) (in %);
///   base = attack × parameter_a + parameter_b × skill level (attack and defence physical, or magical
///   for value_type 2; the defence less the attacker's penetration);
///   damage = base × attack / (attack + defence) × class_rate × (1 + attribute bonus %)
///            × (1 + all_dmg_rate + p/m_dmg_rate - all/p/m_dmg_reduction_rate of the target, in %);
///   a critical hit (chance clamp(cri_mtp × crit, 0, cri_max) - clamp(crit resist, 0, defcri_max))
///   multiplies it by 1.5 + (crit_dmg_rate - crit_dmg_reduction_rate) %.
/// The shield status (221) takes damage first. A heal is attack × a + b × level, raised by the
/// caster's heal_rate and the target's healed_rate (%).
/// </summary>
public class HPManager : MonoBehaviourSingleton<HPManager>
{
    public const string SHIELD_STATUS = "221";
    private const float CRIT_DAMAGE = 1.5f;
    private static readonly Color NORMAL = Color.white;
    private static readonly Color CRIT = Color.yellow;

    /// <summary>The last change, for the HUD and tests: unit, amount (negative for damage), crit.</summary>
    public System.Action<BasicAI, int, bool> onChange;

    public void Attack(BasicAI from, BasicAI target, Master_Data.Effect_Data effect, int level)
    {
        if (from == null || target == null || target.IsDead) return;
        var fromData = CharacterStatManager.Instance.ConvertToData(from);
        var toData = CharacterStatManager.Instance.ConvertToData(target);
        var hit = Mathf.Clamp(Formula("hit_base") + Rate(fromData, ENUM.StatType.hit_rate), 0f, Formula("hit_max"))
                - Mathf.Clamp(Formula("dodge_base") + Rate(toData, ENUM.StatType.dodge_rate), 0f, Formula("dodge_max"));
        if (Random.Range(0f, 100f) >= hit)
        {
            Damage(target, 0, NORMAL, false);
            return;
        }
        var magical = (int)effect.value_type == SkillManager.VALUE_MAGICAL;
        float atk = AttackValue(from, effect);
        float def = magical ? CharacterStatManager.Instance.MagicalDef(toData) : CharacterStatManager.Instance.PhysicalDef(toData);
        def = Mathf.Max(0f, def - CharacterStatManager.Instance.SkillValue(fromData, StatusManager.Instance.GetBuffValue(from, ENUM.StatType.penetration, false), ENUM.StatType.penetration));
        float value = atk * effect.parameter_a + effect.parameter_b * level;
        value *= atk + def > 0f ? atk / (atk + def) : 1f;
        value *= ClassRate(from) * (1f + AttributeBonus(from, target) / 100f);
        float rate = Skill(fromData, ENUM.StatType.all_dmg_rate) + Skill(fromData, magical ? ENUM.StatType.m_dmg_rate : ENUM.StatType.p_dmg_rate)
                   - Skill(toData, ENUM.StatType.all_dmg_reduction_rate) - Skill(toData, magical ? ENUM.StatType.m_dmg_reduction_rate : ENUM.StatType.p_dmg_reduction_rate);
        value *= Mathf.Max(0f, 1f + rate / 100f);
        var crit = Mathf.Clamp(Formula("cri_mtp") * Rate(fromData, ENUM.StatType.crit_rate), 0f, Formula("cri_max"))
                 - Mathf.Clamp(Rate(toData, ENUM.StatType.crit_resist_rate), 0f, Formula("defcri_max"));
        var isCrit = Random.Range(0f, 100f) < crit;
        if (isCrit)
        {
            value *= Mathf.Max(1f, CRIT_DAMAGE + (Skill(fromData, ENUM.StatType.crit_dmg_rate) - Skill(toData, ENUM.StatType.crit_dmg_reduction_rate)) / 100f);
        }
        from.AddEnergy(1f);
        Damage(target, Mathf.Max(1, Mathf.RoundToInt(value)), isCrit ? CRIT : NORMAL, isCrit);
    }

    /// <summary>The caster's attack of the effect's kind (physical, or magical for value_type 2).</summary>
    public float AttackValue(BasicAI from, Master_Data.Effect_Data effect)
    {
        var data = CharacterStatManager.Instance.ConvertToData(from);
        return (int)effect.value_type == SkillManager.VALUE_MAGICAL ? CharacterStatManager.Instance.MagicalAtk(data) : CharacterStatManager.Instance.PhysicalAtk(data);
    }

    public int HealValue(BasicAI from, BasicAI target, Master_Data.Effect_Data effect, int level)
    {
        float value = AttackValue(from, effect) * effect.parameter_a + effect.parameter_b * level;
        value *= 1f + (Skill(CharacterStatManager.Instance.ConvertToData(from), ENUM.StatType.heal_rate)
                     + Skill(CharacterStatManager.Instance.ConvertToData(target), ENUM.StatType.healed_rate)) / 100f;
        return Mathf.Max(0, Mathf.RoundToInt(value));
    }

    /// <summary>Takes HP (the shield first); 0 HP makes the unit die.</summary>
    public void Damage(BasicAI target, int value, Color textColor, bool isCrit)
    {
        if (target == null || target.IsDead) return;
        var shield = Mathf.RoundToInt(StatusManager.Instance.StatusValue(SHIELD_STATUS, target, false));
        if (shield > 0 && value > 0)
        {
            var absorbed = Mathf.Min(shield, value);
            StatusManager.Instance.CheckStatus(SHIELD_STATUS, target, absorbed);
            value -= absorbed;
        }
        target.SetHP(target.HP - value);
        if (onChange != null) onChange(target, -value, isCrit);
        if (target.HP <= 0)
        {
            target.Stop();
            target.CheckDeath();
        }
    }

    public void Heal(BasicAI target, int value)
    {
        if (target == null || target.IsDead) return;
        target.SetHP(Mathf.Min(target.HP + value, target.MaxHP));
        if (onChange != null) onChange(target, value, false);
    }

    private static float Formula(string key)
    {
        var master = GameAPI.Instance.GetMaster_Data();
        return master != null && master.formula_table_data != null && master.formula_table_data.ContainsKey(key)
            ? master.formula_table_data.GetData(key).formula_value : 0f;
    }

    private static float Rate(CharacterStatManager.Data data, ENUM.StatType type)
    {
        return CharacterStatManager.Instance.RateValue(data, StatusManager.Instance.GetBuffRate(data.ai, type, false), type);
    }

    private static float Skill(CharacterStatManager.Data data, ENUM.StatType type)
    {
        return CharacterStatManager.Instance.SkillRate(data, StatusManager.Instance.GetBuffRate(data.ai, type, false), type);
    }

    private static float ClassRate(BasicAI ai)
    {
        var c = DataManager.Instance.GetCharacterData(ai.ID);
        return c != null && (float)c.class_rate > 0f ? (float)c.class_rate : 1f;
    }

    /// <summary>attributes_data: the attacker's attribute beats target_attribute by bonus_value %.</summary>
    private static float AttributeBonus(BasicAI from, BasicAI target)
    {
        var master = GameAPI.Instance.GetMaster_Data();
        var a = DataManager.Instance.GetCharacterData(from.ID);
        var b = DataManager.Instance.GetCharacterData(target.ID);
        if (master == null || master.attributes_data == null || a == null || b == null) return 0f;
        var key = ((int)a.attribute_type).ToString();
        if (!master.attributes_data.ContainsKey(key)) return 0f;
        var row = master.attributes_data.GetData(key);
        return row.target_attribute == (int)b.attribute_type ? row.bonus_value : 0f;
    }
}
