/*
 * Plain data holders that the UI layer fills and reads. Several of them build themselves in their
 * constructors from GameAPI.Instance master data, cached server responses and DataManager; the
 * others only store what they are given. StageInfo, MissionInfo and the lookup constructor of
 * EquipInfo read those sources once, at construction, and keep a snapshot, so they must be rebuilt
 * to reflect later changes. ItemInfo is the shared reward record: stage drops, stage bonus rewards
 * and mission rewards are all turned into it. GamePanelInfo groups GamePanel instances by panel
 * type and forwards data to one of them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

namespace CLASS
{
    /// <summary>
    /// Pairs an action with an optional second action; updateAction stays null when the caller
    /// passes only one.
    /// </summary>
    public class QueueInfo
    {
        public UnityAction action;
        public UnityAction updateAction;
        public QueueInfo(UnityAction _action, UnityAction _updateAction = null)
        {
            action = _action;
            updateAction = _updateAction;
        }
    }

    /// <summary>
    /// Snapshot of one stage's costs, rewards and drop list. The constructor builds it from master
    /// stage data and from whichever fight-start response matches the stage type.
    /// </summary>
    public class StageInfo
    {
        /// <summary>
        /// Exp, team_exp, gold, ap_cost and the bonus reward are looked up in the master record by
        /// stageId, so stageId must exist in stage_data. The drop list comes from the latest
        /// response GameAPI holds for that kind of fight, not from stageId. The matching enter or
        /// fight-start data therefore has to be in place before this constructor runs.
        /// </summary>
        public StageInfo(string _stageId, ENUM.StageType mType)
        {
            stageId = _stageId;
            playerExp = (int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageId).exp;
            charExp = (int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageId).team_exp;
            gold = (int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageId).gold;
            apCost = (int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageId).ap_cost;

                #region dropArray
            // Each case sets starCount and dropArray. A stage type with no case here leaves
            // dropArray null and starCount 0, while the bonus reward below is filled for every
            // type.
            switch (mType)
            {
                // Main and Elite share one path: stars come from DataManager, drops from the
                // stage-enter response, and the bonus reward's claimed flag from player stage
                // data.
                case ENUM.StageType.Main:
                case ENUM.StageType.Elite:
                    starCount = DataManager.Instance.GetStageStarCount(stageId);
                    dropArray = new ItemInfo[GameAPI.Instance.GetPlayer_Enter_Stage().stage_loot.Length];
                    for (int i = 0; i < GameAPI.Instance.GetPlayer_Enter_Stage().stage_loot.Length; i++)
                    {
                        dropArray[i] = new ItemInfo();
                        // Only id, type and count are copied here, so lv keeps the ItemInfo
                        // default of 0.
                        dropArray[i].id = GameAPI.Instance.GetPlayer_Enter_Stage().stage_loot[i].reward_id;
                        dropArray[i].type = (ENUM.ItemOneSlotType)GameAPI.Instance.GetPlayer_Enter_Stage().stage_loot[i].reward_type;
                        dropArray[i].count = GameAPI.Instance.GetPlayer_Enter_Stage().stage_loot[i].quantity;
                    }
                    // Player stage data is grouped by area. The area type from DataManager is cast
                    // to int and turned into a string key, so area value 2 becomes "2". The stage
                    // is then looked up inside that group by stageId.
                    sssRewardAlreadyGet = GameAPI.Instance.GetPlayer_Stage().stage_data.GetData(((int)DataManager.Instance.GetStageAreaType(stageId)).ToString()).stage.GetData(stageId).sss_reward;
                    break;
                // Cave stages have no stars; which loot source is used depends on a stored
                // counter.
                case ENUM.StageType.Cave:
                    string cave_src = string.Empty;
                    // The "cave_" prefix is stripped to form the storage key. "cave_3" reads the
                    // integer Utility.LoadInt returns for "3", with 0 passed as the default.
                    cave_src = stageId.Replace("cave_", string.Empty);
                    int counttimes = Utility.LoadInt(cave_src, 0);
                    // Values above 1000 take loot from the special cave fight response; 1000
                    // itself and anything below use the normal cave fight response.
                    if (counttimes > 1000)
                    {
                        starCount = 0;
                        dropArray = new ItemInfo[GameAPI.Instance.GetCave_Special_Fight_Start().cave_loot.Length];
                        for (int i = 0; i < GameAPI.Instance.GetCave_Special_Fight_Start().cave_loot.Length; i++)
                        {
                            dropArray[i] = new ItemInfo();
                            dropArray[i].id = GameAPI.Instance.GetCave_Special_Fight_Start().cave_loot[i].reward_id;
                            dropArray[i].type = (ENUM.ItemOneSlotType)GameAPI.Instance.GetCave_Special_Fight_Start().cave_loot[i].reward_type;
                            dropArray[i].count = GameAPI.Instance.GetCave_Special_Fight_Start().cave_loot[i].quantity;
                            dropArray[i].lv = GameAPI.Instance.GetCave_Special_Fight_Start().cave_loot[i].reward_lv;
                        }
                    }
                    else
                    {
                        starCount = 0;
                        dropArray = new ItemInfo[GameAPI.Instance.GetCave_Fight_Start().cave_loot.Length];
                        for (int i = 0; i < GameAPI.Instance.GetCave_Fight_Start().cave_loot.Length; i++)
                        {
                            dropArray[i] = new ItemInfo();
                            dropArray[i].id = GameAPI.Instance.GetCave_Fight_Start().cave_loot[i].reward_id;
                            dropArray[i].type = (ENUM.ItemOneSlotType)GameAPI.Instance.GetCave_Fight_Start().cave_loot[i].reward_type;
                            dropArray[i].count = GameAPI.Instance.GetCave_Fight_Start().cave_loot[i].quantity;
                            dropArray[i].lv = GameAPI.Instance.GetCave_Fight_Start().cave_loot[i].reward_lv;
                        }
                    }
                    break;
                // Coin and Exp differ only in the case label: both have no stars and take drops,
                // reward levels included, from the dungeon fight-start response.
                case ENUM.StageType.Coin:
                    starCount = 0;
                    dropArray = new ItemInfo[GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length];
                    for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
                    {
                        dropArray[i] = new ItemInfo();
                        dropArray[i].id = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_id;
                        dropArray[i].type = (ENUM.ItemOneSlotType)GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type;
                        dropArray[i].count = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
                        dropArray[i].lv = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_lv;
                    }
                    break;
                case ENUM.StageType.Exp:
                    starCount = 0;
                    dropArray = new ItemInfo[GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length];
                    for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
                    {
                        dropArray[i] = new ItemInfo();
                        dropArray[i].id = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_id;
                        dropArray[i].type = (ENUM.ItemOneSlotType)GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type;
                        dropArray[i].count = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
                        dropArray[i].lv = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_lv;
                    }
                    break;
                // Challenge also reads the dungeon fight-start loot but, unlike Coin and Exp,
                // carries a star count from the special-stage lookup.
                case ENUM.StageType.Challenge:
                    starCount = DataManager.Instance.GetSPStageStarCount(stageId);
                    dropArray = new ItemInfo[GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length];
                    for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
                    {
                        dropArray[i] = new ItemInfo();
                        dropArray[i].id = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_id;
                        dropArray[i].type = (ENUM.ItemOneSlotType)GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type;
                        dropArray[i].count = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
                        dropArray[i].lv = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_lv;
                    }
                    break;
            }
                #endregion
                #region sssReward
            // sssReward already holds an ItemInfo from its field initializer, which runs before
            // this constructor body, so these assignments fill that object rather than a null
            // reference.
            sssReward.id = (string)GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageId).sss_reward.id;
            sssReward.type = (ENUM.ItemOneSlotType)(int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageId).sss_reward.type;
            sssReward.count = (int)GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageId).sss_reward.count;
            #endregion
        }

        public string stageId;
        public int playerExp;
        public int charExp;
        public int gold;
        public int apCost;
        public int starCount;
        /// <summary>
        /// Null for any stage type the switch does not handle; otherwise one entry per loot row, in
        /// the order the response lists them.
        /// </summary>
        public ItemInfo[] dropArray;
        public ItemInfo sssReward = new ItemInfo();
        /// <summary>
        /// Only set on the Main and Elite path; stays false for every other stage type.
        /// </summary>
        public bool sssRewardAlreadyGet;
    }
    /// <summary>
    /// Countdown state whose defaults describe a finished timer: timeOut true, zero span, empty
    /// text, and dateTime taken at construction.
    /// </summary>
    public class TimeLeftInfo
    {
        public TimeLeftInfo()
        {
            this.dateTime = DateTime.Now;
            this.timeSpan = TimeSpan.Zero;
            displayString = String.Empty;
            timeOut = true;
        }
        public DateTime dateTime;
        public TimeSpan timeSpan;
        public string displayString;
        public bool timeOut;
    }

    /// <summary>
    /// Serializable stat and skill block for one unit, so Unity can store it and show it in the
    /// inspector; it holds no logic.
    /// </summary>
    [Serializable]
    public class Character
    {
        public string id;
        public ENUM.AttackType attackType;
        public ENUM.PreferedTargetType preferedType;
        public ENUM.CharacterType type;
        public Skill attack;
        public Skill skill_1;
        public Skill skill_2;
        public int cast_Bar;
        public float max_HP;
        public float p_ATK;
        public float p_DEF;
        public float m_ATK;
        public float m_DEF;
        public float critical_Rate;
        public float critital_Def;
        public float special_CD;
        public float attack_Rate;
        public float hit_Rate;
        public float dodge_Rate;
        public float atk_Distance;
    }

    /// <summary>
    /// The constructor sets only id and boneName. Condition, effect, projectile data and strike
    /// ratios stay at their defaults until assigned.
    /// </summary>
    [Serializable]
    public class Skill
    {
        public Skill(string _id, string _boneName)
        {
            id = _id;
            boneName = _boneName;
        }

        public string id;
        public string boneName;
        public ENUM.SkillCondition condition;
        public SkillEffect sk_effect;
        public string[] projectile;
        public ENUM.Projectile projectile_track;
        public string after_effect_1;
        public string after_effect_2;
        public float[] strike_ratio;
    }

    /// <summary>
    /// Serializable data describing a skill's effect; it holds no logic.
    /// </summary>
    [Serializable]
    public class SkillEffect
    {
        public string id;
        public ENUM.SkillType skill_type;
        public ENUM.TargetFaction target_faction;
        public ENUM.TargetType target_type;
        public ENUM.SplashType splash_type;
        public int target_num;
        public string effect_resource;
        public float[] parameters;
    }

    /// <summary>
    /// Empty serializable class with no members.
    /// </summary>
    [Serializable]
    public class Level
    {
    }

    /// <summary>
    /// Serializable pairing of an id with an effect type, both set by the constructor.
    /// </summary>
    [Serializable]
    public class Effect
    {
        public Effect(string _id, ENUM.EffectType _effectType)
        {
            id = _id;
            effectType = _effectType;
        }

        public string id;
        public ENUM.EffectType effectType;
    }

    /// <summary>
    /// Equipment slot of one character. It is either given all values directly or filled from
    /// DataManager by character and slot type.
    /// </summary>
    public class EquipInfo
    {
        public EquipInfo(string _charID, ENUM.EquipType _type, string _name, int _level, int _quality_level, int _star_level, int _exp, string _pic_name)
        {
            charID = _charID;
            type = _type;
            name = _name;
            level = _level;
            pic_name = _pic_name;
            quality_level = _quality_level;
            star_level = _star_level;
            exp = _exp;
        }

        /// <summary>
        /// name is read first because pic_name is looked up from it, so these assignments must keep
        /// their order.
        /// </summary>
        public EquipInfo(string _charID, ENUM.EquipType _type)
        {
            charID = _charID;
            type = _type;
            name = DataManager.Instance.GetEquipDataKey(_charID, _type, 0);
            level = DataManager.Instance.GetEquipLevel(_charID, _type);
            pic_name = DataManager.Instance.GetPicName(name);
            quality_level = DataManager.Instance.GetEquipQualityLevel(_charID, _type);
            star_level = DataManager.Instance.GetEquipStarLevel(_charID, _type);
            exp = DataManager.Instance.GetEquipExp(_charID, _type);
            // Every slot type except Medal and Seal stays unlocked.
            isLock = false;

            // Medal and Seal stay locked below the unlock level of their UI entries,
            // so a player exactly at that level sees them unlocked.
            if (_type == ENUM.EquipType.Medal)
                isLock = GameAPI.Instance.GetPlayer_Me().user_data.level < GameAPI.Instance.GetMaster_Data().ui_activate_data.GetData("10").act_lv ? true : false;

            else if (_type == ENUM.EquipType.Seal)
                isLock = GameAPI.Instance.GetPlayer_Me().user_data.level < GameAPI.Instance.GetMaster_Data().ui_activate_data.GetData("11").act_lv ? true : false;
        }

        public string charID;
        public ENUM.EquipType type;
        public string name;
        public string pic_name;
        public int level;
        public int quality_level;
        public int star_level;
        public int exp;
        public bool isLock;
    }

    /// <summary>
    /// One mission row that combines the master definition, the player's progress and the reward
    /// list, all read at construction.
    /// </summary>
    public class MissionInfo
    {
        /// <summary>
        /// missionkey must exist in master mission_data and also, under the refresh type given by
        /// type, in the player's mission list. Every field repeats the GetData lookup instead of
        /// caching the record.
        /// </summary>
        public MissionInfo(string missionkey, string type)
        {
            id = missionkey;
            maxprogress = GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).threshold;
            // A zero threshold uses only the name key; otherwise the threshold is also passed to
            // Localization.GetString, so a threshold of 10 goes in as its extra argument.
            if (maxprogress == 0)
            {
                title = Localization.GetString(GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).name);
            }
            else
            {
                title = Localization.GetString(GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).name, maxprogress);
            }
            nowprogress = GameAPI.Instance.GetMission_List().refresh_type.GetData(type).mission_data.GetData(missionkey).mission_value;
            status = GameAPI.Instance.GetMission_List().refresh_type.GetData(type).mission_data.GetData(missionkey).status;
            // The reward list is the cmn_reward_data entry for the mission's reward_id, with one
            // ItemInfo per row.
            itemarray = new ItemInfo[GameAPI.Instance.GetMaster_Data().cmn_reward_data[GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).reward_id].Length];
            link_to = GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).link_to;
            for (int i = 0; i < itemarray.Length; i++)
            {
                itemarray[i] = new ItemInfo();
                // Each reward row is positional: index 0 is type, 1 is id, 2 is count, 3 is level.
                // A row of 3, 500, 20, 1 becomes type 3, id "500", count 20, lv 1.
                itemarray[i].id = GameAPI.Instance.GetMaster_Data().cmn_reward_data[GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).reward_id][i][1].ToString();
                itemarray[i].type = (ENUM.ItemOneSlotType)GameAPI.Instance.GetMaster_Data().cmn_reward_data[GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).reward_id][i][0];
                itemarray[i].count = GameAPI.Instance.GetMaster_Data().cmn_reward_data[GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).reward_id][i][2];
                itemarray[i].lv = GameAPI.Instance.GetMaster_Data().cmn_reward_data[GameAPI.Instance.GetMaster_Data().mission_data.GetData(missionkey).reward_id][i][3];
            }
        }
        public string id;
        public string title;
        public int maxprogress;
        public int nowprogress;
        /// <summary>
        /// Copied unchanged from the player's mission list; its values are not interpreted here.
        /// </summary>
        public int status;
        public string link_to;
        public ItemInfo[] itemarray;
    }

    /// <summary>
    /// Plain holder for a unit's id, level, quality and star, all set by the constructor.
    /// </summary>
    public class characterInfo
    {
        public characterInfo(string m_id, int m_level, int m_quality, int m_star)
        {
            unit_id = m_id;
            unit_level = m_level;
            unit_quality = m_quality;
            unit_star = m_star;
        }
        public string unit_id;
        public int unit_level;
        public int unit_quality;
        public int unit_star;
    }

    public partial class ItemInfo
    {
        /// <summary>
        /// Leaves id null and count and lv at 0, for callers such as StageInfo and MissionInfo that
        /// set fields one by one.
        /// </summary>
        public ItemInfo()
        { }

        public ItemInfo(string m_id, ENUM.ItemOneSlotType m_type, int m_count, int m_lv)
        {
            id = m_id;
            type = m_type;
            count = m_count;
            lv = m_lv;
        }
        /// <summary>
        /// The three-argument form delegates to the full constructor with lv 0.
        /// </summary>
        public ItemInfo(string m_id, ENUM.ItemOneSlotType m_type, int m_count) : this(m_id, m_type, m_count, 0)
        { }
        public string id;
        public ENUM.ItemOneSlotType type;
        public int count;
        public int lv;
    }
    /// <summary>
    /// Holds no data; the constructor does nothing.
    /// </summary>
    public class RankingInfo
    {
        public RankingInfo()
        { }



    }

    /// <summary>
    /// Groups GamePanel objects under one screen type and routes data to them by each panel's own
    /// type.
    /// </summary>
    public class GamePanelInfo
    {
        /// <summary>
        /// Panels are keyed by their type field, so two panels with the same type make
        /// Dictionary.Add throw ArgumentException. Passing no panels gives an empty map.
        /// </summary>
        public GamePanelInfo(ENUM.GamePanelType _type, params GamePanel[] _panels)
        {
            type = _type;
            panels = new Dictionary<ENUM.PanelType, GamePanel>();

            for (int i = 0; i < _panels.Length; i++)
                panels.Add(_panels[i].type, _panels[i]);
        }
        /// <summary>
        /// Forwards the data array unchanged to the panel registered for type; an unregistered type
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        public void SetInfo(ENUM.PanelType type, params object[] data)
        {
            panels[type].SetInfo(data);
        }

        public ENUM.GamePanelType type;
        public Dictionary<ENUM.PanelType, GamePanel> panels;
    }
}
