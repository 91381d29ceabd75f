/*
 * Shows one equipment slot. SetEquip stores the info, picks the frame sprite from the quality
 * display data and starts an asset-bundle load of the icon. It then fills the quality tag with its
 * gradient colours, the level and the stars, and finally applies the lock look and clears the
 * selection highlight. Reset blanks the frame and hides the icon; the icon becomes visible again
 * only when a later load completes.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.UI.Extensions;

using ElneRo;
using APIClass;

public class EquipControl : MonoBehaviour, IReset
{
	public Image Bg_Image;
	public RawImage EquipIcon_RawImage;
	public Text Plus_Text, Level_Text;
	public GameObject Light_obj, Lock_obj;
    public StarControl Star_Control;

    /// <summary>
    /// Last equipment passed to SetEquip; it is kept for code that reads this slot later.
    /// </summary>
    public CLASS.EquipInfo mEquipInfo;

    public void Reset()
    {
        Bg_Image.sprite = null;
		// The icon is made fully transparent as well as emptied, so it stays invisible until the
		// load callback in SetEquip sets alpha back to 1.
		Utility.SetAlpha(EquipIcon_RawImage.transform, 0.0f);
        EquipIcon_RawImage.texture = null;
    }

	public void SetEquip(CLASS.EquipInfo mEquip)
	{
        mEquipInfo = mEquip;

        // The frame sprite name is the base name plus the equip_frame index returned by
        // GetQualityFrameSpriteIndex.
        Bg_Image.sprite = SpriteManager.Instance.LoadSprite(CONST.EQUIP_FRAME_BASE_SPRITE_NAME + GetQualityFrameSpriteIndex(mEquip.quality_level));

		// The icon is revealed only inside the completion callback, so a failed or pending load
		// leaves whatever alpha the icon had before.
		AssetBundleManager.Instance.LoadUI(mEquip.pic_name, EquipIcon_RawImage, false, delegate ()
		 {
			 Utility.SetAlpha(EquipIcon_RawImage.transform, 1.0f);
		 });

		Plus_Text.text = GetQualityTag(mEquip.quality_level);
		// equip_frame is cast to CharacterQuality to pick a colour pair. Element 0 is the top
		// colour and element 1 the bottom.
		Plus_Text.gameObject.GetComponent<TextGradient>().topColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(mEquip.quality_level.ToString()).equip_frame][0];
		Plus_Text.gameObject.GetComponent<TextGradient>().bottomColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(mEquip.quality_level.ToString()).equip_frame][1];
	

		Level_Text.text = "LV." + mEquip.level;
		Star_Control.SetAmount(mEquip.star_level);

        // Lock is applied after the images are set, because it swaps the material on both the
        // frame and the icon.
        SetLock(mEquip.isLock);
        SetSelect(false);
	}

    public void SetLock(bool isLock)
    {
        if (Lock_obj != null)
        {
            Lock_obj.SetActive(isLock);
        }
        
        if (isLock)
        {
            // Locked slots draw both images with the material at "Materials/Gray". Unlocking sets
            // the material to null, which returns them to the default UI material.
            Bg_Image.material = Resources.Load("Materials/Gray") as Material;
            EquipIcon_RawImage.material = Resources.Load("Materials/Gray") as Material;
        }            
        else
        {
            Bg_Image.material = null;
            EquipIcon_RawImage.material = null;
        }
    }
    public void SetSelect(bool isSelect)
    {
        if (Light_obj != null)
        {
            Light_obj.SetActive(isSelect);
        }
    }
	private int GetQualityFrameSpriteIndex(int qualityLevel)
	{
		return GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(qualityLevel.ToString()).equip_frame;
	}

	private string GetQualityTag(int qualityLevel)
	{
		// The tag is returned only when Utility.StringCheck accepts it; otherwise the text is
		// empty.
		return (Utility.StringCheck(GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(qualityLevel.ToString()).quality_tag) == true) ? GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(qualityLevel.ToString()).quality_tag : string.Empty;
	}
}
