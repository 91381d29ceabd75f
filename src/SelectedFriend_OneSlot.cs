/*
 * Shows one support friend as a card on the stage-entry screen and starts the stage with that
 * friend when it is tapped. SetInfo stores the friend key and stage id, then RefreshUI fills every
 * widget from the support entry that supportData looks up in GameAPI by that key. A tap calls
 * Player_Enter_Stage with the player's current party. OnPlayer_Enter_Stage then either records the
 * stage and loads the Gameplay scene or shows the error. A support already used today shows the
 * out-of-times marker and gets no click handler, and Reset clears the loaded textures and sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class SelectedFriend_OneSlot : MonoBehaviour, ElneRo.IReset {
	public Text nameText;
	public Image friendStatusImage;
	public Text lvText;
	public Image rarityImage;
	public GameObject charStarObj;
	private const string CHAR_STAR_OBJ_TAG = "CHAR_STAR_OBJ_TAG";
	private List<GameObject> m_CharStarObjList = new List<GameObject>();
	public GameObject charBgImageObj;
	public RawImage charRawImage;
	public RawImage charNameRawImage;
	public Text charNameText;
	public Text powerText;
	public GameObject outOfTimesObj;
	private string friendKey;
	private string stageId;
	private Vector2 defaultPosi = new Vector2(-60f, -105f);
	
	private APIClass.Player_Stage_Support.Support_Data supportData
	{
		// The entry is looked up again on every access rather than cached, so it follows GameAPI's
		// current support list and needs friendKey to be set by SetInfo first.
		get {
			return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Support().support_data.GetData(friendKey);
		}
	}
	
	public void OnClickFunction(GameObject obj)
	{
		// The handler is registered on this card's own GameObject, so only a click on the card
		// itself starts stage entry.
		if (obj == gameObject)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Enter_Stage(stageId, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party, friendKey, OnPlayer_Enter_Stage, true, null);
		}
	}
	
	public void SetInfo(string _friendKey, string _stageId)
	{
		friendKey = _friendKey;
		stageId = _stageId;
		RefreshUI();
	}
	
	public void Reset()
	{
		charRawImage.texture = null;
		charNameRawImage.texture = null;
		friendStatusImage.sprite = null;
		rarityImage.sprite = null;
	}
	
	private void RefreshUI()
	{
		nameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(supportData.nickname);
		friendStatusImage.sprite = supportData.is_friend ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("story_icon_friends") : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("story_icon_notfriends");
		friendStatusImage.SetNativeSize();
		lvText.text = "Lv." + supportData.lv;
		rarityImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(supportData.leader_unit);
		
		// Stars already in m_CharStarObjList are reused and any extra ones hidden, so calling
		// RefreshUI again on one card shows only the current star level.
		int starLv = supportData.unit_star_lv;
		for (int i = 0; i < m_CharStarObjList.Count; i++)
		{
			m_CharStarObjList[i].SetActive(i < starLv);
		}
		// Only the missing stars are requested from the pool: with 3 stars already listed and
		// starLv 5, indices 3 and 4 are spawned and shown.
		for (int i = m_CharStarObjList.Count; i < starLv; i++)
		{
			GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHAR_STAR_OBJ_TAG, charStarObj, m_CharStarObjList);
			obj.SetActive(true);
		}
		
		//背景顏色等級
		charBgImageObj.GetComponent<TextGradient>().topColor = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(supportData.unit_quality_lv.ToString()).equip_frame][0];
		
		// The top and bottom gradient colours are entries 0 and 1 of the same quality gradient. It
		// is chosen by the equip_frame of the quality display row for the unit's quality level,
		// and the name text colour below uses that same key.
		charBgImageObj.GetComponent<TextGradient>().bottomColor = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(supportData.unit_quality_lv.ToString()).equip_frame][1];
		
		//角色圖
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(supportData.leader_unit, charRawImage, true, null);
		// The portrait is put back to defaultPosi on every refresh, before SetCharTexture is
		// applied, so a reused card does not keep the offset of a previous friend.
		charRawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
		MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, supportData.leader_unit, charRawImage);
		
		//立繪名字
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(supportData.leader_unit, charNameRawImage, true, () => {
			// Sizing waits for the load callback because SetNativeSize takes its size from the
			// texture that has just been assigned.
			charNameRawImage.SetNativeSize();
		});
		charNameText.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(supportData.leader_unit).name.ToString());
		charNameText.color = CONST.characterQualityDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(supportData.unit_quality_lv.ToString()).equip_frame];
		
		//疲勞條
		powerText.text = supportData.unit_power.ToString();
		
		outOfTimesObj.SetActive(supportData.is_today_used);
		
		//按鈕事件
		if (supportData.is_today_used)
		{
			// Removing the handler makes a support already used today unselectable while the card
			// still shows its data.
			EventListenerScroll.Get(gameObject).onClick = null;
		}
		else
		{
			// The handler is set again here because a pooled card may have had it cleared for an
			// earlier, already-used friend.
			EventListenerScroll.Get(gameObject).onClick = OnClickFunction;
		}
	}
	
	private void OnPlayer_Enter_Stage(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			// The stage and its Main stage type are recorded before the Gameplay scene is loaded.
			MonoBehaviourSingleton<DataManager>.Instance.SetStageID(stageId);
			MonoBehaviourSingleton<DataManager>.Instance.SetLastEnteredStageInfo(stageId, ENUM.StageType.Main);
			MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(null, ENUM.GamePanelType.Stage);
			MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Gameplay");
		}
		else
		{
			// The error body is the localization entry keyed by the numeric error code.
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), ElneRo.MessageType.Confirm);
		}
	}
}
