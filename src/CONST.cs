/*
 * Holds the game's shared constants and lookup tables, and builds the quality and stat tables
 * once, when the class is first used. Static readonly fields are filled by their initializers in
 * the order they are written. That is why qualityColors must stay above the three quality tables:
 * their builder reads it through QualityColor. TimeUtility gives the current unix time, and
 * NGDebug passes log messages on to Unity's console.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's constants: sprite names, prefs keys, timer keys, reply keys and colour tables.
/// </summary>
public static class CONST
{
    /// <summary>The CDN that the asset bundle loader downloads from.</summary>
    public const string CDN_DOWNLOAD_PATH = "http://cdn.example/";

    /// <summary>The signed-in player's uid; set at login. Appended to the per-player prefs keys.</summary>
    public static string Player_Uid = string.Empty;

    #region Prefs keys (the player's uid is appended)
    /// <summary>
    /// Each key is used as the prefix plus the player's uid, for example Auto_Show_VIP_ followed by
    /// Player_Uid, so each account keeps its own saved values on a shared device.
    /// </summary>
    public const string Player_Perfs_Key_Auto_Show_SignIn = "Auto_Show_SignIn_";
    public const string Player_Perfs_Key_Auto_Show_VIP = "Auto_Show_VIP_";
    public const string Player_Perfs_Key_Last_Entered_Normal_AreaId = "Last_Entered_Normal_AreaId_";
    public const string Player_Perfs_Key_Last_Entered_Elite_AreaId = "Last_Entered_Elite_AreaId_";
    public const string Player_Perfs_Key_Last_Entered_Stage_Type = "Last_Entered_Stage_Type_";
    #endregion

    #region Timer keys (Utility.ScheduleTimer)
    /// <summary>
    /// Names under which the AP and SP recovery timers are scheduled; a timer started under the
    /// same key is found through these exact strings.
    /// </summary>
    public const string APTIMEKEY = "AP_TIMER";
    public const string SPTIMEKEY = "SP_TIMER";
    #endregion

    #region Keys of the refresh notification in a reply
    /// <summary>
    /// A const false, so any branch guarded by it is compiled out; setting it true turns that
    /// branch back on.
    /// </summary>
    public const bool Enable_Debug_Refresh_Notification = false;
    /// <summary>
    /// The top-level key of the refresh block in a reply; the keys below name the fields inside
    /// that block.
    /// </summary>
    public const string Refresh_Notification_Key = "refresh_notification";
    public const string Refresh_Notification_Key_Currency = "currency";
    public const string Refresh_Notification_Key_Ap = "ap_info";
    public const string Refresh_Notification_Key_Player_Level = "player_level";
    public const string Refresh_Notification_Key_Player_Exp = "player_exp";
    public const string Refresh_Notification_Key_Quartz = "quartz";
    #endregion

    #region Item ids
    public const string EQUIP_FRAGMENT_KEY = "equip_fragment";
    public const string EXPLORE_LV_UP_ITEM_ID = "explore_lv_up";
    #endregion

    /// <summary>The chapter of the first area.</summary>
    public const int areaStartIndex = 1;

    /// <summary>Explore difficulty; the int is the player's explore difficulty_type.</summary>
    public enum ExploreDifficultyTypeEnum
    {
        /// <summary>
        /// The explicit numbers must match the difficulty_type the player data holds, because that
        /// int is cast straight to this enum.
        /// </summary>
        None = 0,
        Easy = 1,
        Normal = 2,
        Hard = 3,
    }

    /// <summary>Localization keys of the three star conditions of a stage.</summary>
    public static readonly string[] stageThreeStarConditionLocalizationKey = { "010000071", "010000072", "010000073" };

    /// <summary>Message of the popup that offers to go and buy quartz: the text the game shows elsewhere
    /// with MessageType.GotoBuyQuartz (key "810000002", SignIn_Main, Event_TimeLimitLogin_OneSlot).</summary>
    public static string GO_TO_BUY_QUARTZ_HINT
    {
        // Read on each access, not cached, so the text follows the language loaded at the time.
        get { return ElneRo.Localization.GetString("810000002"); }
    }

    #region Sprite names
    public const string CHARACTER_FRAME_BASE_SPRITE_NAME = "common_frame_character_";
    public const string EQUIP_FRAME_BASE_SPRITE_NAME = "common_frame_equip_";
    public const string ITEM_FRAME_BASE_SPRITE_NAME = "common_frame_item_";
    public const string CHARACTER_STAR_SPRITE_NAME = "common_icon_star";
    public const string LIGHT_STAR_SPRITE_NAME = "common_icon_star_light";
    public const string DARK_STAR_SPRITE_NAME = "common_icon_star_dark";
    public const string STAGE_RANK_BASE_SPRITE_NAME = "common_rank_";
    public const string FRAGMENT = "common_icon_fragment";
    public const string SOULFRAGMENT = "common_icon_soul_fragment";
    public const string SOULWEAPON = "common_icon_soul_weapon";
    public const string GREEN_BG_SPRITE_NAME = "common_bg_green";
    public const string RED_BG_SPRITE_NAME = "common_bg_red";
    public const string TAB_H_ON_SPRITE_NAME = "common_tab_h_on";
    public const string TAB_H_OFF_SPRITE_NAME = "common_tab_h_off";
    public const string TAB_V_ON_SPRITE_NAME = "common_tab_v_on";
    public const string TAB_V_OFF_SPRITE_NAME = "common_tab_v_off";
    public const string COMMON_BUTTON_BLUE_TYPE_ONE = "common_button_blue1";
    public const string COMMON_BUTTON_BLUE_TYPE_TWO = "common_button_blue2";
    public const string COMMON_BUTTON_GREEN_TYPE_ONE = "common_button_green1";
    public const string COMMON_BUTTON_GREEN_TYPE_TWO = "common_button_green2";
    public const string COMMON_BUTTON_RED_TYPE_ONE = "common_button_red1";
    public const string COMMON_BUTTON_RED_TYPE_TWO = "common_button_red2";
    public const string COMMON_BUTTON_YELLOW_TYPE_ONE = "common_button_yellow1";
    public const string COMMON_BUTTON_YELLOW_TYPE_TWO = "common_button_yellow2";

    /// <summary>Server status (server_status) to its status sprite.</summary>
    public static readonly Dictionary<int, string> statusImageDic = new Dictionary<int, string>
    {
        { 0, "server_status_0" },
        { 1, "server_status_1" },
        { 2, "server_status_2" },
        { 3, "server_status_3" },
        { 4, "server_status_4" },
    };

    /// <summary>
    /// Reading with the indexer throws KeyNotFoundException for a currency that is not listed here;
    /// TryGetValue avoids that.
    /// </summary>
    public static readonly Dictionary<ENUM.Currency, string> currencySpriteMapDic = new Dictionary<ENUM.Currency, string>
    {
        { ENUM.Currency.gold, "common_icon_gold" },
        { ENUM.Currency.quartz, "common_icon_quartz" },
        { ENUM.Currency.honor_gold, "common_icon_honor_gold" },
        { ENUM.Currency.honor_silver, "common_icon_honor_silver" },
        { ENUM.Currency.equip_frag_gold, "common_icon_equip_frag_gold" },
        { ENUM.Currency.guild_gold, "common_icon_guild_gold" },
        { ENUM.Currency.friend_point, "common_icon_friend_point" },
        { ENUM.Currency.exp_point, "common_icon_exp_point" },
    };
    #endregion

    #region Colours
    /// <summary>
    /// Each channel is divided by 255 as a float, giving 0 to 1; for example, the gold blue channel
    /// is 94f / 255, about 0.37.
    /// </summary>
    public static readonly Dictionary<ENUM.Currency, Color> currencyGradientColorMapDic = new Dictionary<ENUM.Currency, Color>
    {
        { ENUM.Currency.gold, new Color(255f / 255, 255f / 255, 94f / 255) },
        { ENUM.Currency.quartz, new Color(96f / 255, 253f / 255, 251f / 255) },
        { ENUM.Currency.honor_gold, new Color(255f / 255, 200f / 255, 79f / 255) },
        { ENUM.Currency.honor_silver, new Color(177f / 255, 169f / 255, 143f / 255) },
        { ENUM.Currency.equip_frag_gold, new Color(44 / 255f, 173 / 255f, 240 / 255f) },
        { ENUM.Currency.guild_gold, new Color(1f, 106 / 255f, 81 / 255f) },
        { ENUM.Currency.friend_point, new Color(1f, 128 / 255f, 147 / 255f) },
        { ENUM.Currency.exp_point, new Color(162 / 255f, 1f, 117 / 255f) },
    };

    /// <summary>The colour of each quality (1 white .. 7 gold); 0 and qualities above 7 take the nearest.</summary>
    private static readonly Color[] qualityColors =
    {
        Color.white,
        Color.white,
        new Color(145 / 255f, 1f, 93 / 255f),
        new Color(102 / 255f, 224 / 255f, 1f),
        new Color(245 / 255f, 142 / 255f, 1f),
        new Color(1f, 181 / 255f, 93 / 255f),
        new Color(1f, 106 / 255f, 106 / 255f),
        new Color(1, 232 / 255f, 84 / 255f),
    };

    /// <summary>Highest quality index the colour tables hold.</summary>
    private const int QUALITY_MAX = 20;

    /// <summary>
    /// Clamps the quality into the table's index range: 9 gives index 7 (gold) and -1 gives index 0
    /// (white).
    /// </summary>
    private static Color QualityColor(int quality)
    {
        return qualityColors[Mathf.Clamp(quality, 0, qualityColors.Length - 1)];
    }

    /// <summary>
    /// Scales red, green and blue by the factor and keeps alpha. For quality 2 with factor 0.6, the
    /// green (145, 255, 93) becomes (87, 153, 55.8) out of 255.
    /// </summary>
    private static Color Darker(Color c, float factor)
    {
        return new Color(c.r * factor, c.g * factor, c.b * factor, c.a);
    }

    /// <summary>Name colour of each quality.</summary>
    public static readonly Dictionary<ENUM.CharacterQuality, Color> characterQualityDic = BuildQualityTable(q => QualityColor(q));

    /// <summary>Background gradient of each quality: [0] first vertex, [1] second vertex.</summary>
    public static readonly Dictionary<ENUM.CharacterQuality, Color[]> characterQualityGradientDic =
        BuildQualityTable(q => new[] { QualityColor(q), Darker(QualityColor(q), 0.6f) });

    /// <summary>Text gradient of each quality: [0] top, [1] bottom.</summary>
    public static readonly Dictionary<ENUM.CharacterQuality, Color[]> equipQualityColor =
        BuildQualityTable(q => new[] { Color.white, QualityColor(q) });

    /// <summary>
    /// Builds one entry for each quality from 0 to QUALITY_MAX, 21 in all, so lookups for any
    /// quality in that range find a key even where the colour table is shorter.
    /// </summary>
    private static Dictionary<ENUM.CharacterQuality, T> BuildQualityTable<T>(System.Func<int, T> make)
    {
        Dictionary<ENUM.CharacterQuality, T> table = new Dictionary<ENUM.CharacterQuality, T>();
        for (int q = 0; q <= QUALITY_MAX; q++)
        {
            // The int is cast to the enum whether or not it names a member, so the keys are
            // exactly the numbers 0 to 20.
            table.Add((ENUM.CharacterQuality)q, make(q));
        }
        return table;
    }
    #endregion

    /// <summary>
    /// The status ids that raise ([0]) and lower ([1]) each stat: "2" and "3" followed by the
    /// stat's two-digit value type (p_atk: "201" and "301").
    /// </summary>
    public static readonly Dictionary<ENUM.StatType, string[]> StatStatusDict = BuildStatStatusDict();

    /// <summary>
    /// Lists every StatType value except none, and derives each entry's ids from the value's
    /// number.
    /// </summary>
    private static Dictionary<ENUM.StatType, string[]> BuildStatStatusDict()
    {
        Dictionary<ENUM.StatType, string[]> dict = new Dictionary<ENUM.StatType, string[]>();
        foreach (ENUM.StatType type in System.Enum.GetValues(typeof(ENUM.StatType)))
        {
            if (type == ENUM.StatType.none) continue;
            // For a value of 1 the pair is "201" and "301". Dictionary.Add throws if two enum
            // names share a value, because GetValues returns that value twice.
            dict.Add(type, new[] { (200 + (int)type).ToString(), (300 + (int)type).ToString() });
        }
        return dict;
    }
}

/// <summary>
/// Local clock helpers.
/// </summary>
public static class TimeUtility
{
    /// <summary>Now as unix seconds.</summary>
    public static long GetLocalUnix()
    {
        // Uses UTC, so the result does not depend on the device's time zone; it is whole seconds
        // from the Unix epoch.
        return System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}

namespace NPDebug
{
    public static class NGDebug
    {
        public static void Log(object message)
        {
            // Passes the message on to Unity's Debug.Log unchanged.
            Debug.Log(message);
        }
    }
}
