/*
 * Shows the player's current cave floor: its party rule, pass condition, special reward, enemy
 * group and active party. It also routes each button press to a popup, a server request or the
 * gameplay scene. In() loads music and background and asks GameAPI for the current cave state.
 * OnCaveCurrent then rebuilds every section from that cached state and from master data looked up
 * by today_floor. Server callbacks share one (success, error code, payload) shape, and every
 * failure shows a toast whose text key is the error code. The panel's base entrance is deferred
 * until the enemy skeleton finishes loading in SetEnemyInfo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.Events;
using ElneRo;

public class Cave_Main : GamePanel
{
	public RawImage background_RawImage;
	public GameObject buff_Btn;
	public GameObject drop_Btn;
	public GameObject bonus_Rect;
	public GameObject bonus_obj;
	public Text startTip_Text;
	public GameObject start_Btn;

	public Text nowStage_Text;
	public GameObject rank_Btn;
	public GameObject ruleInfo_Btn;
	public Text ruleTitle_Text;
	public Text rule_Text;
	public Text passTitle_Text;
	public Text pass_Text;
	public GameObject reward_Btn;
	public GameObject enemy_Btn;
	/// <summary>
	/// When true, the enemy button's red point stays hidden even if the floor has strong enemies.
	/// </summary>
	public bool isAlreadySeeEnemy = false ;
	public GameObject sweep_Btn;
	public GameObject restart_Btn;
	public Text resetTime_Text;
	public GameObject enemy_Rect;
	public GameObject enemyInfo_Btn;
	public Text powerTitle_Text;
	public Text powerValue_Text;
	public SkeletonGraphic enemy_Spine;
	public SkeletonGraphic my_Spine;
	public GameObject enemyDetail_Obj;
	public GameObject enemy_Obj;

	/// <summary>
	/// Pool key shared by the despawn and spawn calls in SetEnemyInfo, so enemy rows are recycled
	/// from one pool.
	/// </summary>
	const string SIMPLEENEMY = "enemy_Obj";
	/// <summary>
	/// Holds the enemy rows spawned by the last refresh so the next refresh can return them to the
	/// pool before spawning again.
	/// </summary>
	private List<GameObject> enemylist = new List<GameObject>();
	public GameObject changeParty_Btn;
	public Text partyPowerTitle_Text;
	public Text partyPowerValue_Text;
	/// <summary>
	/// Indexed by party slot in SetPartyInfo, so the active party array must not have more slots
	/// than this array has entries.
	/// </summary>
	public GameObject[] partyUnit_Obj = new GameObject[5];

	/// <summary>
	/// Routes every button to the single OnClickFunction dispatcher and fills the fixed labels
	/// once; labels that depend on cave state are set in SetLocalization after each refresh.
	/// </summary>
	private void Start()
	{
		EventListener.Get(buff_Btn).onClick = OnClickFunction;
		EventListener.Get(drop_Btn).onClick = OnClickFunction;
		EventListener.Get(start_Btn).onClick = OnClickFunction;
		EventListener.Get(rank_Btn).onClick = OnClickFunction;
		EventListener.Get(ruleInfo_Btn).onClick = OnClickFunction;
		EventListener.Get(reward_Btn).onClick = OnClickFunction;
		EventListener.Get(enemy_Btn).onClick = OnClickFunction;
		EventListener.Get(sweep_Btn).onClick = OnClickFunction;
		EventListener.Get(restart_Btn).onClick = OnClickFunction;
		EventListener.Get(enemyInfo_Btn).onClick = OnClickFunction;
		EventListener.Get (changeParty_Btn).onClick = OnClickFunction;

		buff_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("031000026");
		drop_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("031000025");
		bonus_Rect.GetComponent<Text>("Title_Text").text = Localization.GetString("031000007");
		rank_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("031000024");
		reward_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("031000031");
		enemy_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("031000004");
		sweep_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("010000046");
		start_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("010000055");
		powerTitle_Text.text = Localization.GetString("036000119"); // 전투력
		partyPowerTitle_Text.text = Localization.GetString("036000119"); // 전투력
		changeParty_Btn.GetComponent<Text> ("Btn_Text").text = Localization.GetString ("036000117");
	}

	/// <summary>
	/// Drops the loaded background texture and both skeleton assets when the panel leaves, then
	/// fades the lobby track back in.
	/// </summary>
	protected override void OnOut()
	{
		background_RawImage.texture = null;
		enemy_Spine.skeletonDataAsset = null;
		my_Spine.skeletonDataAsset = null;

		AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
	}

	/// <summary>
	/// base.In() is not called here; SetEnemyInfo calls it once the enemy skeleton has loaded,
	/// after the Cave_Current response arrives. The buff selection popup opens only when a cached
	/// fight-end result exists and still lists buffs to choose from.
	/// </summary>
	public override void In()
	{
		AssetBundleManager.Instance.LoadBGM("lobby_bgm_Loop");
		AssetBundleManager.Instance.LoadBackground("explore_bg", background_RawImage);
		GameAPI.Instance.Cave_Current(OnCaveCurrent);

		if (GameAPI.Instance.GetCave_Fight_End() != null && GameAPI.Instance.GetCave_Fight_End().get_buff_list.Count != 0)
		{
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveBuffSelect);
		}
	}

	/// <summary>
	/// On success, hides the enemy detail card and rebuilds text, enemies, reward and party in that
	/// order, all from the freshly cached cave state. An empty enemy list greys the enemy button,
	/// and OnClickFunction also ignores presses on it in that case.
	/// </summary>
	public void OnCaveCurrent(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			enemyDetail_Obj.SetActive(false);
			SetLocalization();
			SetEnemyInfo();
			SetMain();
			SetPartyInfo();
			enemy_Btn.transform.Find("RedPoint_Image").gameObject.SetActive(GameAPI.Instance.GetCave_Current()	.enemy_list.Count != 0 && !isAlreadySeeEnemy);
			if(GameAPI.Instance.GetCave_Current().enemy_list.Count != 0)
				Utility.SetColor(enemy_Btn.transform, Color.white);
			else 
				Utility.SetColor(enemy_Btn.transform, Color.gray);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// Checks the active party against the current floor's rule type before a fight starts. Party
	/// slots hold character ids, and 0 marks an empty slot. Types 1, 7, 8 and any unlisted type
	/// always pass. Type 2 needs party power of at least role_value1. Type 3 allows at most
	/// role_value1 units. Type 5 needs character role_value1 in the party. Type 6 needs every
	/// filled slot to reach power role_value1.
	/// </summary>
	private bool CheckLegelParty()
	{
		APIClass.Master_Data.Cave_Data data = GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString());
		int[] party = GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()];

		switch (data.role_type)
		{
			case 1:
				return true;
			case 2:
				if (DataManager.Instance.GetPartyPower(GameAPI.Instance.GetPlayer_Party().use_party.ToString()) >= data.role_value1)
				{
					return true;
				}
				return false;
			case 3:
				if (DataManager.Instance.GetPartyUnitCount(GameAPI.Instance.GetPlayer_Party().use_party.ToString()) <= data.role_value1)
				{
					return true;
				}
				return false;
		case 4:
			// Type 4 counts members whose talent is at least role_value1 and needs role_value2 of
			// them. For example, with role_value1 3, role_value2 2 and talents 4, 3 and 1, two
			// members qualify, so it passes.
			int dogum = 0;
			for (int i = 0; i < party.Length; i++)
			{
				if (party[i] != 0 && DataManager.Instance.GetCharacterTalent(party[i].ToString()) >= data.role_value1)
				{
					dogum++;
				}
			}
			if (dogum >= data.role_value2)
				{
					return true;
				}
				return false;
			case 5:
				for (int i = 0; i < party.Length; i++)
				{
					if (party[i] == data.role_value1)
					{
						return true;
					}
				}
				return false;
			case 6:
				// Type 6 requires every filled slot to reach power role_value1; a zero entry
				// marks an empty slot and is skipped before any lookup.
				for (int i = 0; i < party.Length; i++)
				{
					if (party[i] != 0 && CharacterStatManager.Instance.Power(CharacterStatManager.Instance.ConvertToData(party[i].ToString(), DataManager.Instance.GetUnitData(party[i].ToString()))) < data.role_value1)
					{
						return false;
					}
				}
				return true;
			case 7:
				return true;
			case 8:
				return true;
			case 9:
				// Type 9 needs character role_value1 in the party and also at least role_value2
				// units in total; the loop keeps scanning after a match, which does not change the
				// result.
				bool flag = false;
				for (int i = 0; i < party.Length; i++)
				{
					if(party[i] == data.role_value1)
					{
						flag = true;
					}
				}

				if (flag && DataManager.Instance.GetPartyUnitCount(GameAPI.Instance.GetPlayer_Party().use_party.ToString()) >= data.role_value2)
				{
					return true;
				}
				return false;
			default:
				return true;
		}
	}

	/// <summary>
	/// Buttons are matched by reference and the first matching branch runs. A press on the enemy
	/// button while the enemy list is empty matches no branch, so it does nothing.
	/// </summary>
	private void OnClickFunction(GameObject btn)
	{
		if (buff_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveBuffList);
		}
		else if (drop_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveDrop);
		}
		else if (start_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// The party rule is checked locally, so a failing party gets a toast and no fight
			// request is sent.
			if (CheckLegelParty())
			{
				GameAPI.Instance.Cave_Fight_Start(OnFightStart);
			}
			else 
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("031000042"), 1f);
			}
		}
		else if (rank_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Leaderboard);
		}
		else if (ruleInfo_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "031000005");
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
		}
		else if (reward_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveRewardList);
		}
		else if (enemy_Btn == btn && GameAPI.Instance.GetCave_Current().enemy_list.Count != 0)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveStrongEnemy);
		}
		else if (sweep_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// Sweeping needs a best floor of at least 10, and the current floor must pass
			// CheckSweepFloor.
			if (GameAPI.Instance.GetCave_Current().max_floor < 10)
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("015000012"), 1f);
			}
			else if (CheckSweepFloor(GameAPI.Instance.GetCave_Current().today_floor))
			{
				GameAPI.Instance.Cave_Sweep(OnCaveSweep);
			}
			else
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("015000013"), 1f);
			}
		}
		else if (restart_Btn == btn)
		{
			// Restart branches are tried in order. Free resets left: confirm, then reset.
			// Otherwise, compare today's bought resets with the VIP level's cave_count cap. Bought
			// is above 0 and at the cap: info message only. Bought and cap both 0: offer the VIP
			// shop. Bought below the cap: offer a purchase. With a cap of 2, 1 bought reaches the
			// purchase branch and 2 bought reaches the info message.
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// 리셋횟수
			if (GameAPI.Instance.GetCave_Current().today_last_reset_count > 0)
			{
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000014"), () =>
                {
                    AudioManager.Instance.PlayEffect("sys_ui_con02");
					GameAPI.Instance.Cave_Reset(OnCaveReset);
                }, () =>
                {
                    AudioManager.Instance.PlayEffect("sys_ui_clo");
                    PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                });
			}
			else if (GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count > 0 && (GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count >= GameAPI.Instance.GetMaster_Data().vip_data.GetData(GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()).cave_count))
			{
				// vip정보 띄우기
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("031000032"), MessageType.Confirm);
			}
			else if (GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count == 0 && GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count == GameAPI.Instance.GetMaster_Data().vip_data.GetData(GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()).cave_count)
			{
				// vip정보 대신, vip상세
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("031000034"), () =>
					{
						AudioManager.Instance.PlayEffect("sys_ui_con02");
						PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.Vip);
						PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP); // 상점 패널 띄움
					});
			}
			else if (GameAPI.Instance.GetCave_Current().today_vip_buy_reset_count < GameAPI.Instance.GetMaster_Data().vip_data.GetData(GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString()).cave_count)
			{
				// A purchase is offered only if total quartz covers cave_restart_cost; otherwise
				// the message routes the player to buy quartz.
				if (DataManager.Instance.GetPlayerTotalQuartz() >= GameAPI.Instance.GetMaster_Data().game_settings_table_data.cave_restart_cost)
				{
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("031000035", GameAPI.Instance.GetMaster_Data().game_settings_table_data.cave_restart_cost), () =>
						{
							AudioManager.Instance.PlayEffect("sys_ui_con02");
							GameAPI.Instance.Cave_Buy_Reset_Count(OnBuyResetCount);
						}, () =>
						{	
							AudioManager.Instance.PlayEffect("sys_ui_clo");
							PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
						});
				}
				else
				{
					PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
				}
			}
		}
		else if (enemyInfo_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// Toggles the enemy detail card. Hiding shrinks it to zero scale and fades it over
			// 0.25s, then deactivates it at the end of the sequence. Showing activates it first so
			// the tweens are visible, then grows and fades it in over 0.5s from its current scale.
			if (enemyDetail_Obj.activeSelf)
			{
				Sequence seq = DOTween.Sequence();
				// DOTween animates this local float, and OnUpdate pushes each new value to the
				// card's alpha, since the tween cannot target the alpha directly.
				float alpha = 1;
				seq.Append(enemyDetail_Obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 1), 0.25f).SetEase(Ease.InElastic))
					.Join(DOTween.To(()=> alpha , x=> alpha = x , 0f , 0.25f).SetEase(Ease.OutBack).OnUpdate(()=>{
						Utility.SetAlpha(enemyDetail_Obj.transform, alpha);
					}))
					.AppendCallback(() => enemyDetail_Obj.SetActive(false));
			}
			else 
			{
				Sequence seq = DOTween.Sequence();
				float alpha = 0;
				enemyDetail_Obj.SetActive(true);
				seq.Append(enemyDetail_Obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack))
					.Join(DOTween.To(()=> alpha , x=> alpha = x , 1 , 0.5f).SetEase(Ease.OutBack) .OnUpdate(()=>{
						Utility.SetAlpha(enemyDetail_Obj.transform, alpha);
					}));
			}
		}
		else if (changeParty_Btn == btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// The Cave select type is stored before the popup opens so the unit selection popup
			// reads it when shown.
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, ENUM.SelectType.Cave);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
		}
	}

	/// <summary>
	/// Resolves floor to stage, stage to its first enemy group, and that group to its first enemy.
	/// The first enemy drives the large skeleton, and the group's battle_value becomes the
	/// displayed power. The skeleton stays hidden until its asset loads.
	/// </summary>
	private void SetEnemyInfo()
	{
		enemy_Spine.gameObject.SetActive(false);
		string stageID = GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).stage_id;
		string enemyGroupID = (string)GameAPI.Instance.GetMaster_Data().stage_data.GetData(stageID).ene_group[0];
		string enemyID = (string)GameAPI.Instance.GetMaster_Data().enemy_group_data.GetData(enemyGroupID).enemy_list[0].id;
		powerValue_Text.text = GameAPI.Instance.GetMaster_Data().enemy_group_data.GetData(enemyGroupID).battle_value.ToString();

		// Previous rows go back to the pool before one new row is spawned per entry in the group's
		// enemy list, so rows never accumulate across refreshes.
		PoolManager.Instance.DespawnList(SIMPLEENEMY, enemylist);
		for(int i =0; i < GameAPI.Instance.GetMaster_Data().enemy_group_data.GetData(enemyGroupID).enemy_list.Length; i++)
		{
			GameObject preObj = PoolManager.Instance.SpawnInList(SIMPLEENEMY, enemy_Obj, enemylist); 
			preObj.GetComponent<SimpleEnemy>().SetEnemyInfo((string)GameAPI.Instance.GetMaster_Data().enemy_group_data.GetData(enemyGroupID).enemy_list[i].id, (int)GameAPI.Instance.GetMaster_Data().enemy_group_data.GetData(enemyGroupID).enemy_list[i].lv);
			preObj.SetActive(true);
		}

		// The load callback sets up the skeleton, loops its idle animation, shows it, starts the
		// lobby track and only then runs the base entrance.
		AssetBundleManager.Instance.LoadCharacterSpine(enemyID, enemy_Spine, false, () =>
			{
				enemy_Spine.Initialize(true);
				enemy_Spine.AnimationState.SetAnimation(0, "idle", true);
				enemy_Spine.gameObject.SetActive(true);
				// silver월드가 이 씬에서 나갈시 bgm을 종료시키지 않기때문에 불러오는 시점이 중요하다 
				AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
				base.In();  // 씬 In은 파일이 보이는 시점에 연출
			});
	}

	/// <summary>
	/// Fills one character frame per slot of the active party. An empty slot passes the string "0"
	/// to its frame.
	/// </summary>
	public void SetPartyInfo()
	{
		for (int i =0; i< GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()].Length; i++)
		{
			partyUnit_Obj[i].GetComponent<CharacterFrame>().SetInfo(GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()][i].ToString());
		}
		partyPowerValue_Text.text = DataManager.Instance.GetPartyPower(GameAPI.Instance.GetPlayer_Party().use_party).ToString();

		my_Spine.gameObject.SetActive(false);
		// The large player skeleton always uses slot 0's character id; it stays hidden until that
		// asset has loaded.
		AssetBundleManager.Instance.LoadCharacterSpine(GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()][0].ToString(), my_Spine, false, () =>
			{
				my_Spine.Initialize(true);
				my_Spine.AnimationState.SetAnimation(0, "idle", true);
				my_Spine.gameObject.SetActive(true);
			});
	}

	/// <summary>
	/// The bonus area appears only when Utility.StringCheck accepts the floor's special_reward_id,
	/// and only the first entry of that gift box is shown. A non-zero level selects the SetInfo
	/// overload that also displays the level.
	/// </summary>
	private void SetMain()
	{
		if (Utility.StringCheck(GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).special_reward_id))
		{
			string dataId = GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).special_reward_id;
			bonus_Rect.gameObject.SetActive(true);

			if (GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(dataId).reward_list[0].lv != 0)
			{
				bonus_obj.GetComponent<Item_OneSlot2>().SetInfo(GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(dataId).reward_list[0].item_id, GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(dataId).reward_list[0].count, GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(dataId).reward_list[0].lv, (ENUM.ItemOneSlotType)GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(dataId).reward_list[0].type).EnableLongPressShowItemDetail();
			}
			else 
			{
				bonus_obj.GetComponent<Item_OneSlot2>().SetInfo(GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(dataId).reward_list[0].item_id, GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(dataId).reward_list[0].count, (ENUM.ItemOneSlotType)GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(dataId).reward_list[0].type).EnableLongPressShowItemDetail();
			}
		}
		else
		{
			bonus_Rect.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The restart label depends on whether free resets remain. The rule text formats the floor's
	/// role_info key with both role values. A pass condition of type 1 is shown without an
	/// argument; every other type passes condition_value.
	/// </summary>
	private void SetLocalization()
	{
		if (GameAPI.Instance.GetCave_Current().today_last_reset_count > 0)
		{
			restart_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("010000056");
		}
		else
		{
			restart_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("031000033");
		}
		nowStage_Text.text = Localization.GetString("031000001", GameAPI.Instance.GetCave_Current().today_floor);
		startTip_Text.text = Localization.GetString("031000030", GameAPI.Instance.GetCave_Current().today_last_fight_count);
		ruleTitle_Text.text = Localization.GetString("031000002");
		rule_Text.text = Localization.GetString(GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).role_info, GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).role_value1, GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).role_value2);
		passTitle_Text.text = Localization.GetString("031000003");

		if (GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).condition_type == 1)
		{
			pass_Text.text = Localization.GetString(GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).condition_info);
		}
		else
		{
			pass_Text.text = Localization.GetString(GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).condition_info, GameAPI.Instance.GetMaster_Data().cave_data.GetData(GameAPI.Instance.GetCave_Current().today_floor.ToString()).condition_value);
		}
		resetTime_Text.text = Localization.GetString("031000009", GameAPI.Instance.GetCave_Current().today_last_reset_count);
	}

	/// <summary>
	/// A successful reset re-requests the cave state, so OnCaveCurrent rebuilds the whole panel;
	/// then the confirm message is closed.
	/// </summary>
	private void OnCaveReset(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			GameAPI.Instance.Cave_Current(OnCaveCurrent);
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// A bought reset is added to the cached count locally instead of re-requesting state. For
	/// example, 0 becomes 1, so the counter text and the restart label switch to the free-reset
	/// wording, and the next press takes the reset branch.
	/// </summary>
	private void OnBuyResetCount(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			GameAPI.Instance.GetCave_Current().today_last_reset_count++;
			resetTime_Text.text = Localization.GetString("031000009", GameAPI.Instance.GetCave_Current().today_last_reset_count);
			restart_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("010000056");
			PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// On success the sweep result popup opens; the cave state is not refreshed here.
	/// </summary>
	private void OnCaveSweep(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CaveSweepResult);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// Only floors at least five below the best floor rounded down to a multiple of 5 can be swept.
	/// A best floor of 23 gives 23 - 3 - 5 = 15, so floors up to 15 qualify. A best floor of 10
	/// allows floors up to 5.
	/// </summary>
	private bool CheckSweepFloor(int nowFloor)
	{
		if (GameAPI.Instance.GetCave_Current().max_floor - (GameAPI.Instance.GetCave_Current().max_floor % 5) - 5 >= nowFloor) 
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Stores the stage id as "cave_" plus the floor padded to three digits, so floor 7 gives
	/// "cave_007". It also records the Cave panel type with GameManager and the floor with
	/// DataManager before loading the gameplay scene.
	/// </summary>
	private void OnFightStart(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			DataManager.Instance.SetStageID("cave_" + GameAPI.Instance.GetCave_Current().today_floor.ToString("000"));
			DataManager.Instance.SetLastEnteredStageInfo("cave_" + GameAPI.Instance.GetCave_Current().today_floor.ToString("000"), ENUM.StageType.Cave);
			GameManager.Instance.SetSceneAction(null, ENUM.GamePanelType.Cave);
			DataManager.Instance.SetCaveFloor(GameAPI.Instance.GetCave_Current().today_floor);
			StartCoroutine(LoadScene());
		}
		else
		{
            PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// Yields once per frame until the asynchronous scene load reports done; nothing runs after the
	/// loop.
	/// </summary>
	IEnumerator LoadScene()
	{
		AsyncOperation asyncLoad = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Gameplay");
		while (!asyncLoad.isDone) 
		{
			yield return null;
		}
	}

	/// <summary>
	/// A successful fight end re-requests the cave state so the panel is rebuilt for the updated
	/// floor and counters.
	/// </summary>
	private void OnFightEnd(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			GameAPI.Instance.Cave_Current(OnCaveCurrent);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}
}
