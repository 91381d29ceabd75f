/*
 * Shows one stage entry of a stage map and opens that stage on click. SetStageInfo stores the key,
 * renames the GameObject to it and calls RefreshUI. RefreshUI first reads the player's progress
 * for the stage's area and the master record for the stage, then lets each setter choose its
 * images from them. Master field boss_fram selects the layout (1 boss, 2 character, 3 special),
 * and STAGE_ICON_TYPE uses the same numbers with 0 for none. A stage absent from the player's area
 * record is greyed out and shows no hint, stars or SSS mark.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Stage_OneSlot : MonoBehaviour, IReset 
{
	public GameObject hintImageObj;
	public GameObject sssTextImageObj;
	public GameObject bossTextImageObj;

	public Image charFrameImage;
	public RawImage charRawImage;
	public Image stageBodyImage;
	public Image stageBottomImage;
	/// <summary>
	/// Must hold at least MAX_STAGE_STAR_COUNT images, since SetStars indexes 0 to 2.
	/// </summary>
	public Image[] starImageArray;

	private const int MAX_STAGE_STAR_COUNT = 3;

	/// <summary>
	/// Cast straight from boss_fram, so its numbers must stay in step with the master data.
	/// </summary>
	private enum STAGE_ICON_TYPE 
	{ 
		NONE = 0,
		BOSS = 1,
		CHARACTER = 2,
		SPECIAL = 3,
	} 

	private string stageKey;
	private APIClass.Player_Stage.Stage_Data playerStageData;
	private APIClass.Master_Data.Stage_Data stageData;

	#region Public Function
	void Awake () {
		RegisterBtnsEvent();
	}

	/// <summary>
	/// SetHintObj starts an endless tween on the hint transform, so it is killed here; otherwise a
	/// reused slot keeps the old motion running. Passing false stops it without jumping to its end.
	/// </summary>
	public void Reset() 
	{
		charFrameImage.sprite = null;
		charRawImage.texture = null;
		stageBodyImage.sprite = null;
		foreach (Image image in starImageArray) {
			image.sprite = null;
		}
		//DOTween close
		DOTween.Kill(hintImageObj.transform, false);
	}
	
	/// <summary>
	/// The slot and its child "Buttom_Image" send clicks to the same handler; that child must
	/// exist, or Find returns null.
	/// </summary>
	private void RegisterBtnsEvent() 
	{
		EventListener.Get (this.gameObject).onClick = OnClickFunction;
		EventListener.Get(this.gameObject.transform.Find("Buttom_Image").gameObject).onClick = OnClickFunction;
	}
	
	/// <summary>
	/// The text returned by OpenStageConfirm picks the branch: when Utility.StringCheck rejects it,
	/// the confirm popup opens with the stage key, otherwise the text is shown as a toast.
	/// </summary>
	public void OnClickFunction(GameObject obj) {
		string notOpenTip = GameManager.Instance.OpenStageConfirm(stageKey);
		if (!Utility.StringCheck(notOpenTip)) 
		{
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EnterStageConfirm, new object[] { stageKey });
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EnterStageConfirm);
		}
		else 
		{
			// 還未達開啟條件
			PanelManager.Instance.ShowToastMessage(notOpenTip, 1f);
		}
	}

	public void SetStageInfo(string _stageKey) {
		stageKey = _stageKey;
		this.name = stageKey;
		RefreshUI();
	}
	
	/// <summary>
	/// CalculateData must run first, because every setter reads playerStageData and stageData.
	/// </summary>
	private void RefreshUI() 
	{
		CalculateData();
		SetBossTextImageObj();
		SetCharFrameImage();
		SetCharRawImage();
		SetStageBodyImage();
		SetStars();
		SetSSSTextImageObj();
		SetObjColor();
		SetHintObj();
	}

	/// <summary>
	/// The bob starts from a type-specific height, e.g. a boss stage sits at 207, moves to 227 over
	/// 0.5 and back, and loops without end. A value outside STAGE_ICON_TYPE matches no case and
	/// keeps the previous position.
	/// </summary>
	private void SetHintObj() 
	{
		if (this.playerStageData.stage.ContainsKey(stageKey)) 
		{
			APIClass.PlayerObj.Single_Stage_Data singleStageData = this.playerStageData.stage.GetData(stageKey);
			if (singleStageData.is_finished) 
			{
				this.hintImageObj.SetActive(false);
			}
			else 
			{
				this.hintImageObj.SetActive(true);

				STAGE_ICON_TYPE stageIconType = (STAGE_ICON_TYPE)(int)stageData.boss_fram;
				switch (stageIconType) 
				{
				case STAGE_ICON_TYPE.BOSS:
					this.hintImageObj.transform.localPosition = new Vector3(0, 207, 0);
					break;
				case STAGE_ICON_TYPE.CHARACTER:
					this.hintImageObj.transform.localPosition = new Vector3(0, 205, 0);
					break;
				case STAGE_ICON_TYPE.SPECIAL:
					this.hintImageObj.transform.localPosition = new Vector3(0, 150, 0);
					break;
				case STAGE_ICON_TYPE.NONE:
					this.hintImageObj.transform.localPosition = new Vector3(0, 120, 0);
					break;
				}

				this.hintImageObj.transform.DOLocalMoveY(hintImageObj.transform.localPosition.y + 20, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

			}

		}
		else 
		{
			this.hintImageObj.SetActive(false);
		}
	}

	private void SetObjColor() 
	{
		if (this.playerStageData.stage.ContainsKey(stageKey)) 
		{
			Utility.SetColor(this.gameObject.transform, Color.white);
		}
		else 
		{
			Utility.SetColor(this.gameObject.transform, Color.gray);
		}
	}

	/// <summary>
	/// The SSS mark needs both a player record and sss_reward. Special and plain stages share
	/// position 34 at scale 1.3, while boss and character stages keep scale 1.
	/// </summary>
	private void SetSSSTextImageObj() 
	{
		if (this.playerStageData.stage.ContainsKey(stageKey)) 
		{
			APIClass.PlayerObj.Single_Stage_Data singleStageData = this.playerStageData.stage.GetData(stageKey);
			if (singleStageData.sss_reward) 
			{
				this.sssTextImageObj.SetActive(true);

				STAGE_ICON_TYPE stageIconType = (STAGE_ICON_TYPE)(int)stageData.boss_fram;
				switch (stageIconType) 
				{
				case STAGE_ICON_TYPE.BOSS:
					this.sssTextImageObj.transform.localPosition = new Vector3(0, 166, 0);
					this.sssTextImageObj.transform.localScale = Vector3.one;
					break;
				case STAGE_ICON_TYPE.CHARACTER:
					this.sssTextImageObj.transform.localPosition = new Vector3(0, 154, 0);
					this.sssTextImageObj.transform.localScale = Vector3.one;
					break;
				case STAGE_ICON_TYPE.SPECIAL:
					this.sssTextImageObj.transform.localPosition = new Vector3(0, 34, 0);
					this.sssTextImageObj.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
					break;
				case STAGE_ICON_TYPE.NONE:
					this.sssTextImageObj.transform.localPosition = new Vector3(0, 34, 0);
					this.sssTextImageObj.transform.localScale = new Vector3(1.3f, 1.3f, 1f);
					break;
				}
			}
			else 
			{
				this.sssTextImageObj.SetActive(false);
			}
		}
		else 
		{
			this.sssTextImageObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Boss and character stages both load a head picture named by boss_tag_img; SetStageBodyImage
	/// reads the same field as a sprite name for special stages.
	/// </summary>
	private void SetCharRawImage() 
	{
		if (this.stageData.boss_fram == 2 || this.stageData.boss_fram == 1) 
		{
			this.charRawImage.gameObject.SetActive(true);
			AssetBundleManager.Instance.LoadCharacterHead(this.stageData.boss_tag_img, this.charRawImage, false, null);
		}
		else 
		{
			this.charRawImage.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Type 2 uses "frame_chr1" and type 1 uses "frame_chr6"; any other type hides the frame.
	/// </summary>
	private void SetCharFrameImage() 
	{
		if (this.stageData.boss_fram == 2) 
		{
			this.charFrameImage.gameObject.SetActive(true);
			this.charFrameImage.sprite = SpriteManager.Instance.LoadSprite ("frame_chr1");
		}
		else if (this.stageData.boss_fram == 1) 
		{
			this.charFrameImage.gameObject.SetActive(true);
			this.charFrameImage.sprite = SpriteManager.Instance.LoadSprite ("frame_chr6");
		}
		else 
		{
			this.charFrameImage.gameObject.SetActive(false);
		}
	}
	
	private void SetStageBodyImage() 
	{
		if (this.stageData.boss_fram == 3) 
		{
			this.stageBodyImage.gameObject.SetActive(true);
			this.stageBodyImage.sprite = SpriteManager.Instance.LoadSprite(this.stageData.boss_tag_img);
		}
		else 
		{
			this.stageBodyImage.gameObject.SetActive(false);
		}
	}
	
	private void SetBossTextImageObj() 
	{
		bossTextImageObj.SetActive(this.stageData.boss_fram == 1);
	}
	
	/// <summary>
	/// With a star count of 2, stars 0 and 1 get the light sprite and star 2 the dark one; a count
	/// above 3 lights all three.
	/// </summary>
	private void SetStars() 
	{
		if (this.playerStageData.stage.ContainsKey(stageKey)) 
		{
			int starCount = DataManager.Instance.GetStageStarCount(stageKey);
			for (int i = 0; i < MAX_STAGE_STAR_COUNT; i = i + 1) 
			{
				this.starImageArray[i].gameObject.SetActive(true);
				if (i < starCount) 
				{
					this.starImageArray[i].sprite = SpriteManager.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME);
				}
				else 
				{
					this.starImageArray[i].sprite = SpriteManager.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
				}
			}
		}
		else 
		{
			for (int i = 0; i < MAX_STAGE_STAR_COUNT; i = i + 1) 
			{
				this.starImageArray[i].gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Player progress is keyed by the stage's area type written as a number, so an area whose
	/// value is 2 is read under "2"; the master record is keyed by stageKey itself.
	/// </summary>
	private void CalculateData() 
	{
		playerStageData = GameAPI.Instance.GetPlayer_Stage().stage_data.GetData(((int)DataManager.Instance.GetStageAreaType(stageKey)).ToString());
		stageData = GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageKey);
	}
	#endregion
}
