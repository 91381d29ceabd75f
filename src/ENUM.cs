// The game's enum types. Where a value is cast to or from a server or master-data code, the
// member's value is that code; comments name the code where the callers show it.
namespace ENUM
{
    /// <summary>Area group (master area.group); the int as a string keys Player_Stage.stage_data.</summary>
    public enum AreaType { Normal = 1, Elite = 2 }

    public enum AttackType { }

    /// <summary>Bag tabs; 1..3 equal item_data.type, All shows every type up to 3.</summary>
    public enum BAG_TAB_TYPE { All = 0, Use = 1, Material = 2, Fragment = 3 }

    public enum BoxOpenType { CanNotOpen = 0, CanOpen = 1, Opened = 2 }

    /// <summary>
    /// Career codes compared with DataManager.GetCharCareerType (an int, also compared with 0).
    /// Three spellings of the physical career occur.
    /// </summary>
    public static class CareerType
    {
        public const int PhysicalType = 0;
        public const int physical = 0;
        public const int physics = 0;
        public const int MagicType = 1;
    }

    public static class CharCareerType
    {
        public const int warrior = 0;
    }

    public enum ChangeNameType { Player }

    public enum CharDisplayType { narrow, wide }

    /// <summary>Quality frame index (quality_disp_data.equip_frame); keys of the CONST colour tables.</summary>
    public enum CharacterQuality { None = 0, White = 1, Green = 2, Blue = 3, Purple = 4, Orange = 5, Red = 6, Gold = 7 }

    /// <summary>Talent codes (11..14), parsed from their number.</summary>
    public enum CharacterTalent { R = 11, SR = 12, SSR = 13, UR = 14 }

    public enum CharacterType { }

    /// <summary>
    /// Currency ids of the server (reward_id of a currency reward, keys of refresh_notification.currency).
    /// The names are the Player_Me.user_data field names, read and written by reflection.
    /// </summary>
    public enum Currency
    {
        gold = 1,
        quartz = 2,
        honor_gold = 3,
        honor_silver = 4,
        equip_frag_gold = 5,
        guild_gold = 6,
        friend_point = 7,
        exp_point = 8,
    }

    public enum DungeonDifficulty { normal = 1 }

    /// <summary>Dungeon state codes compared with the obscured int state of a dungeon.</summary>
    public static class DungeonStateType
    {
        public const int lock_state = 0;
        public const int can_sweep_state = 1;
    }

    /// <summary>Activity type of an event (activity_type); 0..n-1 in the order of Event_Main's board array.</summary>
    public enum EVENT_TYPE
    {
        ItemExchange = 0,
        TimeLimitLogin = 1,
        FirstPurchase = 2,
        TimeLimitShop = 3,
        AccumulationConsumption = 4,
        OneTimesPurchase = 5,
        AccumulationPurchase = 6,
        Turntable = 7,
    }

    /// <summary>effect_data.cost_type.</summary>
    public enum EffectCostType { none = 0, point = 1, per = 2 }

    public enum EffectType { }

    /// <summary>Enemy_List.type codes (an obscured int).</summary>
    public static class EnemyType
    {
        public const int BOSS = 23;
    }

    public enum EquipTabType { Upgrade, Enchant }

    /// <summary>Equipment slot: the index into unit_data.equip_info, sent to the server as int.</summary>
    public enum EquipType
    {
        None = -1,
        Weapon = 0,
        Cloth = 1,
        Artifact_A = 2,
        Artifact_B = 3,
        Medal = 4,
        Seal = 5,
    }

    public enum ExclusiveSoulStatus { None = 0, Empty = 1, EquipUnknown = 2, EquipReplace = 3, EquipUnknownReplace = 4, Equip = 5 }

    /// <summary>Value type codes, as StatType's first five.</summary>
    public enum FightingValueType { physicsAtk = 1, magicAtk = 2, hp = 3, physicsDef = 4, magicDef = 5 }

    public enum GACHA_REWARD_TYPE { Unit = 1, Item = 2 }

    public enum GACHA_STATE { Normal, Free, Discount, UseItem, Stop }

    /// <summary>Gacha info tabs; 0 is all, the value is the tab index.</summary>
    public enum GACHA_TAB_TYPE { All = 0 }

    public enum GamePanelType
    {
        Title,
        Loading,
        GameLobby,
        Gameplay,
        Stage,
        SPStage,
        Party,
        PartyUnitSelect,
        PartyUnitInfo,
        Forging,
        Equip,
        Soul,
        SoulWeapon,
        Bag,
        Shop,
        TravelShop,
        IAP,
        EventIAP,
        FirstPurchase,
        Event,
        SignIn,
        Mission,
        Mail,
        Arena,
        Cave,
        Guild,
        Guardian,
        Improve,
        Practice,
        PracticeMenu,
        Leaderboard,
        GachaInfo,
        GachaShow,
        FieldExploration,
        ExploreChoiceDifficulty,
    }

    public enum GuildSetting { Free, SelectIcon, SetSetting }

    /// <summary>IAP pack type codes.</summary>
    public enum IAP_TYPE { Normal = 0, Month = 1, Sales = 2 }

    public enum IsOpen { OFF = 0, ON = 1 }

    public enum ItemDisplaySituation { Normal, Use, Cost, Equip }

    /// <summary>
    /// Reward type codes of the server (reward_type): 1 unit, 2 item, 3 currency, 4 exp.
    /// Several names stand for the same code.
    /// </summary>
    public enum ItemOneSlotType
    {
        UnitData = 1,
        Item = 2,
        ITEM = 2,
        ItemData = 2,
        Equip = 2,
        Currency = 3,
        RESOURCE = 3,
        Other = 3,
        IconItem = 3,
        Exp = 4,
    }

    /// <summary>
    /// item_data.type codes. 1..3 are the bag's tabs; 4 and 6 are the kinds that carry a level,
    /// under the several names the callers use.
    /// </summary>
    public enum ItemType
    {
        DOLL = 4,
        CHAR = 4,
        UNIT = 4,
        COLLECTION_ITEM = 4,
        ExpItem = 4,
        ATTRIBUTE_DEVICE = 4,
        ACCESSORY = 6,
        EQUIP = 6,
        Equip = 6,
        ATTRIBUTE_OPERATE = 6,
    }

    public enum LevelUpType { }

    public enum PanelType { Main, Top, Bottom }

    /// <summary>reward_type codes of dungeon loot: 2 item, 3 currency.</summary>
    public enum PartyDataSelectType { item = 2, coin = 3 }

    public enum PlayerType { Player, Enemy, Arena }

    public enum PopPanelType
    {
        None = 0,
        CommonMessage,
        ToastMessage,
        Information,
        Loading,
        Options,
        News,
        BigBanner,
        ChoiceServer,
        ChangeName,
        PlayerInfo,
        EditorTest,
        ItemInfo,
        ItemGetWay,
        ItemExchange,
        CommonObtain,
        GetNewUnit,
        BuyAp,
        BuyGold,
        BuySkillPoint,
        ShopBuy,
        LargeQuantityBuy,
        ExchangeConfirm,
        UniversalExchange,
        EnterStageConfirm,
        StageFinish,
        StageSweepResult,
        SPStageSweepResult,
        BattleWin,
        TreasureBoxConfirm,
        SelectUnit,
        SelectedFriendSupport,
        SkillInfo,
        LimitBreakSuccess,
        StarUp,
        Relationship,
        RelationshipGradeUp,
        EquipQualityUp,
        EquipStarUp,
        EquipDowngradeConfirm,
        SoulSelect,
        SoulCombine,
        SoulExchange,
        SoulWeaponCombine,
        GachaInfo,
        VIPTips,
        VipUp,
        ArenaChallengeReward,
        ArenaReport,
        CaveBuffList,
        CaveBuffSelect,
        CaveDrop,
        CaveFinish,
        CaveRewardList,
        CaveStrongEnemy,
        CaveSweepResult,
        SelectExploreTime,
        ReceiveExploreReward,
        ExploreBlessingLvUpConfirm,
        GuardianReleaseConfirm,
        SetGuildIcon,
        SPStageFinish,
        ArenaBattleResult,
    }

    public enum PreferedTargetType { }

    public enum Projectile { }

    public enum QuenchSoulBoard { None = 0, Empty = 1, EquipUnknown = 2, EquipReplace = 3, EquipUnknownReplace = 4, Equip = 5 }

    public enum QuenchStatus { Close = 0, Equip = 1, EquipUnknown = 2, EquipReplace = 3, EquipUnknownReplace = 4, None = 5 }

    public enum QuenchTab { Power = 0, StarPower = 1 }

    /// <summary>Shop type codes sent to the server (Travel is 6).</summary>
    public enum SHOP_STORE_TYPE { Normal = 1, HonorGold = 2, Travel = 6 }

    public enum SearchType { ALL, SELF }

    public enum SelectType { Leader, PvP, PvPDef, SPParty, Cave, Explore }

    public enum SkillCondition { }

    /// <summary>skill_type codes.</summary>
    public enum SkillType { normalWar = 0, normalPlayer = 1, active = 2, normalPassive = 3 }

    public enum SkillValue { effectValue1 = 1, effectValue2 = 2, effectProbability = 3, skillCd = 4 }

    public enum SoulTab { Exlusive = 0, Quench = 1 }

    public enum SplashType { }

    /// <summary>The names are part of the rank sprite names.</summary>
    public enum StageRank { b, s, ss, sss }

    /// <summary>stage_data.type codes.</summary>
    public enum StageType { Main = 1, Elite = 2, Cave = 3, Coin = 4, Exp = 5, Challenge = 6, Arena = 7 }

    /// <summary>
    /// Master value_type codes (p_atk 1 .. m_def 5 first). The names are also UI object names
    /// parsed back with Enum.Parse, and the master-data stat field names.
    /// </summary>
    public enum StatType
    {
        none = 0,
        p_atk = 1,
        m_atk = 2,
        hp = 3,
        p_def = 4,
        m_def = 5,
        crit_rate,
        crit_resist_rate,
        hit_rate,
        dodge_rate,
        heal_rate,
        healed_rate,
        p_dmg_reduction_rate,
        m_dmg_reduction_rate,
        all_dmg_reduction_rate,
        crit_dmg_rate,
        crit_dmg_reduction_rate,
        shield_rate,
        penetration,
        cd_reduction_rate,
        energy_regen_rate,
        reflect_dmg_reduction_rate,
        hp_rate,
        max_hp_regen_rate,
        p_atk_rate,
        m_atk_rate,
        p_def_rate,
        m_def_rate,
        pm_atk_rate,
        pm_def_rate,
        pm_atk,
        pm_def,
        all_dmg_rate,
        p_dmg_rate,
        m_dmg_rate,
    }

    public enum TargetFaction { }

    public enum TargetType { }

    public enum TreasureBoxType { Area, Star }
}
