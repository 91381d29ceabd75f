using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Spine.Unity;
using UnityEngine.Events;

/// <summary>
/// Loading panel that preloads what the next scene needs, then animates out and opens the target
/// panel or popup.
/// </summary>
public class Loading_Main : GamePanel
{
    public GameObject tip_Obj = null;
    public GameObject loading_Obj = null;

    public RawImage background_rawImage = null;

    public Text titleText = null;
    public Text tipText = null;
    public Text loadingText = null;

    #region Override

    /// <summary>
    /// The panel only enters once the loading background has been loaded into background_rawImage;
    /// base.In() runs inside that callback.
    /// </summary>
    public override void In()
    {
        AssetBundleManager.Instance.LoadBackground("loading_bg", background_rawImage, false, () =>
        {
            base.In();
        });
    }

    protected override void OnIn()
    {
        RandomTip();
    }

    protected override void OnOut()
    {
        // Leaving removes the Loading panel from PanelManager rather than hiding it.
        PanelManager.Instance.RemovePanel(ENUM.GamePanelType.Loading);
    }

    #endregion

    #region Other Method

    /// <summary>
    /// Starts the chain: tip rotation runs immediately, and the tip box scales from zero to full in
    /// 0.25s before the character spine is set up.
    /// </summary>
    private void RandomTip()
    {
        titleText.text = Localization.GetString("016000002");
        loadingText.text = Localization.GetString("016000001");

        StartCoroutine(randTween(0));

        RectTransform rect = tip_Obj.GetComponent<RectTransform>();
        rect.localScale = Vector3.zero;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(rect.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack)).AppendCallback(() =>
        {
            SetSpine();
        });
    }

    /// <summary>
    /// Shows the tip whose key is read at 16000028 + i, then after 2 seconds starts another
    /// coroutine for a random index from 0 to 18 (Random.Range excludes the upper int bound). Each
    /// run starts the next, so it loops until the panel's coroutines stop.
    /// </summary>
    private IEnumerator randTween(int i)
    {
        string tipstring = Utility.LoadString(16000028 + i , string.Empty);

        // The looked-up value gets a leading "0" before localization, giving a key shaped like the
        // literal keys above.
        tipText.text = Localization.GetString("0" + tipstring);

        yield return new WaitForSeconds(2f);

        int rand = Random.Range(0, 19);

        StartCoroutine(randTween(rand));
    }

    private void SetSpine()
    {
        SkeletonGraphic tempSkeleton = Utility.GetComponent<SkeletonGraphic>(loading_Obj, "Character_Spine");
        // The spine starts fully transparent so it can fade in once its model is loaded.
        tempSkeleton.color = new Color(1f, 1f, 1f, 0f);

        string[] tempStr = new string[]
        {
            "105", "107", "108", "115", "117", "121", "125", "138", "147", "156", "132"
        };

        // One model id is picked at random from the list each time the panel enters.
        string modelId = tempStr[Random.Range(0, tempStr.Length)];

        AssetBundleManager.Instance.LoadCharacterSpine(modelId, tempSkeleton, false, () =>
        {
            // Initialize(true) rebuilds the skeleton after the new spine data has been assigned,
            // before the walk animation is set on track 0 with looping.
            tempSkeleton.Initialize(true);
            tempSkeleton.gameObject.SetActive(true);
            tempSkeleton.AnimationState.SetAnimation(0, "walk", true);

            float alpha = 0f;

            // Fades the character from alpha 0 to 1 over 1 second.
            DOTween.To(() => alpha, x => alpha = x, 1f, 1f).OnUpdate(() =>
            {
                tempSkeleton.color = new Color(1f, 1f, 1f, alpha);
            });

            // The loading bar animation, and through it the asset loading, only starts after the
            // character spine has loaded.
            SetLoadingAnimation();
        });
    }

    private void SetLoadingAnimation()
    {
        Text loadingText = Utility.GetComponent<Text>(loading_Obj, "Background/Loading_Text");
        RectTransform backgroundRect = Utility.GetComponent<RectTransform>(loading_Obj, "Background/Background_Image");

        Utility.SetAlpha(loadingText.transform, 0f);
        Utility.SetAlpha(backgroundRect.transform, 0f);

        // The bar starts at zero width and grows to 665 while its height stays 43.
        backgroundRect.sizeDelta = new Vector2(0f, 43f);

        float alpha = 0f;

        Sequence s = DOTween.Sequence();
        s.Append(backgroundRect.DOSizeDelta(new Vector2(665f, 43f), 1f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => alpha, x => alpha = x, 1f, 1f).OnUpdate(() =>
            {
                Utility.SetAlpha(backgroundRect.transform, alpha);
                Utility.SetAlpha(loadingText.transform, alpha);
            }))
        .AppendCallback(() =>
        {
            // Loading begins only when the bar intro sequence has finished.
            StartCoroutine(LoadAsset());
        });
    }

    /// <summary>
    /// Reverses the intro over 1 second (the tip box shrinks in 0.5s), then shows the target game
    /// panel.
    /// </summary>
    private void OutAnimation(ENUM.GamePanelType targetType)
    {
        Text loadingText = Utility.GetComponent<Text>(loading_Obj, "Background/Loading_Text");
        RectTransform backgroundRect = Utility.GetComponent<RectTransform>(loading_Obj, "Background/Background_Image");
        SkeletonGraphic tempSkeleton = Utility.GetComponent<SkeletonGraphic>(loading_Obj, "Character_Spine");
        RectTransform tipRect = tip_Obj.GetComponent<RectTransform>();

        float alpha = 1f;

        Sequence s = DOTween.Sequence();
        s.Append(backgroundRect.DOSizeDelta(new Vector2(0f, 43f), 1f).SetEase(Ease.InBack))
            .Join(tipRect.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack))
            .Join(DOTween.To(() => alpha, x => alpha = x, 0f, 1f).OnUpdate(() =>
            {
                Utility.SetAlpha(backgroundRect.transform, alpha);
                Utility.SetAlpha(loadingText.transform, alpha);

                tempSkeleton.color = new Color(1f, 1f, 1f, alpha);
            }))
        .AppendCallback(() =>
        {
            PanelManager.Instance.ShowPanel(targetType, 0f);
        });
    }

    /// <summary>
    /// Same exit as the game-panel overload, but it closes this panel before opening a popup.
    /// </summary>
    private void OutAnimation(ENUM.PopPanelType targetType)
    {
        Text loadingText = Utility.GetComponent<Text>(loading_Obj, "Background/Loading_Text");
        RectTransform backgroundRect = Utility.GetComponent<RectTransform>(loading_Obj, "Background/Background_Image");
        SkeletonGraphic tempSkeleton = Utility.GetComponent<SkeletonGraphic>(loading_Obj, "Character_Spine");
        RectTransform tipRect = tip_Obj.GetComponent<RectTransform>();

        float alpha = 1f;

        Sequence s = DOTween.Sequence();
        s.Append(backgroundRect.DOSizeDelta(new Vector2(0f, 43f), 1f).SetEase(Ease.InBack))
            .Join(tipRect.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack))
            .Join(DOTween.To(() => alpha, x => alpha = x, 0f, 1f).OnUpdate(() =>
            {
                Utility.SetAlpha(backgroundRect.transform, alpha);
                Utility.SetAlpha(loadingText.transform, alpha);

                tempSkeleton.color = new Color(1f, 1f, 1f, alpha);
            }))
        .AppendCallback(() =>
        {
            Out(null);
            PanelManager.Instance.ShowPopPanel(targetType);
        });
    }

    /// <summary>
    /// Runs the action after a 0.25s wait.
    /// </summary>
    private IEnumerator Delay(UnityAction action)
    {
        yield return new WaitForSeconds(0.25f);

        action();
    }

    /// <summary>
    /// Queues every asset the battle needs, then calls Preload, which runs action when it finishes.
    /// tempList holds ids already queued so a unit shared by several sources is loaded only once.
    /// </summary>
    private void LoadGameplayResource(UnityAction action)
    {
        List<string> tempList = new List<string>();

        AssetBundleManager.Instance.LoadSpineEffect("battle_spawn_0", null, false);
        AssetBundleManager.Instance.LoadSpineEffect("battle_death_0", null, false);            

        AssetBundleManager.Instance.LoadSound("boss_sound");
        AssetBundleManager.Instance.LoadSound("pvp_fight");
        AssetBundleManager.Instance.LoadSound("battle_clear");
        AssetBundleManager.Instance.LoadSound("sys_sh_stu01");
        AssetBundleManager.Instance.LoadSound("bat_ph_co");

        // The stage must be set first, because StageData and StageTypeData are read below.
        GameplayManager.Instance.SetStage(DataManager.Instance.CurrentStageID);

        APIClass.Player_Party playerParty = GameAPI.Instance.GetPlayer_Party();
        string currentParty = playerParty == null ? string.Empty : Utility.LoadString(playerParty.use_party, string.Empty);

        // Party members come from the party named by use_party; slot value 0 is skipped. The editor test
        // (GameplayTest) has no server party: its test party's models load as GenerateParty makes the units.
        foreach (int unitId in playerParty == null ? new int[0] : playerParty.party_data[currentParty])
        {
            if (unitId != 0)
            {
                if (!tempList.Contains(Utility.LoadString(unitId, string.Empty)))
                {
                    tempList.Add(Utility.LoadString(unitId, string.Empty));

                    AssetBundleManager.Instance.LoadCharacterHead(Utility.LoadString(unitId, string.Empty));
                    AssetBundleManager.Instance.LoadCharacterSpine(Utility.LoadString(unitId, string.Empty));
                    AssetBundleManager.Instance.LoadCharacterSkill(Utility.LoadString(unitId, string.Empty));
                }
            }
        }

        APIClass.Player_Enter_Stage playerEnterStage = GameAPI.Instance.GetPlayer_Enter_Stage();

        // The support unit gets its head and skill loaded but not its spine.
        if (playerEnterStage != null && Utility.StringCheck((string)playerEnterStage.support_unit_data.unit_id))
        {
            string supportUnitId = (string)playerEnterStage.support_unit_data.unit_id;

            if (!tempList.Contains(supportUnitId))
            {
                tempList.Add(supportUnitId);

                AssetBundleManager.Instance.LoadCharacterHead(supportUnitId);
                AssetBundleManager.Instance.LoadCharacterSkill(supportUnitId);
            }
        }

        // Up to three battle backgrounds; empty ids are skipped.
        for (int i = 0; i < 3; i++)
        {
            string tempBackgroundID = string.Empty;

            switch (i)
            {
                case 0:
                    tempBackgroundID = GameplayManager.Instance.StageData.battle_bg_1;
                    break;

                case 1:
                    tempBackgroundID = GameplayManager.Instance.StageData.battle_bg_2;
                    break;

                case 2:
                    tempBackgroundID = GameplayManager.Instance.StageData.battle_bg_3;
                    break;
            }

            if (Utility.StringCheck(tempBackgroundID))
            {
                AssetBundleManager.Instance.LoadBackground(tempBackgroundID);
            }
        }

        string stageBGMPath = string.Empty;

        ENUM.StageType stageType = (ENUM.StageType)(int)GameplayManager.Instance.StageData.type;

        switch (stageType)
        {
            case ENUM.StageType.Arena:
                {
                    stageBGMPath = "pvp_bgm_Loop";

                    APIClass.Player_User_Teaminfo playerTeamInfo = GameAPI.Instance.GetPlayer_User_Teaminfo();

                    for (int i = 0; i < playerTeamInfo.teaminfo_data.Length; i++)
                    {
                        // Arena opponents are deduplicated by model id for spines and by unit id
                        // for skills, and both share one list.
                        if (!tempList.Contains((string)DataManager.Instance.GetCharacterData((string)playerTeamInfo.teaminfo_data[i].unit_id).model_id))
                        {
                            tempList.Add((string)DataManager.Instance.GetCharacterData((string)playerTeamInfo.teaminfo_data[i].unit_id).model_id);

                            AssetBundleManager.Instance.LoadCharacterSpine((string)DataManager.Instance.GetCharacterData((string)playerTeamInfo.teaminfo_data[i].unit_id).model_id);
                        }

                        if (!tempList.Contains(Utility.LoadString(playerTeamInfo.teaminfo_data[i].unit_id, string.Empty)))
                        {
                            tempList.Add(Utility.LoadString(playerTeamInfo.teaminfo_data[i].unit_id, string.Empty));

                            AssetBundleManager.Instance.LoadCharacterSkill(Utility.LoadString(playerTeamInfo.teaminfo_data[i].unit_id, string.Empty));
                        }
                    }
                    break;
                }

            default:
                {
                    stageBGMPath = "battle01_bgm_Loop";

                    // Enemy spines are loaded for every entry with no duplicate check. Only bosses
                    // get the full character, name, and the boss BGM.
                    for (int i = 0; i < GameplayManager.Instance.StageData.ene_group.Length; i++)
                    {
                        APIClass.Master_Data.Enemy_Group_Data.Enemy_List[] enemyList = GameAPI.Instance.GetMaster_Data().enemy_group_data.GetData((string)GameplayManager.Instance.StageData.ene_group[i]).enemy_list;

                        for (int j = 0; j < enemyList.Length; j++)
                        {
                            CharacterStatManager.Data calculatedStat = CharacterStatManager.Instance.ConvertToData(enemyList[j]);

                            AssetBundleManager.Instance.LoadCharacterSpine((string)DataManager.Instance.GetCharacterData((string)calculatedStat.id).model_id);

                            string bossModelId = (string)DataManager.Instance.GetCharacterData((string)enemyList[j].id).model_id;

                            if (enemyList[j].type == ENUM.EnemyType.BOSS)
                            {
                                if (!tempList.Contains(bossModelId))
                                {
                                    tempList.Add(bossModelId);

                                    AssetBundleManager.Instance.LoadCharacter(bossModelId);
                                    AssetBundleManager.Instance.LoadCharacterName(bossModelId);
                                }

                                AssetBundleManager.Instance.LoadBGM("battle02_bgm_Loop");
                            }
                        }
                    }
                    break;
                }
        }

        // A guardian is loaded only when the stage type sets lock_guardian.
        string usingGuardianId = GameplayManager.Instance.StageTypeData.lock_guardian ? DataManager.Instance.GetUsingGuardian() : string.Empty;
        
        if(Utility.StringCheck(usingGuardianId))
        {
            AssetBundleManager.Instance.LoadGuardianSpine(usingGuardianId);
        }

        // Bosses may already have queued battle02 above; the stage BGM is still loaded.
        AssetBundleManager.Instance.LoadBGM(stageBGMPath);

        AssetBundleManager.Instance.Preload(action);
    }

    /// <summary>
    /// What gets loaded, and where the panel goes afterwards, depends on the active scene and,
    /// inside Menu, on the scene it came from.
    /// </summary>
    private IEnumerator LoadAsset()
    {
        Scene currentScene = SceneManager.GetActiveScene();

        switch(currentScene.name)
        {
            case "Menu":
                {
                    StartCoroutine(PanelManager.Instance.PreloadPanel(new ENUM.GamePanelType[]
                    {
                        ENUM.GamePanelType.Title,
                        ENUM.GamePanelType.Loading,
                        ENUM.GamePanelType.Gameplay
                    }));

                    // Waits until the Title, Loading and Gameplay panels are fully preloaded
                    // before any API calls.
                    yield return new WaitUntil(() => PanelManager.Instance.PreloadProgress() >= 1f);

                    switch (GameManager.Instance.FromSceneName)
                    {
                        case "Title":
                            {
                                APIClass.Login loginParam = GameAPI.Instance.GetLogin();
                                // The login session must be set before SetStart and the queued
                                // requests, which run on Execute.
                                GameAPI.Instance.SetSession(loginParam.session);

                                GameAPI.Instance.SetStart();
                                GameManager.Instance.System_Get_Big_Banner(null);
                                GameAPI.Instance.Event_First_Transaction(null, true);
                                GameAPI.Instance.Event_Get_Sign_In_Form(null, true);
                                GameAPI.Instance.Player_Practice_Query(null, true);
                                GameAPI.Instance.Player_User_Info(GameAPI.Instance.GetLogin().uid, null, true);
                                GameAPI.Instance.Player_Ranking_Realtime_List(null, true);
                                DataManager.Instance.Player_Shop_Info(new int[] { 6 }, null);
                                GameAPI.Instance.Player_Guardian(null, true);
                                GameAPI.Instance.Player_Stage(null, true);
                                GameAPI.Instance.Player_Unit(null, true);
                                GameAPI.Instance.Player_Stage_Treasure_Info(null, true);
                                GameAPI.Instance.Player_Vip_Status(null, true);
                                GameManager.Instance.Player_Query_Quartz(null);
                                GameAPI.Instance.Player_Item(null, true);
                                GameAPI.Instance.Friend_List(null, true);
                                GameAPI.Instance.Friend_Recommend_List(null, true);
                                GameAPI.Instance.Friend_Agree_List(null, true);

                                GameManager.Instance.Player_Me(() =>
                                {
                                    GameAPI.Instance.Player_Party((isSuccess, errorCode, userData) =>
                                    {
                                        if (isSuccess)
                                        {
                                            // Fills in every missing party slot "1" through "6"
                                            // with the leader unit plus four empty slots, then
                                            // saves all parties before leaving for the lobby.
                                            for (int i = 1; i < 7; i++)
                                            {
                                                if (!GameAPI.Instance.GetPlayer_Party().party_data.ContainsKey(i.ToString()))
                                                {
                                                    GameAPI.Instance.GetPlayer_Party().party_data.Add(i.ToString(), new int[] { GameAPI.Instance.GetPlayer_Me().user_data.leader_unit, 0, 0, 0, 0 });
                                                }
                                            }

                                            GameAPI.Instance.Player_Set_Party_All(GameAPI.Instance.GetPlayer_Party().party_data, GameAPI.Instance.GetPlayer_Party().use_party, (isSuccess1, errorCode1, userData1) =>
                                            {
                                                EventManager.Instance.LoadCheckPoint(() =>
                                                {
                                                    OutAnimation(ENUM.GamePanelType.GameLobby);
                                                });
                                            }, true);
                                        }
                                    }, true);
                                });

                                GameAPI.Instance.Execute();
                                break;
                            }

                        case "Gameplay":
                            {
                                // Puts the lobby in the back history when returning from gameplay
                                // to some other panel.
                                if (GameManager.Instance.TargetPanelType != ENUM.GamePanelType.GameLobby)
                                {
                                    PanelManager.Instance.AddPastPanel(ENUM.GamePanelType.GameLobby);
                                }

                                GameManager.Instance.ExecuteSceneAction();
                                GameAPI.Instance.SetStart();

                                GameAPI.Instance.Player_Ranking_Realtime_List(null, true);
                                GameAPI.Instance.Player_Item(null, true);

                                GameManager.Instance.Player_Me(() =>
                                {
                                    OutAnimation(GameManager.Instance.TargetPanelType);
                                });

                                GameAPI.Instance.Execute();
                                break;
                            }
                    }

                    break;
                }

            case "Gameplay":
                {
                    EventManager.Instance.RefreshCamera();

                    LoadGameplayResource(() =>
                    {
                        GameplayManager.Instance.PreGame(() =>
                        {
                            OutAnimation(ENUM.GamePanelType.Gameplay);
                        });
                    });

                    break;
                 }

            case "GameplayTest":
                {
                    // The test scene opens the editor-test popup only when it came from
                    // GameplayTest or Gameplay; from any other scene the panel stays put.
                    if(GameManager.Instance.FromSceneName == "GameplayTest" || GameManager.Instance.FromSceneName == "Gameplay")
                    {
                        PanelManager.Instance.SetPopPanelInfo(global::ENUM.PopPanelType.EditorTest, new object[] { true });
                        OutAnimation(ENUM.PopPanelType.EditorTest);
                    }
                    break;
                }
        }
    }

    #endregion
}
