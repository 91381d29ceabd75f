/*
 * Fills a unit's detail page with name, level, power, stars, eight stats, position, talent, skills
 * and fate slots. SetInfo first checks whether the player owns the unit. An owned unit is drawn
 * from its player record through DataManager and CharacterStatManager; a unit that is not owned
 * falls back to level 1, power 0, no stars and the base master stats. Stars and skill slots are
 * pooled objects tracked in starList and skillList, and each refill first returns the old ones.
 * Reset returns both sets to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class PartyUnitInfo_Info : MonoBehaviour
{
    public GameObject starOneSlot_obj;
    public GameObject skillOneSlot_obj;
    public GameObject position_obj;
    public GameObject talent_obj;
    public GameObject[] fates_obj = new GameObject[6];
    public GameObject page_obj;

    public Text name_text;
    public Text lv_text;
    public Text power_text;
    public Text[] states_text;
    public Text skillTitle_text;
    public Text fateTitle_text;

    public Image[] type_Image;

    /// <summary>
    /// Set by SetInfo only for owned units; SetStar and the owned branch of SetState read it, so
    /// they depend on SetInfo having run first.
    /// </summary>
    APIClass.Player_Unit.Unit_Data unitData;
    bool isHaveUnit;
    /// <summary>
    /// Pool tags used to spawn and return star and skill slot objects.
    /// </summary>
    readonly string STAR_ITEM_TAG = "STAR_ITEM";
    readonly string SKILL_ITEM_TAG = "SKILL_ITEM";

    /// <summary>
    /// Spawned pooled objects are tracked here so DespawnList can return exactly those and nothing
    /// else.
    /// </summary>
    List<GameObject> starList = new List<GameObject>();
    List<GameObject> skillList = new List<GameObject>();

    string unitID = string.Empty;
    /// <summary>
    /// Refilled from DataManager in SetSkill; the skill slots themselves read by unit id and index.
    /// </summary>
    string[] skill_data = new string[5];

    public void SetInfo(string id)
    {
        unitID = id;
        int lv = 1;
        int power = 0;

        isHaveUnit = DataManager.Instance.CheckHaveUnit(id);
        // Only owned units have level, power and stars. For a unit that is not owned, any stars
        // left over from the last unit shown are returned to the pool so none linger.
        if (isHaveUnit)
        {
            unitData = DataManager.Instance.GetUnitData(unitID);
            lv = unitData.lv;
            power = DataManager.Instance.GetUnitPower(id);
            SetStar();
        }
        else
        {
            PoolManager.Instance.DespawnList(STAR_ITEM_TAG, starList);
        }
        name_text.text = DataManager.Instance.GetCharacterName(unitID);
        lv_text.text = Localization.GetString("033000004") + lv;
        power_text.text = Localization.GetString("036000033") + power;
        // View3 is the one page shown only for owned units.
        Utility.GetGameObject(page_obj, "View3").SetActive(DataManager.Instance.CheckHaveUnit(id));

        SetState();

        ObjValueManager.Instance.SetText(position_obj, Localization.GetString("036000102"),
            Localization.GetString(DataManager.Instance.GetCharacterInfo(unitID).position));
        ObjValueManager.Instance.SetText(talent_obj, Localization.GetString("013000079"),
            DataManager.Instance.GetCharacterTalent(unitID).ToString());

        skillTitle_text.text = Localization.GetString("013000080");
        SetSkill();

        fateTitle_text.text = Localization.GetString("036000107");
        SetFate();

        page_obj.SetActive(true);
    }

    void SetStar()
    {
        PoolManager.Instance.DespawnList(STAR_ITEM_TAG, starList);
        // Spawns one star per star level, e.g. star_lv 3 gives three active stars; the despawn
        // above stops counts from adding up across calls.
        for (int i = 0; i < unitData.star_lv; i++)
        {
            GameObject star = PoolManager.Instance.SpawnInList(STAR_ITEM_TAG, starOneSlot_obj, starList);
            star.SetActive(true);
        }
    }

    #region 角色狀態
    void SetState()
    {
        string atkTitle = string.Empty;
        int atk = 0;

        if (DataManager.Instance.CheckHaveUnit(unitID))
        {
            CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(unitID, unitData);
            // The career type picks either physical or magical attack for the single attack row,
            // along with its label key and the icon in type_Image slot 2.
            if (DataManager.Instance.GetCharCareerType(unitID) == ENUM.CareerType.PhysicalType)
            {
                atkTitle = "036000034";
                atk = (int)CharacterStatManager.Instance.PhysicalAtk(data);
                type_Image[2].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 1);
            }
            else
            {
                atkTitle = "036000035";
                atk = (int)CharacterStatManager.Instance.MagicalAtk(data);
                type_Image[2].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 2);
            }
            // Owned units show stats computed from their player record; the crit, crit resist, hit
            // and dodge rates are requested with a second argument of 0.
            State(atkTitle, atk, (int)CharacterStatManager.Instance.StatValue(data, ENUM.StatType.hp),
            (int)CharacterStatManager.Instance.PhysicalDef(data), (int)CharacterStatManager.Instance.MagicalDef(data),
            CharacterStatManager.Instance.RateValue(data, 0, ENUM.StatType.crit_rate),
            CharacterStatManager.Instance.RateValue(data, 0, ENUM.StatType.crit_resist_rate),
            CharacterStatManager.Instance.RateValue(data, 0, ENUM.StatType.hit_rate),
            CharacterStatManager.Instance.RateValue(data, 0, ENUM.StatType.dodge_rate));
        }
        else
        {
            // Units that are not owned show base master stats. Attack, HP and defences are cast to
            // int, so fractions are dropped (e.g. 152.8 shows as 152), while rates keep their
            // decimals.
            APIClass.Master_Data.Character_Data data2 = DataManager.Instance.GetCharacterData(unitID);
            if(DataManager.Instance.GetCharCareerType(unitID) == ENUM.CareerType.PhysicalType)
            {
                atkTitle = "036000034";
                atk = (int)data2.p_atk;
                type_Image[2].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 1);
            }
            else
            {
                atkTitle = "036000035";
                atk = (int)data2.m_atk;
                type_Image[2].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 2);
            }
            State(atkTitle, atk, (int)data2.hp, (int)data2.p_def, (int)data2.m_def, data2.crit_rate, data2.crit_resist_rate, data2.hit_rate, data2.dodge_rate);
        }
    }

    /// <summary>
    /// Uses a fixed layout: states_text and type_Image each need at least eight entries, with index
    /// 2 holding the attack row whose icon SetState sets. Rate rows get a percent sign appended,
    /// and the seven remaining icons are set here on every call.
    /// </summary>
    void State(string atkTitle, int atk, int hp, int pDef, int mDef, float crit, float critDef, float hit, float dodge)
    {
        states_text[0].text = Localization.GetString("036000036") + hp;
        states_text[1].text = Localization.GetString("036000039") + crit + "%";
        states_text[2].text = Localization.GetString(atkTitle) + atk;
        states_text[3].text = Localization.GetString("036000153") + critDef + "%";
        states_text[4].text = Localization.GetString("036000037") + pDef;
        states_text[5].text = Localization.GetString("036000041") + hit + "%";
        states_text[6].text = Localization.GetString("036000038") + mDef;
        states_text[7].text = Localization.GetString("036000040") + dodge + "%";

        type_Image[0].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 3);
        type_Image[1].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 6);
        type_Image[3].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 7);
        type_Image[4].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 4);
        type_Image[5].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 8);
        type_Image[6].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 5);
        type_Image[7].sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + 9);
    }
    #endregion

    void SetSkill()
    {
        PoolManager.Instance.DespawnList(SKILL_ITEM_TAG, skillList);
        skill_data = DataManager.Instance.GetCharacterSkill(unitID);
        // The bound is fixed, so five skill slots are always spawned, with indexes 0 to 4,
        // whatever skill_data holds.
        for (int i = 5, j = 0; j < i; j++)
        {
            GameObject skill = PoolManager.Instance.SpawnInList(SKILL_ITEM_TAG, skillOneSlot_obj, skillList);
            // Each pooled slot must carry a PartyUnitSkill_Slot, which draws itself from the unit
            // id and slot index.
            skill.GetComponent<PartyUnitSkill_Slot>().SetInfo(unitID, j);
            skill.SetActive(true);
        }
    }

    void SetFate()
    {
        // Each fate object must carry a PartyFate_Slot, and its array position is the fate index
        // passed in.
        for (int i = 0; i < fates_obj.Length; i++)
        {
            fates_obj[i].GetComponent<PartyFate_Slot>().SetInfo(unitID, i);
        }
    }

    /// <summary>
    /// Returns the pooled stars and skill slots without touching the text or fate slots, which are
    /// overwritten on the next SetInfo.
    /// </summary>
    public void Reset()
    {
        PoolManager.Instance.DespawnList(STAR_ITEM_TAG, starList);
        PoolManager.Instance.DespawnList(SKILL_ITEM_TAG, skillList);
    }
}
