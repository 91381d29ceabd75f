/*
 * Shows one soul weapon icon with a quality frame and a "+level" label, whose frame and gradient
 * colors follow a rarity derived from the level.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SoulWeaponControl : MonoBehaviour
{
	public Image bgFrame_Image;
	public RawImage weapon_RawImage;
	public Text plus_Text;
    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

	public void SetInfo(APIClass.Player_Get_Lng_List.Lng_Data mdata)
	{
		// The icon stays hidden until the asset bundle load finishes and its callback shows it.
		weapon_RawImage.gameObject.SetActive(false);
		bgFrame_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.EQUIP_FRAME_BASE_SPRITE_NAME + GetQualityFrameSpriteIndex(GetchangeRarity((int)mdata.lv)));
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().item_data.GetData(mdata.item_id).icon_resource, weapon_RawImage, false, () =>
		{
			weapon_RawImage.gameObject.SetActive(true);
		});
		plus_Text.text = "+" + mdata.lv;
		// Level 0 hides the label.
		plus_Text.gameObject.SetActive(mdata.lv != 0);
		plus_Text.gameObject.GetComponent<TextGradient>().topColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity((int)mdata.lv)][0];
		plus_Text.gameObject.GetComponent<TextGradient>().bottomColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity((int)mdata.lv)][1];
	}

	private int GetQualityFrameSpriteIndex(int qualityLevel)
	{
		return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(qualityLevel.ToString()).equip_frame;
	}

	private int GetchangeRarity(int lv)
	{
		// Level 0 gives 1, levels 1 to 5 give 2, and 6 to 10 give 3; for example, lv 7 gives
		// ceil(1.4) = 2, plus 1 = 3.
		return Mathf.CeilToInt(lv / 5f) + 1;
	}
}
