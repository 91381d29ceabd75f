using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using CodeStage.AntiCheat.ObscuredTypes;

using ElneRo;
using APIClass;

/// <summary>
/// The game's read-model. It answers the screens' questions from the master data and from the
/// player replies GameAPI keeps, computes the rules the client owns (stage score and rank, sweep
/// counts, box state, relationship, fate, soul and soul-weapon bonuses), and keeps the session
/// state that one screen hands on to another.
/// </summary>
public class DataManager : MonoBehaviourSingleton<DataManager>
{
    #region Const
    private const int MAX_STAGE_STAR_COUNT = 3;
    private const int NORMAL_STAGE_MAX_SWEEP_COUNT = 10;
    private const int ELITE_STAGE_MAX_SWEEP_COUNT = 3;

    // Stage score: each reached three-star condition gives STAGE_SCORE_PER_STAR. The clear time
    // (seconds) adds the bonus of the first limit it is within.
    private const int STAGE_SCORE_PER_STAR = 25;
    private static readonly int[] STAGE_SCORE_TIME_LIMIT = new int[] { 60, 90, 120, 180, 300 };
    private static readonly int[] STAGE_SCORE_TIME_BONUS = new int[] { 25, 20, 15, 10, 5 };
    // Lowest score of each rank; below STAGE_RANK_S_SCORE the rank is b.
    private const int STAGE_RANK_SSS_SCORE = 90;
    private const int STAGE_RANK_SS_SCORE = 75;
    private const int STAGE_RANK_S_SCORE = 50;

    // Character talent 11..14 multiplies the intimacy exp table (as in Popup_Relationship).
    private const int TALENT_BASE = 10;

    // Equipment slots by ENUM.EquipType value (index of Unit_Data.equip_info).
    private const int EQUIP_SLOT_WEAPON = 0;
    private const int EQUIP_SLOT_CLOTH = 1;
    private const int EQUIP_SLOT_ARTIFACT_A = 2;
    private const int EQUIP_SLOT_ARTIFACT_B = 3;
    private const int EQUIP_SLOT_MEDAL = 4;
    private const int EQUIP_SLOT_SEAL = 5;
    // Rows of Unit_Data.equip_info[slot]: level, quality, star, exp.
    private const int EQUIP_INFO_LEVEL = 0;
    private const int EQUIP_INFO_QUALITY = 1;
    private const int EQUIP_INFO_STAR = 2;
    private const int EQUIP_INFO_EXP = 3;

    // Fate types of Master_Data.Fate_Data: 1 characters, 2 weapon, 3 medal or seal.
    private const int FATE_TYPE_CHARACTER = 1;
    private const int FATE_TYPE_EQUIP = 2;
    private const int FATE_TYPE_GROWTH = 3;

    private const string VALUE_TYPE_KEY_PREFIX = "0370000";
    private const string CURRENCY_NAME_KEY_PREFIX = "currency_";

    private const string BIG_BANNER_ID_PREFS_KEY = "Big_Banner_Id_";
    private const string BIG_BANNER_SHOWN_PREFS_KEY = "Big_Banner_Shown_";
    private const string BIG_BANNER_DATE_FORMAT = "yyyyMMdd";
    #endregion

    #region Nested Class
    /// <summary>
    /// The arena opponent chosen on Arena_Main, read back by the battle result.
    /// </summary>
    public class EnemyInfo
    {
        public Nickname nickname = new Nickname();
        public string char_id;
        public int char_lv;
        public int char_quality_lv;
        public int char_star_lv;
        public int power;
        public string rank;

        public class Nickname
        {
            public bool is_default;
            public string str;
            public string sn_id;
        }
    }

    /// <summary>
    /// A soul or soul weapon on a unit, from the player's list or from the editor test's fakes.
    /// lv is the star of a soul and the level of a soul weapon.
    /// </summary>
    private class EquippedSoul
    {
        public string item_id;
        public int lv;
        public int space;

        public EquippedSoul(string _item_id, int _lv, int _space)
        {
            item_id = _item_id;
            lv = _lv;
            space = _space;
        }
    }
    #endregion

    #region Unity
    /// <summary>
    /// The session state (stage id, last entered stage, arena enemy, shop and banner data) is
    /// handed across scene loads, so the manager outlives them.
    /// </summary>
    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }
    #endregion

    #region Master Data - Character
    public Master_Data.Character_Data GetCharacterData(string charId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.character_data == null || !Utility.StringCheck(charId) || !masterData.character_data.ContainsKey(charId))
        {
            return null;
        }
        return masterData.character_data.GetData(charId);
    }

    public string GetCharacterName(string charId)
    {
        Master_Data.Character_Data data = GetCharacterData(charId);
        return data == null ? string.Empty : Localization.GetString((string)data.name);
    }

    public string GetCharacterName(int charId)
    {
        return GetCharacterName(charId.ToString());
    }

    public Master_Data.Char_Info_Data GetCharacterInfo(string charId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.char_info_data == null || !Utility.StringCheck(charId) || !masterData.char_info_data.ContainsKey(charId))
        {
            return new Master_Data.Char_Info_Data();
        }
        return masterData.char_info_data.GetData(charId);
    }

    public int GetCharacterTalent(string charId)
    {
        Master_Data.Character_Data data = GetCharacterData(charId);
        return data == null ? 0 : (int)data.talent;
    }

    public int GetCharacterRange(string charId)
    {
        Master_Data.Character_Data data = GetCharacterData(charId);
        return data == null ? 0 : (int)data.range;
    }

    public int GetCharCareerType(string charId)
    {
        Master_Data.Character_Data data = GetCharacterData(charId);
        return data == null ? 0 : (int)data.career;
    }

    /// <summary>
    /// Skill ids of the character by skill slot (0 special, 1 ultimate, 2, 3 and 4 passives).
    /// </summary>
    public string[] GetCharacterSkill(string charId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.char_skill_data == null || !Utility.StringCheck(charId) || !masterData.char_skill_data.ContainsKey(charId))
        {
            return new string[0];
        }
        var skillList = masterData.char_skill_data.GetData(charId).skill_list;
        if (skillList == null)
        {
            return new string[0];
        }
        List<string> result = new List<string>();
        foreach (string key in skillList.data_Dict.Keys)
        {
            result.Add((string)skillList.GetData(key).skill_id);
        }
        return result.ToArray();
    }

    public Master_Data.Skill_Data GetSkillData(string skillId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.skill_data == null || !Utility.StringCheck(skillId) || !masterData.skill_data.ContainsKey(skillId))
        {
            return null;
        }
        return masterData.skill_data.GetData(skillId);
    }
    #endregion

    #region Master Data - Item and Currency
    public Master_Data.Item_Data GetItemData(string itemId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.item_data == null || !Utility.StringCheck(itemId) || !masterData.item_data.ContainsKey(itemId))
        {
            return null;
        }
        return masterData.item_data.GetData(itemId);
    }

    /// <summary>
    /// Localized item name. An id that is no item but a character (a converted gacha reward) gives
    /// the character's name.
    /// </summary>
    public string GetItemName(string itemId)
    {
        Master_Data.Item_Data data = GetItemData(itemId);
        if (data != null)
        {
            return Localization.GetString(data.name);
        }
        return GetCharacterName(itemId);
    }

    public int GetItemType(string itemId)
    {
        Master_Data.Item_Data data = GetItemData(itemId);
        return data == null ? 0 : data.type;
    }

    public int GetItemQuality(string itemId)
    {
        Master_Data.Item_Data data = GetItemData(itemId);
        return data == null ? 0 : data.quality;
    }

    /// <summary>
    /// Rarity of an item on the character talent scale minus 10 (1 R .. 4 UR), so that adding 10
    /// gives a CharacterTalent value.
    /// </summary>
    public int GetItemTalent(string itemId)
    {
        int quality = GetItemQuality(itemId);
        return Mathf.Clamp(quality, 1, 4);
    }

    public string GetCurrencyName(int currencyType)
    {
        return Localization.GetString(CURRENCY_NAME_KEY_PREFIX + ((ENUM.Currency)currencyType).ToString());
    }

    /// <summary>
    /// The TextPic token of the currency icon, e.g. "[gold]".
    /// </summary>
    public string GetCurrencyIconKey(int currencyType)
    {
        return "[" + ((ENUM.Currency)currencyType).ToString() + "]";
    }

    public ENUM.GACHA_REWARD_TYPE GetRewardType(int rewardType)
    {
        return (ENUM.GACHA_REWARD_TYPE)rewardType;
    }

    public ENUM.GACHA_STATE GetGahaState(int state)
    {
        return (ENUM.GACHA_STATE)state;
    }
    #endregion

    #region Master Data - Equipment
    public Master_Data.Equip_Data GetEquipData(string equipId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.equip_data == null || !Utility.StringCheck(equipId) || !masterData.equip_data.ContainsKey(equipId))
        {
            return null;
        }
        return masterData.equip_data.GetData(equipId);
    }

    /// <summary>
    /// Equip id of the character's slot. n = 0 is the plain equipment; n above 0 (an awakened
    /// star level) is its awake variant, when the table has one.
    /// </summary>
    public string GetEquipDataKey(string charId, ENUM.EquipType slot, int n)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.char_equip_data == null || !Utility.StringCheck(charId) || !masterData.char_equip_data.ContainsKey(charId))
        {
            return string.Empty;
        }
        Master_Data.Char_Equip_Data data = masterData.char_equip_data.GetData(charId);
        string plain = string.Empty;
        string awake = string.Empty;
        switch ((int)slot)
        {
            case EQUIP_SLOT_WEAPON:
                plain = data.weapon;
                awake = data.weapon_awake;
                break;
            case EQUIP_SLOT_CLOTH:
                plain = data.clothes;
                awake = data.clothes_awake;
                break;
            case EQUIP_SLOT_ARTIFACT_A:
                plain = data.artifact_a;
                awake = data.artifact_a_awake;
                break;
            case EQUIP_SLOT_ARTIFACT_B:
                plain = data.artifact_b;
                awake = data.artifact_b_awake;
                break;
            case EQUIP_SLOT_MEDAL:
                plain = data.medal;
                awake = data.medal_awake;
                break;
            case EQUIP_SLOT_SEAL:
                plain = data.seal;
                awake = data.seal_awake;
                break;
        }
        return n > 0 && Utility.StringCheck(awake) ? awake : plain;
    }

    /// <summary>
    /// Equip id shown for the given star (or fate) level: the awake variant once it is above 0.
    /// </summary>
    public string GetEquipName(string charId, ENUM.EquipType slot, int starLevel)
    {
        return GetEquipDataKey(charId, slot, starLevel);
    }

    public string GetPicName(string equipId)
    {
        Master_Data.Equip_Data data = GetEquipData(equipId);
        return data == null ? string.Empty : (string)data.icon_resource;
    }

    /// <summary>
    /// Localized label of a value_type (the ENUM.StatType code).
    /// </summary>
    public string GetValueTypeString(int valueType)
    {
        return Localization.GetString(VALUE_TYPE_KEY_PREFIX + valueType.ToString("00"));
    }

    /// <summary>
    /// Flat stats are shown as numbers, every rate stat as a percentage.
    /// </summary>
    public string GetValueString(int valueType, float value)
    {
        if (IsFlatValueType(valueType))
        {
            return value.ToString("0.##");
        }
        return value.ToString("0.##") + "%";
    }
    #endregion

    #region Master Data - Stage, Area and Dungeon
    public string GetStageName(string stageId)
    {
        Master_Data.Stage_Data data = GetStageMasterData(stageId);
        return data == null ? string.Empty : Localization.GetString(data.name);
    }

    public string GetStageSubTitle(string stageId)
    {
        Master_Data.Stage_Data data = GetStageMasterData(stageId);
        return data == null ? string.Empty : Localization.GetString(data.sub_title);
    }

    /// <summary>
    /// Area group of the stage, from the area that lists it; a stage outside every area is Elite
    /// when its stage type is Elite and Normal otherwise.
    /// </summary>
    public ENUM.AreaType GetStageAreaType(string stageId)
    {
        Master_Data masterData = MasterData;
        if (masterData != null && masterData.area_data != null && masterData.area_data.area_of_stage != null
            && Utility.StringCheck(stageId) && masterData.area_data.area_of_stage.ContainsKey(stageId))
        {
            return GetAreaTypeByAreaId(masterData.area_data.area_of_stage[stageId]);
        }
        Master_Data.Stage_Data data = GetStageMasterData(stageId);
        if (data != null && (ENUM.StageType)(int)data.type == ENUM.StageType.Elite)
        {
            return ENUM.AreaType.Elite;
        }
        return ENUM.AreaType.Normal;
    }

    public ENUM.AreaType GetAreaTypeByAreaId(string areaId)
    {
        Master_Data.Area area = GetAreaMasterData(areaId);
        return area == null ? ENUM.AreaType.Normal : (ENUM.AreaType)area.group;
    }

    public int GetStageApCost(string stageId)
    {
        Master_Data.Stage_Data data = GetStageMasterData(stageId);
        return data == null ? 0 : (int)data.ap_cost;
    }

    public Dungeon_List.DungeonList_Data GetDungeonData(string difficultyKey)
    {
        Dungeon_List dungeonList = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List();
        if (dungeonList == null || dungeonList.stage_list == null || !Utility.StringCheck(difficultyKey) || !dungeonList.stage_list.ContainsKey(difficultyKey))
        {
            return null;
        }
        return dungeonList.stage_list.GetData(difficultyKey);
    }
    #endregion

    #region Master Data - VIP
    public Master_Data.Vip_Data GetVip_Data(int vipLv)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.vip_data == null || !masterData.vip_data.ContainsKey(vipLv.ToString()))
        {
            return new Master_Data.Vip_Data();
        }
        return masterData.vip_data.GetData(vipLv.ToString());
    }

    public Master_Data.Vip_Info_Data GetVip_Info_Data(string id)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.vip_info_data == null || !Utility.StringCheck(id) || !masterData.vip_info_data.ContainsKey(id))
        {
            return new Master_Data.Vip_Info_Data();
        }
        return masterData.vip_info_data.GetData(id);
    }

    public Master_Data.Vip_Pack_Data GetVip_Pack_Data(int vipLv)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.vip_pack_data == null || !masterData.vip_pack_data.ContainsKey(vipLv.ToString()))
        {
            return new Master_Data.Vip_Pack_Data();
        }
        return masterData.vip_pack_data.GetData(vipLv.ToString());
    }
    #endregion

    #region Player - Item and Currency
    public int GetPlayerItem(string itemId)
    {
        Dictionary<string, int> items = PlayerItems;
        if (items == null || !Utility.StringCheck(itemId) || !items.ContainsKey(itemId))
        {
            return 0;
        }
        return items[itemId];
    }

    /// <summary>
    /// Adds to the cached inventory what the server has already granted.
    /// </summary>
    public void AddPlayerItem(string itemId, int count)
    {
        Dictionary<string, int> items = PlayerItems;
        if (items == null || !Utility.StringCheck(itemId) || count <= 0)
        {
            return;
        }
        if (items.ContainsKey(itemId))
        {
            items[itemId] += count;
        }
        else
        {
            items.Add(itemId, count);
        }
    }

    /// <summary>
    /// Takes from the cached inventory what the server has already spent. Taking more than is
    /// owned leaves none; the entry stays at 0 (screens index it directly, the bag skips it).
    /// </summary>
    public void DeductPlayerItem(string itemId, int count)
    {
        Dictionary<string, int> items = PlayerItems;
        if (items == null || !Utility.StringCheck(itemId) || count <= 0 || !items.ContainsKey(itemId))
        {
            return;
        }
        items[itemId] = Mathf.Max(0, items[itemId] - count);
    }

    public int GetCharacterFrag(string charId)
    {
        Master_Data.Character_Data data = GetCharacterData(charId);
        return data == null ? 0 : GetPlayerItem((string)data.frag);
    }

    public void DeductCharacterFrag(string charId, int count)
    {
        Master_Data.Character_Data data = GetCharacterData(charId);
        if (data != null)
        {
            DeductPlayerItem((string)data.frag, count);
        }
    }

    /// <summary>
    /// Quartz of every kind (free and paid) together.
    /// </summary>
    public int GetPlayerTotalQuartz()
    {
        Player_Query_Quartz quartz = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Quartz();
        if (quartz == null || quartz.quartz_data == null)
        {
            return 0;
        }
        int total = 0;
        foreach (string key in quartz.quartz_data.Keys)
        {
            total += quartz.quartz_data[key];
        }
        return total;
    }

    public bool HasEnoughQuartz(int price)
    {
        return GetPlayerTotalQuartz() >= price;
    }
    #endregion

    #region Player - Nickname
    public string GetPlayerNickname()
    {
        Player_Me playerMe = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        if (playerMe == null || playerMe.user_data == null)
        {
            return string.Empty;
        }
        return GetNickName(playerMe.user_data.nickname);
    }

    /// <summary>
    /// Display name of a nickname record {is_default, str, sn_id} of any reply. A default name is
    /// the localized default (str is its key) followed by the serial number; a chosen name is str.
    /// </summary>
    public string GetNickName(object nickname)
    {
        if (nickname == null)
        {
            return string.Empty;
        }
        if (nickname is string)
        {
            return (string)nickname;
        }
        Type type = nickname.GetType();
        object isDefaultValue = GetFieldValue(type, nickname, "is_default");
        object strValue = GetFieldValue(type, nickname, "str");
        object snIdValue = GetFieldValue(type, nickname, "sn_id");

        string str = strValue == null ? string.Empty : strValue.ToString();
        bool isDefault = isDefaultValue != null && string.Equals(isDefaultValue.ToString(), bool.TrueString, StringComparison.OrdinalIgnoreCase);
        if (isDefault)
        {
            return Localization.GetString(str) + (snIdValue == null ? string.Empty : snIdValue.ToString());
        }
        return str;
    }
    #endregion

    #region Player - Unit and Party
    public bool CheckHaveUnit(string charId)
    {
        Player_Unit playerUnit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit();
        return playerUnit != null && playerUnit.unit_data != null && Utility.StringCheck(charId) && playerUnit.unit_data.ContainsKey(charId);
    }

    public bool HasCharacter(string charId)
    {
        return CheckHaveUnit(charId);
    }

    public Player_Unit.Unit_Data GetUnitData(string charId)
    {
        if (!CheckHaveUnit(charId))
        {
            return null;
        }
        return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charId);
    }

    /// <summary>
    /// Power of an owned unit as the server (and Forging after a level-up) keeps it.
    /// </summary>
    public int GetUnitPower(string charId)
    {
        Player_Unit.Unit_Data unit = GetUnitData(charId);
        return unit == null ? 0 : (int)unit.power;
    }

    public int GetCharacterSkillLevel(string charId, int index)
    {
        Player_Unit.Unit_Data unit = GetUnitData(charId);
        if (unit == null || unit.skill_info == null || index < 0 || index >= unit.skill_info.Length)
        {
            return 0;
        }
        return (int)unit.skill_info[index];
    }

    public int GetEquipLevel(string charId, ENUM.EquipType slot)
    {
        return GetEquipInfo(charId, slot, EQUIP_INFO_LEVEL);
    }

    public int GetEquipQualityLevel(string charId, ENUM.EquipType slot)
    {
        return GetEquipInfo(charId, slot, EQUIP_INFO_QUALITY);
    }

    public int GetEquipStarLevel(string charId, ENUM.EquipType slot)
    {
        return GetEquipInfo(charId, slot, EQUIP_INFO_STAR);
    }

    public int GetEquipExp(string charId, ENUM.EquipType slot)
    {
        return GetEquipInfo(charId, slot, EQUIP_INFO_EXP);
    }

    /// <summary>
    /// Total power of a party. null is the party in use.
    /// </summary>
    public int GetPartyPower(string partyIndex)
    {
        int power = 0;
        foreach (int unitId in GetPartyUnits(partyIndex))
        {
            if (unitId != 0)
            {
                power += GetUnitPower(unitId.ToString());
            }
        }
        return power;
    }

    public int GetPartyPower(int partyIndex)
    {
        return GetPartyPower(partyIndex.ToString());
    }

    public int GetPartyUnitCount(string partyIndex)
    {
        int count = 0;
        foreach (int unitId in GetPartyUnits(partyIndex))
        {
            if (unitId != 0)
            {
                count++;
            }
        }
        return count;
    }

    public bool IsCharacterInParty(string partyIndex, string charId)
    {
        int id = Utility.LoadInt(charId, 0);
        return id != 0 && Array.IndexOf(GetPartyUnits(partyIndex), id) >= 0;
    }

    public string GetUsingGuardian()
    {
        Player_Guardian guardian = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian();
        if (guardian == null || guardian.guardian_data == null)
        {
            return string.Empty;
        }
        foreach (string key in guardian.guardian_data.data_Dict.Keys)
        {
            if ((int)guardian.guardian_data.GetData(key).guardian_using == 1)
            {
                return key;
            }
        }
        return string.Empty;
    }
    #endregion

    #region Player - Stage
    /// <summary>
    /// The player's record of a main or elite stage; null while the stage is not open.
    /// </summary>
    public Player_Stage.Stage_Data.Stage GetPlayerStageData(string stageId)
    {
        Player_Stage playerStage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
        if (playerStage == null || playerStage.stage_data == null || !Utility.StringCheck(stageId))
        {
            return null;
        }
        string areaKey = ((int)GetStageAreaType(stageId)).ToString();
        if (!playerStage.stage_data.ContainsKey(areaKey))
        {
            return null;
        }
        Player_Stage.Stage_Data areaData = playerStage.stage_data.GetData(areaKey);
        if (areaData == null || areaData.stage == null || !areaData.stage.ContainsKey(stageId))
        {
            return null;
        }
        return areaData.stage.GetData(stageId);
    }

    /// <summary>
    /// Stars of a main or elite stage: the three-star conditions its best clears met.
    /// </summary>
    public int GetStageStarCount(string stageId)
    {
        Player_Stage.Stage_Data.Stage stage = GetPlayerStageData(stageId);
        if (stage == null || stage.evaluate == null)
        {
            return 0;
        }
        int count = 0;
        for (int i = 0; i < stage.evaluate.Length && i < MAX_STAGE_STAR_COUNT; i++)
        {
            if (stage.evaluate[i] == 1)
            {
                count++;
            }
        }
        return count;
    }

    public int GetSPStageStarCount(string stageId)
    {
        Dungeon_List dungeonList = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List();
        if (dungeonList == null || dungeonList.stage_list == null || !Utility.StringCheck(stageId))
        {
            return 0;
        }
        foreach (string key in dungeonList.stage_list.data_Dict.Keys)
        {
            Dungeon_List.DungeonList_Data data = dungeonList.stage_list.GetData(key);
            if ((string)data.stage_id == stageId)
            {
                return (int)data.got_star;
            }
        }
        return 0;
    }

    /// <summary>
    /// Stars earned in every stage of the area.
    /// </summary>
    public int GetAreaStarCount(string areaId)
    {
        Master_Data.Area area = GetAreaMasterData(areaId);
        if (area == null || area.stages == null)
        {
            return 0;
        }
        int count = 0;
        foreach (string stageId in area.stages.Keys)
        {
            count += GetStageStarCount(stageId);
        }
        return count;
    }

    /// <summary>
    /// Best rank of the stage, from the best score the server keeps.
    /// </summary>
    public ENUM.StageRank GetStageRank(string stageId)
    {
        Player_Stage.Stage_Data.Stage stage = GetPlayerStageData(stageId);
        return CalculateRanKByStageScore(stage == null ? 0 : (int)stage.score);
    }

    public bool SSSRewardGot(string stageId)
    {
        Player_Stage.Stage_Data.Stage stage = GetPlayerStageData(stageId);
        return stage != null && (bool)stage.sss_reward;
    }

    /// <summary>
    /// Sweeps a stage allows a day: ten at once on a normal stage, three a day on an elite one.
    /// </summary>
    public int GetStageMaxSweepCount(string stageId)
    {
        return GetStageAreaType(stageId) == ENUM.AreaType.Normal ? NORMAL_STAGE_MAX_SWEEP_COUNT : ELITE_STAGE_MAX_SWEEP_COUNT;
    }

    public int GetStageAreadySweepTimes(string stageId)
    {
        Player_Stage.Stage_Data.Stage stage = GetPlayerStageData(stageId);
        return stage == null ? 0 : (int)stage.sweep_count;
    }
    #endregion

    #region Player - Soul
    /// <summary>
    /// The unit's souls by slot (index = space - 1); an empty slot is null. The array has one
    /// entry per slot of soul_number_data.
    /// </summary>
    public Player_Get_Soul_List.Soul_Data[] GetUnitSoulData(int unitId)
    {
        Master_Data masterData = MasterData;
        int slotCount = masterData == null || masterData.soul_number_data == null ? 0 : masterData.soul_number_data.Count;
        Player_Get_Soul_List.Soul_Data[] result = new Player_Get_Soul_List.Soul_Data[slotCount];
        Player_Get_Soul_List soulList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List();
        if (soulList == null || soulList.soul_data == null)
        {
            return result;
        }
        foreach (string key in soulList.soul_data.data_Dict.Keys)
        {
            Player_Get_Soul_List.Soul_Data soul = soulList.soul_data.GetData(key);
            if (soul.unit_id == unitId && soul.space >= 1 && soul.space <= slotCount)
            {
                result[soul.space - 1] = soul;
            }
        }
        return result;
    }

    /// <summary>
    /// First free soul slot (1-based) among the slots the player has opened; 0 when none.
    /// </summary>
    public int GetSoulEmptySpace(int unitId)
    {
        Player_Get_Soul_List soulList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List();
        if (soulList == null)
        {
            return 0;
        }
        Player_Get_Soul_List.Soul_Data[] souls = GetUnitSoulData(unitId);
        int opened = Mathf.Min(soulList.soul_number, souls.Length);
        for (int i = 0; i < opened; i++)
        {
            if (souls[i] == null)
            {
                return i + 1;
            }
        }
        return 0;
    }

    public bool isSoulEmptySpace(int unitId)
    {
        return GetSoulEmptySpace(unitId) > 0;
    }

    /// <summary>
    /// The unit already wears this soul in a slot other than exceptSpace.
    /// </summary>
    public bool CheckSameSoul(int unitId, string itemId, int exceptSpace)
    {
        foreach (Player_Get_Soul_List.Soul_Data soul in PlayerSouls)
        {
            if (soul.unit_id == unitId && soul.space != exceptSpace && soul.item_id == itemId)
            {
                return true;
            }
        }
        return false;
    }

    public int GetSoulCount(string itemId, int star)
    {
        int count = 0;
        foreach (Player_Get_Soul_List.Soul_Data soul in PlayerSouls)
        {
            if (soul.item_id == itemId && soul.star == star)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Exclusive bonus the soul gives on this unit (soul_elc_data of the unit).
    /// </summary>
    public Master_Data.Soul_Data GetSoulElc(int unitId, string itemId)
    {
        Master_Data masterData = MasterData;
        string unitKey = unitId.ToString();
        if (masterData == null || masterData.soul_elc_data == null || !masterData.soul_elc_data.ContainsKey(unitKey))
        {
            return new Master_Data.Soul_Data();
        }
        var soulData = masterData.soul_elc_data.GetData(unitKey).soul_data;
        if (soulData == null || !Utility.StringCheck(itemId) || !soulData.ContainsKey(itemId))
        {
            return new Master_Data.Soul_Data();
        }
        return soulData.GetData(itemId);
    }

    /// <summary>
    /// The 2-, 3- and 4-piece bonuses of the unit's quench group (group = 0-based position in
    /// soul_quench_data), in piece order.
    /// </summary>
    public List<Master_Data.Soul_Data> GetQuench_Data(int unitId, int group)
    {
        List<Master_Data.Soul_Data> result = new List<Master_Data.Soul_Data>();
        Master_Data.Data_List data = GetQuenchGroup(unitId, group);
        if (data != null && data.value_addition != null)
        {
            foreach (string key in data.value_addition.Keys.OrderBy(k => Utility.LoadInt(k, 0)))
            {
                result.Add(NewSoulValue(data.value_type, data.value_addition[key]));
            }
        }
        while (result.Count < 3)
        {
            result.Add(new Master_Data.Soul_Data());
        }
        return result;
    }

    /// <summary>
    /// Pieces of the quench group the unit wears.
    /// </summary>
    public int GetQuenchPowerCount(int unitId, int group)
    {
        return GetQuenchPowerCount(GetQuenchGroup(unitId, group), GetUnitSouls(unitId));
    }

    /// <summary>
    /// Stars of the quench group's pieces the unit wears.
    /// </summary>
    public int GetQuenchStarCount(int unitId, int group)
    {
        return GetQuenchStarCount(GetQuenchGroup(unitId, group), GetUnitSouls(unitId));
    }

    /// <summary>
    /// Star-tier bonuses of the quench group, in the order of GetStar_DataKey.
    /// </summary>
    public List<Master_Data.Soul_Data> GetStar_Data(int unitId, int group)
    {
        List<Master_Data.Soul_Data> result = new List<Master_Data.Soul_Data>();
        Master_Data.Data_List data = GetQuenchGroup(unitId, group);
        if (data != null && data.star_value_addition != null)
        {
            foreach (string key in data.star_value_addition.Keys.OrderBy(k => Utility.LoadInt(k, 0)))
            {
                result.Add(NewSoulValue(data.star_value_type, data.star_value_addition[key]));
            }
        }
        while (result.Count < 3)
        {
            result.Add(new Master_Data.Soul_Data());
        }
        return result;
    }

    /// <summary>
    /// Ascending star thresholds of the quench group's star tiers. Missing tiers are unreachable.
    /// </summary>
    public int[] GetStar_DataKey(int unitId, int group)
    {
        List<int> result = new List<int>();
        Master_Data.Data_List data = GetQuenchGroup(unitId, group);
        if (data != null && data.star_value_addition != null)
        {
            result.AddRange(data.star_value_addition.Keys.Select(k => Utility.LoadInt(k, 0)).OrderBy(k => k));
        }
        while (result.Count < 3)
        {
            result.Add(int.MaxValue);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Every bonus the unit's souls give, summed per value_type.
    /// </summary>
    public Dictionary<int, Master_Data.Soul_Data> GetUnitSoulValueData(int unitId)
    {
        return CalculateSoulValue(unitId, GetUnitSouls(unitId));
    }
    #endregion

    #region Player - Soul Weapon
    /// <summary>
    /// The unit's soul weapons by slot (index = space - 1); an empty slot is null. The array has
    /// one entry per slot of soul_weapon_number_data.
    /// </summary>
    public Player_Get_Lng_List.Lng_Data[] GetUnitSoulWeaponData(int unitId)
    {
        Master_Data masterData = MasterData;
        int slotCount = masterData == null || masterData.soul_weapon_number_data == null ? 0 : masterData.soul_weapon_number_data.Count;
        Player_Get_Lng_List.Lng_Data[] result = new Player_Get_Lng_List.Lng_Data[slotCount];
        foreach (Player_Get_Lng_List.Lng_Data weapon in PlayerSoulWeapons)
        {
            if (weapon.unit_id == unitId && weapon.space >= 1 && weapon.space <= slotCount)
            {
                result[weapon.space - 1] = weapon;
            }
        }
        return result;
    }

    public int GetSoulWeaponEmptySpace(int unitId)
    {
        Player_Get_Lng_List lngList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List();
        if (lngList == null)
        {
            return 0;
        }
        Player_Get_Lng_List.Lng_Data[] weapons = GetUnitSoulWeaponData(unitId);
        int opened = Mathf.Min(lngList.lng_number, weapons.Length);
        for (int i = 0; i < opened; i++)
        {
            if (weapons[i] == null)
            {
                return i + 1;
            }
        }
        return 0;
    }

    public bool isSoulWeaponEmptySpace(int unitId)
    {
        return GetSoulWeaponEmptySpace(unitId) > 0;
    }

    /// <summary>
    /// The unit already has, in a slot other than exceptSpace, this soul weapon or one of the
    /// same value_type.
    /// </summary>
    public bool CheckSameSoulWeapon(int unitId, string itemId, int exceptSpace, int valueType)
    {
        foreach (Player_Get_Lng_List.Lng_Data weapon in PlayerSoulWeapons)
        {
            if (weapon.unit_id != unitId || weapon.space == exceptSpace)
            {
                continue;
            }
            if (weapon.item_id == itemId || GetSoulWeaponValueType(weapon.item_id) == valueType)
            {
                return true;
            }
        }
        return false;
    }

    public int GetSoulWeaponCount(string itemId, int lv)
    {
        int count = 0;
        foreach (Player_Get_Lng_List.Lng_Data weapon in PlayerSoulWeapons)
        {
            if (weapon.item_id == itemId && weapon.lv == lv)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Every bonus the unit's soul weapons give, summed per value_type.
    /// </summary>
    public Dictionary<int, Master_Data.Soul_Data> GetUnitSoulWeaponValueData(int unitId)
    {
        return CalculateSoulWeaponValue(GetUnitSoulWeapons(unitId));
    }

    /// <summary>
    /// Soul weapon ids for the list: 2 by level (highest first), 1 all by quality, anything else
    /// in the order of the player's list.
    /// </summary>
    public List<string> SortSoulWeaponByType(int sortType)
    {
        List<string> result = new List<string>();
        Player_Get_Lng_List lngList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List();
        if (lngList == null || lngList.lng_data == null)
        {
            return result;
        }
        result.AddRange(lngList.lng_data.data_Dict.Keys);
        switch (sortType)
        {
            case 1:
                result = result.OrderByDescending(k => GetItemQuality(lngList.lng_data.GetData(k).item_id))
                               .ThenBy(k => lngList.lng_data.GetData(k).item_id)
                               .ThenByDescending(k => lngList.lng_data.GetData(k).lv).ToList();
                break;
            case 2:
                result = result.OrderByDescending(k => lngList.lng_data.GetData(k).lv)
                               .ThenByDescending(k => GetItemQuality(lngList.lng_data.GetData(k).item_id))
                               .ThenBy(k => lngList.lng_data.GetData(k).item_id).ToList();
                break;
        }
        return result;
    }
    #endregion

    #region Player - Shop
    public Dictionary<ENUM.SHOP_STORE_TYPE, Player_Shop_Info.Shop_Type> GetPlayer_Shop_Infos()
    {
        return m_ShopInfos;
    }
    #endregion

    #region Rule - Stage Score and Sweep
    /// <summary>
    /// Score of a clear: STAGE_SCORE_PER_STAR for each reached three-star condition (flag 1), plus
    /// the bonus of the first time limit the clear time (seconds) is within.
    /// </summary>
    public int CalculateStageScore(int[] threeStarFlags, int clearStageTime)
    {
        int score = 0;
        if (threeStarFlags != null)
        {
            for (int i = 0; i < threeStarFlags.Length && i < MAX_STAGE_STAR_COUNT; i++)
            {
                if (threeStarFlags[i] == 1)
                {
                    score += STAGE_SCORE_PER_STAR;
                }
            }
        }
        if (clearStageTime >= 0)
        {
            for (int i = 0; i < STAGE_SCORE_TIME_LIMIT.Length; i++)
            {
                if (clearStageTime <= STAGE_SCORE_TIME_LIMIT[i])
                {
                    score += STAGE_SCORE_TIME_BONUS[i];
                    break;
                }
            }
        }
        return score;
    }

    public ENUM.StageRank CalculateRanKByStageScore(int score)
    {
        if (score >= STAGE_RANK_SSS_SCORE)
        {
            return ENUM.StageRank.sss;
        }
        if (score >= STAGE_RANK_SS_SCORE)
        {
            return ENUM.StageRank.ss;
        }
        if (score >= STAGE_RANK_S_SCORE)
        {
            return ENUM.StageRank.s;
        }
        return ENUM.StageRank.b;
    }

    /// <summary>
    /// How many of the wanted sweeps can run now: a stage needs three stars, an elite stage its
    /// remaining sweeps of the day, and each sweep its AP. -1 when none can run; the reason is
    /// shown (elite limit toast, or the buy-AP popup).
    /// </summary>
    public int GetPlayerCouldSweepCount(string stageId, int wanted)
    {
        if (wanted <= 0 || GetStageStarCount(stageId) < MAX_STAGE_STAR_COUNT)
        {
            return -1;
        }
        int count = wanted;
        if (GetStageAreaType(stageId) != ENUM.AreaType.Normal)
        {
            int remaining = GetStageMaxSweepCount(stageId) - GetStageAreadySweepTimes(stageId);
            if (remaining <= 0)
            {
                Player_Stage.Stage_Data.Stage stage = GetPlayerStageData(stageId);
                int refreshTimes = stage == null ? 0 : (int)stage.charge_sweep_count;
                Player_Me me = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
                int refreshMaxTimes = me == null ? 0 : GetVip_Data((int)me.user_data.vip_level).elite_refresh_count;
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(refreshTimes >= refreshMaxTimes ? "015000066" : "015000067"), 1f);
                return -1;
            }
            count = Mathf.Min(count, remaining);
        }
        int apCost = GetStageApCost(stageId);
        if (apCost > 0)
        {
            Player_Me me = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
            int ap = me == null || me.user_data == null ? 0 : (int)me.user_data.ap;
            int byAp = ap / apCost;
            if (byAp <= 0)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
                return -1;
            }
            count = Mathf.Min(count, byAp);
        }
        return count;
    }
    #endregion

    #region Rule - Treasure Box
    /// <summary>
    /// State of a star box (star_box_data key) or area box (key of an area's area_box): Opened once
    /// claimed; CanOpen when the area has the stars the star box costs, or, for an area box, when
    /// every stage of its area is cleared.
    /// </summary>
    public ENUM.BoxOpenType GetBoxOpenType(string boxKey)
    {
        if (!Utility.StringCheck(boxKey))
        {
            return ENUM.BoxOpenType.CanNotOpen;
        }
        Player_Stage_Treasure_Info treasureInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Treasure_Info();
        if (treasureInfo != null && treasureInfo.treasure_data != null && Array.IndexOf(treasureInfo.treasure_data, boxKey) >= 0)
        {
            return ENUM.BoxOpenType.Opened;
        }
        Master_Data masterData = MasterData;
        if (masterData == null)
        {
            return ENUM.BoxOpenType.CanNotOpen;
        }
        if (masterData.star_box_data != null && masterData.star_box_data.ContainsKey(boxKey))
        {
            Master_Data.Star_Box_Data starBox = masterData.star_box_data.GetData(boxKey);
            return GetAreaStarCount(starBox.area_id) >= starBox.star_cost ? ENUM.BoxOpenType.CanOpen : ENUM.BoxOpenType.CanNotOpen;
        }
        if (masterData.area_data == null || masterData.area_data.area == null)
        {
            return ENUM.BoxOpenType.CanNotOpen;
        }
        foreach (string areaId in masterData.area_data.area.data_Dict.Keys)
        {
            Master_Data.Area area = masterData.area_data.area.GetData(areaId);
            if (area.area_box == null || !area.area_box.ContainsKey(boxKey))
            {
                continue;
            }
            if (area.stages == null)
            {
                return ENUM.BoxOpenType.CanOpen;
            }
            foreach (string stageId in area.stages.Keys)
            {
                if (!IsStageFinished(stageId))
                {
                    return ENUM.BoxOpenType.CanNotOpen;
                }
            }
            return ENUM.BoxOpenType.CanOpen;
        }
        return ENUM.BoxOpenType.CanNotOpen;
    }
    #endregion

    #region Rule - Relationship
    /// <summary>
    /// Favourite exp the unit needs for its next level: the next level's table exp times the
    /// character's talent factor (talent 11..14 gives 1..4), rounded up. At the last level the
    /// last level's requirement is kept, so a fill ratio never divides by zero.
    /// </summary>
    public int CharNextFavoriteExp(string charId)
    {
        Master_Data masterData = MasterData;
        Player_Unit.Unit_Data unit = GetUnitData(charId);
        if (masterData == null || masterData.intimacy_lv_data == null || unit == null)
        {
            return 1;
        }
        int level = (int)unit.favorite_lv;
        string key = masterData.intimacy_lv_data.ContainsKey((level + 1).ToString()) ? (level + 1).ToString() : level.ToString();
        if (!masterData.intimacy_lv_data.ContainsKey(key))
        {
            return 1;
        }
        float magnification = Mathf.Max(1, GetCharacterTalent(charId) - TALENT_BASE);
        int exp = Mathf.CeilToInt(masterData.intimacy_lv_data.GetData(key).exp * magnification);
        return exp > 0 ? exp : 1;
    }

    /// <summary>
    /// Fills RelationshipGradeOfMaxLevel_Dic: each grade of intimacy_lv_data with the highest
    /// favourite level that has it.
    /// </summary>
    public void CalculateRelationGradeOfMaxLevel()
    {
        m_RelationshipGradeOfMaxLevel.Clear();
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.intimacy_lv_data == null)
        {
            return;
        }
        foreach (string key in masterData.intimacy_lv_data.data_Dict.Keys)
        {
            int level = Utility.LoadInt(key, 0);
            int grade = masterData.intimacy_lv_data.GetData(key).grade;
            if (!m_RelationshipGradeOfMaxLevel.ContainsKey(grade) || m_RelationshipGradeOfMaxLevel[grade] < level)
            {
                m_RelationshipGradeOfMaxLevel[grade] = level;
            }
        }
    }

    /// <summary>
    /// Relationship bonus of one stat at a favourite level. role_ambiguous_value_data.degree holds,
    /// per grade, rows [value_type, value per level]; every level reached within a grade adds that
    /// grade's value.
    /// </summary>
    public float GetCharRelationshipStat(string charId, ENUM.StatType stat, int favoriteLv)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.role_ambiguous_value_data == null || masterData.intimacy_lv_data == null
            || !Utility.StringCheck(charId) || !masterData.role_ambiguous_value_data.ContainsKey(charId))
        {
            return 0f;
        }
        Dictionary<string, float[][]> degree = masterData.role_ambiguous_value_data.GetData(charId).degree;
        if (degree == null)
        {
            return 0f;
        }
        float value = 0f;
        for (int level = 1; level <= favoriteLv; level++)
        {
            string levelKey = level.ToString();
            if (!masterData.intimacy_lv_data.ContainsKey(levelKey))
            {
                break;
            }
            string gradeKey = masterData.intimacy_lv_data.GetData(levelKey).grade.ToString();
            if (!degree.ContainsKey(gradeKey) || degree[gradeKey] == null)
            {
                continue;
            }
            foreach (float[] row in degree[gradeKey])
            {
                if (row != null && row.Length >= 2 && (int)row[0] == (int)stat)
                {
                    value += row[1];
                }
            }
        }
        return value;
    }
    #endregion

    #region Rule - Fate
    /// <summary>
    /// A fate of the character is open when every character it names is owned (type 1), or when
    /// the equipment it names is awakened: the weapon for type 2, the medal (4) or seal for type 3.
    /// The editor test's fake flags win for characters that have them.
    /// </summary>
    public bool CheckFateOpen(string charId, string fateId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.fate_data == null || !Utility.StringCheck(fateId) || !masterData.fate_data.ContainsKey(fateId))
        {
            return false;
        }
        if (Utility.StringCheck(charId) && m_FakeFate.ContainsKey(charId))
        {
            bool[] fake = m_FakeFate[charId];
            int index = -1;
            if (masterData.char_fate_data != null && masterData.char_fate_data.ContainsKey(charId) && masterData.char_fate_data.GetData(charId).fates != null)
            {
                index = Array.IndexOf(masterData.char_fate_data.GetData(charId).fates, fateId);
            }
            return fake != null && index >= 0 && index < fake.Length && fake[index];
        }
        Master_Data.Fate_Data fate = masterData.fate_data.GetData(fateId);
        string[] paraList = fate.para_list ?? new string[0];
        switch (fate.type)
        {
            case FATE_TYPE_CHARACTER:
                foreach (string id in paraList)
                {
                    if (id != "0" && !CheckHaveUnit(id))
                    {
                        return false;
                    }
                }
                return CheckHaveUnit(charId);
            case FATE_TYPE_EQUIP:
                return CheckHaveUnit(charId) && GetEquipStarLevel(charId, (ENUM.EquipType)EQUIP_SLOT_WEAPON) > 0;
            case FATE_TYPE_GROWTH:
                int slot = paraList.Length > 0 && paraList[0] == EQUIP_SLOT_MEDAL.ToString() ? EQUIP_SLOT_MEDAL : EQUIP_SLOT_SEAL;
                return CheckHaveUnit(charId) && GetEquipStarLevel(charId, (ENUM.EquipType)slot) > 0;
        }
        return false;
    }
    #endregion

    #region Rule - Soul and Soul Weapon Stat
    /// <summary>
    /// Total of one stat from the unit's souls (the editor test's fake souls when it has them).
    /// </summary>
    public float GetSoulStatValue(string unitId, ENUM.StatType stat)
    {
        Dictionary<int, Master_Data.Soul_Data> values = CalculateSoulValue(Utility.LoadInt(unitId, 0), GetSoulsForStat(unitId));
        return values.ContainsKey((int)stat) ? values[(int)stat].value_addition : 0f;
    }

    /// <summary>
    /// Total of one stat from the unit's soul weapons (the editor test's fakes when it has them).
    /// </summary>
    public float GetSoulWeaponStatValue(string unitId, ENUM.StatType stat)
    {
        Dictionary<int, Master_Data.Soul_Data> values = CalculateSoulWeaponValue(GetSoulWeaponsForStat(unitId));
        return values.ContainsKey((int)stat) ? values[(int)stat].value_addition : 0f;
    }

    /// <summary>
    /// The stats a unit gets besides its own growth and equipment, by ENUM.StatType name:
    /// relationship at the favourite level, open fates, souls, soul weapons and practice.
    /// </summary>
    public Dictionary<ObscuredString, ObscuredFloat> OtherBonus(string charId, int favoriteLv)
    {
        Dictionary<int, float> total = new Dictionary<int, float>();
        Master_Data masterData = MasterData;
        if (masterData == null || !Utility.StringCheck(charId))
        {
            return new Dictionary<ObscuredString, ObscuredFloat>();
        }

        // Relationship
        if (masterData.role_ambiguous_value_data != null && masterData.role_ambiguous_value_data.ContainsKey(charId))
        {
            Dictionary<string, float[][]> degree = masterData.role_ambiguous_value_data.GetData(charId).degree;
            if (degree != null)
            {
                HashSet<int> statTypes = new HashSet<int>();
                foreach (float[][] rows in degree.Values)
                {
                    if (rows == null) continue;
                    foreach (float[] row in rows)
                    {
                        if (row != null && row.Length >= 2) statTypes.Add((int)row[0]);
                    }
                }
                foreach (int statType in statTypes)
                {
                    AddValue(total, statType, GetCharRelationshipStat(charId, (ENUM.StatType)statType, favoriteLv));
                }
            }
        }

        // Fate
        if (masterData.char_fate_data != null && masterData.char_fate_data.ContainsKey(charId) && masterData.char_fate_data.GetData(charId).fates != null)
        {
            foreach (string fateId in masterData.char_fate_data.GetData(charId).fates)
            {
                if (CheckFateOpen(charId, fateId))
                {
                    Master_Data.Fate_Data fate = masterData.fate_data.GetData(fateId);
                    AddValue(total, fate.property, fate.prop_value);
                }
            }
        }

        // Soul and soul weapon
        foreach (KeyValuePair<int, Master_Data.Soul_Data> pair in CalculateSoulValue(Utility.LoadInt(charId, 0), GetSoulsForStat(charId)))
        {
            AddValue(total, pair.Key, pair.Value.value_addition);
        }
        foreach (KeyValuePair<int, Master_Data.Soul_Data> pair in CalculateSoulWeaponValue(GetSoulWeaponsForStat(charId)))
        {
            AddValue(total, pair.Key, pair.Value.value_addition);
        }

        // Practice
        Dictionary<string, int> practice = GetPracticeLevels(charId);
        if (practice != null && masterData.practice_data != null && masterData.practice_data.ContainsKey(charId))
        {
            var valueTypes = masterData.practice_data.GetData(charId).value_type;
            foreach (string key in practice.Keys)
            {
                if (valueTypes != null && valueTypes.ContainsKey(key))
                {
                    AddValue(total, Utility.LoadInt(key, 0), practice[key] * valueTypes.GetData(key).lv_value_addition);
                }
            }
        }

        Dictionary<ObscuredString, ObscuredFloat> result = new Dictionary<ObscuredString, ObscuredFloat>();
        foreach (KeyValuePair<int, float> pair in total)
        {
            result[((ENUM.StatType)pair.Key).ToString()] = pair.Value;
        }
        return result;
    }
    #endregion

    #region Rule - Sort
    /// <summary>
    /// Owned unit ids in the order of a sort button: 1 (and 0) the party in use first, 2 power,
    /// 3 rarity, 4 level, 5 star, 6 quality, each highest first; ties by id.
    /// </summary>
    public List<string> SortUnitByType(int sortType)
    {
        List<string> result = new List<string>();
        Player_Unit playerUnit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit();
        if (playerUnit == null || playerUnit.unit_data == null)
        {
            return result;
        }
        List<string> ids = playerUnit.unit_data.data_Dict.Keys.OrderBy(k => Utility.LoadInt(k, 0)).ToList();
        switch (sortType)
        {
            case 2:
                result = ids.OrderByDescending(k => GetUnitPower(k)).ToList();
                break;
            case 3:
                result = ids.OrderByDescending(k => GetCharacterTalent(k)).ToList();
                break;
            case 4:
                result = ids.OrderByDescending(k => (int)playerUnit.unit_data.GetData(k).lv).ToList();
                break;
            case 5:
                result = ids.OrderByDescending(k => (int)playerUnit.unit_data.GetData(k).star_lv).ToList();
                break;
            case 6:
                result = ids.OrderByDescending(k => (int)playerUnit.unit_data.GetData(k).quality_lv).ToList();
                break;
            default:
                foreach (int unitId in GetPartyUnits(null))
                {
                    string id = unitId.ToString();
                    if (unitId != 0 && ids.Contains(id) && !result.Contains(id))
                    {
                        result.Add(id);
                    }
                }
                foreach (string id in ids.OrderByDescending(k => GetUnitPower(k)))
                {
                    if (!result.Contains(id))
                    {
                        result.Add(id);
                    }
                }
                break;
        }
        return result;
    }
    #endregion

    #region State - Session
    public CLASS.ItemInfo[] commonObtainItemInfoArray = new CLASS.ItemInfo[0];
    public string NowLoginServerId = string.Empty;
    public bool shouldGetTravelShopDataInGameLobby = false;
    public bool showTravelShopHint = false;
    /// <summary>
    /// Unix seconds when the travel shop closes; 0 while no travel shop data is known.
    /// </summary>
    public long travelShopCloseTime = 0;

    private string m_CurrentStageID = string.Empty;
    private CLASS.StageInfo m_LastEnteredStageInfo;
    private int m_CaveFloor;
    private EnemyInfo m_LastArenaEnemy;
    private Dictionary<int, int> m_RelationshipGradeOfMaxLevel = new Dictionary<int, int>();
    private Dictionary<ENUM.SHOP_STORE_TYPE, Player_Shop_Info.Shop_Type> m_ShopInfos = new Dictionary<ENUM.SHOP_STORE_TYPE, Player_Shop_Info.Shop_Type>();
    private System_Get_Banner m_BigBannerData;

    public string CurrentStageID
    {
        get { return m_CurrentStageID; }
    }

    /// <summary>
    /// Favourite grade to the highest favourite level of that grade (filled by
    /// CalculateRelationGradeOfMaxLevel).
    /// </summary>
    public Dictionary<int, int> RelationshipGradeOfMaxLevel_Dic
    {
        get { return m_RelationshipGradeOfMaxLevel; }
    }

    public void SetStageID(string stageId)
    {
        m_CurrentStageID = stageId;
    }

    /// <summary>
    /// Call after the stage's fight-start reply arrived: the StageInfo reads it.
    /// </summary>
    public void SetLastEnteredStageInfo(string stageId, ENUM.StageType type)
    {
        m_LastEnteredStageInfo = new CLASS.StageInfo(stageId, type);
    }

    public CLASS.StageInfo GetLastEnteredStageInfo()
    {
        return m_LastEnteredStageInfo;
    }

    public void SetCaveFloor(int floor)
    {
        m_CaveFloor = floor;
    }

    public void SetLastArenaEnemy(EnemyInfo info)
    {
        m_LastArenaEnemy = info;
    }

    public EnemyInfo GetLastAreanEnemy()
    {
        return m_LastArenaEnemy;
    }
    #endregion

    #region State - Shop
    /// <summary>
    /// Asks the server for the shops and keeps them by store type; the travel shop's refresh time
    /// becomes travelShopCloseTime (0 when the travel shop was asked for and is not open).
    /// </summary>
    public void Player_Shop_Info(int[] shopTypes, GameAPI.OnCallback callback = null)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Shop_Info(shopTypes, (bool isSuccess, int errorCode, object userData) =>
        {
            if (isSuccess)
            {
                SaveShopInfo(shopTypes, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info());
            }
            if (callback != null)
            {
                callback(isSuccess, errorCode, userData);
            }
        });
    }

    /// <summary>
    /// The travel shop's red dot: on while the travel shop is open or its data is due.
    /// </summary>
    public void CheckShowTravelShopHint()
    {
        showTravelShopHint = shouldGetTravelShopDataInGameLobby || (travelShopCloseTime != 0 && TimeUtility.GetLocalUnix() < travelShopCloseTime);
    }

    private void SaveShopInfo(int[] shopTypes, Player_Shop_Info shopInfo)
    {
        if (shopTypes != null && Array.IndexOf(shopTypes, (int)ENUM.SHOP_STORE_TYPE.Travel) >= 0)
        {
            travelShopCloseTime = 0;
            m_ShopInfos.Remove(ENUM.SHOP_STORE_TYPE.Travel);
        }
        if (shopInfo == null || shopInfo.shop_info == null)
        {
            return;
        }
        foreach (string key in shopInfo.shop_info.data_Dict.Keys)
        {
            ENUM.SHOP_STORE_TYPE type = (ENUM.SHOP_STORE_TYPE)Utility.LoadInt(key, 0);
            Player_Shop_Info.Shop_Type shop = shopInfo.shop_info.GetData(key);
            m_ShopInfos[type] = shop;
            if (type == ENUM.SHOP_STORE_TYPE.Travel)
            {
                travelShopCloseTime = shop.refresh_time;
            }
        }
    }
    #endregion

    #region State - Big Banner
    /// <summary>
    /// Keeps the known big-banner ids of this player in prefs: banners no longer sent are
    /// forgotten, with their "shown today" marks.
    /// </summary>
    public void CheckSaveBigBannerId(List<string> bannerIds)
    {
        List<string> ids = bannerIds == null ? new List<string>() : bannerIds.Where(id => Utility.StringCheck(id)).Distinct().ToList();
        PlayerPrefs.SetString(BIG_BANNER_ID_PREFS_KEY + CONST.Player_Uid, string.Join(",", ids.ToArray()));
        List<string> shown = LoadShownBigBannerIds().Where(id => ids.Contains(id)).ToList();
        SaveShownBigBannerIds(shown);
    }

    public void SaveBigBannerData(System_Get_Banner data)
    {
        m_BigBannerData = data;
    }

    /// <summary>
    /// Big banners not shown yet today. The lobby opens the BigBanner popup with them at once, so
    /// they count as shown from here on.
    /// </summary>
    public List<string> GettodayNeedToShowbigBannerIdList()
    {
        string saved = PlayerPrefs.GetString(BIG_BANNER_ID_PREFS_KEY + CONST.Player_Uid, string.Empty);
        List<string> ids = saved.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        if (m_BigBannerData != null && m_BigBannerData.banner_data != null)
        {
            ids = ids.Where(id => m_BigBannerData.banner_data.ContainsKey(id)).ToList();
        }
        List<string> shown = LoadShownBigBannerIds();
        List<string> result = ids.Where(id => !shown.Contains(id)).ToList();
        if (result.Count > 0)
        {
            shown.AddRange(result);
            SaveShownBigBannerIds(shown);
        }
        return result;
    }

    private List<string> LoadShownBigBannerIds()
    {
        // Saved as "yyyyMMdd:id,id"; marks of another day are void.
        string saved = PlayerPrefs.GetString(BIG_BANNER_SHOWN_PREFS_KEY + CONST.Player_Uid, string.Empty);
        string today = DateTime.Now.ToString(BIG_BANNER_DATE_FORMAT);
        if (!saved.StartsWith(today + ":"))
        {
            return new List<string>();
        }
        return saved.Substring(today.Length + 1).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    private void SaveShownBigBannerIds(List<string> shown)
    {
        PlayerPrefs.SetString(BIG_BANNER_SHOWN_PREFS_KEY + CONST.Player_Uid, DateTime.Now.ToString(BIG_BANNER_DATE_FORMAT) + ":" + string.Join(",", shown.Distinct().ToArray()));
        PlayerPrefs.Save();
    }
    #endregion

    #region State - Friend
    /// <summary>
    /// The server gave the AP of these friends: their gifts are no longer receivable today.
    /// </summary>
    public void SuccessReceiveApFromFriendPage(string[] uids)
    {
        Friend_List friendList = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List();
        if (friendList == null || friendList.friend_list_data == null || uids == null)
        {
            return;
        }
        foreach (string uid in uids)
        {
            if (Utility.StringCheck(uid) && friendList.friend_list_data.ContainsKey(uid) && friendList.friend_list_data.GetData(uid).is_can_ap_receive_today)
            {
                friendList.friend_list_data.GetData(uid).is_can_ap_receive_today = false;
                friendList.receive_last_count_today = Mathf.Max(0, friendList.receive_last_count_today - 1);
            }
        }
    }
    #endregion

    #region State - Editor Test
    private Dictionary<string, bool[]> m_FakeFate = new Dictionary<string, bool[]>();
    private Dictionary<string, Dictionary<string, int>> m_FakePractice = new Dictionary<string, Dictionary<string, int>>();
    private Dictionary<string, Dictionary<int, EquippedSoul>> m_FakeSoul = new Dictionary<string, Dictionary<int, EquippedSoul>>();
    private Dictionary<string, Dictionary<int, EquippedSoul>> m_FakeSoulWeapon = new Dictionary<string, Dictionary<int, EquippedSoul>>();

    /// <summary>
    /// Editor test: the fate flags of a character, in the order of its char_fate_data fates.
    /// </summary>
    public void SetFakeFate(string charId, bool[] fate)
    {
        if (Utility.StringCheck(charId))
        {
            m_FakeFate[charId] = fate == null ? new bool[0] : (bool[])fate.Clone();
        }
    }

    /// <summary>
    /// Editor test: practice level per value_type key of a character.
    /// </summary>
    public void SetFakePracticeData(string charId, Dictionary<string, int> practice)
    {
        if (Utility.StringCheck(charId))
        {
            m_FakePractice[charId] = practice == null ? new Dictionary<string, int>() : new Dictionary<string, int>(practice);
        }
    }

    /// <summary>
    /// Editor test: a soul of star lv in slot space (1-based) of a character.
    /// </summary>
    public void SetFakeSoultoUnit(string charId, string soulId, int lv, int space)
    {
        SetFake(m_FakeSoul, charId, soulId, lv, space);
    }

    /// <summary>
    /// Editor test: a soul weapon of level lv in slot space (1-based) of a character.
    /// </summary>
    public void SetFakeSoulWeapontoUnit(string charId, string lngId, int lv, int space)
    {
        SetFake(m_FakeSoulWeapon, charId, lngId, lv, space);
    }

    private void SetFake(Dictionary<string, Dictionary<int, EquippedSoul>> fakes, string charId, string itemId, int lv, int space)
    {
        if (!Utility.StringCheck(charId))
        {
            return;
        }
        if (!fakes.ContainsKey(charId))
        {
            fakes.Add(charId, new Dictionary<int, EquippedSoul>());
        }
        fakes[charId][space] = new EquippedSoul(itemId, lv, space);
    }
    #endregion

    #region Private
    private Master_Data MasterData
    {
        get { return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data(); }
    }

    private Dictionary<string, int> PlayerItems
    {
        get
        {
            Player_Item playerItem = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item();
            return playerItem == null ? null : playerItem.item_data;
        }
    }

    private IEnumerable<Player_Get_Soul_List.Soul_Data> PlayerSouls
    {
        get
        {
            Player_Get_Soul_List soulList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List();
            if (soulList == null || soulList.soul_data == null)
            {
                return new Player_Get_Soul_List.Soul_Data[0];
            }
            return soulList.soul_data.data_Dict.Values.Cast<Player_Get_Soul_List.Soul_Data>();
        }
    }

    private IEnumerable<Player_Get_Lng_List.Lng_Data> PlayerSoulWeapons
    {
        get
        {
            Player_Get_Lng_List lngList = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List();
            if (lngList == null || lngList.lng_data == null)
            {
                return new Player_Get_Lng_List.Lng_Data[0];
            }
            return lngList.lng_data.data_Dict.Values.Cast<Player_Get_Lng_List.Lng_Data>();
        }
    }

    private Master_Data.Stage_Data GetStageMasterData(string stageId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.stage_data == null || !Utility.StringCheck(stageId) || !masterData.stage_data.ContainsKey(stageId))
        {
            return null;
        }
        return masterData.stage_data.GetData(stageId);
    }

    private Master_Data.Area GetAreaMasterData(string areaId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.area_data == null || masterData.area_data.area == null || !Utility.StringCheck(areaId) || !masterData.area_data.area.ContainsKey(areaId))
        {
            return null;
        }
        return masterData.area_data.area.GetData(areaId);
    }

    private bool IsStageFinished(string stageId)
    {
        Player_Stage.Stage_Data.Stage stage = GetPlayerStageData(stageId);
        return stage != null && (bool)stage.is_finished;
    }

    private int GetEquipInfo(string charId, ENUM.EquipType slot, int row)
    {
        Player_Unit.Unit_Data unit = GetUnitData(charId);
        int index = (int)slot;
        if (unit == null || unit.equip_info == null || index < 0 || index >= unit.equip_info.Length
            || unit.equip_info[index] == null || row >= unit.equip_info[index].Length)
        {
            return 0;
        }
        return (int)unit.equip_info[index][row];
    }

    /// <summary>
    /// Unit ids of a party (0 = empty slot); null is the party in use.
    /// </summary>
    private int[] GetPartyUnits(string partyIndex)
    {
        Player_Party party = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
        if (party == null || party.party_data == null)
        {
            return new int[0];
        }
        string key = partyIndex ?? party.use_party.ToString();
        if (!party.party_data.ContainsKey(key) || party.party_data[key] == null)
        {
            return new int[0];
        }
        return party.party_data[key];
    }

    private static bool IsFlatValueType(int valueType)
    {
        switch ((ENUM.StatType)valueType)
        {
            case ENUM.StatType.p_atk:
            case ENUM.StatType.m_atk:
            case ENUM.StatType.hp:
            case ENUM.StatType.p_def:
            case ENUM.StatType.m_def:
            case ENUM.StatType.pm_atk:
            case ENUM.StatType.pm_def:
            case ENUM.StatType.penetration:
                return true;
        }
        return false;
    }

    private static object GetFieldValue(Type type, object target, string name)
    {
        FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
        if (field != null)
        {
            return field.GetValue(target);
        }
        PropertyInfo property = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
        return property == null ? null : property.GetValue(target, null);
    }

    private static Master_Data.Soul_Data NewSoulValue(int valueType, float value)
    {
        Master_Data.Soul_Data data = new Master_Data.Soul_Data();
        data.value_type = valueType;
        data.value_addition = value;
        return data;
    }

    private static void AddValue(Dictionary<int, float> total, int valueType, float value)
    {
        if (valueType == 0 || value == 0f)
        {
            return;
        }
        total[valueType] = (total.ContainsKey(valueType) ? total[valueType] : 0f) + value;
    }

    private static void AddValue(Dictionary<int, Master_Data.Soul_Data> total, int valueType, float value)
    {
        if (valueType == 0 || value == 0f)
        {
            return;
        }
        if (!total.ContainsKey(valueType))
        {
            total.Add(valueType, NewSoulValue(valueType, 0f));
        }
        total[valueType].value_addition += value;
    }

    private List<EquippedSoul> GetUnitSouls(int unitId)
    {
        List<EquippedSoul> result = new List<EquippedSoul>();
        foreach (Player_Get_Soul_List.Soul_Data soul in PlayerSouls)
        {
            if (unitId != 0 && soul.unit_id == unitId)
            {
                result.Add(new EquippedSoul(soul.item_id, soul.star, soul.space));
            }
        }
        return result;
    }

    private List<EquippedSoul> GetUnitSoulWeapons(int unitId)
    {
        List<EquippedSoul> result = new List<EquippedSoul>();
        foreach (Player_Get_Lng_List.Lng_Data weapon in PlayerSoulWeapons)
        {
            if (unitId != 0 && weapon.unit_id == unitId)
            {
                result.Add(new EquippedSoul(weapon.item_id, weapon.lv, weapon.space));
            }
        }
        return result;
    }

    private List<EquippedSoul> GetSoulsForStat(string unitId)
    {
        if (Utility.StringCheck(unitId) && m_FakeSoul.ContainsKey(unitId))
        {
            return m_FakeSoul[unitId].Values.Where(s => Utility.StringCheck(s.item_id)).ToList();
        }
        return GetUnitSouls(Utility.LoadInt(unitId, 0));
    }

    private List<EquippedSoul> GetSoulWeaponsForStat(string unitId)
    {
        if (Utility.StringCheck(unitId) && m_FakeSoulWeapon.ContainsKey(unitId))
        {
            return m_FakeSoulWeapon[unitId].Values.Where(s => Utility.StringCheck(s.item_id)).ToList();
        }
        return GetUnitSoulWeapons(Utility.LoadInt(unitId, 0));
    }

    private Dictionary<string, int> GetPracticeLevels(string charId)
    {
        if (m_FakePractice.ContainsKey(charId))
        {
            return m_FakePractice[charId];
        }
        Player_Practice_Query practice = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query();
        if (practice == null || practice.practice_data == null || !practice.practice_data.ContainsKey(charId))
        {
            return null;
        }
        return practice.practice_data[charId];
    }

    private Master_Data.Data_List GetQuenchGroup(int unitId, int group)
    {
        Master_Data masterData = MasterData;
        string unitKey = unitId.ToString();
        if (masterData == null || masterData.soul_quench_data == null || group < 0 || !masterData.soul_quench_data.ContainsKey(unitKey))
        {
            return null;
        }
        var dataList = masterData.soul_quench_data.GetData(unitKey).data_list;
        if (dataList == null || group >= dataList.data_Dict.Count)
        {
            return null;
        }
        return dataList.GetDataByIndex(group);
    }

    private static int GetQuenchPowerCount(Master_Data.Data_List group, List<EquippedSoul> souls)
    {
        if (group == null || group.eng_quench == null)
        {
            return 0;
        }
        return group.eng_quench.Count(itemId => souls.Any(s => s.item_id == itemId));
    }

    private static int GetQuenchStarCount(Master_Data.Data_List group, List<EquippedSoul> souls)
    {
        if (group == null || group.eng_quench == null)
        {
            return 0;
        }
        int star = 0;
        foreach (string itemId in group.eng_quench)
        {
            EquippedSoul soul = souls.Where(s => s.item_id == itemId).OrderByDescending(s => s.lv).FirstOrDefault();
            if (soul != null)
            {
                star += soul.lv;
            }
        }
        return star;
    }

    /// <summary>
    /// Souls give their own stats by star (soul_star_data), their exclusive bonus on this unit
    /// (soul_elc_data), the quench-group bonus of the exact piece count worn, and the highest star
    /// tier the group's pieces reach.
    /// </summary>
    private Dictionary<int, Master_Data.Soul_Data> CalculateSoulValue(int unitId, List<EquippedSoul> souls)
    {
        Dictionary<int, Master_Data.Soul_Data> total = new Dictionary<int, Master_Data.Soul_Data>();
        Master_Data masterData = MasterData;
        if (masterData == null || souls == null || souls.Count == 0)
        {
            return total;
        }
        foreach (EquippedSoul soul in souls)
        {
            if (masterData.soul_star_data != null && Utility.StringCheck(soul.item_id) && masterData.soul_star_data.ContainsKey(soul.item_id))
            {
                Dictionary<string, float[]> starValue = masterData.soul_star_data.GetData(soul.item_id).star_value;
                if (starValue != null)
                {
                    foreach (string key in starValue.Keys)
                    {
                        float[] values = starValue[key];
                        if (values != null && soul.lv >= 1 && soul.lv <= values.Length)
                        {
                            AddValue(total, Utility.LoadInt(key, 0), values[soul.lv - 1]);
                        }
                    }
                }
            }
            Master_Data.Soul_Data elc = GetSoulElc(unitId, soul.item_id);
            AddValue(total, elc.value_type, elc.value_addition);
        }

        string unitKey = unitId.ToString();
        if (masterData.soul_quench_data != null && masterData.soul_quench_data.ContainsKey(unitKey) && masterData.soul_quench_data.GetData(unitKey).data_list != null)
        {
            foreach (Master_Data.Data_List group in masterData.soul_quench_data.GetData(unitKey).data_list.data_Dict.Values)
            {
                string pieceKey = GetQuenchPowerCount(group, souls).ToString();
                if (group.value_addition != null && group.value_addition.ContainsKey(pieceKey))
                {
                    AddValue(total, group.value_type, group.value_addition[pieceKey]);
                }
                if (group.star_value_addition != null)
                {
                    int star = GetQuenchStarCount(group, souls);
                    string reached = group.star_value_addition.Keys.Where(k => Utility.LoadInt(k, int.MaxValue) <= star)
                                                                   .OrderByDescending(k => Utility.LoadInt(k, 0)).FirstOrDefault();
                    if (reached != null)
                    {
                        AddValue(total, group.star_value_type, group.star_value_addition[reached]);
                    }
                }
            }
        }
        return total;
    }

    private int GetSoulWeaponValueType(string itemId)
    {
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.soul_weapon_data == null || !Utility.StringCheck(itemId) || !masterData.soul_weapon_data.ContainsKey(itemId))
        {
            return 0;
        }
        return masterData.soul_weapon_data.GetData(itemId).value_type;
    }

    /// <summary>
    /// A soul weapon gives its value_type the value of its level (soul_weapon_data).
    /// </summary>
    private Dictionary<int, Master_Data.Soul_Data> CalculateSoulWeaponValue(List<EquippedSoul> weapons)
    {
        Dictionary<int, Master_Data.Soul_Data> total = new Dictionary<int, Master_Data.Soul_Data>();
        Master_Data masterData = MasterData;
        if (masterData == null || masterData.soul_weapon_data == null || weapons == null)
        {
            return total;
        }
        foreach (EquippedSoul weapon in weapons)
        {
            if (!Utility.StringCheck(weapon.item_id) || !masterData.soul_weapon_data.ContainsKey(weapon.item_id))
            {
                continue;
            }
            Master_Data.Soul_Weapon_Data data = masterData.soul_weapon_data.GetData(weapon.item_id);
            string levelKey = weapon.lv.ToString();
            if (data.value_addition != null && data.value_addition.ContainsKey(levelKey))
            {
                AddValue(total, data.value_type, data.value_addition[levelKey]);
            }
        }
        return total;
    }
    #endregion
}
