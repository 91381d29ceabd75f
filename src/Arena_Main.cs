/*
 * Drives the arena lobby panel. On entry it resets its state, locks clicks and requests the
 * realtime ranking list; on success it fills the header, the opponent cards and the challenge
 * counter, then preloads assets before the base panel animation starts. One click handler switches
 * between the opponent list and a hall-of-fame list. Both lists are built from one pooled card
 * template, and the spawned cards are tracked in m_EnemyCharObjList. Clicking an opponent card
 * challenges that player, fetches their team, stores their info and loads the Gameplay scene; with
 * no challenges left, the same path offers a purchase, shows VIP tips or opens the purchase panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ElneRo;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;

/**
 * @brief 競技場-主面板
 */
public class Arena_Main : GamePanel, IReset
{
	#region field
	// 頭領物件
	public GameObject titleRankObj, titlePowerObj;
	public GameObject hallOfFameBtnObj, shopBtnObj, rewarBtnObj, arenaReportObj, challengeTimesObj;
	/// <summary>
	/// Its parent object is shown only when no challenges remain, and the text then holds the
	/// purchase cost (see SetBuyChallengeTimesCost).
	/// </summary>
	public Text challengeTimesCostText;
	/// <summary>
	/// enemyCharObj is the template that PoolManager spawns for each card; its labels are localized
	/// once in SetUILocalizationLabel.
	/// </summary>
	public GameObject enemyCharObj, changeBatchBtnObj;
	public GameObject teamBtnObj, defenseTeamBtnObj;
	/// <summary>
	/// Visible only while isChallengePlayer is true, so the challenge counter and purchase cost are
	/// hidden in hall-of-fame mode.
	/// </summary>
	public GameObject bottomNodeObj;
	public RawImage background_rawImage;
	public GameObject helpBtnObj;
	// tag
	private readonly string ENEMY_CHARACTER_OBJ_TAG = "ENEMY_CHARACTER_OBJ_TAG";
	/// <summary>
	/// Holds the cards currently spawned under ENEMY_CHARACTER_OBJ_TAG; each list rebuild despawns
	/// them all first, and Reset clears their textures and click handlers.
	/// </summary>
	private List<GameObject> m_EnemyCharObjList = new List<GameObject> ();				// 敵隊物件池

	/// <summary>
	/// Every spawned card's character image is set to this anchored position before SetCharTexture
	/// is called, in both list modes.
	/// </summary>
	private Vector2 defaultPosi = new Vector2(-60f,192.5f);
	// 狀態
	private bool isChallengePlayer;
	/// <summary>
	/// While true, both OnClickFunction and OnClickChallenge ignore input; it is set during the
	/// entry request and the hall-of-fame request.
	/// </summary>
	private bool lockBtn;
	// 敵隊資料
	private Dictionary<string, DataManager.EnemyInfo> mEnemyInfo = new Dictionary<string, DataManager.EnemyInfo>();
	#endregion
	#region MonoBehaviour
	/// <summary>
	/// Button wiring and static labels are set here because Start runs once per component, while In
	/// can run on each entry.
	/// </summary>
	private void Start()
	{
		RegisterBtnEvent();
		SetUILocalizationLabel();
	}
	#endregion
	#region API
	// 進入時，刷新競技場的UI->位置函數
	public override void In()
	{
		// BGM
		AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop");

		// Resetting first puts the panel back into opponent mode and clears old card images before
		// the new list arrives.
		Reset ();
		// Blocks clicks until the ranking callback runs, whether it succeeds or fails.
		lockBtn = true;
		GameAPI.Instance.Player_Refresh_Ranking_Realtime_List(delegate(bool isSuccess, int errorCode, object userData)
		{
			if(isSuccess)
			{
				RefreshArenaMainUI();
				// Preloading, and with it base.In, runs only after a successful refresh, so on
				// failure the entry animation is never started.
				PreloadResources();
			}else{
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
			}
			// Released on both paths so a failed request does not leave the panel unresponsive.
			lockBtn = false;
		}, true);
	}
	// 預載
	private void PreloadResources()
	{
		AssetBundleManager.Instance.LoadBackground("explore_bg", background_rawImage, true);
		// base.In is deferred into the preload callback, so the panel animation starts only after
		// the assets are ready.
		AssetBundleManager.Instance.Preload(delegate
			{
				base.In();   // 刷新完UI再使動畫開始
			}, true);
	}

	// 註冊按鈕事件
	private void RegisterBtnEvent()
	{
		// 名人堂按鈕
		EventListener.Get(hallOfFameBtnObj).onClick = OnClickFunction;
		// 商店按鈕
		EventListener.Get(shopBtnObj).onClick = OnClickFunction;
		// 名譽獎勵按鈕
		EventListener.Get(rewarBtnObj).onClick = OnClickFunction;
		// 競技場報告按鈕
		EventListener.Get(arenaReportObj).onClick = OnClickFunction;
		// 幫助文字
		EventListener.Get(helpBtnObj).onClick = OnClickFunction;
		// 對戰隊伍車換按鈕
		EventListener.Get(changeBatchBtnObj).onClick = OnClickFunction;
		// 編輯隊伍按鈕
		EventListener.Get(teamBtnObj).onClick = OnClickFunction;
		// 編輯防守隊伍按鈕
		EventListener.Get(defenseTeamBtnObj).onClick = OnClickFunction;
	}
	// 顯示多語系的文字
	private void SetUILocalizationLabel()
	{
		// 進商城按鈕
		Utility.GetComponent<Text>(shopBtnObj, "Text").text = Localization.GetString("026000033");
		// 名譽獎勵按鈕
		Utility.GetComponent<Text>(rewarBtnObj, "Text").text = Localization.GetString("026000034"); 
		// 競技場報告按鈕
		Utility.GetComponent<Text>(arenaReportObj, "Text").text = Localization.GetString("025000008");
		// 頭領
		Utility.GetComponent<Text>(titlePowerObj, "Title_Text").text = Localization.GetString("036000033");   // 戰力
		Utility.GetComponent<Text>(titleRankObj, "Title_Text").text = Localization.GetString("025000033");    // 名次
		// 挑戰次數
		Utility.GetComponent<Text>(challengeTimesObj, "Title_Text").text = Localization.GetString("025000017");
		// 中央物件
		Utility.GetComponent<Text>(enemyCharObj, "TextRank/Title_Text").text = Localization.GetString("025000033");    // 名次
		Utility.GetComponent<Text>(enemyCharObj, "Power/Title_Text").text = Localization.GetString("036000033");   // 戰力
		Utility.GetComponent<Text>(enemyCharObj, "Challenge_Btn/Text").text = Localization.GetString("025000003");   // 挑戰
		// 編輯隊伍按鈕
		Utility.GetComponent<Text>(teamBtnObj, "Text").text = Localization.GetString("025000006");
		// 編輯防守隊伍按鈕
		Utility.GetComponent<Text>(defenseTeamBtnObj, "Text").text = Localization.GetString("025000007");
	}

	// 點擊的功能
	public void OnClickFunction(GameObject clickedObj)
	{
		// Drops clicks while a ranking request is pending.
		if(lockBtn)
		{
			return;
		}
		if(clickedObj == hallOfFameBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			// Reset leaves this true, so the first click switches to false and requests the hall
			// of fame, and the next click returns to the opponent list.
			isChallengePlayer = !isChallengePlayer;
			// 刷新名人堂按鈕
			SetHallOfFameBtnText ();
			// Hides the challenge counter and purchase controls while the hall of fame is shown.
			bottomNodeObj.SetActive (isChallengePlayer);
			// 沒在挑戰玩家(為名人堂)，則呼叫API刷新
			if(isChallengePlayer)
			{
				// 設定敵隊伍
				CreateEnemyCharAndSetInfo();
			}else{
                // Only the hall-of-fame path locks, because returning to the opponent list
                // rebuilds from the cached realtime list without a request.
                lockBtn = true;
				GameAPI.Instance.Player_Arena_Ranking_List(delegate(bool isSuccess, int errorCode, object userData)
				{
					if(isSuccess)
					{
						// Replaces the opponent cards with hall-of-fame cards that cannot be
						// challenged.
						CreateHallOfFameCharObjAndSetInfo();
					}else{
						PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
					}
					lockBtn = false;
				}, true);
			}
		}
		else if(clickedObj == shopBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			// The shop is opened on its honor-gold store.
			PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Shop, ENUM.PanelType.Main, ENUM.SHOP_STORE_TYPE.HonorGold);
			PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Shop);
		}
		else if(clickedObj == rewarBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ArenaChallengeReward);
		}
		else if(clickedObj == arenaReportObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ArenaReport);
		}
		else if(clickedObj == changeBatchBtnObj)
		{
			// With no challenges left, this button's label becomes the challenge text (set in
			// SetBuyChallengeTimesCost), so it routes into OnClickChallenge's purchase branch;
			// clickedObj is null there, but that branch never reads it.
			int challengeChances = GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_remaining_count;
			if (challengeChances <= 0)
			{
				OnClickChallenge();
				return;
			}

			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// 呼叫排名刷新
			GameAPI.Instance.Player_Ranking_Realtime_List(delegate(bool isSuccess, int errorCode, object userData)
			{
				if(isSuccess)
				{
					GameAPI.Instance.Player_Refresh_Ranking_Realtime_List(delegate(bool isSuccess2, int errorCode2, object userData2)
					{
						if(isSuccess2)
						{
                            // 刷新角色
	                        RefreshArenaMainUI();
						}else{
	                        // Failures in this chain use the RestartGame message type, while the
	                        // entry request uses Confirm.
	                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode2.ToString()), MessageType.RestartGame);
						}
					}, true);
				}else{
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.RestartGame);
				}
			}, true);
		}
		else if(clickedObj == teamBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			// 更改隊伍按鈕
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, ENUM.SelectType.PvP);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
		}
		else if(clickedObj == defenseTeamBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			// 更改防守隊伍按鈕
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, ENUM.SelectType.PvPDef);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
		}
		else if(clickedObj == helpBtnObj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// 顯示提示視窗
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "025000023");   // 提示內容[競技場提示]
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
		}
	}
	// 點擊挑戰按鈕
	private void OnClickChallenge(GameObject clickedObj = null)
	{
		// Same lock as OnClickFunction, because this handler is also attached directly to each
		// opponent card.
		if(lockBtn)
		{
			return;
		}
		AudioManager.Instance.PlayEffect("sys_ui_con02");
		
		// 玩家剩餘挑戰次數
		int challengeChances = GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_remaining_count;

		// The player's VIP level selects the row of the VIP table whose arena_challenge_count caps
		// how many challenges can be bought.
		var VIP = GameAPI.Instance.GetPlayer_Me().user_data.vip_level;
		var maxFreeChallengeChances
			= GameAPI.Instance.GetMaster_Data().vip_data.GetData(VIP.ToString()).arena_challenge_count;

		var buyChances = GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().buy_arena_count;
 
		const int INIT_COST = 15;
		// The cost rises by 15 for each purchase made so far: 0 purchases cost 15, and 2 purchases
		// cost 15 + 2 * 15 = 45.
		var buyCost = INIT_COST + buyChances * 15;

		var hasQuartz = DataManager.Instance.GetPlayerTotalQuartz();

		// When challenges remain, clickedObj must be an opponent card, whose name is the ranking
		// key used for both requests and the mEnemyInfo lookup.
		if (challengeChances > 0)
		{
			// 挑戰玩家
			GameAPI.Instance.Player_Ranking_Realtime_Challengetarget(clickedObj.name, delegate(bool isSuccess, int errorCode, object userData){
				if(isSuccess)
				{
					// The opponent's team is fetched with the team number from the game settings
					// table before the battle is set up.
					GameAPI.Instance.Player_User_Teaminfo(clickedObj.name, (int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.pk_team_number, delegate(bool isSuccess2, int errorCode2, object userData2){
						if(isSuccess2)
						{
							// mEnemyInfo only ever gains keys; each rebuild of the opponent list
							// replaces a key's EnemyInfo with the latest rank, power and leader
							// data.
							DataManager.Instance.SetLastArenaEnemy(mEnemyInfo[clickedObj.name]);
							// Every arena battle uses this one stage id.
							DataManager.Instance.SetStageID("pk_001");  // 戰鬥關卡
							// The scene loads only after the target is set, the team info is
							// fetched and the enemy info is stored.
							StartCoroutine(LoadScene());
						}else{
							PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode2.ToString()), MessageType.RestartGame);
						}
					}, true);
				}else{
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.RestartGame);
				}
			}, true);
		}else{
			// 如果已經購買次數已達VIP最大值，則直接顯示VIP獎勵說明(最大購買次數代表無法再購買)
			if (buyChances >= maxFreeChallengeChances)
				PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.VIPTips);
			// 剩餘鑽石大於等於購買花費(代表可以買)，則顯示視窗問使用者購買
			else if (hasQuartz >= buyCost)
			{
				// Second dialog button: only closes the common message, so nothing is bought.
				UnityEngine.Events.UnityAction unityAction = () => {
					PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
				};
				// First dialog button: requests the purchase and updates the cached counts if it
				// succeeds.
				UnityEngine.Events.UnityAction unityAction2 = () => {
					GameAPI.Instance.Player_Ranking_Realtime_Challengebuy (delegate(bool isSuccess, int errorCode, object userData){
						if(isSuccess)
						{
							// The purchase response's counts are copied into the cached realtime
							// list because SetBottomUI and later clicks read from that list.
							GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_remaining_count
								= GameAPI.Instance.GetPlayer_Ranking_Realtime_Challengebuy().arena_remaining_count;
							GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().buy_arena_count
								= GameAPI.Instance.GetPlayer_Ranking_Realtime_Challengebuy().buy_arena_count;
							// Redraws the counter and the cost, which now reflect the raised
							// purchase count.
							SetBottomUI();
						}
						else
						{
							PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.RestartGame);
						}
					}, true);
				};
				// The message receives the cost and the number of purchases left, for example 15
				// and 5 - 0 = 5 when nothing has been bought and the VIP cap is 5.
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("025000041"), buyCost, (maxFreeChallengeChances - buyChances) ), new UnityEngine.Events.UnityAction[]{unityAction2, unityAction});
			}else{
				// Reached when purchases remain but the quartz total is below buyCost, so the
				// purchase panel is opened instead.
				PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
				PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP);
			}
		}
	}
	// 等待切換跳轉
	private IEnumerator LoadScene()
	{
		// The coroutine only waits for the asynchronous load of the Gameplay scene and does
		// nothing after it finishes.
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");
		while (!asyncLoad.isDone) yield return null;
	}
	// 刷新整個Arena_Main的UI->位置函數
	public void RefreshArenaMainUI()
	{
		// 頭領的數值
		SetTitleUI();
		// 刷新名人堂按鈕
		SetHallOfFameBtnText();
		// 設定敵隊伍
		CreateEnemyCharAndSetInfo();
		// 挑戰次數
		SetBottomUI ();
	}
	// 刷新底部物件
	private void SetBottomUI()
	{
		// 挑戰次數
		SetChallengeTimes ();
		// 購買挑戰次數
		SetBuyChallengeTimesCost ();
	}
	// 刷新頭領的UI
	private void SetTitleUI()
	{
		// 戰力
		SetPower();
		// 名次
		SetRank();
	}
	// 刷新位置名人堂按鈕的文字
	private void SetHallOfFameBtnText()
	{
		// The label depends only on isChallengePlayer, so it must be refreshed after every toggle
		// and on every full refresh.
		Utility.GetComponent<Text>(hallOfFameBtnObj, "Text").text = isChallengePlayer ? Localization.GetString("025000004") : Localization.GetString("025000040");   // 挑戰玩家 : 名人堂
	}
	// 創造敵隊伍與設定資訊
	private void CreateEnemyCharAndSetInfo()
	{
		// Previous cards go back to the pool before the new set is spawned, so cards from both
		// modes are never shown together.
		PoolManager.Instance.DespawnList (ENEMY_CHARACTER_OBJ_TAG, m_EnemyCharObjList);
		foreach (string key in GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_list_data.data_Dict.Keys)
		{
			var tempArenaData = GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_list_data.GetData(key);
			// Entries with zero team power get no card and leave mEnemyInfo unchanged.
			if(tempArenaData.team_power == 0){
				continue;
			}
			GameObject tempEnemyCharObj = PoolManager.Instance.SpawnInList (ENEMY_CHARACTER_OBJ_TAG, enemyCharObj, m_EnemyCharObjList);
			// 設定挑戰按鈕
			EventListenerScroll.Get(tempEnemyCharObj).onClick = OnClickChallenge;
			// OnClickChallenge reads this name as the opponent's ranking key.
			tempEnemyCharObj.name = key;
			// 玩家名字
			Utility.GetComponent<Text>(tempEnemyCharObj, "PlayerName_Text").text = DataManager.Instance.GetNickName(tempArenaData.nickname);
			// 名次
			Utility.GetComponent<Text>(tempEnemyCharObj, "TextRank/Value_Text").text = tempArenaData.rank;
			// 戰力
			Utility.GetComponent<Text>(tempEnemyCharObj, "Power/Value_Text").text = tempArenaData.team_power.ToString();
			// 角色圖與角色名字
			AssetBundleManager.Instance.LoadCharacter(tempArenaData.leader_unit.unit_id, Utility.GetComponent<RawImage>(tempEnemyCharObj, "Mask/Character_RawImage"));
			AssetBundleManager.Instance.LoadCharacterName(tempArenaData.leader_unit.unit_id, Utility.GetComponent<RawImage>(tempEnemyCharObj, "Name_RawImage"));

			// 防守隊隊長角色稀有度
			APIClass.Master_Data.Quality_Disp_Data temp = GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(tempArenaData.leader_unit.quality_lv.ToString());
			// Both gradient colours come from CONST.characterQualityGradientDic, keyed by the
			// quality table's equip_frame for the leader's quality level.
			tempEnemyCharObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)temp.equip_frame][0];
			tempEnemyCharObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)temp.equip_frame][1];
			// 敵隊初始化icon
			tempEnemyCharObj.transform.Find("TextRank").gameObject.SetActive(true);
			tempEnemyCharObj.transform.Find("TextureRank").gameObject.SetActive(false);
			tempEnemyCharObj.transform.Find("Challenge_Btn/Text").gameObject.SetActive(true);
			tempEnemyCharObj.transform.Find("Challenge_Btn/Lock_Image").gameObject.SetActive(false);

			tempEnemyCharObj.SetActive(true);
			// 設定初始化座標顯示
			tempEnemyCharObj.transform.Find("Mask/Character_RawImage").GetComponent<RectTransform>().anchoredPosition = defaultPosi;
			GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, tempArenaData.leader_unit.unit_id,
				Utility.GetComponent<RawImage>(tempEnemyCharObj, "Mask/Character_RawImage"));

			// Copies the fields needed later into a new object, so the stored info does not refer
			// to the ranking entry itself.
			DataManager.EnemyInfo enemy = new DataManager.EnemyInfo ();
			enemy.nickname.is_default = tempArenaData.nickname.is_default;
			enemy.nickname.sn_id = tempArenaData.nickname.sn_id;
			enemy.nickname.str = tempArenaData.nickname.str;

			enemy.char_id = tempArenaData.leader_unit.unit_id;
			enemy.char_lv = tempArenaData.leader_unit.lv;
			enemy.char_quality_lv = tempArenaData.leader_unit.quality_lv;
			enemy.power = tempArenaData.team_power;
			enemy.rank = tempArenaData.rank;
			enemy.char_star_lv = tempArenaData.leader_unit.star_lv;
			// Adds the key if it is new; otherwise it overwrites the earlier entry with the latest
			// data.
			if(!mEnemyInfo.ContainsKey(key))
			{
				mEnemyInfo.Add(key, enemy);
			}
			else
			{
				mEnemyInfo[key] = enemy;
			}
		}
	}
	// 創造名人堂的敵隊伍與設定資訊
	private void CreateHallOfFameCharObjAndSetInfo()
	{
		// Clears the opponent cards, which share the pool tag and list with these cards.
		PoolManager.Instance.DespawnList (ENEMY_CHARACTER_OBJ_TAG, m_EnemyCharObjList);
		foreach (string key in GameAPI.Instance.GetPlayer_Arena_Ranking_List().arena_list_data.data_Dict.Keys)
		{
			var tempArenaData = GameAPI.Instance.GetPlayer_Arena_Ranking_List().arena_list_data.GetData(key);
			if(tempArenaData.team_power == 0){
				continue;
			}
			GameObject tempEnemyCharObj = PoolManager.Instance.SpawnInList (ENEMY_CHARACTER_OBJ_TAG, enemyCharObj, m_EnemyCharObjList);
			// 設定挑戰按鈕
			EventListenerScroll.Get(tempEnemyCharObj).onClick = null;
			tempEnemyCharObj.name = key;
			// 玩家名字
			Utility.GetComponent<Text>(tempEnemyCharObj, "PlayerName_Text").text = DataManager.Instance.GetNickName(tempArenaData.nickname);
			// 名次
			Utility.GetComponent<Text>(tempEnemyCharObj, "TextRank/Value_Text").text = tempArenaData.rank;
			// 戰力
			Utility.GetComponent<Text>(tempEnemyCharObj, "Power/Value_Text").text = tempArenaData.team_power.ToString();
			// 角色圖與角色名字
			AssetBundleManager.Instance.LoadCharacter(tempArenaData.leader_unit.unit_id, Utility.GetComponent<RawImage>(tempEnemyCharObj, "Mask/Character_RawImage"));
			AssetBundleManager.Instance.LoadCharacterName(tempArenaData.leader_unit.unit_id, Utility.GetComponent<RawImage>(tempEnemyCharObj, "Name_RawImage"));

			// 防守隊隊長角色稀有度
			APIClass.Master_Data.Quality_Disp_Data temp = GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(tempArenaData.leader_unit.quality_lv.ToString());
			tempEnemyCharObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex1 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)temp.equip_frame][0];
			tempEnemyCharObj.transform.Find("Mask/CharBg_Image").gameObject.GetComponent<UnityEngine.UI.Extensions.Gradient>().vertex2 = CONST.characterQualityGradientDic[(ENUM.CharacterQuality)temp.equip_frame][1];
			// 敵隊初始化icon
			tempEnemyCharObj.transform.Find("TextRank").gameObject.SetActive(false);
			tempEnemyCharObj.transform.Find("TextureRank").gameObject.SetActive(true);
			tempEnemyCharObj.transform.Find("Challenge_Btn/Text").gameObject.SetActive(false);
			tempEnemyCharObj.transform.Find("Challenge_Btn/Lock_Image").gameObject.SetActive(true);
			// The rank string passes through Utility.LoadInt with a second argument of 0; any
			// result other than 1 to 3, including 0, gets the default styling.
			SetTextureRank(tempEnemyCharObj.transform.Find("TextureRank").gameObject, Utility.LoadInt(tempArenaData.rank,0));

			tempEnemyCharObj.SetActive(true);
			// 設定初始化座標顯示
			tempEnemyCharObj.transform.Find("Mask/Character_RawImage").GetComponent<RectTransform>().anchoredPosition = defaultPosi;
			GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.narrow, tempArenaData.leader_unit.unit_id,
				Utility.GetComponent<RawImage>(tempEnemyCharObj, "Mask/Character_RawImage"));
		}
	}

	// 設定名次圖層
	private void SetTextureRank(GameObject textureRankObj, int rank)
	{
		// Both the image and the Text child must exist under the rank object, because every branch
		// below writes to them.
		Image img = Utility.GetComponent<Image>(textureRankObj, "Image");
		GameObject textObj = textureRankObj.transform.Find("Text").gameObject;
		// Ranks 1, 2 and 3 each get their own sprite and text colours, and every other rank shares
		// one style; rank 7, for example, uses guild_button_level1 and shows "No.7".
		switch(rank)
		{
		case 1:// 金
			img.sprite = SpriteManager.Instance.LoadSprite("guild_button_level4");
			textObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("ff9727ff");
			textObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("ffe854ff");
			textObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("652204ff");
			break;
		case 2:// 銀
			img.sprite = SpriteManager.Instance.LoadSprite("guild_button_level3");
			textObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("b7b6b4ff");
			textObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("ffffffff");
			textObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("393939ff");
			break;
		case 3:// 銅
			img.sprite = SpriteManager.Instance.LoadSprite("guild_button_level2");
			textObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("de8955ff");
			textObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("fadba0");
			textObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("5a1a07ff");
			break;
		default:// 褐
			img.sprite = SpriteManager.Instance.LoadSprite("guild_button_level1");
			textObj.GetComponent<TextGradient>().topColor = Utility.HexToColor("eed5acff");
			textObj.GetComponent<TextGradient>().bottomColor = Utility.HexToColor("eed5acff");
			textObj.GetComponent<BetterOutline>().effectColor = Utility.HexToColor("492613ff");
			break;
		}
		// The label is written after the switch, so every rank gets a "No." label in its branch's
		// colours.
		textObj.GetComponent<Text>().text = "No." + rank;
	}
	// 設定挑戰次數
	private void SetChallengeTimes()
	{
		// These are Unity UI rich-text colour tags wrapped around the whole counter string.
		string red = "<color=#FF3000FF>";
		string white = "<color=white>";
		string end = "</color>";
		string dicStr = string.Empty;
		int maxNum = (int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.pk_times_max;
		int currentNum = GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_remaining_count;
		// The count turns red once it reaches zero or below.
		dicStr = currentNum <= 0 ? red : white;
		// With 3 challenges left and a maximum of 5, the text is "<color=white>3 / 5</color>".
		Utility.GetComponent<Text>(challengeTimesObj, "Value_Text").text =  dicStr + currentNum + " / " + maxNum + end;
	}
	// 設定挑戰購買次數花費
	private void SetBuyChallengeTimesCost()
	{
		// 玩家剩餘挑戰次數
		int challengeChances = GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_remaining_count;

		const int INIT_COST = 15;
		int times = GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().buy_arena_count;
		// Same formula as in OnClickChallenge; the shown cost and the cost checked against the
		// quartz total match only while both stay the same.
		var cost = INIT_COST + times * 15;
		// The cost display appears only when no challenges remain, which is also when the
		// change-batch button starts the purchase flow.
		challengeTimesCostText.transform.parent.gameObject.SetActive(challengeChances <= 0);
		// 顯示購買花費文字
		if(challengeChances <= 0)
		{
			challengeTimesCostText.text = cost.ToString();
			// 更改按鈕為挑戰按鈕
			Utility.GetComponent<Text>(changeBatchBtnObj, "Text").text = Localization.GetString("025000009");  // 對戰隊伍更換  -> 挑戰
		}else{
			Utility.GetComponent<Text>(changeBatchBtnObj, "Text").text = Localization.GetString("025000005");  // 挑戰 -> 對戰隊伍更換
		}
	}
	// 設定玩家戰力
	private void SetPower()
	{
		// use_party selects the active party, and party_data is keyed by that index as a string.
		int teamNum = GameAPI.Instance.GetPlayer_Party().use_party;
		int totalPower = 0;
		foreach(int key in GameAPI.Instance.GetPlayer_Party().party_data[teamNum.ToString()])
		{
			// A zero id is skipped and adds no power.
			if(key == 0)
			{
				continue;
			}
			// Each unit's power is cast to int before it is added, so any fractional part is
			// dropped per unit.
			totalPower += (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(key.ToString()).power;
		}
		Utility.GetComponent<Text>(titlePowerObj, "Value_Text").text = totalPower.ToString();
	}
	// 設定玩家的名次
	private void SetRank()
	{
		// The player's own rank comes from the cached realtime list, so it is current only after a
		// refresh.
		Utility.GetComponent<Text>(titleRankObj, "Value_Text").text = GameAPI.Instance.GetPlayer_Refresh_Ranking_Realtime_List().arena_rank.ToString();
	}
	// 重置
	public void Reset()
	{
		lockBtn = false;
		isChallengePlayer = true;
		// Resetting to opponent mode also shows the bottom node again.
		bottomNodeObj.SetActive (isChallengePlayer);
		foreach(GameObject temp in m_EnemyCharObjList)
		{
			// Clears images on all pooled cards so stale characters do not show while the new list
			// loads.
			Utility.GetComponent<RawImage>(temp, "Mask/Character_RawImage").texture = null;
			Utility.GetComponent<RawImage>(temp, "Name_RawImage").texture = null;
			// Removes the challenge handler, so no card can start a challenge until a rebuild
			// assigns it again.
			EventListenerScroll.Get(temp).onClick = null;
		}
	}
	#endregion
}
