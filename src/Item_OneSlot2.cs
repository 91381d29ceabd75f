/*
 * Drives one UI slot that shows an item, a currency or an experience reward, with a frame, icon,
 * count text, optional name and star or plus value, and a detail panel that opens on long press. A
 * caller picks a display situation and slot type through one of the SetInfo overloads, which store
 * the values and run RefreshUI. RefreshUI rebuilds every visual from those stored fields in a set
 * order. Update polls for a long press to open the detail panel and for any mouse-down to close
 * it. Reset clears the sprites and textures so the slot can be reused.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System;
using static APIClass.Master_Data;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// The fluent setters return this, so calls can be chained. UsePreload and HideCountText only
/// change flags, so they affect only refreshes that run after them. EnableLongPressShowItemDetail
/// is read on every press, so it takes effect at once.
/// </summary>
public class Item_OneSlot2 : MonoBehaviour, IReset
{
	public Image frameImage;
	public RawImage itemRawImage;
	public Image currencyImage;
	public Image fragmentImage;
	public Image rarityImage;
	public Text countText;
	public Text expText;
	public Text nameText;
	public GameObject detailDescriptionObj;
	public GameObject BackgroundMaskObj;

	public GameObject starControl;
	public Text plusValue_Text;

	/// <summary>
	/// Only filled in when the slot type is Item. It is not cleared for other types, so it can
	/// still hold data from an earlier SetInfo call.
	/// </summary>
	[HideInInspector]
	public Item_Data itemData;
	[HideInInspector]
	public int count;
	private string id;
	private int cost;
	private int star;

	private ENUM.ItemOneSlotType itemOneSlotType;
	private ENUM.ItemDisplaySituation itemDisplaySituation;
	private UnityAction itemClickedAction;

	private const int COUNT_TEXT_FONT_SIZE_SMALL = 33;
	private const int COUNT_TEXT_FONT_SIZE_BIG = 40;

	private const float SHOW_ITEM_DETAIL_TIME = 0.5f;

	private Item_OneSlot2 newItemOneSlotScript;

	/// <summary>
	/// Set when a press starts, and compared against SHOW_ITEM_DETAIL_TIME each frame while
	/// needCheck is true.
	/// </summary>
	private DateTime lastTimePressDown;
	private bool enableCheckLongPressShowItemDetail;
	private bool hideCountText;
	private bool needCheck;
	/// <summary>
	/// Passed inverted to the asset bundle loaders. UsePreload sets it false, and Reset sets it
	/// back to true.
	/// </summary>
	private bool forceloadAssetbundle = true;

	private Dictionary<ENUM.Currency, Color> currencyGradientColorMapDic =
		new Dictionary<ENUM.Currency, Color>
	{
		{ENUM.Currency.gold, new Color(255f / 255, 255f / 255, 94f / 255)},
		{ENUM.Currency.quartz, new Color(96f / 255, 253f / 255, 251f / 255)},
		{ENUM.Currency.honor_gold, new Color(255f / 255, 200f / 255, 79f / 255)},
		{ENUM.Currency.honor_silver, new Color(177f / 255, 169f / 255, 143f / 255)},
		{ENUM.Currency.equip_frag_gold, new Color(44 / 255f, 173 / 255f, 240 / 255f)},
		{ENUM.Currency.guild_gold, new Color(1f, 106 / 255f, 81 / 255f)},
		{ENUM.Currency.friend_point, new Color(1f, 128 / 255f, 147 / 255f)},
		{ENUM.Currency.exp_point, new Color(162 / 255f, 1f, 117 / 255f)}
	};

	/// <summary>
	/// Keyed by itemData.quality, which must be 1 to 7. Any other quality makes the lookup in
	/// SetName throw.
	/// </summary>
	private Dictionary<int, Color> itemNameQualityColorMapDic =
		new Dictionary<int, Color>
	{
		{1, Color.white},
		{2, new Color(145 / 255f, 1f, 93 / 255f)},
		{3, new Color(102 / 255f, 224 / 255f, 1f)},
		{4, new Color(245 / 255f, 142 / 255f, 1f)},
		{5, new Color(1f, 181 / 255f, 93 / 255f)},
		{6, new Color(1f, 106 / 255f, 106 / 255f)},
		{7, new Color(1, 232 / 255f, 84 / 255f)}
	};

	/// <summary>
	/// The icon starts fully transparent and only becomes visible in the load callback in
	/// SetItemImageOrCurrencyRawImage. This stops an old or empty texture from flashing while the
	/// new one loads.
	/// </summary>
	void Awake()
	{
		RegisterBtnsEvent();
		Utility.SetAlpha(itemRawImage.transform, 0);
	}

	void RegisterBtnsEvent()
	{
		// The slot and the background mask both route clicks to OnClick. OnClick only acts when
		// the slot itself is the target.
		EventListenerScroll.Get(gameObject).onClick = OnClick;
		EventListenerScroll.Get(BackgroundMaskObj).onClick = OnClick;
		EventListenerScroll.Get(gameObject).onPress = OnPress;
	}
		
	void Update()
	{
		CheckMouseClick();
		CheckLongPressShowItemDetail();
	}

	/// <summary>
	/// Any left mouse-down anywhere closes an open detail panel and its mask. The click that opened
	/// the panel is a press-and-hold, so the panel stays up until the next click.
	/// </summary>
	void CheckMouseClick()
	{
		if (Input.GetMouseButtonDown(0))
		{
			if (BackgroundMaskObj.activeSelf)
			{
				detailDescriptionObj.SetActive(false);
				BackgroundMaskObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Each overload fixes a display situation and forwards to the full SetInfo. This one uses Use,
	/// which shows the count plus the item's exp. The next one uses Cost, which shows count/cost.
	/// The others use Cost with a chosen slot type, Normal, or Equip with a star value.
	/// </summary>
	public Item_OneSlot2 SetInfo(string _id, int _count, UnityAction _itemClickedAction = null)
	{
		return SetInfo(_id, _count, ENUM.ItemOneSlotType.Item, ENUM.ItemDisplaySituation.Use, 0, 0, _itemClickedAction);
	}

	public Item_OneSlot2 SetInfo(string _id, int _count, int _cost, UnityAction _itemClickedAction = null)
	{
		return SetInfo(_id, _count, ENUM.ItemOneSlotType.Item, ENUM.ItemDisplaySituation.Cost, _cost, 0, _itemClickedAction);
	}

	public Item_OneSlot2 SetInfo(string _id, ENUM.ItemOneSlotType _itemOneSlotType, int _count, int _cost, UnityAction _itemClickedAction = null)
	{
		return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Cost, _cost, 0, _itemClickedAction);
	}

	public Item_OneSlot2 SetInfo(string _id, int _count, ENUM.ItemOneSlotType _itemOneSlotType, UnityAction _itemClickedAction = null)
	{
		return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Normal, 0, 0, _itemClickedAction);
	}

	public Item_OneSlot2 SetInfo(string _id, int _count, int _star,ENUM.ItemOneSlotType _itemOneSlotType, UnityAction _itemClickedAction = null)
	{
		return SetInfo(_id, _count, _itemOneSlotType, ENUM.ItemDisplaySituation.Equip, 0,_star, _itemClickedAction);
	}

	/// <summary>
	/// Stores every argument before RefreshUI runs, because each refresh step reads these fields
	/// rather than taking parameters.
	/// </summary>
	public Item_OneSlot2 SetInfo(string _id, int _count, ENUM.ItemOneSlotType _itemOneSlotType, ENUM.ItemDisplaySituation _itemDisplaySituation, int _cost,int _star, UnityAction _itemClickedAction)
	{
		id = _id;
		count = _count;
		itemOneSlotType = _itemOneSlotType;
		itemDisplaySituation = _itemDisplaySituation;
		cost = _cost;
		star = _star;
		itemClickedAction = _itemClickedAction;
		gameObject.name = id;

		// Master data is looked up only for items. The refresh steps read itemData.type only on
		// branches where the slot type is Item.
		if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
		{
			itemData = GameAPI.Instance.GetMaster_Data().item_data.GetData(id);
		}

		RefreshUI();
		return this;
	}

	public Item_OneSlot2 UsePreload()
	{
		forceloadAssetbundle = false;
		return this;
	}

	public Item_OneSlot2 EnableLongPressShowItemDetail()
	{
		enableCheckLongPressShowItemDetail = true;
		return this;
	}

	public Item_OneSlot2 HideCountText()
	{
		hideCountText = true;
		countText.gameObject.SetActive(!hideCountText);
		return this;
	}

	/// <summary>
	/// The star and plus-value widgets are hidden first, so that only SetStar can turn them back
	/// on. SetDescriptionObj runs before SetBackGroundMask, because it deactivates the mask before
	/// the mask is moved back to the origin and rescaled.
	/// </summary>
	public void RefreshUI()
	{
		if (plusValue_Text != null)
		{
			plusValue_Text.gameObject.SetActive(false);
		}
		if (starControl != null)
		{
			starControl.gameObject.SetActive(false); 
		}
		CheckObjOpenStatus();
		CheckObjPosition();
		CheckObjSize();
		SetFrameImage();
		SetItemImageOrCurrencyRawImage();
		SetCountAndCostAndExpText();
		SetDescriptionObj();
		SetFragmentImage();

		if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
		{
			// SetStar runs for items with a nonzero star, and for type 6 items even at star 0.
			if (star != 0 || itemData.type == 6) {
				SetStar();
			} 

		}

		SetBackGroundMask();
		SetName();
	}

	void SetName()
	{
		if (nameText == null)
		{
			return;
		}

		nameText.gameObject.SetActive(true);

		if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
		{
			nameText.text = Localization.GetString(itemData.name);
			nameText.color = itemNameQualityColorMapDic[itemData.quality];
		}
		else if (itemOneSlotType == ENUM.ItemOneSlotType.Currency)
		{
			nameText.text = DataManager.Instance.GetCurrencyName(Utility.LoadInt(id));
			nameText.color = Color.white;
		}
	}

	void SetBackGroundMask()
	{
		BackgroundMaskObj.transform.position = Vector3.zero;

		// Cancels a shrunken parent so the mask keeps its full size. For example, a parent x scale
		// of 0.5 gives a mask scale of 2, and 0.5 × 2 = 1. Parents at scale 1 or larger are left
		// alone.
		if (BackgroundMaskObj.transform.parent.localScale.x < 1f)
		{
			float scale = 1 / BackgroundMaskObj.transform.parent.localScale.x;
			BackgroundMaskObj.transform.localScale = new Vector3(scale, scale, 1f);
		}
	}

	/// <summary>
	/// Sets the plain color as well as both gradient components when they are present. Whichever
	/// gradient is enabled then shows topColor to bottomColor, and a slot with no gradient just
	/// uses topColor.
	/// </summary>
	void SetCountText(Color topColor, Color bottomColor, object text)
	{
		countText.color = topColor;
		if (countText.GetComponent<UnityEngine.UI.Extensions.Gradient>() != null)
		{
			countText.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = topColor;
			countText.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = bottomColor;
		}
		if (countText.GetComponent<TextGradient>() != null)
		{
			countText.GetComponent<TextGradient>().topColor = topColor;
			countText.GetComponent<TextGradient>().bottomColor = bottomColor;
		}
		countText.text = Utility.LoadString(text);
	}

	/// <summary>
	/// Each display situation writes the count differently. Normal mode uses gradient colors by
	/// slot type. Cost mode and Use mode build rich-text color tags. Equip mode hides a zero count.
	/// </summary>
	public void SetCountAndCostAndExpText()
	{
		string warningColorString = "<color=#FF3000FF>";
		string normalColorString = "<color=white>";
		string endColorString = "</color>";
		Color warningColor = Utility.HexToColor("FF3000FF");
		Color exclusiveColor = Utility.HexToColor("FFED73FF");

		if (itemDisplaySituation == ENUM.ItemDisplaySituation.Normal)
		{
			if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
			{
				if (itemData.type == 3)
				{
					SetCountText(exclusiveColor, exclusiveColor, count);
				}
				else
				{
					if (count == 0)
					{
						SetCountText(warningColor, warningColor, count);
					}
					else
					{
						SetCountText(Color.white, Color.white, count);
					}
				}
			}
			else if (itemOneSlotType == ENUM.ItemOneSlotType.Currency)
			{
				ENUM.Currency currencyId = (ENUM.Currency)Utility.LoadInt(id);
				SetCountText(Color.white, currencyGradientColorMapDic[currencyId], count);
			}
			else if (itemOneSlotType == ENUM.ItemOneSlotType.Exp)
			{
				SetCountText(Color.white, currencyGradientColorMapDic[ENUM.Currency.exp_point], count);
			}
		}
		else if (itemDisplaySituation == ENUM.ItemDisplaySituation.Cost)
		{
			string countColorString;
			string slashColorString;
			string costColorString;
			// For example, with count 5 and cost 5, the whole "5/5" uses the #3FFF87FF tag. With
			// count 3 and cost 5, the 3 uses the warning color, and the slash and the 5 are white.
			if (count >= cost)
			{
				countColorString = slashColorString = costColorString = "<color=#3FFF87FF>";
			}
			else
			{
				countColorString = warningColorString;
				slashColorString = costColorString = normalColorString;
			}
			countText.text = countColorString + count + endColorString + slashColorString + "/" + endColorString + costColorString + cost + endColorString;
		}
		else if (itemDisplaySituation == ENUM.ItemDisplaySituation.Use)
		{
			// A count of zero or less is shown in the warning color. expText is only active in
			// this situation, as set by CheckObjOpenStatus.
			string countColorString = count <= 0 ? warningColorString : normalColorString;
			countText.text = countColorString + count + endColorString;
			expText.text = "Exp+" + itemData.exp;
		}
		else if (itemDisplaySituation == ENUM.ItemDisplaySituation.Equip) {
			if (count == 0){
			
				countText.text =string.Empty;

			} else {
			
				countText.text = count.ToString ();
			}
		}
	}

	void SetItemImageOrCurrencyRawImage()
	{
		if (itemOneSlotType == ENUM.ItemOneSlotType.Currency)
		{
			ENUM.Currency currencyId = (ENUM.Currency)Utility.LoadInt(id);
			currencyImage.sprite = SpriteManager.Instance.LoadSprite(CONST.currencySpriteMapDic[currencyId]);
		}
		else if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
		{
			// For types 3 and 4, the character id is taken by removing "icon_frag_" from the icon
			// resource name. That id then picks both the rarity sprite and a character head
			// texture, instead of a UI icon.
			if (itemData.type == 3 || itemData.type == 4)
			{
				string characterId = itemData.icon_resource.Replace("icon_frag_", string.Empty);
				rarityImage.sprite = SpriteManager.Instance.GetRarityImage(characterId);
				AssetBundleManager.Instance.LoadCharacterHead(characterId, itemRawImage, !forceloadAssetbundle, new UnityAction(delegate()
					{
						// The load can finish after this slot has been destroyed. Unity's
						// overloaded null check on this guards against touching a destroyed
						// object.
						if (this != null && gameObject != null)
						{
							Utility.SetAlpha(itemRawImage.transform, 1);
						}
					}));
			}
			else
			{
				AssetBundleManager.Instance.LoadUI(itemData.icon_resource, itemRawImage, !forceloadAssetbundle, new UnityAction(delegate()	
					{
						if (this != null && gameObject != null)
						{
							Utility.SetAlpha(itemRawImage.transform, 1);
						}
					}));
			}
		}	
		else if (itemOneSlotType == ENUM.ItemOneSlotType.Exp)
		{
			currencyImage.sprite = SpriteManager.Instance.LoadSprite(CONST.currencySpriteMapDic[ENUM.Currency.exp_point]);
		}
	}

	void SetFrameImage()
	{
		
		// Non-item slots keep frame 1. Type 3 is also forced to frame 1. Type 6 maps its star to a
		// rarity and then to a frame through quality_disp_data. All other items use their quality
		// number.
		int frameSpriteIndex = 1;
		if (itemOneSlotType == ENUM.ItemOneSlotType.Item)
		{
			if (itemData.type == 3)
			{
				frameSpriteIndex = 1;
			}else if (itemData.type == 6) {

				frameSpriteIndex = GetQualityFrameSpriteIndex (GetchangeRarity(star));

			}
			else
			{
				frameSpriteIndex = itemData.quality;
			}
		}
		frameImage.sprite = SpriteManager.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + frameSpriteIndex);
	}

	private int GetQualityFrameSpriteIndex(int qualityLevel)
	{
		return GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(qualityLevel.ToString()).equip_frame;
	}

	/// <summary>
	/// Turns a star level into a rarity by rounding up groups of five and adding one. For example,
	/// 0 gives 1, 5 gives 2, and 7 gives ceil(1.4) + 1 = 3.
	/// </summary>
	private int GetchangeRarity(int lv){
	
		return Mathf.CeilToInt(lv/5f) +1;
	}


	void CheckObjOpenStatus()
	{
		// countText is turned on first so the gradient components can be set, and then it is
		// finally shown or hidden by hideCountText. Gradients are enabled only for currency slots.
		// For Exp slots they are disabled, so the count shows in its plain top color, which is
		// white.
		countText.gameObject.SetActive(true);
		frameImage.gameObject.SetActive(true);
		if (countText.GetComponent<UnityEngine.UI.Extensions.Gradient>() != null)
		{
			countText.GetComponent<UnityEngine.UI.Extensions.Gradient>().enabled = itemOneSlotType == ENUM.ItemOneSlotType.Currency;
		}
		if (countText.GetComponent<TextGradient>() != null)
		{
			countText.GetComponent<TextGradient>().enabled = itemOneSlotType == ENUM.ItemOneSlotType.Currency;;
		}
		itemRawImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item);
		currencyImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Exp || itemOneSlotType == ENUM.ItemOneSlotType.Currency);
		// The && stops itemData.type from being read unless the slot is an Item.
		fragmentImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item && (itemData.type == 3 || itemData.type == 4 || itemData.type == 6));
		rarityImage.gameObject.SetActive(itemOneSlotType == ENUM.ItemOneSlotType.Item && (itemData.type == 3 || itemData.type == 4));
		expText.gameObject.SetActive(itemDisplaySituation == ENUM.ItemDisplaySituation.Use);
		countText.gameObject.SetActive(!hideCountText);
	}

	void SetFragmentImage()
	{
		if (itemOneSlotType != ENUM.ItemOneSlotType.Item)
		{
			return;
		}

		switch (itemData.type)
		{
		case 3:
			fragmentImage.sprite = SpriteManager.Instance.LoadSprite(CONST.FRAGMENT);
			break;
		case 4:
			fragmentImage.sprite = SpriteManager.Instance.LoadSprite(CONST.SOULFRAGMENT);
			break;

		case 6: 
		
			fragmentImage.sprite = SpriteManager.Instance.LoadSprite(CONST.SOULWEAPON);
			break;

		}
	}

	void SetStar()
	{
		if (starControl != null) {
			// The star row is shown only for type 4, and the plus text only for type 6. Within
			// type 6, a zero star hides the plus text again.
			starControl.SetActive (itemData.type == 4);
		}

		if (plusValue_Text != null) {
			plusValue_Text.gameObject.SetActive (itemData.type == 6);
		}
			

		switch (itemData.type) {

		case 4:
			if (starControl != null) {
				starControl.GetComponent<StarControl> ().SetAmount (star);
			}
			
			break;

		case 6:
	
			if (plusValue_Text == null) {
				break;
			}
			plusValue_Text.gameObject.SetActive (star != 0);

			// Both gradient colors come from the rarity for this star level. For example, star 7
			// uses CharacterQuality 3.
			plusValue_Text.gameObject.GetComponent<TextGradient> ().topColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity(star)][0];
			plusValue_Text.gameObject.GetComponent<TextGradient> ().bottomColor = CONST.equipQualityColor[(ENUM.CharacterQuality)GetchangeRarity(star)][1];

			plusValue_Text.text = "+" + star;
			break;

		}

	}

	void CheckObjPosition()
	{
		// The count is centered only for the cost display, which shows count/cost. All other modes
		// right-align it.
		countText.GetComponent<Text>().alignment = itemDisplaySituation == ENUM.ItemDisplaySituation.Cost ? TextAnchor.MiddleCenter : TextAnchor.MiddleRight;
	}

	void CheckObjSize()
	{
		countText.fontSize = itemDisplaySituation == ENUM.ItemDisplaySituation.Use ? COUNT_TEXT_FONT_SIZE_SMALL : COUNT_TEXT_FONT_SIZE_BIG;
	}

	void OnClick(GameObject go)
	{
		if (go == gameObject)
		{
			// Clicks are ignored while the detail mask is open, so closing the panel does not also
			// fire the item action.
			if (itemClickedAction != null && !BackgroundMaskObj.activeSelf)
			{
				itemClickedAction();
			}
		}
	}

	/// <summary>
	/// A press starts the timer, and a release before SHOW_ITEM_DETAIL_TIME cancels it.
	/// </summary>
	void OnPress(GameObject go, bool state)
	{
		if (!enableCheckLongPressShowItemDetail)
		{
			return;
		}

		if (state)
		{
			lastTimePressDown = DateTime.Now;
			needCheck = true;
		}
		else
		{
			needCheck = false;
		}
	}

	void CheckLongPressShowItemDetail()
	{
		if (!enableCheckLongPressShowItemDetail)
		{
			return;
		}
		if (!needCheck)
		{
			return;
		}			
		// Once 0.5 s has passed, the panel opens, and needCheck is cleared so it opens only once
		// per press. The world position is reset to the origin and then the local z is zeroed,
		// which keeps the mask flat in its parent's plane.
		if (DateTime.Now.Subtract(lastTimePressDown).TotalSeconds >= SHOW_ITEM_DETAIL_TIME)
		{
			detailDescriptionObj.SetActive(true);
			BackgroundMaskObj.SetActive(true);
			BackgroundMaskObj.transform.position = new Vector2(0f, 0f);
			BackgroundMaskObj.transform.localPosition = new Vector3(BackgroundMaskObj.transform.localPosition.x, BackgroundMaskObj.transform.localPosition.y, 0);
			needCheck = false;
		}
	}

	/// <summary>
	/// The panel and mask are always closed on refresh. Only items fill in the panel texts. The
	/// count line shows the player's owned amount from DataManager, not this slot's count.
	/// </summary>
	void SetDescriptionObj()
	{
		detailDescriptionObj.SetActive(false);
		BackgroundMaskObj.SetActive(false);
		if (itemOneSlotType != ENUM.ItemOneSlotType.Item)
		{
			return;
		}
		SetDescriptionObjItemTypeText();
		Utility.GetComponent<Text>(detailDescriptionObj, "Count_Text").text = string.Format(Localization.GetString("016000017"), DataManager.Instance.GetPlayerItem(id));
		Utility.GetComponent<Text>(detailDescriptionObj, "Name_Text").text = Localization.GetString(itemData.name.ToString());
		Utility.GetComponent<Text>(detailDescriptionObj, "ContentTextScrollView/Text").text = Localization.GetString(itemData.description_2) + "\n\n" + Localization.GetString(itemData.description_1);
	}

	void SetDescriptionObjItemTypeText()
	{
		switch (itemOneSlotType)
		{
		case ENUM.ItemOneSlotType.Item:
			// Only types 1, 2 and 3 set the type label. Other item types leave whatever text was
			// there before.
			switch (itemData.type)
			{
			case 1:
				Utility.GetComponent<Text>(detailDescriptionObj, "Type_Text").text = Localization.GetString("020000002");
				break;
			case 3:
				Utility.GetComponent<Text>(detailDescriptionObj, "Type_Text").text = Localization.GetString("020000004");
				break;
			case 2:
				Utility.GetComponent<Text>(detailDescriptionObj, "Type_Text").text = Localization.GetString("020000003");
				break;
			}
			break;
		case ENUM.ItemOneSlotType.Currency:
			Utility.GetComponent<Text>(detailDescriptionObj, "Type_Text").text = Localization.GetString("016000018");
			break;
		case ENUM.ItemOneSlotType.Exp:
			Utility.GetComponent<Text>(detailDescriptionObj, "Type_Text").text = Localization.GetString("016000018");
			break;
		}
	}

	/// <summary>
	/// Adds _count to the current count, or replaces it when forceOverrideCount is true, and then
	/// redraws. With keepCount, the stored count is restored after drawing. For example, count 3
	/// plus 2 displays 5 but keeps 3.
	/// </summary>
	public void UpdateCountText(int _count, bool forceOverrideCount = false, bool keepCount = false)
	{
		int tempCount = count;
		count = forceOverrideCount ? _count : count + _count;
		SetCountAndCostAndExpText();
		if (keepCount)
		{
			count = tempCount;
		}
	}

	/// <summary>
	/// Clears the visuals that SetInfo fills in, and hides the icon again until the next load
	/// completes. The stored id, count and itemData are left unchanged.
	/// </summary>
	public void Reset()
	{
		Utility.SetAlpha(itemRawImage.transform, 0f);
		itemRawImage.texture = null;
		frameImage.sprite = null;
		currencyImage.sprite = null;
		rarityImage.sprite = null;
		forceloadAssetbundle = true;
	}

	public void SetBlackMaskAlpha(float alpha)
	{
		Utility.SetAlpha(BackgroundMaskObj.transform, alpha);
	}
}
