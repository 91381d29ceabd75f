using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using APIClass;

/// <summary>
/// Stats and power of a unit, from the master tables.
/// A base stat (hp, p_atk, p_def, m_atk, m_def) is
///   (Character_Data base + grow × level + grow_star × star) × (1 + quality grow) × (1 + rarity grow)
///   + equipment (EquipStatManager, one piece per slot of equipInfo) + the other bonus (relationship,
///   fate, souls, soul weapons, practice: DataManager.OtherBonus, by stat name),
/// and for an enemy it is then scaled by Character_Data.adjustment_rate (when set) and by
/// (1 + its group's adjustment of that stat).
/// A rate stat (crit, crit resist, hit, dodge) is base + grow × level + equipment + other + buff rate.
/// Any other stat (the battle rates and values) is equipment + other + the given buff.
/// Buffs of a unit in battle come from StatusManager when Data.ai is set.
/// </summary>
public class CharacterStatManager : MonoBehaviourSingleton<CharacterStatManager>
{
    /// <summary>The inputs of a unit's stats.</summary>
    public class Data
    {
        public ObscuredString id;
        public ObscuredInt level;
        public ObscuredInt starLV;
        public ObscuredInt qualityLV;
        public ObscuredInt favoriteLV;
        /// <summary>Skill levels by skill index (Player_Unit skill_info).</summary>
        public ObscuredInt[] skillLevel;
        /// <summary>One row per ENUM.EquipType slot: [level, quality, star, exp] (Player_Unit equip_info).</summary>
        public ObscuredInt[][] equipInfo;
        /// <summary>Enemy stat adjustment by stat name (null for player units).</summary>
        public Dictionary<ObscuredString, ObscuredFloat> adjustment;
        /// <summary>Other bonuses by stat name.</summary>
        public Dictionary<ObscuredString, ObscuredFloat> other;
        /// <summary>The battle unit, null outside battle.</summary>
        public BasicAI ai;
    }

    private const int EQUIP_INFO_LEVEL = 0;
    private const int EQUIP_INFO_QUALITY = 1;
    private const int EQUIP_INFO_STAR = 2;
    /// <summary>Enemies have no skill info; every skill takes the group's skill_lv.</summary>
    private const int ENEMY_SKILL_COUNT = 7;

    #region ConvertToData
    public Data ConvertToData(string unitId, Player_Unit.Unit_Data unit)
    {
        Data data = new Data();
        data.id = unitId;
        if (unit != null)
        {
            data.level = (int)unit.lv;
            data.starLV = (int)unit.star_lv;
            data.qualityLV = (int)unit.quality_lv;
            data.favoriteLV = unit.favorite_lv;
            data.skillLevel = unit.skill_info;
            data.equipInfo = unit.equip_info;
        }
        data.other = DataManager.Instance.OtherBonus(unitId, (int)data.favoriteLV);
        return data;
    }

    public Data ConvertToData(Master_Data.Enemy_Group_Data.Enemy_List enemy)
    {
        Data data = new Data();
        data.id = (string)enemy.id;
        data.level = (int)enemy.lv;
        data.starLV = 0;
        data.qualityLV = 0;
        data.favoriteLV = 0;
        data.skillLevel = new ObscuredInt[ENEMY_SKILL_COUNT];
        for (int i = 0; i < data.skillLevel.Length; i++)
        {
            data.skillLevel[i] = (int)enemy.skill_lv;
        }
        data.equipInfo = new ObscuredInt[0][];
        data.adjustment = enemy.adjustment ?? new Dictionary<ObscuredString, ObscuredFloat>();
        data.other = new Dictionary<ObscuredString, ObscuredFloat>();
        return data;
    }

    public Data ConvertToData(Support_Unit_Data support)
    {
        Data data = new Data();
        data.id = (string)support.unit_id;
        data.level = (int)support.lv;
        data.starLV = (int)support.star_lv;
        data.qualityLV = (int)support.quality_lv;
        data.favoriteLV = (int)support.favorite_lv;
        data.skillLevel = support.skill_info;
        data.equipInfo = support.equip_info;
        data.other = support.addition_ability_info ?? new Dictionary<ObscuredString, ObscuredFloat>();
        return data;
    }

    /// <summary>
    /// The guardian: its master row's character at the guardian's level; the level row's stats
    /// are its other bonus.
    /// </summary>
    public Data ConvertToData(Player_Guardian.Guardian_Data guardian)
    {
        Data data = new Data();
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        Player_Guardian player = GameAPI.Instance.GetPlayer_Guardian();
        string guardianId = string.Empty;
        if (player != null && player.guardian_data != null)
        {
            foreach (string key in player.guardian_data.data_Dict.Keys)
            {
                if (player.guardian_data.GetData(key) == guardian)
                {
                    guardianId = key;
                }
            }
        }
        data.id = master != null && master.guardian_data != null && master.guardian_data.ContainsKey(guardianId)
            ? master.guardian_data.GetData(guardianId).char_id : guardianId;
        data.level = guardian != null ? guardian.lv : 0;
        data.skillLevel = new ObscuredInt[] { (int)data.level };
        data.equipInfo = new ObscuredInt[0][];
        data.other = new Dictionary<ObscuredString, ObscuredFloat>();
        string lvKey = ((int)data.level).ToString();
        if (master != null && master.guardian_lv_data != null && master.guardian_lv_data.ContainsKey(lvKey))
        {
            Master_Data.Guardian_Lv_Data lv = master.guardian_lv_data.GetData(lvKey);
            foreach (var field in typeof(Master_Data.Guardian_Lv_Data).GetFields())
            {
                ENUM.StatType type;
                if (System.Enum.TryParse(field.Name, out type) && type != ENUM.StatType.none)
                {
                    object v = field.GetValue(lv);
                    data.other[field.Name] = v is ObscuredInt ? (float)(int)(ObscuredInt)v : (float)(ObscuredFloat)v;
                }
            }
        }
        return data;
    }

    public Data ConvertToData(GameplayTestManager.PartyTest.Character character)
    {
        Data data = new Data();
        data.id = (string)character.id;
        data.level = (int)character.level;
        data.starLV = (int)character.star_lv;
        data.qualityLV = (int)character.quality_lv;
        data.favoriteLV = (int)character.favorite_lv;
        data.skillLevel = character.skill_lvs;
        data.equipInfo = new ObscuredInt[6][];
        for (int slot = 0; slot < data.equipInfo.Length; slot++)
        {
            string key = slot.ToString();
            if (character.equipment != null && character.equipment.ContainsKey(key))
            {
                var e = character.equipment.GetData(key);
                data.equipInfo[slot] = new ObscuredInt[] { e.level, e.quality_lv, e.star_lv, 0 };
            }
        }
        data.other = character.other ?? DataManager.Instance.OtherBonus((string)data.id, (int)data.favoriteLV);
        return data;
    }

    public Data ConvertToData(BasicAI ai)
    {
        Data data = new Data();
        data.id = ai.ID;
        data.level = ai.Level;
        data.starLV = ai.StarLevel;
        data.qualityLV = ai.QualityLevel;
        data.favoriteLV = ai.FavoriteLevel;
        data.skillLevel = ai.SkillLevel;
        data.equipInfo = ai.EquipInfo;
        data.adjustment = ai.Adjustment;
        data.other = ai.Other;
        data.ai = ai;
        return data;
    }
    #endregion

    #region Stats
    /// <summary>Max HP: (hp + hp buff) × (1 + hp_rate %).</summary>
    public float MaxHP(Data data)
    {
        float hp = StatValue(data, ENUM.StatType.hp) + BuffValue(data, ENUM.StatType.hp);
        return hp * (1f + SkillRate(data, BuffRate(data, ENUM.StatType.hp_rate), ENUM.StatType.hp_rate) / 100f);
    }

    /// <summary>
    /// A stat without buffs. Base stats as the class summary says; rate stats base + grow × level
    /// + bonuses; other stats the bonuses.
    /// </summary>
    public float StatValue(Data data, ENUM.StatType type)
    {
        if (data == null)
        {
            return 0f;
        }
        Master_Data.Character_Data character = DataManager.Instance.GetCharacterData((string)data.id);
        int level = (int)data.level;
        float value = 0f;
        switch (type)
        {
            case ENUM.StatType.hp:
            case ENUM.StatType.p_atk:
            case ENUM.StatType.p_def:
            case ENUM.StatType.m_atk:
            case ENUM.StatType.m_def:
                if (character != null)
                {
                    value = BaseStat(character, type) + BaseGrow(character, type) * level + StarGrow(character, type) * (int)data.starLV;
                    value *= 1f + QualityGrow((int)data.qualityLV, type);
                    value *= 1f + RarityGrow((int)data.starLV, type);
                }
                break;
            case ENUM.StatType.crit_rate:
            case ENUM.StatType.crit_resist_rate:
            case ENUM.StatType.hit_rate:
            case ENUM.StatType.dodge_rate:
                if (character != null)
                {
                    value = BaseStat(character, type) + BaseGrow(character, type) * level;
                }
                break;
        }
        value += EquipValue(data, type) + Bonus(data.other, type);
        if (data.adjustment != null)
        {
            if (IsBaseStat(type) && character != null && (float)character.adjustment_rate > 0f)
            {
                value *= character.adjustment_rate;
            }
            value *= 1f + Bonus(data.adjustment, type);
        }
        return value;
    }

    /// <summary>Crit, crit resist, hit and dodge: the stat plus the given buff rate.</summary>
    public float RateValue(Data data, float buffRate, ENUM.StatType type)
    {
        return StatValue(data, type) + buffRate;
    }

    /// <summary>A battle rate (damage, reduction, heal, ... rates): the stat plus the given buff rate.</summary>
    public float SkillRate(Data data, float buffRate, ENUM.StatType type)
    {
        return StatValue(data, type) + buffRate;
    }

    /// <summary>A battle value (penetration, pm_atk, pm_def): the stat plus the given buff value.</summary>
    public float SkillValue(Data data, float buffValue, ENUM.StatType type)
    {
        return StatValue(data, type) + buffValue;
    }

    /// <summary>Physical attack: (p_atk + buff) × (1 + p_atk_rate + pm_atk_rate %) + pm_atk.</summary>
    public float PhysicalAtk(Data data)
    {
        return Composite(data, ENUM.StatType.p_atk, ENUM.StatType.p_atk_rate, ENUM.StatType.pm_atk_rate, ENUM.StatType.pm_atk);
    }

    /// <summary>Magical attack: (m_atk + buff) × (1 + m_atk_rate + pm_atk_rate %) + pm_atk.</summary>
    public float MagicalAtk(Data data)
    {
        return Composite(data, ENUM.StatType.m_atk, ENUM.StatType.m_atk_rate, ENUM.StatType.pm_atk_rate, ENUM.StatType.pm_atk);
    }

    /// <summary>Physical defence: (p_def + buff) × (1 + p_def_rate + pm_def_rate %) + pm_def.</summary>
    public float PhysicalDef(Data data)
    {
        return Composite(data, ENUM.StatType.p_def, ENUM.StatType.p_def_rate, ENUM.StatType.pm_def_rate, ENUM.StatType.pm_def);
    }

    /// <summary>Magical defence: (m_def + buff) × (1 + m_def_rate + pm_def_rate %) + pm_def.</summary>
    public float MagicalDef(Data data)
    {
        return Composite(data, ENUM.StatType.m_def, ENUM.StatType.m_def_rate, ENUM.StatType.pm_def_rate, ENUM.StatType.pm_def);
    }

    /// <summary>
    /// Power: Σ over power_table_data rows of the row's stat × its power, plus for each skill the
    /// reference power of its level in skill_power_table_data.
    /// </summary>
    public int Power(Data data)
    {
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        if (data == null || master == null)
        {
            return 0;
        }
        float power = 0f;
        if (master.power_table_data != null)
        {
            foreach (string key in master.power_table_data.data_Dict.Keys)
            {
                Master_Data.Power_Table_Data row = master.power_table_data.GetData(key);
                power += StatValue(data, (ENUM.StatType)row.value_type) * row.power;
            }
        }
        if (master.skill_power_table_data != null && data.skillLevel != null)
        {
            foreach (ObscuredInt lv in data.skillLevel)
            {
                string lvKey = ((int)lv).ToString();
                if (master.skill_power_table_data.ContainsKey(lvKey))
                {
                    power += master.skill_power_table_data.GetData(lvKey).power;
                }
            }
        }
        return UnityEngine.Mathf.RoundToInt(power);
    }
    #endregion

    #region Private
    private float Composite(Data data, ENUM.StatType stat, ENUM.StatType rate, ENUM.StatType pmRate, ENUM.StatType pmValue)
    {
        float value = StatValue(data, stat) + BuffValue(data, stat);
        float rates = SkillRate(data, BuffRate(data, rate), rate) + SkillRate(data, BuffRate(data, pmRate), pmRate);
        return value * (1f + rates / 100f) + SkillValue(data, BuffValue(data, pmValue), pmValue);
    }

    private float BuffValue(Data data, ENUM.StatType type)
    {
        return data != null && data.ai != null ? StatusManager.Instance.GetBuffValue(data.ai, type, false) : 0f;
    }

    private float BuffRate(Data data, ENUM.StatType type)
    {
        return data != null && data.ai != null ? StatusManager.Instance.GetBuffRate(data.ai, type, false) : 0f;
    }

    private static bool IsBaseStat(ENUM.StatType type)
    {
        return type == ENUM.StatType.hp || type == ENUM.StatType.p_atk || type == ENUM.StatType.p_def
            || type == ENUM.StatType.m_atk || type == ENUM.StatType.m_def;
    }

    /// <summary>Σ of the equipment pieces' value of the stat (medal/seal by MSStatValue).</summary>
    private float EquipValue(Data data, ENUM.StatType type)
    {
        if (data.equipInfo == null)
        {
            return 0f;
        }
        float value = 0f;
        for (int slot = 0; slot < data.equipInfo.Length; slot++)
        {
            ObscuredInt[] row = data.equipInfo[slot];
            if (row == null || row.Length <= EQUIP_INFO_STAR)
            {
                continue;
            }
            int star = row[EQUIP_INFO_STAR];
            string equipId = DataManager.Instance.GetEquipDataKey((string)data.id, (ENUM.EquipType)slot, star);
            if (!Utility.StringCheck(equipId))
            {
                continue;
            }
            value += EquipStatManager.Instance.IsMS(equipId)
                ? EquipStatManager.Instance.MSStatValue(equipId, row[EQUIP_INFO_LEVEL], star, row[EQUIP_INFO_QUALITY], type)
                : EquipStatManager.Instance.StatValue(equipId, row[EQUIP_INFO_LEVEL], star, row[EQUIP_INFO_QUALITY], type);
        }
        return value;
    }

    private static float Bonus(Dictionary<ObscuredString, ObscuredFloat> dict, ENUM.StatType type)
    {
        if (dict == null)
        {
            return 0f;
        }
        string name = type.ToString();
        foreach (KeyValuePair<ObscuredString, ObscuredFloat> pair in dict)
        {
            if ((string)pair.Key == name || (string)pair.Key == ((int)type).ToString())
            {
                return pair.Value;
            }
        }
        return 0f;
    }

    private float QualityGrow(int quality, ENUM.StatType type)
    {
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        if (master == null || master.char_quality_data == null || !master.char_quality_data.ContainsKey(quality.ToString()))
        {
            return 0f;
        }
        return Grow(master.char_quality_data.GetData(quality.ToString()), type);
    }

    private float RarityGrow(int star, ENUM.StatType type)
    {
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        if (master == null || master.char_rarity_data == null || !master.char_rarity_data.ContainsKey(star.ToString()))
        {
            return 0f;
        }
        return Grow(master.char_rarity_data.GetData(star.ToString()), type);
    }

    /// <summary>The quality or rarity row's "&lt;stat&gt;_grow" field; 0 when the row has none for the stat.</summary>
    private static float Grow(object row, ENUM.StatType type)
    {
        string field = type + "_grow";
        return row.GetType().GetField(field) != null ? Utility.GetValue<float>(row, field) : 0f;
    }

    private static float BaseStat(Master_Data.Character_Data c, ENUM.StatType type)
    {
        switch (type)
        {
            case ENUM.StatType.hp: return c.hp;
            case ENUM.StatType.p_atk: return c.p_atk;
            case ENUM.StatType.p_def: return c.p_def;
            case ENUM.StatType.m_atk: return c.m_atk;
            case ENUM.StatType.m_def: return c.m_def;
            case ENUM.StatType.crit_rate: return c.crit_rate;
            case ENUM.StatType.crit_resist_rate: return c.crit_resist_rate;
            case ENUM.StatType.hit_rate: return c.hit_rate;
            case ENUM.StatType.dodge_rate: return c.dodge_rate;
        }
        return 0f;
    }

    private static float BaseGrow(Master_Data.Character_Data c, ENUM.StatType type)
    {
        switch (type)
        {
            case ENUM.StatType.hp: return c.hp_grow;
            case ENUM.StatType.p_atk: return c.p_atk_grow;
            case ENUM.StatType.p_def: return c.p_def_grow;
            case ENUM.StatType.m_atk: return c.m_atk_grow;
            case ENUM.StatType.m_def: return c.m_def_grow;
            case ENUM.StatType.crit_rate: return c.crit_rate_grow;
            case ENUM.StatType.crit_resist_rate: return c.crit_resist_rate_grow;
            case ENUM.StatType.hit_rate: return c.hit_rate_grow;
            case ENUM.StatType.dodge_rate: return c.dodge_rate_grow;
        }
        return 0f;
    }

    private static float StarGrow(Master_Data.Character_Data c, ENUM.StatType type)
    {
        switch (type)
        {
            case ENUM.StatType.hp: return c.hp_grow_star;
            case ENUM.StatType.p_atk: return c.p_atk_grow_star;
            case ENUM.StatType.p_def: return c.p_def_grow_star;
            case ENUM.StatType.m_atk: return c.m_atk_grow_star;
            case ENUM.StatType.m_def: return c.m_def_grow_star;
        }
        return 0f;
    }
    #endregion
}
