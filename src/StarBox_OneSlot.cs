/*
 * Shows one star treasure box and opens its confirm popup on click. SetInfo stores the area, key
 * and base sprite name, then picks the box sprite from the box's open state and shows its star
 * cost from master data.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class StarBox_OneSlot : MonoBehaviourExtend, IReset
{
	public Image boxImage;

	public Image redPointImage;
	public Text conditionsStarText;

	private ENUM.BoxOpenType boxOpenType;
	private ENUM.AreaType areaType;
	private string starBoxKey;
	private string boxBaseSpriteName;

	public void Reset()
	{
		boxImage.sprite = null;
	}

	void Awake () 
	{
		EventListener.Get (this.gameObject).onClick = (GameObject go) => 
		{
			// The popup receives the current sprite's name, so SetInfo must have set
			// boxImage.sprite before the first click.
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.TreasureBoxConfirm, new object[] { starBoxKey, areaType, boxImage.sprite.name, null, gameObject.GetComponent<StarBox_OneSlot>() });
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
		};
	}

	public void SetInfo(ENUM.AreaType _areaType, string _starBoxKey, string _boxBaseSpriteName) 
	{
		this.areaType = _areaType;
		starBoxKey = _starBoxKey;
		this.name = _starBoxKey;
		this.boxBaseSpriteName = _boxBaseSpriteName;
		RefreshStarBoxUI();
	}

	public void RefreshStarBoxUI() 
	{
		SetStarBoxSprite();
		SetConditionStarLabel();
	}

	private void SetConditionStarLabel() 
	{
		APIClass.Master_Data masterData = GameAPI.Instance.GetMaster_Data();
		int star = masterData.star_box_data.GetData(this.starBoxKey).star_cost;
		this.conditionsStarText.text = star.ToString();
	}

	private void SetStarBoxSprite()
	{
		// The red point shows only for CanOpen. With base name "box1", an opened box shows
		// "box1over" and every other state shows "box1off".
		boxOpenType = DataManager.Instance.GetBoxOpenType(this.starBoxKey);
		redPointImage.gameObject.SetActive (boxOpenType == ENUM.BoxOpenType.CanOpen);
		boxImage.sprite = boxOpenType == ENUM.BoxOpenType.Opened ? 
			SpriteManager.Instance.LoadSprite(boxBaseSpriteName + "over") :
			SpriteManager.Instance.LoadSprite(boxBaseSpriteName + "off");
	}
}
