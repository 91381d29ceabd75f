/*
 * Draws one character head icon from a unit id and a display mode. For an id that is neither empty
 * nor "0", it reads the unit's data and fills the frame, rarity, portrait, stars, level and
 * quality tag. It then switches all of those parts on and lets the mode hide some of them. For an
 * empty id only the empty-slot placeholders react to the mode. Finally exactly one of the filled
 * root and the empty root is shown, so one call fully decides the icon's state.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using APIClass;

public class CharacterHead_Control : MonoBehaviour
{

    /// <summary>
    /// Root shown only when a real unit id was given; it is the complement of EmptyCharacter_Obj.
    /// </summary>
    public GameObject haveCharacter_Obj;
    public GameObject EmptyCharacter_Obj;
    /// <summary>
    /// EmptyParty and EmptyPlayerInfo are toggled by modes 0 and 4 in both branches. They are used
    /// without null checks, so they must be assigned.
    /// </summary>
    public GameObject EmptyParty;
    public GameObject EmptyPlayerInfo;

    public Image bgFrame_Image, Rarity_Image;
    public RawImage char_RawImage;
    public StarControl star_Control;

    public GameObject Level_obj;
    public GameObject Quality_obj;

    public Image Ghost_Image;

    private const string STAR = "common_icon_star";

    public string charId;

    /// <summary>
    /// The type argument is a display mode from 0 to 4. Any other value applies no mode-specific
    /// hiding. For example, id "105" with type 3 keeps only the frame and portrait visible.
    /// </summary>
    public void SetUnitInfo(string id,int type)
    {
        charId = id;
        // "0" is treated exactly like an empty id, meaning no unit in this slot.
        if (!string.IsNullOrEmpty(id) && id != "0")
        {
            Player_Unit.Unit_Data mPUnitData = DataManager.Instance.GetUnitData(id);

            if (bgFrame_Image != null)
            {
                // The frame sprite name is the base name plus equip_frame, read from the quality
                // display row keyed by the unit's quality level as a string. For example,
                // equip_frame 3 gives the base name followed by "3".
                bgFrame_Image.sprite = SpriteManager.Instance.LoadSprite(CONST.CHARACTER_FRAME_BASE_SPRITE_NAME + GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(mPUnitData.quality_lv.ToString()).equip_frame);
            }

            if (Rarity_Image != null)
            {
                Rarity_Image.sprite = SpriteManager.Instance.GetRarityImage(id);
            }

            if (char_RawImage != null)
            {
                // The portrait comes from the Resources path "Character/<id>/head". If no such
                // asset is found, the cast yields a null texture.
                char_RawImage.texture = Resources.Load("Character/" + id + "/head") as Texture2D;
            }
            if (star_Control != null)
            {

                star_Control.SetAmount((int)mPUnitData.star_lv);

            }

            if (Level_obj != null)
            {
                Level_obj.GetComponent<Text>("Level_Text").text = "LV." + mPUnitData.lv;
            }

            if (Quality_obj != null)
            {
                // The tag is compared with the literal text "null", so a row carrying that word
                // shows no tag. Its text is then cleared rather than left from an earlier call.
                if (GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(mPUnitData.quality_lv.ToString()).quality_tag != "null")
                {
                    Quality_obj.GetComponent<Text>("Quality_Text").text = GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(mPUnitData.quality_lv.ToString()).quality_tag;
                    // equip_frame is cast to CharacterQuality to pick a colour pair. Element 0
                    // goes to vertex2 and element 1 to vertex1.
                    Quality_obj.GetComponent<UnityEngine.UI.Extensions.Gradient>("Quality_Text").vertex2 = CONST.equipQualityColor[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(mPUnitData.quality_lv.ToString()).equip_frame][0];
                    Quality_obj.GetComponent<UnityEngine.UI.Extensions.Gradient>("Quality_Text").vertex1 = CONST.equipQualityColor[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(mPUnitData.quality_lv.ToString()).equip_frame][1];

                }
                else
                {
                    Quality_obj.GetComponent<Text>("Quality_Text").text = string.Empty;
                }
            }

            // Every part is switched back on before the mode switch. The mode cases only hide
            // parts, so without this a part hidden by an earlier call would stay hidden.
            // Ghost_Image is not null-checked and must be assigned.
            Ghost_Image.gameObject.SetActive(false);
            if (Rarity_Image != null) Rarity_Image.gameObject.SetActive(true);
            if (Level_obj != null) Level_obj.SetActive(true);
            if (star_Control != null) star_Control.gameObject.SetActive(true);
            if (Quality_obj != null) Quality_obj.SetActive(true);

            // Mode 1 hides rarity and level. Mode 2 hides level and shows the ghost overlay. Mode
            // 3 hides stars, level, rarity and quality. Modes 0 and 4 pick which placeholder is
            // shown.
            switch (type)
            {
                case 0:
                    EmptyParty.SetActive(true);
                    EmptyPlayerInfo.SetActive(false);
                    break;
                case 1:
                    if (Rarity_Image != null) Rarity_Image.gameObject.SetActive(false);
                    if (Level_obj != null) Level_obj.SetActive(false);
                    break;
                case 2:
                    if (Level_obj != null) Level_obj.SetActive(false);
                    Ghost_Image.gameObject.SetActive(true);
                    break;
                case 3:
                    if (star_Control != null) star_Control.gameObject.SetActive(false);
                    if (Level_obj != null) Level_obj.SetActive(false);
                    if (Rarity_Image != null) Rarity_Image.gameObject.SetActive(false);
                    if (Quality_obj != null) Quality_obj.SetActive(false);
                    break;
                case 4:
                    EmptyParty.SetActive(false);
                    EmptyPlayerInfo.SetActive(true);
                    break;
            }
        }
        else
        {
            // With no unit, only modes 0 and 4 change anything; modes 1 to 3 leave the
            // placeholders as they were.
            switch (type)
            {
                case 0:
                    EmptyParty.SetActive(true);
                    EmptyPlayerInfo.SetActive(false);
                    break;
                case 1:
                    
                    break;
                case 2:
                    
                    break;
                case 3:

                    break;
                case 4:

                    EmptyParty.SetActive(false);
                    EmptyPlayerInfo.SetActive(true);
                    break;
            }
            
        }
        


        // This uses the same empty-or-"0" test as the top branch, so the two roots are always
        // opposite.
        haveCharacter_Obj.SetActive(!string.IsNullOrEmpty(id) && id != "0" ? true : false);
        EmptyCharacter_Obj.SetActive(string.IsNullOrEmpty(id) || id == "0" ? true : false);

    }
}
