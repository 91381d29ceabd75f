/*
 * Drives one character slot on the party and unit-selection screens. SetUnitInfo fills the slot
 * from player and master data, choosing either a collected layout (level, stars, power, party
 * stamp) or an uncollected one (fragment bar and lock). Portrait and name textures load only when
 * the slot's renderer becomes visible, and are released once it has stayed invisible for three
 * seconds. Clicks on the detail button, the use button and the lock all go through OnClicked,
 * which opens detail or info panels, writes the unit into the current party, or asks the server to
 * merge fragments and then plays an unlock sequence. SetFromPanel should run first, so that clicks
 * know the source panel and the party slot.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using ENUM;
using APIClass;

public class PartyFrame : MonoBehaviourExtend, IReset {
	public RawImage character_Texture;
	public GameObject uncollected_Obj;
	public GameObject character_Obj;
	public GameObject noCharacter_Obj;
	public GameObject use_Obj;
	public GameObject unused_Obj;
	public Image grade_Image;
	public Image fragBar_Image;
	public Image crewStamp_Image;
	public Text name_Text;
	/// <summary>
	/// On the Party panel the slot shows the unused marker, and a detail click opens the info
	/// panel.
	/// </summary>
	GamePanelType fromPanel;
	/// <summary>
	/// Party slot that the use button overwrites.
	/// </summary>
	int select_index;
	string m_ID;
	public string CharacterID {
		get {
			return m_ID;
		}
	}
	public StarControl mStarControl;
	public StarControl mQualityControl;
	public Text level_Text;
	public RawImage characterName_Texture;
	public GameObject powerRect_Obj;
	public GameObject gotPage_Obj;
	public GameObject collectPage_Obj;

	//未收藏頁面 角色框
	public Image charBg_Image;
	public GameObject lock_Obj;

	//未收藏特效
	public Image lockWord_Image;
	public GameObject particle_obj;
	public GameObject charDetail_Btn;
	public Image whiteBack_Image;
	public Image white_Image;
	public Image yellow_Image;
	public ParticleSystem explosion_Particle;
	/// <summary>
	/// Local position the portrait is moved back to before each load.
	/// </summary>
	private Vector2 defualtPosi = new Vector2 (-60f, -105f);

	/// <summary>
	/// Set when the loads are requested, not when they finish; a new ID or CleanUnitTexture clears
	/// it, so the next OnBecameVisible loads again.
	/// </summary>
	private bool isAlreadySet = false;
	private bool startCountInvisible = false;
	/// <summary>
	/// Seconds the slot must stay invisible before its textures are dropped.
	/// </summary>
	private const float cleanTime = 3;
	private float countTime = 0;
	/// <summary>
	/// Assigning with = replaces any earlier handler; all three clicks share OnClicked, which
	/// branches on the sender.
	/// </summary>
	private void Start () {
		EventListener.Get (use_Obj).onClick = OnClicked;
		EventListenerScroll.Get (charDetail_Btn).onClick = OnClicked;
		EventListener.Get (lock_Obj).onClick = OnClicked;
		EventListener.Get (charDetail_Btn).onDrag = OnDrag;
	}
	/// <summary>
	/// The IReset entry point only releases textures and keeps the ID and layout.
	/// </summary>
	public void Reset () {
		CleanUnitTexture ();
	}
	private void Update () {
		if (startCountInvisible) {
			countTime += Time.deltaTime;
			// At 60 fps about 180 invisible frames reach 3 s; CleanUnitTexture then stops the
			// count, and OnBecameVisible sets countTime back to zero.
			if (countTime >= cleanTime) {
				CleanUnitTexture ();
			}
		}
	}
	public void SetFromPanel (GamePanelType type, int index) {
		select_index = index;
		fromPanel = type;
	}
	public void SetEmpty () {
		noCharacter_Obj.SetActive (true);
		character_Obj.SetActive (false);
		// With the ID cleared, the next SetUnitInfo always counts as a change of ID.
		m_ID = string.Empty;
	}
	public void SetUnitInfo (string id, bool isCollect) {
		// Only a changed ID resets isAlreadySet, so refreshing the same unit keeps its loaded
		// textures.
		if (id != m_ID) {
			m_ID = id;
			isAlreadySet = false;
		}
		// The name is rewritten only when the player owns the unit; otherwise name_Text keeps its
		// previous text.
		if (GameAPI.Instance.GetPlayer_Unit ().unit_data.ContainsKey (id)) {
			string chrName = Localization.GetString (DataManager.Instance.GetCharacterData (id).name.ToString ());
			string qualityTag = GameAPI.Instance.GetMaster_Data ().quality_disp_data.GetData (GameAPI.Instance.GetPlayer_Unit ().unit_data.GetData (id).quality_lv.ToString ()).quality_tag;
			// The quality tag is appended only when Utility.StringCheck accepts it.
			name_Text.text = chrName + (Utility.StringCheck (qualityTag) ? qualityTag : string.Empty);
		}
		bool hasCharacter = DataManager.Instance.HasCharacter (id);
		uncollected_Obj.SetActive (!hasCharacter);
		character_Obj.SetActive (true);
		gotPage_Obj.SetActive (isCollect);
		collectPage_Obj.SetActive (!isCollect);
		// This branch reads the player's unit entry for id, so it needs the unit to be present in
		// unit_data.
		if (isCollect) {
			// The equip_frame of the unit's quality, cast to CharacterQuality, picks the name
			// colour.
			name_Text.color = CONST.characterQualityDic [(CharacterQuality)GameAPI.Instance.GetMaster_Data ().quality_disp_data.GetData (GameAPI.Instance.GetPlayer_Unit ().unit_data.GetData (id).quality_lv.ToString ()).equip_frame];
			var playerUnit = DataManager.Instance.GetUnitData (m_ID);
			var quality = GameAPI.Instance.GetMaster_Data ().quality_disp_data.GetData (playerUnit.quality_lv.ToString ());
			mStarControl.SetAmount ((int)playerUnit.star_lv);
			level_Text.text = "Lv." + playerUnit.lv.ToString ();
			lock_Obj.SetActive (false);
			SetCollectedInfo ();
		}
		else {
			mStarControl.SetAmount (0);
			level_Text.text = string.Empty;
			lock_Obj.SetActive (true);
			SetUncollectedInfo ();
		}
	}
	/// <summary>
	/// Both loads are asynchronous: each image stays hidden until its own callback runs, while
	/// grade_Image is shown at once.
	/// </summary>
	public void SetUnitTexture (string id) {
		character_Texture.gameObject.SetActive (false);
		character_Texture.transform.localPosition = defualtPosi;
		characterName_Texture.gameObject.SetActive (false);
		grade_Image.gameObject.SetActive (true);
		AssetBundleManager.Instance.LoadCharacter (id, character_Texture, false, () => {
			character_Texture.gameObject.SetActive (true);
		});
		GameManager.Instance.SetCharTexture (CharDisplayType.narrow, id, character_Texture);
		AssetBundleManager.Instance.LoadCharacterName (id, characterName_Texture, false, () => {
			characterName_Texture.gameObject.SetActive (true);
			characterName_Texture.SetNativeSize ();
			// The name art is shown at its native size, scaled to 70%.
			characterName_Texture.transform.localScale = new Vector3 (0.7f, 0.7f, 1f);
		});
		isAlreadySet = true;
	}
	public void CleanUnitTexture () {
		character_Texture.gameObject.SetActive (false);
		characterName_Texture.gameObject.SetActive (false);
		grade_Image.gameObject.SetActive (false);

		// Drops the texture references; with isAlreadySet false, the next visible frame loads them
		// again.
		characterName_Texture.texture = null;
		character_Texture.texture = null;
		startCountInvisible = false;
		isAlreadySet = false;
	}
	void SetTalent (string mid) {
		grade_Image.sprite = SpriteManager.Instance.GetTalentImage (mid);
		// Entries 0 and 1 of the quality's gradient pair become the background's two gradient
		// vertices.
		charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient> ().vertex1 = CONST.characterQualityGradientDic [(CharacterQuality)GameAPI.Instance.GetMaster_Data ().quality_disp_data.GetData (GameAPI.Instance.GetPlayer_Unit ().unit_data.GetData (mid).quality_lv.ToString ()).equip_frame] [0];
		charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient> ().vertex2 = CONST.characterQualityGradientDic [(CharacterQuality)GameAPI.Instance.GetMaster_Data ().quality_disp_data.GetData (GameAPI.Instance.GetPlayer_Unit ().unit_data.GetData (mid).quality_lv.ToString ()).equip_frame] [1];
	}
	// 已得到角色之UI資訊
	void SetCollectedInfo () {
		ObjValueManager.Instance.SetText (powerRect_Obj, Localization.GetString ("036000033"), DataManager.Instance.GetUnitPower (m_ID).ToString ());
		// isUsed is true when this unit is in the party numbered use_party.
		bool isUsed = DataManager.Instance.IsCharacterInParty (GameAPI.Instance.GetPlayer_Party ().use_party.ToString (), m_ID);
		SetTalent (m_ID);
		charBg_Image.color = Color.white;
		charBg_Image.sprite = null;
		characterName_Texture.color = Color.white;
		character_Texture.color = Color.white;
		// The unused marker only appears on the Party panel, for units outside the current party;
		// the stamp shows party membership on every panel.
		if (fromPanel == GamePanelType.Party) {
			if (isUsed) {
				unused_Obj.SetActive (false);
			}
			else {
				unused_Obj.SetActive (true);
			}
		}
		else {
			unused_Obj.SetActive (false);
		}
		crewStamp_Image.gameObject.SetActive (isUsed);
	}
	// 未得到角色之UI資訊
	void SetUncollectedInfo () {
		// Fragments held against fragments needed: 30 of 50 shows "30/50" and fills the bar to
		// 0.6.
		int value = DataManager.Instance.GetCharacterFrag (m_ID);
		int max = (int)DataManager.Instance.GetCharacterData (m_ID).frag_replace;
		crewStamp_Image.gameObject.SetActive (false);
		Utility.GetComponent<Text> (uncollected_Obj, "FragmentBar/Amount_Text").text = value.ToString () + "/" + max.ToString ();
		// A count of zero skips the division and gives an empty bar.
		fragBar_Image.fillAmount = value > 0 ? (float)value / max : 0;
		unused_Obj.SetActive (false);
		// 取特例 以及等級之圖片
		grade_Image.sprite = SpriteManager.Instance.GetTalentImage (m_ID);
		// With enough fragments the slot switches to the unlockable look: unlock art, a white
		// gradient and particles, with the portrait dimmed to alpha (255-77)/255, about 0.70.
		if (value >= max) {
			characterName_Texture.color = new Color (1f, 1f, 1f, 1f);
			character_Texture.color = new Color (80f / 255f, 80f / 255f, 80f / 255f, (255f - 77f) / 255f);
			charBg_Image.color = Color.white;
			charBg_Image.sprite = SpriteManager.Instance.LoadSprite ("member_chr_unlock_bottom");
			charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient> ().vertex1 = new Color (1f, 1f, 1f);
			charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient> ().vertex2 = new Color (1f, 1f, 1f);
			particle_obj.SetActive (true);
			lockWord_Image.sprite = SpriteManager.Instance.LoadSprite ("member_chr_unlock");
		}
		else {
			// Short of fragments: the name is drawn at half alpha, the portrait at alpha
			// (255-55)/255, about 0.78, with a muted gradient and the lock icon.
			characterName_Texture.color = new Color (1f, 1f, 1f, 0.5f);
			character_Texture.color = new Color (80f / 255f, 80f / 255f, 80f / 255f, (255f - 55f) / 255f);
			charBg_Image.color = Color.white;
			charBg_Image.sprite = null;
			charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient> ().vertex1 = new Color (70f / 255f, 70f / 255f, 55f / 255f);
			charBg_Image.gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient> ().vertex2 = new Color (195f / 255f, 170f / 255f, 165f / 255f);
			particle_obj.SetActive (false);
			lockWord_Image.sprite = SpriteManager.Instance.LoadSprite ("equipment_icon_lock");
		}
	}
	void SetCharacterImage (string id) {
		Debug.Log ("Party Frame Override");
	}
	private void OnDrag (GameObject go, Vector2 delta) {
		// Dragging the detail button while the select panel shows detail calls ShowDetailFrame
		// with an empty ID.
		if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main> (GamePanelType.PartyUnitSelect, PanelType.Main).isShowDetail) {
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main> (GamePanelType.PartyUnitSelect, PanelType.Main).ShowDetailFrame (0f, string.Empty);
		}
	}
	void OnClicked (GameObject go) {
		// Every click is ignored while the select panel's isShowing is true, which LockOnShow sets
		// for the unlock animation.
		if (!MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main> (GamePanelType.PartyUnitSelect, PanelType.Main).isShowing) {
			if (go == charDetail_Btn) {
				// 確認現在角色框是否已展開
				if (gotPage_Obj.activeSelf) {
					// A collected slot outside the Party panel opens the detail frame at this
					// slot's x position.
					if (fromPanel != GamePanelType.Party) {
						MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main> (GamePanelType.PartyUnitSelect, PanelType.Main).ShowDetailFrame (this.transform.position.x, m_ID);
					}
				}
				else {
					// An uncollected slot opens the unit info panel.
					PanelManager.Instance.SetPanelInfo (GamePanelType.PartyUnitInfo, PanelType.Main, m_ID);
					PanelManager.Instance.ShowPanel (GamePanelType.PartyUnitInfo);
				}
				// From the Party panel, a detail click always opens the unit info panel.
				if (fromPanel == GamePanelType.Party) {
					PanelManager.Instance.SetPanelInfo (GamePanelType.PartyUnitInfo, PanelType.Main, m_ID);
					PanelManager.Instance.ShowPanel (GamePanelType.PartyUnitInfo);
				}
			}
			else if (go == use_Obj) {
				AudioManager.Instance.PlayEffect ("sys_ui_con02");
				// Writes this unit, parsed from m_ID, into slot select_index of the current party.
				GameAPI.Instance.GetPlayer_Party ().party_data [GameAPI.Instance.GetPlayer_Party ().use_party.ToString ()] [select_index] = int.Parse (m_ID);
				MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main> (GamePanelType.PartyUnitSelect, PanelType.Main).ResetCharObj ();
				// Finds the first slot holding 0, or -1 if there is none: [12, 0, 5] gives 1.
				int index = -1;
				for (int i = 0; i < GameAPI.Instance.GetPlayer_Party ().party_data [GameAPI.Instance.GetPlayer_Party ().use_party.ToString ()].Length; i++) {
					if (GameAPI.Instance.GetPlayer_Party ().party_data [GameAPI.Instance.GetPlayer_Party ().use_party.ToString ()] [i] == 0) {
						index = i;
						break;
					}
				}
				MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Party_Main> (GamePanelType.Party, PanelType.Main).SetAllInfo (m_ID, index);
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel (GamePanelType.Party);
			}
			else if (go == lock_Obj) {
				int value = DataManager.Instance.GetCharacterFrag (m_ID);
				int max = (int)DataManager.Instance.GetCharacterData (m_ID).frag_replace;
				// Fragments are checked again at click time: enough sends a merge request,
				// otherwise a toast is shown.
				if (value >= max) {
					GameAPI.Instance.Player_Unit_Merge_Fragment (int.Parse (m_ID), OnPlayerUnitMergeFragment);
				}
				else {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString ("016000048"));
				}
			}
		}
	}
	void OnPlayerUnitMergeFragment (bool isSuccess, int errorCode, object userData) {
		if (isSuccess) {
			LockOnShow ();
		}
		else {
			Debug.Log ("errorCode : " + errorCode);
			// The error code is also used as the localization key for the message body.
			PanelManager.Instance.ShowCommonMessage (Localization.GetString ("016000012"), Localization.GetString (errorCode.ToString ()), MessageType.Confirm);
		}
	}
	void LockOnShow () {
		// Blocks OnClicked on every slot of the select panel while the animation plays.
		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main> (GamePanelType.PartyUnitSelect, PanelType.Main).isShowing = true;
		yellow_Image.gameObject.SetActive (true);
		whiteBack_Image.gameObject.SetActive (true);
		Sequence sequence = DOTween.Sequence ();
		// Timeline: the white overlay fades in over 1 s, then the lock and particles hide and a
		// sound plays; the overlay snaps to transparent and the explosion plays; after 1.5 s more
		// the yellow image hides.
		sequence.Append (white_Image.DOColor (new Color (1f, 1f, 1f, 1f), 1f)).AppendCallback (() => {
			lock_Obj.SetActive (false);
			particle_obj.SetActive (false);
			AudioManager.Instance.PlayEffect ("sys_sh_un01");
		}).Append (white_Image.DOColor (new Color (1f, 1f, 1f, 0f), 0f)).AppendCallback (() => {
			explosion_Particle.Play ();
		}).AppendInterval (1.5f).AppendCallback (() => {
			yellow_Image.gameObject.SetActive (false);
			// The needed fragments are deducted locally only after the animation, then the select
			// panel turns to the owned page for this unit.
			DataManager.Instance.DeductCharacterFrag (m_ID, (int)DataManager.Instance.GetCharacterData (m_ID).frag_replace);
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitSelect_Main> (GamePanelType.PartyUnitSelect, PanelType.Main).turnToGetPage (m_ID);
		});
	}

	// 背離 移除不間斷之行為，僅針對範圍內生效
	void OnBecameVisible () {
		//  若已見就歸0
		startCountInvisible = false;
		// Becoming visible cancels any pending release.
		countTime = 0;
		// 不再設定的事件下 並有值才可讀取
		if (!isAlreadySet && Utility.StringCheck (m_ID)) {
			SetUnitTexture (m_ID);
		}
	}
	// 開始計時 取消影像
	void OnBecameInvisible () {
		// Starts the 3 s countdown in Update; becoming visible again before it ends keeps the
		// textures.
		startCountInvisible = true;
	}
}
