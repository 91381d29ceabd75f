/*
 * Holds the game's master data in memory: Master_Data is one container whose public fields each
 * hold a table, and the nested classes describe the rows of those tables. Most tables are Dict<T>
 * collections of row types that derive from ApiTemplate. A few are plain dictionaries, arrays, or
 * single ApiResponseData objects such as the global settings and the area layout. Nested records
 * held as a plain field or an array element derive from ApiResponseData instead. No row holds an
 * object reference to a row of another top-level table, since ids such as reward_id or stage_id
 * are plain strings. Many numbers use the Anti-Cheat Toolkit's Obscured types, which keep values
 * encoded in memory and decode them on implicit conversion.
 */
using static ElneRo.ApiGenerator;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
namespace APIClass
{
    /// <summary>
    /// Root of the whole data set; it has no methods, only public table fields with no
    /// initializers. Every reference-typed table stays null until something assigns it, so readers
    /// must cope with an unset table. The field's declared type fixes the table's shape:
    /// Dict&lt;Row&gt; for keyed row tables, Dictionary&lt;string, ...&gt; for simple lookups,
    /// int[] for role_ambiguous_level_data, and a single object for area_data and
    /// game_settings_table_data.
    /// </summary>
    public class Master_Data
    {
        public Dict<Quality_Disp_Data> quality_disp_data;
        public Dict<Character_Data> character_data;
        public Dict<Char_Level_Data> char_level_data;
        public Dict<Char_Quality_Data> char_quality_data;
        public Dict<Char_Rarity_Data> char_rarity_data;
        public Dict<Char_Skill_Data> char_skill_data;
        public Dict<Char_Equip_Data> char_equip_data;
        public Dict<Char_Info_Data> char_info_data;
        public Dict<Equip_Data> equip_data;
        public Dict<Equip_Level_Data> equip_level_data;
        public Dict<Equip_Quality_Data> equip_quality_data;
        public Dict<Equip_Rarity_Data> equip_rarity_data;
        public Dict<Trans_Name_Data> trans_name_data;
        public Dict<Trans_Skill_Data> trans_skill_data;
        public Dict<Trans_Stage_Data> trans_stage_data;
        public Dict<Trans_Char_Data> trans_char_data;
        public Dict<Trans_Ro_Story_Data> trans_ro_story_data;
        public Dict<Item_Data> item_data;
        public Dict<Skill_Data> skill_data;
        public Dict<Skill_Level_Data> skill_level_data;
        public Dict<Char_Fate_Data> char_fate_data;
        public Dict<Fate_Data> fate_data;
        public Dict<Vip_Data> vip_data;
        /// <summary>
        /// Unlike the tables around it, this is one Area_Data object rather than a Dict. The
        /// per-area rows live inside it in area, next to the area_of_stage string-to-string map, so
        /// reading an area takes two steps: this field, then its area table.
        /// </summary>
        public Area_Data area_data;
        public Dict<Area_Box_Data> area_box_data;
        public Dict<Stage_Data> stage_data;
        public Dict<Stage_Drop_Data> stage_drop_data;
        public Dict<User_Level_Data> user_level_data;
        public Dict<Star_Box_Data> star_box_data;
        /// <summary>
        /// A plain Dictionary from string keys to string arrays, not a Dict of rows. The four
        /// role_ambiguous tables each have a different shape: this map, an unkeyed int array, a
        /// Dict of Role_Ambiguous_Degree_Data, and a Dict of Role_Ambiguous_Value_Data.
        /// </summary>
        public Dictionary<string, string[]> role_ambiguous_item_data;
        /// <summary>
        /// A bare int array, so entries are reached by position only; an index past its length
        /// throws IndexOutOfRangeException.
        /// </summary>
        public int[] role_ambiguous_level_data;
        public Dict<Role_Ambiguous_Degree_Data> role_ambiguous_degree_data;
        public Dict<Role_Ambiguous_Value_Data> role_ambiguous_value_data;
        public Dict<Role_Story_Data> role_story_data;
        public Dict<Story_Data> story_data;
        public Dict<Story_Script_Data> story_script_data;
        public Dictionary<string, string> shop_discount_data;
        public Dict<Money_Charge_Data> money_charge_data;
        public Dict<Gacha_Charpos_Data> gacha_charpos_data;
        public Dict<Vip_Info_Data> vip_info_data;
        public Dict<Vip_Pack_Data> vip_pack_data;
        public Dict<Month_Card_Group_Data> month_card_group_data;
        public Dict<Effect_Data> effect_data;
        public Dict<Formula_Table_Data> formula_table_data;
        public Dict<Status_Data> status_data;
        public Dict<Practice_Data> practice_data;
        public Dict<Practice_Star_Data> practice_star_data;
        public Dict<Guardian_Data> guardian_data;
        public Dict<Guardian_Lv_Data> guardian_lv_data;
        public Dict<Attributes_Data> attributes_data;
        public Dict<Enemy_Group_Data> enemy_group_data;
        public Dict<Mission_Data> mission_data;
        /// <summary>
        /// Each key maps to a jagged array, an array of int arrays whose inner lengths can differ
        /// from one another. Code must check each inner array's length on its own rather than
        /// assume a fixed column count.
        /// </summary>
        public Dictionary<string, int[][]> cmn_reward_data;
        public Dict<UI_Activate_Data> ui_activate_data;
        public Dict<Soul_Elc_Data> soul_elc_data;
        public Dict<Soul_Number_Data> soul_number_data;
        public Dict<Soul_Quench_Data> soul_quench_data;
        public Dict<Soul_Star_Data> soul_star_data;
        public Dict<Soul_Weapon_Data> soul_weapon_data;
        /// <summary>
        /// Reuses the Soul_Number_Data row class from soul_number_data, so both tables share one
        /// row shape (user_lv and paid_quartz). Editing that class changes the shape of both tables
        /// at once.
        /// </summary>
        public Dict<Soul_Number_Data> soul_weapon_number_data;
        /// <summary>
        /// A single object rather than a keyed table, so its values are read straight off the
        /// fields, for example game_settings_table_data.char_level_max.
        /// </summary>
        public Game_Settings_Table_Data game_settings_table_data; // 全域設定參數表
        public Dict<Intimacy_Lv_Data> intimacy_lv_data;
        public Dict<Char_Intimacy_Data> char_intimacy_data;
        public Dict<Char_Voice_Info_Data> char_voice_info_data;
        public Dict<Pk_Reward_Data> pk_reward_data;
        public Dict<Cave_Data> cave_data;
        public Dict<Cave_Buff_Data> cave_buff_data;
        /// <summary>
        /// A plain string-to-int lookup. Like explore_timereward_data and energy_charge_data, it
        /// uses the standard Dictionary, so its indexer throws KeyNotFoundException on a missing
        /// key where TryGetValue would not.
        /// </summary>
        public Dictionary<string, int> error_code_data;
        public Dict<Explore_Data> explore_data;
        public Dict<Explore_Level_Data> explore_level_data;
        public Dictionary<string, int> explore_timereward_data;
        public Dict<Stage_Type_Data> stage_type_data;
        /// <summary>
        /// The field name differs from its row type: gift box rewards are stored as Reward_Data
        /// rows, and no other field in the class uses that type.
        /// </summary>
        public Dict<Reward_Data> giftbox_reward_data;
        public Dict<Daily_Reward_Data> daily_reward_data;
        public Dict<Power_Table_Data> power_table_data;
        public Dict<Skill_Power_Table_Data> skill_power_table_data;
        public Dictionary<string, int> energy_charge_data;

        /// <summary>
        /// Each row nests its own Dict of Day entries instead of holding one reward, so one row
        /// groups many days. Daily_Reward_Data.Day is a different type from
        /// Month_Card_Group_Data.Day despite the shared short name, and code outside either class
        /// must qualify which one it means.
        /// </summary>
        public class Daily_Reward_Data : ApiTemplate
        {
            public Dict<Day> day;
            public class Day : ApiTemplate
            {
                public String reward_id; // 獎勵內容
                public int vip_lv; // VIP LV
                public int vip_add; // VIP加倍
                public bool show_reward_effect; // 顯示獎勵特效
                public String model_id; // 角色模型
                public String char_text; // 簽到話術
            }
        }

        /// <summary>
        /// Three plain int columns per level row, with no Obscured wrapping, unlike the equipment
        /// level table.
        /// </summary>
        public class Explore_Level_Data : ApiTemplate
        {
            public int item_cost; //道具花費次數
            public int quartz_cost; //元晶花費次數
            public int addition_value; //增加機率
        }

        /// <summary>
        /// A row describes one exploration place and nests its difficulty settings as a Dict of
        /// Difficulty_Type. Both the row and each difficulty entry carry a place_img, so the place
        /// and each of its difficulties keep separate background images.
        /// </summary>
        public class Explore_Data : ApiTemplate
        {
            public String name; // 探險地點名稱
            public String blessing_name; // 祝福名稱
            public String blessing_img; // 祝福圖片
            public int act_lv; // 活動來源
            public int act_quartz_cost; // 探險元晶
            public String place_img; // 背景圖片
            public Dict<Difficulty_Type> difficulty_type; // 難度內容
            /// <summary>
            /// Declared inside Explore_Data, so code outside names it Explore_Data.Difficulty_Type.
            /// It derives from ApiTemplate because it is held in a Dict.
            /// </summary>
            public class Difficulty_Type : ApiTemplate
            {
                public int power_limit; // 戰力建議
                public String place_img; // 背景圖片
                public String reward_id; // 獎勵內容
            }
        }

        /// <summary>
        /// Every field is an ObscuredInt, so all caps, counts and costs here stay encoded in
        /// memory. Reading one as an int, or comparing it with an int, goes through the type's
        /// implicit conversion. It derives from ApiResponseData, like the other records held as a
        /// single field rather than inside a Dict.
        /// </summary>
        public class Game_Settings_Table_Data : ApiResponseData
        {
            public ObscuredInt gold_coin_max; // 金錢上限 
            public ObscuredInt honorgold_coin_max; // 金勳章上限 
            public ObscuredInt honorsilver_coin_max; // 銀勳章上限 
            public ObscuredInt family_coin_max; // 家族貢獻上限 
            public ObscuredInt equipfrag_coin_max; // 裝備碎片上限 
            public ObscuredInt quartz_coin_max; // 鑽石上限 
            public ObscuredInt friend_coin_max; // 友情點上限 
            public ObscuredInt item_amount_max; // 道具數量上限 
            public ObscuredInt user_level_max; // 使用者等級上限 
            public ObscuredInt char_level_max; // 角色等級上限 
            public ObscuredInt char_quality_max; // 角色進化上限 
            public ObscuredInt char_rarity_max; // 角色覺醒上限 
            public ObscuredInt equip_level_max; // 裝備等級上限 
            public ObscuredInt equip_quality_max; // 裝備啟武上限 
            public ObscuredInt equip_rarity_max; // 裝備啟武上限 
            public ObscuredInt vip_level_max; // VIP等級上限 
            public ObscuredInt practice_level_max; //修行等級上限
            public ObscuredInt guardian_level_max; // 守護神等級上限 
            public ObscuredInt role_level_max; // 角色培養等級上限 
            public ObscuredInt ranking_max; // 排名上限 
            public ObscuredInt tower_floor_max; // 伏神塔最大樓層 
            public ObscuredInt cave_floor_max; // CAVE最大樓層 
            public ObscuredInt corps_people_max; // 軍團人數最大值 
            public ObscuredInt shop_refresh_cost; // 商店免費刷新次數 
            public ObscuredInt pk_times_max; // 竟技場挑戰次數最大值 
            public ObscuredInt pk_team_number; // 竟技場隊伍數量 
            public ObscuredInt corps_level_create_init; // 軍團等級
            public ObscuredInt corps_create_cost; // 建立軍團花費
            public ObscuredInt corps_name_change_cost; // 軍團名稱改變花費
            public ObscuredInt corps_set_level_max; // 軍團設置等級最大值                                                  
            public ObscuredInt cave_restart_max; // CAVE免費饒幸次數 
            public ObscuredInt cave_stage_fight_max; // CAVE累計2次爆擊 
            public ObscuredInt cave_comestage_fight_max; // CAVE可選關卡挑戰最大數量 
            public ObscuredInt cave_comestage_fight_time; // CAVE連續關卡隨機可選關卡挑戰次數 
            public ObscuredInt cave_restart_cost; // CAVE重新挑戰費用 
            public ObscuredInt challenge_count; // 對mi手天上限制
            public ObscuredInt soul_weapon_lv_max; // Rvivitasun表等級上限                                                               
            public ObscuredInt soul_weapon_coin_cost; // Rvivitasun表重置所需道具                                                         
            public ObscuredInt soul_elc_coin_cost; // Aquasol表重置所需道具    
        }

        /// <summary>
        /// Mission rows keep their list position in order and their goal in threshold as plain
        /// ints. The reward comes only as the reward_id string, so the reward content lives outside
        /// this row.
        /// </summary>
        public class Mission_Data : ApiTemplate
        {
            public String name; // 任務名稱
            public int refresh_type; // 任務重置
            public int order; // 列表順序
            public bool show_volume; //	顯示進度
            public int threshold; // 門檻
            public String link_to; // 任務連結
            public String reward_id; // 獎勵內容
        }

        /// <summary>
        /// Display settings per quality key: color is a string, while the frame and star count are
        /// ints.
        /// </summary>
        public class Quality_Disp_Data : ApiTemplate
        {
            public String quality_tag; //	品質標籤
            public String color; // 卡片底色
            public int equip_frame; // 卡片外框
            public int quality_star; // 品質星星
        }

        /// <summary>
        /// Six equipment slots, each stored as a pair of ObscuredString fields: the slot's item and
        /// a matching _awake entry, twelve fields in all. There is no array or map form, so code
        /// that walks the slots has to name each field in turn.
        /// </summary>
        public class Char_Equip_Data : ApiTemplate
        {
            public ObscuredString weapon; // 裝備物品1
            public ObscuredString weapon_awake; // 裝備物品1神格
            public ObscuredString clothes; // 裝備物品2
            public ObscuredString clothes_awake; // 裝備物品2神格
            public ObscuredString artifact_a; // 裝備物品3
            public ObscuredString artifact_a_awake; // 裝備物品3神格
            public ObscuredString artifact_b; // 裝備物品4
            public ObscuredString artifact_b_awake; // 裝備物品4神格
            public ObscuredString medal; // 裝備物品5
            public ObscuredString medal_awake; // 裝備物品5神格
            public ObscuredString seal; // 裝備物品6
            public ObscuredString seal_awake; // 裝備物品6神格
        }

        /// <summary>
        /// Profile text for a character. Height, weight, age and the like are strings rather than
        /// numbers, so they are shown as stored and not computed with. whisper is the only array
        /// field.
        /// </summary>
        public class Char_Info_Data : ApiTemplate
        {
            public String height; // 身高
            public String weight; // 體重
            public String bwh; // BWH
            public String age; // 年齡
            public String disposition; // 個性
            public String position; // 個人立場
            public String cv; // 聲優
            public String info_1; // 人物介紹1
            public String info_2; // 人物介紹2
            public String[] whisper; // 角色呢喃
        }

        /// <summary>
        /// Stat growth comes in two groups: five flat values (p_atk, m_atk, hp, p_def, m_def) and
        /// three _rate_ values (p_atk, m_atk, hp). Equip_Quality_Data and Equip_Rarity_Data repeat
        /// the same eight names, so code that sums equipment stats can pair fields by name across
        /// the three tables.
        /// </summary>
        public class Equip_Data : ApiTemplate
        {
            //武器 = 1 衣服 = 2  聖物 = 3 特殊聖物 = 4 勳章 = 5 印記 = 6 
            public ObscuredString name; // 裝備名稱 
            public ObscuredString icon_resource; // 裝備圖片 
            public ObscuredInt equip_type; // 品質類型 
            public ObscuredInt value_type; // 數值類型 
            /// <summary>
            /// A float wrapped as ObscuredFloat. Its meaning depends on the value_type code held in
            /// the same row.
            /// </summary>
            public ObscuredFloat default_value; // 預設數值 
            public ObscuredString rarity_material; // 覺醒消耗
            public ObscuredFloat p_atk_grow; // 物理攻擊成長 
            public ObscuredFloat m_atk_grow;
            public ObscuredFloat hp_grow;
            public ObscuredFloat p_def_grow;
            public ObscuredFloat m_def_grow;
            public ObscuredFloat p_atk_rate_grow; // 物理攻擊成長 
            public ObscuredFloat m_atk_rate_grow;
            public ObscuredFloat hp_rate_grow;
        }

        /// <summary>
        /// Per-level costs and experience for equipment, all ObscuredInt.
        /// </summary>
        public class Equip_Level_Data : ApiTemplate
        {
            public ObscuredInt gold_cost; //花費金錢
            public ObscuredInt medal_exp; //寶具強化deltaEXP
            public ObscuredInt seal_exp; //  戰鬥  章   deltaEXP
        }

        /// <summary>
        /// Everything here is Obscured except materials, a plain Dictionary from string keys to int
        /// counts. That map is the one place in the row whose entries are not encoded in memory.
        /// </summary>
        public class Equip_Quality_Data : ApiTemplate
        {
            public ObscuredInt max_lv; // 裝備最大等級
            public ObscuredInt gold_consumpt; // 升級金錢
            public ObscuredInt honor_gold; // 勳章(金)
            public ObscuredInt honor_silver; // 勳章(銀)
            public Dictionary<string, int> materials;
            public ObscuredFloat p_atk_grow; // 物理攻擊成長
            public ObscuredFloat m_atk_grow; // 魔術攻擊成長
            public ObscuredFloat hp_grow; // 血量成長
            public ObscuredFloat p_def_grow; // 物理防禦成長
            public ObscuredFloat m_def_grow; // 魔術防禦成長
            public ObscuredFloat p_atk_rate_grow; // 物理攻擊成長%
            public ObscuredFloat m_atk_rate_grow; // 魔術攻擊成長%
            public ObscuredFloat hp_rate_grow; // 血量成長%
        }

        /// <summary>
        /// Costs come first as ObscuredInt, then three coefficients, then the same eight growth
        /// names used by Equip_Data and Equip_Quality_Data, all ObscuredFloat.
        /// </summary>
        public class Equip_Rarity_Data : ApiTemplate
        {
            public ObscuredInt stone_cost; // 寶石消耗
            public ObscuredInt w_material_cost; // 武士外裝材料消耗
            public ObscuredInt ts_material_cost; // 守護神外裝材料消耗
            public ObscuredInt quartz_cost; // 覺醒鑽石消耗數量
            public ObscuredFloat cmn_coef; //  數值成長係數
            public ObscuredFloat token_coef; //  章成長係數
            public ObscuredFloat seal_coef; //  石成長係數
            public ObscuredFloat p_atk_grow; // 物攻成長%
            public ObscuredFloat m_atk_grow; // 魔攻成長%
            public ObscuredFloat hp_grow; // HP成長%
            public ObscuredFloat p_def_grow; // 物防成長%
            public ObscuredFloat m_def_grow; // 魔防成長%
            public ObscuredFloat p_atk_rate_grow; // 物攻率成長
            public ObscuredFloat m_atk_rate_grow; // 魔攻率成長
            public ObscuredFloat hp_rate_grow; // HP率成長
        }

        /// <summary>
        /// Base stats plus per-level _grow values. Only the five main stats (hp, p_atk, p_def,
        /// m_atk, m_def) also have a _grow_star coefficient; the four rate stats (crit, crit
        /// resist, hit, dodge) have _grow but no _grow_star. Layout values for the character
        /// pictures are plain floats, while gameplay numbers are Obscured.
        /// </summary>
        public class Character_Data : ApiTemplate
        {
            public ObscuredString name; // 角色名稱 
            public ObscuredInt career; // 職業
            public ObscuredInt range; // 攻擊距離
            public ObscuredString frag; //  碎片道具編號 
            public ObscuredInt talent; // 配答
            public ObscuredInt rarity; // 初始稀有度
            public ObscuredInt frag_replace; // 代替碎片數量 
            public ObscuredFloat hp;
            public ObscuredFloat p_atk;
            public ObscuredFloat p_def;
            public ObscuredFloat m_atk;
            public ObscuredFloat m_def;
            public ObscuredFloat crit_rate;
            public ObscuredFloat crit_resist_rate;
            public ObscuredFloat hit_rate;
            public ObscuredFloat dodge_rate;
            public String motto; // 座右銘 
            public String intro; // 角色敘述 
            public ObscuredFloat hp_grow;
            public ObscuredFloat p_atk_grow;
            public ObscuredFloat p_def_grow;
            public ObscuredFloat m_atk_grow;
            public ObscuredFloat m_def_grow;
            /// <summary>
            /// Declared as ObscuredFloat while frag_replace is an ObscuredInt, so using this value
            /// as a whole fragment count needs an explicit cast after conversion to float.
            /// </summary>
            public ObscuredFloat call_frag; // 召喚碎片數
            public ObscuredFloat crit_rate_grow;
            public ObscuredFloat crit_resist_rate_grow;
            public ObscuredFloat hit_rate_grow;
            public ObscuredFloat dodge_rate_grow;
            public ObscuredFloat hp_grow_star; // 星級帶入係數 
            public ObscuredFloat p_atk_grow_star; // 星級帶入係數 
            public ObscuredFloat p_def_grow_star; // 星級帶入係數 
            public ObscuredFloat m_atk_grow_star; // 星級帶入係數 
            public ObscuredFloat m_def_grow_star; // 星級帶入係數 
            public ObscuredInt attribute_type; // 陣營類型 
            public String battle_voice_1; // Animation Callback 1
            public String battle_voice_2; // Animation Callback 2
            public String battle_voice_3; // Animation Callback 3
            public ObscuredString model_id; // 模型id
            public String battle_voice_4; // Animation Callback 4
            public ObscuredFloat class_rate; // 職階攻防修正
            /// <summary>
            /// The seven picture_ fields are plain floats, not Obscured, and are only position,
            /// scale and rotation values for drawing.
            /// </summary>
            public float picture_big_x; //大立繪x偏移
            public float picture_big_y; //大立繪y偏移
            public float picture_small_x; //小立繪x偏移
            public float picture_small_y; //小立繪y偏移
            public float picture_big_scale_xy; //大立繪縮小比
            public float picture_small_scale_xy; //小立繪縮小比
            public float picture_rotation; //大立繪旋轉角度
            public ObscuredInt char_open; //角色開放
            public ObscuredFloat adjustment_rate; // 初始狀態值修正率
        }

        /// <summary>
        /// Four ObscuredInt columns, talent_11 to talent_14, per level key; there is no array, so a
        /// column is chosen by field name.
        /// </summary>
        public class Char_Level_Data : ApiTemplate
        {
            public ObscuredInt talent_11;
            public ObscuredInt talent_12;
            public ObscuredInt talent_13;
            public ObscuredInt talent_14;
        }

        /// <summary>
        /// The material map here is named material, singular and plain, while Equip_Quality_Data
        /// uses materials. Code that handles both tables has to use each name as declared.
        /// </summary>
        public class Char_Quality_Data : ApiTemplate
        {
            public ObscuredInt gold_cost; // 進化所需金錢
            public ObscuredInt breath_cost; // 進化所需呼吸
            public Dictionary<string, int> material;
            public ObscuredInt lv_limit; // 等級已達上限
            public ObscuredFloat hp_grow; // HP成長%
            public ObscuredFloat p_atk_grow; // 物攻成長%
            public ObscuredFloat p_def_grow; // 物防成長%
            public ObscuredFloat m_atk_grow; // 魔攻成長%
            public ObscuredFloat m_def_grow; // 魔防成長%
        }

        /// <summary>
        /// Row shape matches Char_Quality_Data's five growth fields (hp, p_atk, p_def, m_atk,
        /// m_def), but the costs and limit are different.
        /// </summary>
        public class Char_Rarity_Data : ApiTemplate
        {
            public ObscuredInt frag_cost; // 晉升所需碎片
            public ObscuredInt gold_cost; // 覺醒所需金錢
            public ObscuredInt quality_limit; // 角色品質不足
            public ObscuredFloat hp_grow; // HP成長%
            public ObscuredFloat p_atk_grow; // 物攻成長%
            public ObscuredFloat p_def_grow; // 物防成長%
            public ObscuredFloat m_atk_grow; // 魔攻成長%
            public ObscuredFloat m_def_grow; // 魔防成長%
        }

        /// <summary>
        /// A three-level structure: a row holds a Dict of Skill_List, and each Skill_List holds
        /// four more Dicts (bone_name, spine_name, attack_particle, attack_sound) plus single
        /// hit_particle and hit_sound values. The four inner classes are declared as siblings of
        /// Skill_List inside Char_Skill_Data, which is why Skill_List can name them without
        /// qualification.
        /// </summary>
        public class Char_Skill_Data : ApiTemplate
        {
            public Dict<Skill_List> skill_list;
            public class Skill_List : ApiTemplate
            {
                public ObscuredString skill_id; // 技能編號
                public ObscuredString action; // 動作檔名
                /// <summary>
                /// An array of event names with no paired array in this class. Its order and length
                /// come only from the data.
                /// </summary>
                public ObscuredString[] event_name; // 動畫事件名稱
                public Dict<Bone_Name> bone_name; // 骨架檔案名稱
                public Dict<Spine_Name> spine_name; // 角色攻擊動作0.2;0.5;0.8
                public Dict<Attack_Particle> attack_particle; // 攻擊粒子0.3;0.6;0.9
                public Dict<Attack_Sound> attack_sound; // 攻擊聲音
                public ObscuredString hit_particle;
                public ObscuredString hit_sound;
            }
            public class Spine_Name : ApiTemplate
            {
                public ObscuredString filename; //攻
                public ObscuredFloat speed; //播出速度
                public ObscuredInt projectile_type; //播出類型 1.骨架 2.弓箭 3.投擲
            }
            //骨架檔案路徑
            public class Bone_Name : ApiTemplate
            {
                public ObscuredString filename; // 檔名
            }
            //攻擊粒子
            public class Attack_Particle : ApiTemplate
            {
                public ObscuredString filename; // 檔名
                public ObscuredInt projectile_type; //播出類型 1.骨架 2.弓箭 3.投擲
                /// <summary>
                /// hit and sequence are independent ObscuredFloat arrays. Nothing here ties their
                /// lengths together, so any pairing by index depends on the data keeping them
                /// aligned.
                /// </summary>
                public ObscuredFloat[] hit; //收到傷動畫間隔 ObscuredInt
                public ObscuredFloat[] sequence; //出現在第幾部
            }
            //角色攻擊聲音
            public class Attack_Sound : ApiTemplate
            {
                public ObscuredString filename; // 檔名
            }
        }

        /// <summary>
        /// One string per locale, with five locale fields. Trans_Skill_Data, Trans_Stage_Data,
        /// Trans_Char_Data and Trans_Ro_Story_Data repeat this exact shape as separate types, so
        /// adding a locale means adding a field to all five.
        /// </summary>
        public class Trans_Name_Data : ApiTemplate
        {
            public String zh_TW; // 繁中
            public String zh_CN; // 簡中
            public String en_US; // 英文
            public String ja_JP; // 日文
            public String ko_KR; // 韓文
        }

        public class Trans_Skill_Data : ApiTemplate
        {
            public String zh_TW; // 繁中
            public String zh_CN; // 簡中
            public String en_US; // 英文
            public String ja_JP; // 日文
            public String ko_KR; // 韓文
        }

        public class Trans_Stage_Data : ApiTemplate
        {
            public String zh_TW; // 繁中
            public String zh_CN; // 簡中
            public String en_US; // 英文
            public String ja_JP; // 日文
            public String ko_KR; // 韓文
        }

        public class Trans_Char_Data : ApiTemplate
        {
            public String zh_TW; // 繁中
            public String zh_CN; // 簡中
            public String en_US; // 英文
            public String ja_JP; // 日文
            public String ko_KR; // 韓文
        }

        public class Trans_Ro_Story_Data : ApiTemplate
        {
            public String zh_TW; // 繁中
            public String zh_CN; // 簡中
            public String en_US; // 英文
            public String ja_JP; // 日文
            public String ko_KR; // 韓文
        }

        /// <summary>
        /// Plain ints and strings throughout, with no Obscured wrapping. Prices are split into one
        /// field per currency rather than a currency-to-price map. get_way and stages are both
        /// string-keyed maps to string arrays.
        /// </summary>
        public class Item_Data : ApiTemplate
        {
            //道具類型 = 1 / 試煉類 = 2 / 成本類 = 3 /  文物類 = 4  /  碎片類 = 5
            public String name; //  道具名稱
            public int type; //  道具類型
            public int quality; //  品質 
            public String icon_resource; //  道具圖片
            public String plus_img; //  加號圖片
            public String function_resource; //功能標籤
            public int abandon; //  是否可丟棄
            public int sale_price; //  賣出價格
            public int exp; //  testament_equip_block_logo=1,#賦予經驗
            public Dictionary<string, string[]> get_way;
            public String description_1; //  描述-介紹
            public String description_2; //  描述-使用
            public int buy_gold; //  金錢購買價格
            public int buy_quartz; //  鑽石購買價格
            public int buy_honor_gold; //  金勳章購買價格
            public int buy_honor_silver; //  銀勳章購買價格
            public int buy_guild_gold; //  家族積分購買價格
            public int buy_equip_frag_gold; //  裝備碎片購買價格
            public int commom_type; //  common類型
            public int common_value; //  common參數
            public int priority; //  優先順序
            public int frag_ex_rate; //碎片交換
            public Dictionary<string, string[]> stages;
        }

        /// <summary>
        /// Trigger, effect and passive settings each follow the same pattern: a condition code,
        /// plus separate id and value arrays. The arrays are independent fields, so matching a
        /// status id to its value by index relies on the data keeping lengths aligned. The
        /// add_passive_ group repeats the four-part passive_ shape, and the skill_desc_ arrays are
        /// plain int[] rather than Obscured.
        /// </summary>
        public class Skill_Data : ApiTemplate
        {
            public ObscuredString skill_id; // 技能編號 
            public ObscuredString name; // 技能名稱 
            public ObscuredInt skill_type; // 技能類型 
            public ObscuredString skill_icon; // 技能圖示 
            public ObscuredString description_1; // 描述_介紹 
            public ObscuredString description_2; // 描述_使用 
            public ObscuredInt run_index; //執行優先度
            public ObscuredInt skill_condition; // 觸發技能條件
            public ObscuredString[] skill_status_id; // 觸發條件之狀態編號
            public ObscuredInt skill_value; // 觸發條件之數值
            public ObscuredString[] skill_effect_id; // 技能之效果編號
            public ObscuredInt effect_condition; // 效果執行條件
            public ObscuredString[] effect_status_id; // 加乘效果條件之狀態編號
            public ObscuredInt[] effect_value; // 效果加乘數值
            public ObscuredString[] effect_id; // 技能附加效果編號
            public ObscuredInt effect_timing; // 附加效果數值
            public ObscuredInt passive_condition; // 被動技能附加狀態觸發條件
            public ObscuredString[] passive_status_id; // 附加狀態編號
            public ObscuredInt[] passive_value; // 附加狀態數值
            public ObscuredString[] passive_effect_id; // 附加狀態對應效果編號
            public ObscuredString target_type_text; // 目標類型
            public ObscuredString target_count_text; // 目標數量
            public ObscuredInt add_passive_condition; // 狀態觸發判定(新)
            public ObscuredString[] add_passive_status_id; // 附加狀態（新）
            public ObscuredInt[] add_passive_value; // 附加狀態數值（新）
            public ObscuredString[] add_passive_effect_id; // 附加狀態效果ID（新）
            public int[] skill_desc_type_1; // (1~3)技能描述數值適用類型
            public int[] skill_desc_effectid_1; // (1~3)技能描述對應的效果編號
            public int[] skill_desc_type_2; // (4~5)技能描述數值適用類型
            public int[] skill_desc_effectid_2; // (4~5)技能描述對應的效果編號
        }

        /// <summary>
        /// One cost column per skill slot 0 to 4. The slot is picked by field name, so a sixth slot
        /// would need a new field.
        /// </summary>
        public class Skill_Level_Data : ApiTemplate
        {
            public ObscuredInt gold_cost_sk0; // 技能0(特殊技能)升級所需金幣
            public ObscuredInt gold_cost_sk1; // 技能1(必殺技)升級所需金幣
            public ObscuredInt gold_cost_sk2; // 技能2升級所需金幣
            public ObscuredInt gold_cost_sk3; // 技能3(被動技)升級所需金幣
            public ObscuredInt gold_cost_sk4; // 技能4(被動技)升級所需金幣
        }

        /// <summary>
        /// Holds a name and a string array of fate entries.
        /// </summary>
        public class Char_Fate_Data : ApiTemplate
        {
            public String name; // 緣分名稱
            public String[] fates; // 緣分角色列表
        }

        /// <summary>
        /// A fate row pairs a property code with a plain float amount, and lists its characters in
        /// para_list.
        /// </summary>
        public class Fate_Data : ApiTemplate
        {
            public int type; // 類型
            public String name; // 緣分名稱
            public String description; // 描述
            public int property; // 數值類型
            public float prop_value; // 數值大小
            public String[] para_list; // 角色清單
        }

        /// <summary>
        /// VIP perks per level, all plain values. Counts and times are ints, while stage_sweep_10,
        /// elite_sweep_3 and arena_skip_battle are bools that switch a feature on or off rather
        /// than set an amount.
        /// </summary>
        public class Vip_Data : ApiTemplate
        {
            public String promote_text; // 加成效果敘述
            public int next_exp; // 距離升級需要
            public int vip_package_count; // 每日可購買禮包次數
            public int ap_buy_count; // 每日可購買體力次數
            public int gold_buy_count; // 每日可購買金幣次數
            public int shop_refresh_count; // 每日可刷新商店次數
            public int friend_count; // 每日可寄送友情次數
            public int sp_cd_time; // 技能CD幾秒之後可以回復1點EP
            public int sp_buy_count; // 每日可購買EP次數
            public int sp_max; // 戰鬥EP最大值
            public bool stage_sweep_10; // 關卡可掃蕩10次
            public int elite_refresh_count; // 精英關卡次數補足
            public bool elite_sweep_3; // 精英關卡可掃蕩3次
            public int gold_stage_count; // 可直接參與金錢關卡
            public int arena_point_guaranteed; // 競技場排名保底
            public int arena_cd_time; // 競技場挑戰間隔
            public int arena_challenge_count; // 競技場可挑戰次數
            public bool arena_skip_battle; // 競技場可跳過挑戰動畫
            public int tower_point_bonus; // 異界塔點數獲取加成
            public int mine_bonus; // 異界塔挖寶機率加成
            public int cave_count; // 擴增角色背包數量
        }

        /// <summary>
        /// The only way to reach Area rows. area maps keys to Area rows, and area_of_stage is a
        /// separate string-to-string map held alongside them.
        /// </summary>
        public class Area_Data : ApiResponseData
        {
            public Dictionary<string, string> area_of_stage;
            public Dict<Area> area;
        }

        /// <summary>
        /// Declared at the Master_Data level, not inside Area_Data, and derives from ApiTemplate
        /// because it is held in a Dict.
        /// </summary>
        public class Area : ApiTemplate
        {
            public String name;
            public String area_img;
            /// <summary>
            /// Two-level map: an outer string key leads to an inner string-to-int map. stages below
            /// has the same shape, so two lookups are needed to reach an int.
            /// </summary>
            public Dictionary<string, Dictionary<string, int>> area_box;
            public String[] star_box;
            /// <summary>
            /// Maps string keys to string arrays.
            /// </summary>
            public Dictionary<string, String[]> conditions;
            public Dictionary<string, Dictionary<string, int>> stages;
            public int group;
            public int chapter;
        }

        public class Area_Box_Data : ApiTemplate
        {
            public String drop_id; // 掉落表id
            public String conditions; // 條件描述
        }

        /// <summary>
        /// A mix of Obscured and plain fields: gameplay numbers such as ap_cost, gold and waves are
        /// Obscured, while text and asset names are plain strings. Unlock rules sit in the nested
        /// Conditions object, and the SSS reward is a single SSS_Reward record.
        /// </summary>
        public class Stage_Data : ApiTemplate
        {
            public ObscuredInt type;// 類型
            public String name; // 關卡名稱
            public int boss_fram; // BossFram
            public String boss_tag_img; // BOSS標籤檔名
            public ObscuredInt sequence; // 小關順序
            public String sub_title; // 小關敘述
            public String whisper; // 獎勵提示
            public String drama_info; // 關卡情報劇情
            public String stage_info; // 關卡情報綽號
            public String stage_model; // 關卡模型
            public Conditions conditions;
            /// <summary>
            /// Declared inside Stage_Data and held as one field rather than in a Dict, so it
            /// derives from ApiResponseData like the other single records.
            /// </summary>
            public class Conditions : ApiResponseData
            {
                public ObscuredString[] stage_clear; // 關卡清除後解鎖小關
                public ObscuredInt user_lv; // 使用玩家等級解鎖(100代表配答等級不足)
            }

            public ObscuredInt time_limit; // 關卡時回合數
            public ObscuredInt waves; // 波數
            /// <summary>
            /// Enemy group ids are kept as an ObscuredString array, one entry per group.
            /// </summary>
            public ObscuredString[] ene_group; // 敵人組別ID
            public ObscuredInt ap_cost; // 體力消耗
            public ObscuredInt gold; // 金錢
            public ObscuredInt exp; // 角色經驗值
            public ObscuredString[] primary_item; // 關卡代表道具
            public SSS_Reward sss_reward;

            public String drama_start; // 關卡前劇情ID
            public String drama_boss; // BOSS戰前劇情ID
            public String drama_win; // 戰鬥勝利劇情ID
            public String drama_fail; // 戰鬥失敗劇情ID
            public String boss_info; // 首領情報連結
            public ObscuredString[] next_stage; // 關卡解鎖關卡
            public ObscuredString stage_buff; // 關卡指定狀態值
            public ObscuredInt team_exp; //  team_level_stagemenu=300,#隊伍經驗值
            public String boss_img; // 裁剪圖模型 預設為模型 ID
            public ObscuredInt stage_model_amount; // 模型家數
            /// <summary>
            /// Three separate background fields, battle_bg_1 to battle_bg_3, rather than an array,
            /// so a route is chosen by field name.
            /// </summary>
            public String battle_bg_1; // 路1背景圖
            public String battle_bg_2; // 路2背景圖
            public String battle_bg_3; // 路3背景圖
        }

        /// <summary>
        /// A type, id and count triple. Drop_List, Vip_Pack, Day_Gift and reward_list_data use
        /// similar triples but are separate classes with different field names and encodings, so
        /// code written for one cannot take another.
        /// </summary>
        public class SSS_Reward : ApiResponseData
        {
            public ObscuredInt type;// 類型
            public ObscuredString id; // 編號
            public ObscuredInt count; // 數量
        }

        /// <summary>
        /// drop_list is a plain array of Drop_List records, and pickup is an ObscuredInt.
        /// Reward_Data also has a pickup, but as a plain int.
        /// </summary>
        public class Stage_Drop_Data : ApiTemplate
        {
            public ObscuredString stage_id; // 關卡編號
            public Drop_List[] drop_list; // 掉落道具
            public ObscuredInt pickup;
        }

        public class Drop_List : ApiResponseData
        {
            public ObscuredInt type; // 種類
            public ObscuredString item_id; // 道具編號
            public ObscuredInt count; // 數量
        }

        /// <summary>
        /// Per-level user data as plain ints: the experience value, the AP cap and the AP gift.
        /// </summary>
        public class User_Level_Data : ApiTemplate
        {
            public int exp; // 經驗值
            public int ap_max; // 最大AP值
            public int ap_gift; // AP回復+AP補給
        }

        /// <summary>
        /// area_id and drop_id are plain strings, and the sequence and star cost are ints.
        /// </summary>
        public class Star_Box_Data : ApiTemplate
        {
            public String area_id; // 章節編號
            public int sequence; // 寶箱號碼
            public String drop_id; // 掉落表id
            public int star_cost; // 所需星星
        }

        public class Role_Ambiguous_Degree_Data : ApiTemplate
        {
            public int title_id; // 模糊度稱號
            public int open_story_lv; // 解鎖軸數
            public int numbers_open; // 開啟題數
        }

        /// <summary>
        /// Four int arrays, one field per act (story1 to story4). An act is chosen by field name
        /// rather than by index.
        /// </summary>
        public class Role_Story_Data : ApiTemplate
        {
            public int[] story1; // 第一幕載入配方
            public int[] story2; // 第二幕載入配方
            public int[] story3; // 第二幕截入配方
            public int[] story4; // 第四幕截入配方
        }

        /// <summary>
        /// Each row nests a Dict of Story entries. Each entry has a priority int and a script array
        /// of string ids.
        /// </summary>
        public class Story_Data : ApiTemplate
        {
            public Dict<Story> story;
            public class Story : ApiTemplate
            {
                public String story_id; // 劇情ID
                public String type_para_1; // 類型參數1
                public String type_para_2; // 類型參數2
                public int priority; // 優先度
                public String[] script; // 劇本編號
            }
        }

        /// <summary>
        /// All fields are plain, and script_type and the other int fields are mode codes. Model
        /// names for the left, right and middle positions are separate string fields.
        /// </summary>
        public class Story_Script_Data : ApiTemplate
        {
            public int script_type; // 1.劇本 2.影片
            public String bgm; // 背景音樂
            public String sound; // 音效
            public String story_bg_filename; // 背景圖檔名
            public String text; // 文字
            public int text_show_type; // 顯示模式
            public String text_bg_filename; // 文字背景圖檔名
            public int char_enter_type; // 進場方式
            public int char_start_moving; // 進場移動方式
            public int char_end_moving; // 退場移動方式
            public String model_id_left; // 左側模型檔名
            public String model_id_right; // 右側模型檔名
            public String model_id_mid; // 中間模型檔名
            public int model_mid_mirroring; // 中央鏡射
            public int speaker_type; // 狀態
            public String speaker_name; // 角色名稱
            public String particle_name; // 特效名稱
            public int mood_spine_type; // SPINE種類
            public String touch_target; // 可點擊目標
            public int touch_indicator_position; // 指示圖示位置
            public int transition; // 進退場特效
            public String video_filename; // 影片檔名
        }

        public class Money_Charge_Data : ApiTemplate
        {
            public int cost_dia; // 角色拆解金幣
            public int money; // 角色拆解金幣
        }

        /// <summary>
        /// A pair of int bounds. Any order between start_pos and end_pos is kept only by the data.
        /// </summary>
        public class Gacha_Charpos_Data : ApiTemplate
        {
            //Gacha Char Pos
            public int start_pos;
            public int end_pos;
        }

        public class Vip_Info_Data : ApiTemplate
        {
            //Vip Ad Data
            public String id;
            public String text;
            public String param_id;
        }

        /// <summary>
        /// o_price and price are separate ints, and vip_pack is a plain array of Vip_Pack records,
        /// each holding a type, an id and a quantity.
        /// </summary>
        public class Vip_Pack_Data : ApiTemplate
        {
            // vip_Package
            public int o_price;
            public int price;
            public Vip_Pack[] vip_pack; // 隨機道具(多筆)
            public class Vip_Pack : ApiResponseData
            {
                public int type;
                public String id;
                public int quantity;
            }
            public String[] v_func_id; // VIP功能提示
        }

        /// <summary>
        /// Two levels of Dict: rows hold Day entries, and each Day holds a Dict of Day_Gift
        /// entries, each with a type, an id and a quantity.
        /// </summary>
        public class Month_Card_Group_Data : ApiTemplate
        {
            public Dict<Day> day;
            public class Day : ApiTemplate
            {
                public Dict<Day_Gift> day_gift; // 獎勵清單
            }
            public class Day_Gift : ApiTemplate
            {
                public int type; // 種類
                public string id; // 道具
                public int quantity; // 數量
            }
        }

        /// <summary>
        /// Formula inputs are the seven ObscuredFloat parameter_ fields a to g. f and g are
        /// declared after the status arrays rather than beside a to e. status and status_target are
        /// separate arrays that the data must keep aligned if they are read by index.
        /// </summary>
        public class Effect_Data : ApiTemplate
        {
            public ObscuredString effect_resource; // 效果資源
            public ObscuredInt skill_type; // 技能類型
            public ObscuredInt skill_atttribute_type; // 技能屬性類型
            public ObscuredInt target_faction; // 施放陣營
            public ObscuredInt target_type; // 目標種類
            public ObscuredInt target_value_type; // 目標數值類型
            public ObscuredInt value_sorting; // 數值排序類型
            public ObscuredInt target_count; // 目標數量
            public ObscuredInt skill_cd; // 技能CD
            public ObscuredInt cost_type; // 技能消耗類型
            public ObscuredFloat skill_cost; // 技能消耗數值下限
            public ObscuredFloat parameter_a; // 計算式參數A
            public ObscuredFloat parameter_b; // 計算式參數B
            public ObscuredFloat parameter_c; // 計算式參數C
            public ObscuredFloat parameter_d; // 計算式參數D
            public ObscuredFloat parameter_e; // 計算式參數E
            public ObscuredInt strike_count; // 擊打次數
            public ObscuredInt repel_distance; // 擊飛距離
            public ObscuredString[] status; // 狀態
            public ObscuredString[] status_target; // 狀態對象
            public ObscuredFloat parameter_f; // 計算式參數F
            public ObscuredFloat parameter_g; // 計算式參數G
            public ObscuredInt move_type; // 移動種類
            public ObscuredInt value_type; // 攻擊類型
        }

        /// <summary>
        /// The whole row is one float value.
        /// </summary>
        public class Formula_Table_Data : ApiTemplate
        {
            //公式計算參照表
            public float formula_value;
        }

        public class Status_Data : ApiTemplate
        {
            //狀態編號
            public String status_name;      // 狀態名稱
            public int status_type;         // 狀態類型
            public String status_effect;    // Miss 狀態效果
            public String status_icon;      // 狀態圖示
            public String buff_tip;         // buff 提示
            public String status_change;    // 轉換狀態
            public String status_effect_ere; // 狀態效果具現
            public int status_count;        // buff debuff 數量
        }

        /// <summary>
        /// Each row nests a Dict of Value_Type entries, each pairing a float bonus with an int
        /// cost.
        /// </summary>
        public class Practice_Data : ApiTemplate
        {
            //設定表
            public Dict<Value_Type> value_type;
            public class Value_Type : ApiTemplate
            {
                public float lv_value_addition; // 最大等級數值加成
                public int lingling_consumption; // 問心消耗
            }
        }

        public class Practice_Star_Data : ApiTemplate
        {
            public int practice_stars; // 增加星星數值
            public int value_type; // 數值類型
            public float value_addition; // 提升數值
        }

        /// <summary>
        /// Four int prop_ columns rather than an array, followed by text and voice strings for
        /// login, three touches and idle, with each line of text paired with its voice by field
        /// name.
        /// </summary>
        public class Guardian_Data : ApiTemplate
        {
            public String char_id; // 角色編號
            public String guardian_skill_id; // 守護神技能編號
            public int prop_1; // 屬性
            public int prop_2; // 屬性
            public int prop_3; // 屬性
            public int prop_4; // 屬性
            public String guardian_voice; // 語音檔名
            public String lock_item; // 解鎖物品
            public String login_word; // 登入悠閒悠閒悠閒悠閒悠閒悠閒
            public String touch_word_1; // 觸碰悠閒悠閒
            public String touch_word_2; // 觸碰悠閒悠閒悠閒悠閒悠閒悠閒
            public String touch_word_3; // 觸碰悠閒悠閒悠閒悠閒悠閒悠閒
            public String idle_word; // 閒置悠閒悠閒悠閒悠閒悠閒悠閒
            public int guardian_lock; // 戰力是否鎖定
            public String login_voice; // 登入語音檔名
            public String touch_voice_1; // 觸碰語音1
            public String touch_voice_2; // 觸碰語音2
            public String touch_voice_3; // 觸碰語音3
            public String idle_voice; // 閒置語音檔名
        }

        /// <summary>
        /// Flat stats hp, p_atk, m_atk, p_def and m_def are ObscuredInt, while every rate field
        /// after them is ObscuredFloat. pm_atk and pm_def are ObscuredFloat even though the flat
        /// p_atk and p_def fields are ints.
        /// </summary>
        public class Guardian_Lv_Data : ApiTemplate
        {
            //升等
            public ObscuredInt cost_gold; // 升級金錢
            public ObscuredInt material_1; // 升級素材1
            public ObscuredInt material_2; // 升級素材2
            public ObscuredInt material_3; // 升級素材3
            public ObscuredInt hp; // HP
            public ObscuredInt p_atk; // 物攻
            public ObscuredInt m_atk; // 魔攻
            public ObscuredInt p_def; // 物防
            public ObscuredInt m_def; // 魔防
            //對人
            public ObscuredFloat crit_rate; //暴擊
            public ObscuredFloat crit_resist_rate; //會暴抵抗
            public ObscuredFloat hit_rate; //命中
            public ObscuredFloat dodge_rate; //回避

            public ObscuredFloat heal_rate; //治癒
            public ObscuredFloat healed_rate; //承治
            public ObscuredFloat p_dmg_reduction_rate; //物減
            public ObscuredFloat m_dmg_reduction_rate; //魔減
            public ObscuredFloat all_dmg_reduction_rate; //所減
            public ObscuredFloat crit_dmg_rate; //爆攻
            public ObscuredFloat crit_dmg_reduction_rate; //爆減
            public ObscuredFloat shield_rate; //咒盾
            public ObscuredFloat penetration; //穿透
            public ObscuredFloat cd_reduction_rate; //CD
            public ObscuredFloat energy_regen_rate; //生EP
            public ObscuredFloat reflect_dmg_reduction_rate; //反減

            public ObscuredFloat hp_rate; //HP
            public ObscuredFloat max_hp_regen_rate; //再HP
            public ObscuredFloat p_atk_rate; //物攻
            public ObscuredFloat m_atk_rate; //魔攻
            public ObscuredFloat p_def_rate; //物防
            public ObscuredFloat m_def_rate; //魔防
            public ObscuredFloat pm_atk_rate; //物魔攻
            public ObscuredFloat pm_def_rate; //物魔防
            public ObscuredFloat pm_atk; //物魔攻
            public ObscuredFloat pm_def; //物魔防
            public ObscuredFloat all_dmg_rate; //會傷
        }

        public class Attributes_Data : ApiTemplate
        {
            public int target_attribute; // 敵方陣營
            public int bonus_value; // 克制比例
        }

        /// <summary>
        /// enemy_list is a plain array of Enemy_List records, and battle_value is a single
        /// ObscuredInt for the whole group.
        /// </summary>
        public class Enemy_Group_Data : ApiTemplate
        {
            public Enemy_List[] enemy_list; // 敵人
            public class Enemy_List : ApiResponseData
            {
                public ObscuredString id; // 敵人編號
                public ObscuredInt lv; // 敵人等級
                public ObscuredInt position; // 站位
                public ObscuredInt skill_lv; // 技能等級
                public ObscuredInt type; // 類型
                /// <summary>
                /// Both keys and values are Obscured, so a lookup needs an ObscuredString key
                /// rather than a plain string unless the key is converted first.
                /// </summary>
                public Dictionary<ObscuredString, ObscuredFloat> adjustment;
            }
            public ObscuredInt battle_value; // 戰鬥評分計算
        }

        public class UI_Activate_Data : ApiTemplate
        {
            public String text; // 說明
            public int type; // 類別
            public int act_lv; // 使用者等級
        }

        /// <summary>
        /// A row holds a Dict of Soul_Data. Soul_Data is declared at the Master_Data level, so it
        /// is named Master_Data.Soul_Data from outside.
        /// </summary>
        public class Soul_Elc_Data : ApiTemplate
        {
            public Dict<Soul_Data> soul_data;
        }

        public class Soul_Data : ApiTemplate
        {
            public int value_type; // 數值類型
            public float value_addition; // 增加數值
        }

        public class Soul_Number_Data : ApiTemplate
        {
            public int user_lv; // 用戶等級
            public int paid_quartz; // 所需鑽石
        }

        public class Soul_Quench_Data : ApiTemplate
        {
            public Dict<Data_List> data_list;
        }
        /// <summary>
        /// Declared at the Master_Data level and used only by Soul_Quench_Data. It holds two
        /// parallel pairs: a value_type code with a string-to-float map, and a star_value_type code
        /// with its own map.
        /// </summary>
        public class Data_List : ApiTemplate
        {
            public String[] eng_quench; // 所需道具
            public int value_type; // 數值類型
            public Dictionary<string, float> value_addition; // 增加數值
            public int star_value_type; // 數值類型(星級)
            public Dictionary<string, float> star_value_addition; // 增加數值(星級)
        }

        /// <summary>
        /// Maps each string key to a float array.
        /// </summary>
        public class Soul_Star_Data : ApiTemplate
        {
            //RISING STAR
            public Dictionary<string, float[]> star_value;
        }

        public class Soul_Weapon_Data : ApiTemplate
        {
            //Rviviatsun表
            public int value_type; // 數值類型
            public Dictionary<string, float> value_addition; //增加數值
        }

        /// <summary>
        /// degree maps each string key to a jagged float array, so each inner array's length must
        /// be checked on its own.
        /// </summary>
        public class Role_Ambiguous_Value_Data : ApiTemplate
        {
            public Dictionary<string, float[][]> degree;
        }

        public class Intimacy_Lv_Data : ApiTemplate
        {
            public int exp; //經驗值
            public int grade; //等級
            public String grade_name; //稱號
        }

        /// <summary>
        /// Lines and voices come in pairs by field name (gift_word_1 with gift_voice_1, and so on).
        /// The quality_N and quality_voice_N pairs are string arrays, so within a pair the two
        /// arrays are expected to line up by index.
        /// </summary>
        public class Char_Intimacy_Data : ApiTemplate
        {
            public String[] material_list; //素材列表
            public String gift_word_1; //送禮話術1
            public String gift_voice_1; //送禮語音1
            public String gift_word_2; //送禮話術2
            public String gift_voice_2; //送禮語音2
            public String gift_word_3; //送禮話術3
            public String gift_voice_3; //送禮語音3
            public String[] quality_1; //晉升話術1
            public String[] quality_voice_1; //晉升語音1
            public String[] quality_2; //晉升話術2
            public String[] quality_voice_2; //晉升語音2
            public String[] quality_3; //晉升話術3
            public String[] quality_voice_3; //晉升語音3
            public String[] quality_4; //晉升話術4
            public String[] quality_voice_4; //晉升語音4
            public String motto_word_1; //座右銘話術1
            public String motto_voice_1; //座右銘語音1
            public String motto_word_2; //座右銘話術2
            public String motto_voice_2; //座右銘語音2
            public String battle_word_1; //出陣話術1
            public String battle_voice_1; //出陣語音1
            public String battle_word_2; //出陣話術2
            public String battle_voice_2; //出陣語音2
            public String battle_word_3; //出陣話術3
            public String battle_voice_3; //出陣語音3
        }

        public class Char_Voice_Info_Data : ApiTemplate
        {
            public Dict<Voice_Data> voice_data;
            public class Voice_Data : ApiTemplate
            {
                /// <summary>
                /// All three fields are plain strings.
                /// </summary>
                public String text_id; // 文字編號
                public String target_word_field; // 目標語音字段
                public String target_voice_field; // 目標語音語音
            }

        }

        public class Pk_Reward_Data : ApiTemplate
        {
            /// <summary>
            /// Each rank entry holds a rank_min and rank_max pair and a reward_id string. How ranks
            /// fall between entries is set only by the data.
            /// </summary>
            public Dict<Rank_Data> rank_data;
            public class Rank_Data : ApiTemplate
            {
                public String reward_id; // 每日獎勵
                public int rank_max; // 終點
                public int rank_min; // 起點
            }
        }

        /// <summary>
        /// Cave stage rows hold plain ints for their type and value codes, next to text fields that
        /// describe them.
        /// </summary>
        public class Cave_Data : ApiTemplate
        {
            public String stage_id; // 關卡編號
            public String reward_id; // 通關獎勵
            public String special_reward_id; // 特殊獎勵道具
            public int role_type; // 加強角色類型
            public int role_value1; // 加強角色數值1
            public int role_value2; // 加強角色數值2
            public int condition_type; // 過關條件類型
            public int condition_value; // 過關條件數值
            public String role_info; // 加強角色敘述
            public String condition_info; // 過關條件敘述
        }

        public class Cave_Buff_Data : ApiTemplate
        {
            public String buff_name; // 名稱
            public String buff_info; // 說明
            public String status_icon; // 資源圖片
        }

        /// <summary>
        /// Nine ObscuredBool switches per stage type, each read as a plain bool through implicit
        /// conversion.
        /// </summary>
        public class Stage_Type_Data : ApiTemplate
        {
            public ObscuredBool helper;//	開啟小幫手
            public ObscuredBool time_prompt;//	顯示體力耗盡提示
            public ObscuredBool gold_loot;//	撿取金幣
            public ObscuredBool item_loot;//	撿取道具
            public ObscuredBool lock_auto;//	自動挑戰
            public ObscuredBool lock_guardian;//	守護神招式
            public ObscuredBool skip_prompt;//	跳過提示彈窗
            public ObscuredBool accelerator;//	加速
            public ObscuredBool star_ui;//	星星UI
        }

        /// <summary>
        /// reward_list is a plain array of reward_list_data records. The class name is lower-case
        /// and declared inside Reward_Data, so it is named Reward_Data.reward_list_data from
        /// outside.
        /// </summary>
        public class Reward_Data : ApiTemplate
        {
            public reward_list_data[] reward_list;
            public int pickup;
            public class reward_list_data : ApiResponseData
            {
                public int type;// 類型
                public String item_id; // 固定道具編號
                public int count; // 固定道具數量
                public int lv;// Rank
            }
        }

        /// <summary>
        /// Two ints and a float per row, all plain.
        /// </summary>
        public class Power_Table_Data : ApiTemplate
        {
            public int value_type; // 數值類型
            public int value_power; // 加成戰力比和技能相同
            public float power; // 戰鬥加成幅度
        }
        /// <summary>
        /// Two plain ints per row: a reference power and a skill rating.
        /// </summary>
        public class Skill_Power_Table_Data : ApiTemplate
        {
            public int power; // 參考戰力
            public int skill_power; // 技能評價
        }
    }
}
