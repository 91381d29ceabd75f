/*
 * Mirrors one battle character's live figures into public fields so they can be read while the
 * game runs. Each frame, Update first turns the attached BasicAI into a CharacterStatManager.Data
 * once, then calls UpdateStat on every later frame. UpdateStat combines base stats from
 * CharacterStatManager with buffs from StatusManager and caps from the formula table in GameAPI's
 * master data. It also rebuilds an array that summarises the character's active statuses.
 */
using UnityEngine;
using ElneRo;

/// <summary>
/// Unity calls Update on this component once per frame; every field below is overwritten from the
/// managers, so values typed in the Inspector for the derived stats do not last past the next
/// update.
/// </summary>
public class StatDisplay : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class writes the running totals (allDamage, allCritDamage, allDamageSustain,
    /// critSustain and the DOT totals and tick counts). It only divides them into averages, so they
    /// stay zero unless set from elsewhere.
    /// </summary>
    public float allDamage;
    public float averageDPS;
    public float allCritDamage;
    public float averageCritDPS;
    public float allDamageSustain;
    public float averageSustain;
    public float critSustain;
    public float averageCritSustain;
    public float allDOTDamage;
    public float averageDOTDamage;
    public float allDOTTick;
    public float allDOTWDDamage;
    public float averageDOTWDDamage;
    public float allDOTWDTick;
    public float allHeal;
    public float allHealed;
    public float allVampiric;
    public float allPctHealed;
    public float allReflect;
    public float allReflectSustain;
    public float shieldValue;

    /// <summary>
    /// HPPct is HP as a percentage of maxHP, e.g. 450 of 600 gives 75.
    /// </summary>
    public float HP;
    public float maxHP;
    public float HPPct;

    public float patk;
    public float matk;
    public float hp;
    public float pdef;
    public float mdef;
    public float crit_rate;
    public float crit_resist_rate;
    public float hit_rate;
    public float dodge_rate;
    public float patk_rate;
    public float matk_rate;
    public float pm_atk_rate;
    public float pdef_rate;
    public float mdef_rate;
    public float pm_def_rate;
    public float pdmg_reduction_rate;
    public float mdmg_reduction_rate;
    public float all_dmg_reduction_rate;
    public float heal_rate;
    public float healed_rate;
    public float crit_dmg_rate;
    public float crit_dmg_reduction_rate;
    public float shield_rate;
    public float penetration;
    public float cd_reduction_rate;
    public float hp_rate;
    public float energy_regen_rate;
    public float reflect_dmg_reduction_rate;
    public float all_dmg_rate;
    public float pm_atk;
    public float pm_def;
    public float max_hp_regen_rate;
    public float pdmg_rate;
    public float mdmg_rate;

    /// <summary>
    /// Rebuilt as a new array on each UpdateStat call, one entry per status key held for this
    /// character, or empty when it has none.
    /// </summary>
    public Status[] status;

    [System.Serializable]
    public class Status {
        public string id;
        public int count;
        public float value;
        public float rate;
        public float buffStat;
        public string type;
    }

    /// <summary>
    /// Stays null until a BasicAI is found. Its ai member is the character that every StatusManager
    /// query below is made for.
    /// </summary>
    CharacterStatManager.Data m_Data;

    // Update is called once per frame
    void Update()
    {
        // The conversion happens on the first frame a BasicAI is present. That frame does not
        // update stats, so figures first appear one frame later. With no BasicAI and no data, the
        // component does nothing.
        if (GetComponent<BasicAI>() != null && m_Data == null) {
            var battleAI = GetComponent<BasicAI>();
            m_Data = CharacterStatManager.Instance.ConvertToData(battleAI);
        }
        else if (m_Data != null) {
            UpdateStat();
        }
    }

    /// <summary>
    /// Recomputes every displayed figure from scratch. It needs m_Data to be set, which Update
    /// guarantees before calling it.
    /// </summary>
    void UpdateStat() {
        // Averages and the shield value refresh only while the game is in the Start state. In
        // other states they keep their last values, while the HP and stat lines below still update
        // every frame.
        if (GameplayManager.Instance.GameState == GameplayManager.State.Start) {
            // Each average is recomputed only when its total is positive. A zero total leaves the
            // previous average in place instead of dividing zero by the timer.
            if (allDamage > 0) averageDPS = allDamage / GameplayManager.Instance.GameTimer;
            if (allCritDamage > 0) averageCritDPS = allCritDamage / GameplayManager.Instance.GameTimer;
            if (allDamageSustain > 0) averageSustain = allDamageSustain / GameplayManager.Instance.GameTimer;
            if (critSustain > 0) averageCritSustain = critSustain / GameplayManager.Instance.GameTimer;

            // Per-tick averages need both a damage total and a tick count above zero, e.g. 300
            // damage over 6 ticks gives 50.
            if (allDOTDamage > 0 && allDOTTick > 0) averageDOTDamage = allDOTDamage / allDOTTick;
            if (allDOTWDDamage > 0 && allDOTWDTick > 0) averageDOTWDDamage = allDOTWDDamage / allDOTWDTick;

            // Reads status id "221" with the flag set to true. The status rows below pass false
            // for the same kind of query.
            shieldValue = StatusManager.Instance.StatusValue("221", m_Data.ai, true);
        }

        HP = m_Data.ai.HP;
        maxHP = m_Data.ai.MaxHP;
        HPPct = HP / maxHP * 100;

        // Flat stats are the character's stat value plus the flat buff amount, e.g. 200 base p_atk
        // plus a 30 buff gives 230.
        patk = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.p_atk) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.p_atk);
        matk = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.m_atk) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.m_atk);
        hp = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.hp) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.hp);
        pdef = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.p_def) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.p_def);
        mdef = CharacterStatManager.Instance.StatValue(m_Data, ENUM.StatType.m_def) + StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.m_def);

        // The crit rate formula uses two formula-table entries. cri_mtp multiplies the rate value
        // as a float. cri_max goes through Utility.LoadInt and is held as an int upper bound.
        float cri_max_ = GameAPI.Instance.GetMaster_Data().formula_table_data.GetData("cri_mtp").formula_value;
        int crit_max_ = Utility.LoadInt(GameAPI.Instance.GetMaster_Data().formula_table_data.GetData("cri_max").formula_value);
        float crit_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_rate);
        // Result is cri_mtp times RateValue, clamped to the range 0 to cri_max. For example, a
        // multiplier of 0.5 and a RateValue of 40 give 20, which stays under a cap of 30. A
        // RateValue of 80 would give 40, which is clamped to 30.
        crit_rate = Mathf.Clamp(cri_max_ * CharacterStatManager.Instance.RateValue(m_Data, crit_rate_, ENUM.StatType.crit_rate), 0, crit_max_);

        int defcri_max_ = Utility.LoadInt(GameAPI.Instance.GetMaster_Data().formula_table_data.GetData("defcri_max").formula_value);
        float crit_resist_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_resist_rate);
        // Crit resist has no multiplier or base. It is RateValue alone, clamped between 0 and
        // defcri_max.
        crit_resist_rate = Mathf.Clamp(CharacterStatManager.Instance.RateValue(m_Data, crit_resist_rate_, ENUM.StatType.crit_resist_rate), 0, defcri_max_);

        int hit_base_ = Utility.LoadInt(GameAPI.Instance.GetMaster_Data().formula_table_data.GetData("hit_base").formula_value);
        int hit_max_ = Utility.LoadInt(GameAPI.Instance.GetMaster_Data().formula_table_data.GetData("hit_max").formula_value);
        float hit_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.hit_rate);
        // Hit adds a flat table base before clamping. For example, hit_base 90 plus a RateValue of
        // 15 gives 105, which a hit_max of 100 reduces to 100.
        hit_rate = Mathf.Clamp(hit_base_ + CharacterStatManager.Instance.RateValue(m_Data, hit_rate_, ENUM.StatType.hit_rate), 0, hit_max_);

        int dodge_base_ = Utility.LoadInt(GameAPI.Instance.GetMaster_Data().formula_table_data.GetData("dodge_base").formula_value);
        int dodge_max_ = Utility.LoadInt(GameAPI.Instance.GetMaster_Data().formula_table_data.GetData("dodge_max").formula_value);
        float dodge_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.dodge_rate);
        // Dodge follows the same base-plus-rate-then-clamp pattern as hit, using its own
        // dodge_base and dodge_max entries.
        dodge_rate = Mathf.Clamp(dodge_base_ + CharacterStatManager.Instance.RateValue(m_Data, dodge_rate_, ENUM.StatType.dodge_rate), 0, dodge_max_);

        // From here on, rate stats pass the buff rate through SkillRate and are not clamped here.
        // Only crit, crit resist, hit and dodge use RateValue and table caps.
        float patk_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_atk_rate);
        patk_rate = CharacterStatManager.Instance.SkillRate(m_Data, patk_rate_, ENUM.StatType.p_atk_rate);

        float matk_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_atk_rate);
        matk_rate = CharacterStatManager.Instance.SkillRate(m_Data, matk_rate_, ENUM.StatType.m_atk_rate);

        float pm_atk_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.pm_atk_rate);
        pm_atk_rate = CharacterStatManager.Instance.SkillRate(m_Data, pm_atk_rate_, ENUM.StatType.pm_atk_rate);

        float pdef_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_def_rate);
        pdef_rate = CharacterStatManager.Instance.SkillRate(m_Data, pdef_rate_, ENUM.StatType.p_def_rate);

        float mdef_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_def_rate);
        mdef_rate = CharacterStatManager.Instance.SkillRate(m_Data, mdef_rate_, ENUM.StatType.m_def_rate);

        float pm_def_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.pm_def_rate);
        pm_def_rate = CharacterStatManager.Instance.SkillRate(m_Data, pm_def_rate_, ENUM.StatType.pm_def_rate);

        float pdmg_reduction_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_dmg_reduction_rate);
        pdmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, pdmg_reduction_rate_, ENUM.StatType.p_dmg_reduction_rate);

        float mdmg_reduction_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_dmg_reduction_rate);
        mdmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, mdmg_reduction_rate_, ENUM.StatType.m_dmg_reduction_rate);

        float all_dmg_reduction_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.all_dmg_reduction_rate);
        all_dmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, all_dmg_reduction_rate_, ENUM.StatType.all_dmg_reduction_rate);

        float heal_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.heal_rate);
        heal_rate = CharacterStatManager.Instance.SkillRate(m_Data, heal_rate_, ENUM.StatType.heal_rate);

        float healed_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.healed_rate);
        healed_rate = CharacterStatManager.Instance.SkillRate(m_Data, healed_rate_, ENUM.StatType.healed_rate);

        float crit_dmg_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_dmg_rate);
        crit_dmg_rate = CharacterStatManager.Instance.SkillRate(m_Data, crit_dmg_rate_, ENUM.StatType.crit_dmg_rate);

        float crit_dmg_reduction_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_dmg_reduction_rate);
        crit_dmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, crit_dmg_reduction_rate_, ENUM.StatType.crit_dmg_reduction_rate);

        float shield_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.shield_rate);
        shield_rate = CharacterStatManager.Instance.SkillRate(m_Data, shield_rate_, ENUM.StatType.shield_rate);

        // Penetration, pm_atk and pm_def differ from the rates around them. They take the flat
        // buff value from GetBuffValue and combine it with SkillValue, not SkillRate.
        float penetration_ = StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.penetration);
        penetration = CharacterStatManager.Instance.SkillValue(m_Data, penetration_, ENUM.StatType.penetration);

        float cd_reduction_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.cd_reduction_rate);
        cd_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, cd_reduction_rate_, ENUM.StatType.cd_reduction_rate);

        float hp_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.hp_rate);
        hp_rate = CharacterStatManager.Instance.SkillRate(m_Data, hp_rate_, ENUM.StatType.hp_rate);

        float energy_regen_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.energy_regen_rate);
        energy_regen_rate = CharacterStatManager.Instance.SkillRate(m_Data, energy_regen_rate_, ENUM.StatType.energy_regen_rate);

        float reflect_dmg_reduction_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.reflect_dmg_reduction_rate);
        reflect_dmg_reduction_rate = CharacterStatManager.Instance.SkillRate(m_Data, reflect_dmg_reduction_rate_, ENUM.StatType.reflect_dmg_reduction_rate);

        float all_dmg_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.all_dmg_rate);
        all_dmg_rate = CharacterStatManager.Instance.SkillRate(m_Data, all_dmg_rate_, ENUM.StatType.all_dmg_rate);

        float pm_atk_ = StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.pm_atk);
        pm_atk = CharacterStatManager.Instance.SkillValue(m_Data, pm_atk_, ENUM.StatType.pm_atk);

        float pm_def_ = StatusManager.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.pm_def);
        pm_def = CharacterStatManager.Instance.SkillValue(m_Data, pm_def_, ENUM.StatType.pm_def);

        float max_hp_regen_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.max_hp_regen_rate);
        max_hp_regen_rate = CharacterStatManager.Instance.SkillRate(m_Data, max_hp_regen_rate_, ENUM.StatType.max_hp_regen_rate);

        float pdmg_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_dmg_rate);
        pdmg_rate = CharacterStatManager.Instance.SkillRate(m_Data, pdmg_rate_, ENUM.StatType.p_dmg_rate);

        float mdmg_rate_ = StatusManager.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_dmg_rate);
        mdmg_rate = CharacterStatManager.Instance.SkillRate(m_Data, mdmg_rate_, ENUM.StatType.m_dmg_rate);

        // A character with no entry in StatusList gets an empty array, so rows from earlier frames
        // do not linger.
        if (StatusManager.Instance.StatusList.ContainsKey(m_Data.ai))
        {
            // The array is sized to the number of status keys. The index is advanced once per key,
            // so the loop fills every slot exactly once.
            status = new Status[StatusManager.Instance.StatusList[m_Data.ai].Count];
            int index = 0;
            foreach (var key in StatusManager.Instance.StatusList[m_Data.ai].Keys) {
                status[index] = new Status();
                status[index].id = key;
                // count is the number of instances stored under this id. For example, three stacks
                // of the same status give 3.
                status[index].count = StatusManager.Instance.StatusList[m_Data.ai][key].Count;
                // The type name is taken from the first instance only. The stored type is cast
                // through int to StatusManager.StatusType and shown by its enum name, so this line
                // needs each key's list to hold at least one instance.
                status[index].type = ((StatusManager.StatusType)(int)StatusManager.Instance.StatusList[m_Data.ai][key][0].type).ToString();
                // Rate, value and buff stat are each queried per id with the flag false. They are
                // separate lookups on StatusManager, not read from the instance list.
                status[index].rate = StatusManager.Instance.StatusRate(key, m_Data.ai, false);
                status[index].value = StatusManager.Instance.StatusValue(key, m_Data.ai, false);
                status[index].buffStat = StatusManager.Instance.StatusBuffStat(key, m_Data.ai, false);
                index++;
            }
        }
        else {
            status = new Status[0];
        }
    }
}
