using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;
using APIClass;

/// <summary>
/// Stat value of one piece of equipment from the master tables. A normal piece (weapon, cloth,
/// artifacts) grows with its level and quality and is raised by its star (rarity) growth %; a
/// medal or seal (MS) grows with its level and its star's token/seal coefficient.
/// StatType.none asks for the piece's own value type.
/// </summary>
public class EquipStatManager : MonoBehaviourSingleton<EquipStatManager>
{
    private const int EQUIP_TYPE_MEDAL = 5;
    private const int EQUIP_TYPE_SEAL = 6;

    /// <summary>
    /// (default value when the stat is the piece's value type + grow × level + the quality row's grow)
    /// × (1 + the star row's grow).
    /// </summary>
    public float StatValue(string equipId, int lv, int star, int quality, ENUM.StatType stat)
    {
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        Master_Data.Equip_Data equip = DataManager.Instance.GetEquipData(equipId);
        if (master == null || equip == null)
        {
            return 0f;
        }
        if (stat == ENUM.StatType.none)
        {
            stat = (ENUM.StatType)(int)equip.value_type;
        }
        float value = ((int)equip.value_type == (int)stat ? (float)equip.default_value : 0f) + Grow(equip, stat) * lv;
        if (master.equip_quality_data != null && master.equip_quality_data.ContainsKey(quality.ToString()))
        {
            value += Grow(master.equip_quality_data.GetData(quality.ToString()), stat);
        }
        if (master.equip_rarity_data != null && master.equip_rarity_data.ContainsKey(star.ToString()))
        {
            value *= 1f + Grow(master.equip_rarity_data.GetData(star.ToString()), stat);
        }
        return value;
    }

    /// <summary>
    /// Medal / seal: (default value when the stat is the piece's value type + grow × level) × the
    /// star row's token (medal) or seal coefficient.
    /// </summary>
    public float MSStatValue(string equipId, int lv, int star, int quality, ENUM.StatType stat)
    {
        Master_Data master = GameAPI.Instance.GetMaster_Data();
        Master_Data.Equip_Data equip = DataManager.Instance.GetEquipData(equipId);
        if (master == null || equip == null)
        {
            return 0f;
        }
        if (stat == ENUM.StatType.none)
        {
            stat = (ENUM.StatType)(int)equip.value_type;
        }
        float value = ((int)equip.value_type == (int)stat ? (float)equip.default_value : 0f) + Grow(equip, stat) * lv;
        if (master.equip_rarity_data != null && master.equip_rarity_data.ContainsKey(star.ToString()))
        {
            Master_Data.Equip_Rarity_Data rarity = master.equip_rarity_data.GetData(star.ToString());
            value *= (int)equip.equip_type == EQUIP_TYPE_SEAL ? (float)rarity.seal_coef : (float)rarity.token_coef;
        }
        return value;
    }

    /// <summary>True for the medal and seal pieces (value from MSStatValue).</summary>
    public bool IsMS(string equipId)
    {
        Master_Data.Equip_Data equip = DataManager.Instance.GetEquipData(equipId);
        return equip != null && ((int)equip.equip_type == EQUIP_TYPE_MEDAL || (int)equip.equip_type == EQUIP_TYPE_SEAL);
    }

    /// <summary>The row's "&lt;stat&gt;_grow" field (equip, quality or rarity row); 0 when the row has none for the stat.</summary>
    private static float Grow(object row, ENUM.StatType stat)
    {
        string field = stat + "_grow";
        return row.GetType().GetField(field) != null ? Utility.GetValue<float>(row, field) : 0f;
    }
}
