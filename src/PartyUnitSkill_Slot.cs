/*
 * Fills one skill slot with the icon, name and level of the skill at a given index of a
 * character's skill list, and dims and locks it according to ownership and level.
 */
using static APIClass.Master_Data;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class PartyUnitSkill_Slot : MonoBehaviour
{
    public GameObject lock_obj;

    public Image skillIcon_Image;

    public Text lv_text;

    public Text name_text;

    public void SetInfo(string id, int index)
    {
        string key = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkill(id)[index];
        int hasSkilllevel = 0;
        string name = string.Empty;
        if (MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id))
        {
            hasSkilllevel = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkillLevel(id, index);
        }
        // Level 0 counts as locked, and unowned characters always have 0. Their icon still stays
        // white and the lock and level text stay hidden, so the locked look applies only to owned
        // units at level 0.
        bool isLock = (hasSkilllevel == 0) ? true : false;
        name = Localization.GetString((string)MonoBehaviourSingleton<DataManager>.Instance.GetSkillData(key).name);
        this.skillIcon_Image.color = ((!MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id) || !isLock) ? Color.white : new Color(0.5f, 0.5f, 0.5f));
        this.skillIcon_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().skill_data.GetData(key).skill_icon);
        // Example: an owned unit at level 3 shows the localized prefix followed by "3".
        this.lv_text.text = Localization.GetString("033000004") + hasSkilllevel;
        this.name_text.text = name;
        this.lock_obj.SetActive(MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id) && isLock);
        this.lv_text.gameObject.SetActive(MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id));
    }
}
