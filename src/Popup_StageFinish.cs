/*
 * Shows the result of a finished stage. SetInfo must come first, storing the clear time and the
 * per-condition flags. In then runs RefreshUI, which fills experience, clear time, rank, the lead
 * character's Spine, the guardian image, gold, the SSS reward, the three-star rows and the drop
 * items, and opens the panel only from AssetBundleManager's Preload callback. Rank comes from
 * DataManager's score of the flags and time, and drives both the rank icons and whether the SSS
 * reward shows. Condition rows, drop items and their group layouts are spawned from PoolManager
 * into lists that OnOut despawns, along with clearing textures and sprites.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using Spine.Unity;
using ENUM;
using CLASS;
using UnityEngine.Events;
using UnityEngine.UI.Extensions;
using DG.Tweening;

/// <summary>
/// 副本結算回報系統
/// </summary>
public class Popup_StageFinish : GamePanel
{
    #region PUBLIC

    #region INSPECTOR VARIABLES

    public RawImage guardRawImage;
    public SkeletonGraphic charSpine;
    public GameObject continueObj;
    public Text continueText;
    public Text  goldText;
    public Text clearStageTimeText;
    public Text playerLvText;
    public Text playerExpText;
    public Image expBarImage;
    public Text addExpText;
    public GameObject sssRewardItemObj;
    public GameObject rankObj;
    /// <summary>
    /// SetRank indexes entries 0 to 2, so the array needs at least three images.
    /// </summary>
    public Image[] rankImageArray;
    public ScrollSnap itemSnap;
    public GameObject itemObj, itemLayoutObj, conditionObj;
    public GameObject leftArrowObj, rightArrowObj;
    public GameObject skipObj;
    #endregion

    #endregion

    #region PRIVATE

    #region PRIVATE VARIABLES

    private int clearStageTime;
    /// <summary>
    /// Each tag is used with the same list below in both SpawnInList and DespawnList.
    /// </summary>
    private readonly string ITEM_LAYOUT_OBJ_TAG = "StageFinish_ITEM_LAYOUT_OBJ_TAG";
    private readonly string ITEM_OBJ_TAG = "StageFinish_ITEM_OBJ_TAG";
    private readonly string CONDITION_OBJ_TAG = "StageFinish_CONDITION_OBJ_TAG";
    /// <summary>
    /// Drops are grouped five to a layout: 12 drops open layouts at indices 0, 5 and 10, holding 5,
    /// 5 and 2 items.
    /// </summary>
    private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 5;

    private List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
    private List<GameObject> m_ItemObjList = new List<GameObject>();
    private List<GameObject> m_ConditionObjList = new List<GameObject>();
    /// <summary>
    /// Holds zeros until SetInfo replaces it; its length sets how many condition rows
    /// SetThreeStarCondition spawns, and a value of 1 marks a reached condition.
    /// </summary>
    private int[] threeStarConditionReachedArray = new int[3];
    #endregion
    #region MONOBEHAVIOUR METHODS
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }
    #endregion

    #region PRIVATE METHODS
    private void RegisterBtnsEvent()
    {
        EventListener.Get(skipObj).onClick = OnClickFunction;
        EventListener.Get(continueObj).onClick = OnClickFunction;
        itemSnap.onPageChange += OnPageChange;
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is read through LoadInt and _data[1] is cast directly, so it has to be an int[]
        // or the cast throws.
        clearStageTime = (int)_data[0].LoadInt();
        threeStarConditionReachedArray = (int[])_data[1];
    }

    void OnPageChange(int page)
    {
        // The left arrow hides on the first page and the right arrow on the last; with a single
        // page both are hidden.
        leftArrowObj.SetActive(page == 0 ? false : true);
        rightArrowObj.SetActive(page == itemSnap.MaxPage - 1 ? false : true);
    }

    void SetUILocalizationLabel()
    {
        continueText.text = Localization.GetString("009000028");
        Utility.GetComponent<Text>(sssRewardItemObj.transform.parent.gameObject, "Title_Text").text = Localization.GetString("010000053");
    }
    #endregion

    #region PUBLIC METHODS
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == skipObj || clickedObj == continueObj)
        {
            // Skip and continue behave identically; the scene load runs as a coroutine started on
            // this component.
            MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(null,GamePanelType.Stage);
            StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
        }
    }

    public override void In()
    {
        RefreshUI();
        // RefreshUI fills everything first; base.In runs only when Preload calls back.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(()=> base.In(), true);
    }

    protected override void OnOut()
    {
        // Alpha returns to 0 so the guardian stays invisible next time until its load callback in
        // SetGuardRawImage sets it back to 1.
        Utility.SetAlpha(guardRawImage.transform , 0);
        guardRawImage.texture = null;
        charSpine.skeletonDataAsset = null;
        for (int i = 0; i < rankImageArray.Length; i++)
        {
            rankImageArray[i].sprite = null;
        }
        // Returns the rows, items and layouts spawned into these lists during RefreshUI.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CONDITION_OBJ_TAG, m_ConditionObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG , m_ItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG , m_ItemLayoutObjList);
    }

    void RefreshUI()
    {
        SetExpAndLv();
        SetClearStageTime();
        SetRank();
        SetCharSpine();
        SetGuardRawImage();
        SetGold();
        SetSSSReward();
        SetThreeStarCondition();
        CreateAttachmentAndSetInfo();
    }

     void SetClearStageTime()
    {
        clearStageTimeText.text = string.Format(Localization.GetString("009000025"), clearStageTime);
    }

     void SetCharSpine()
    {
        // Takes the first nonzero id in the active party's slot list; if every slot is 0 the id
        // stays empty.
        string characterId = "";
        int useIndex = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party;
        foreach (int id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[useIndex.ToString()])
        {
            if (id != 0)
            {
                characterId = id.ToString();
                break;
            }
        }
        // Scale zero keeps the Spine hidden until ShowSpine has set the looping idle animation and
        // restored scale one.
        charSpine.transform.localScale = Vector3.zero;
        UnityAction callback = () =>
        {
            StartCoroutine(ShowSpine());
        };
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(characterId, charSpine, true, callback);
    }

    IEnumerator ShowSpine()
    {
        charSpine.Initialize(true);
        // Waits frame by frame because AnimationState may still be null right after Initialize.
        yield return new WaitUntil(()=> (charSpine.AnimationState != null));
        charSpine.AnimationState.SetAnimation(0, "idle", true);
        charSpine.transform.localScale = Vector3.one;
    }

    void SetSSSReward()
    {
        StageInfo stageInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo();
        // Same score and rank calculation as SetRank performs.
        StageRank rank = MonoBehaviourSingleton<DataManager>.Instance.CalculateRanKByStageScore(MonoBehaviourSingleton<DataManager>.Instance.CalculateStageScore(threeStarConditionReachedArray , clearStageTime));
        // The reward block is hidden when the reward was already claimed or the rank is anything
        // other than sss.
        if (stageInfo.sssRewardAlreadyGet || rank != StageRank.sss)
        {
            sssRewardItemObj.transform.parent.gameObject.SetActive(false);
            return;
        }
        sssRewardItemObj.transform.parent.gameObject.SetActive(true);
        Item_OneSlot2 itemScript = sssRewardItemObj.GetComponent<Item_OneSlot2>();
        itemScript.SetInfo(stageInfo.sssReward.id, stageInfo.sssReward.count, stageInfo.sssReward.type).EnableLongPressShowItemDetail().UsePreload();
    }

    void SetThreeStarCondition()
    {
        for (int i = 0; i < threeStarConditionReachedArray.Length; i++)
        {
            GameObject threeStarInstance = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CONDITION_OBJ_TAG , conditionObj, m_ConditionObjList);
            threeStarInstance.SetActive(true);
            // Row i uses the i-th key of CONST.stageThreeStarConditionLocalizationKey, so the flag
            // array can be no longer than that key array.
            Utility.GetComponent<Text>(threeStarInstance, "Text").text = Localization.GetString(CONST.stageThreeStarConditionLocalizationKey[i]);
            // A flag of exactly 1 gives white text and the lit star; any other value gives gray
            // text and the dark star.
            Utility.GetComponent<Text>(threeStarInstance, "Text").color = threeStarConditionReachedArray[i] == 1 ? Color.white :Color.gray;
            Utility.GetComponent<Image>(threeStarInstance,"Image").sprite =  threeStarConditionReachedArray[i] == 1 ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
        }
    }

     void SetRank()
     {
        // Worked values: sss moves the rank group to -629 - 120*2/4 = -689, ss to -629 - 30 =
        // -659, and any other rank stays at -629; only x changes, y is kept.
        int defaultInitX = -629;
        int moveToX = 120;
        int finalXToMove = 0;
        int finalScore = MonoBehaviourSingleton<DataManager>.Instance.CalculateStageScore(threeStarConditionReachedArray, clearStageTime);
        StageRank finalRank = MonoBehaviourSingleton<DataManager>.Instance.CalculateRanKByStageScore(finalScore);

        // The first icon always shows, the second for ss or sss, the third only for sss; all get
        // the same sprite, named from the base name plus the rank enum's name.
        rankImageArray[0].gameObject.SetActive(true);
        rankImageArray[1].gameObject.SetActive(finalRank == StageRank.ss || finalRank == StageRank.sss);
        rankImageArray[2].gameObject.SetActive(finalRank == StageRank.sss);
        for (int i = 0; i < rankImageArray.Length; i++)
        {
            rankImageArray[i].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME + finalRank);
        }

        if (finalRank == StageRank.sss)
        {
            finalXToMove = defaultInitX - (moveToX * 2 / 4);
        }
        else if (finalRank == StageRank.ss)
        {
            finalXToMove = defaultInitX - (moveToX * 1 / 4);
        }
        else
        {
            finalXToMove = defaultInitX - (moveToX * 0 / 4);
        }

        rankObj.transform.localPosition = new Vector3(finalXToMove, rankObj.transform.localPosition.y , 0);
    }

    void SetExpAndLv()
    {
        StageInfo stageInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo();
        addExpText.text = "+EXP " + stageInfo.playerExp;
        // Player_Me already holds the victory's exp (its refresh_notification): the bar starts from before it.
        int startLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level, startExp = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.exp - stageInfo.playerExp;
        // Walks back down levels while the start value is negative, adding the table entry for the
        // current level. Example: level 5 with 30 exp after gaining 100 gives -70; if entry 5 is
        // 200 the start becomes level 4 with 130. It stops at level 1 even if still negative.
        for (; startExp < 0 && startLv > 1; startLv--) startExp += MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().user_level_data.GetData(startLv.ToString()).exp;
        ExpAnimation(startLv, startExp, stageInfo.playerExp);
    }

    void ExpAnimation(int startLv, int startExp, int addExp)
    {
        // The requirement for the next level is read from the table entry startLv + 1.
        int LvUpNeedExp = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().user_level_data.GetData((startLv + 1).ToString()).exp;
        // fillImageLength is an int, so the tweened count and its text show whole numbers only.
        int fillImageLength = startExp;
        Sequence mySequence = DOTween.Sequence();
        expBarImage.fillAmount = (float)startExp / (float)LvUpNeedExp;
        playerExpText.text = startExp + "/" + LvUpNeedExp;
        playerLvText.text = "Lv." + startLv;

        // Continuing the example: entry 5 of 200 with 130 + 100 reaches it, so the bar fills to
        // 200 in 0.25 s and the next pass starts at level 5 with 0 and 100 - (200 - 130) = 30
        // left; if that falls short of entry 6, the bar tweens from 0 to 30 over 0.5 s.
        if (addExp + startExp >= LvUpNeedExp)//升等了
        {
            mySequence.Append(
            DOTween.To(() => fillImageLength, x => fillImageLength = x, LvUpNeedExp, 0.25f).SetEase(Ease.OutBack).OnUpdate(() =>
            {
                playerExpText.text = fillImageLength + "/" + LvUpNeedExp;
                expBarImage.fillAmount = (float)fillImageLength / (float)LvUpNeedExp;
            })).AppendCallback(() =>
            {
                // The next pass reads the next level's requirement and shows that level.
                ExpAnimation(startLv + 1, 0, addExp - (LvUpNeedExp - startExp));
            });
        }
        else
        {
            mySequence.Append(DOTween.To(() => fillImageLength, x => fillImageLength = x, addExp + startExp, 0.5f).SetEase(Ease.OutBack).
                OnUpdate(() =>
                {
                    playerExpText.text = fillImageLength + "/" + LvUpNeedExp;
                    expBarImage.fillAmount = (float)fillImageLength / (float)LvUpNeedExp;
                }
                ));
        }
    }
    void CreateAttachmentAndSetInfo()
    {
        GameObject itemLayoutInstance = null;
        StageInfo stageInfo = MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo();
        for (int i = 0; i < stageInfo.dropArray.Length; i++)
        {
            if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
            {
                itemLayoutInstance = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                // New groups go under the template's parent, beside it; items then go into the
                // current group.
                itemLayoutInstance.transform.SetParent(itemLayoutObj.transform.parent);
                itemLayoutInstance.SetActive(true);
            }
            GameObject targetItemInstance = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            targetItemInstance.transform.SetParent(itemLayoutInstance.transform);
            targetItemInstance.transform.localScale = new Vector3(.7f, .7f, 1);
            Item_OneSlot2 itemScript2 = targetItemInstance.GetComponent<Item_OneSlot2>();
            itemScript2.SetInfo(stageInfo.dropArray[i].id, stageInfo.dropArray[i].count, stageInfo.dropArray[i].type).HideCountText().EnableLongPressShowItemDetail().UsePreload();
            targetItemInstance.SetActive(true);
        }
    }

    void SetGuardRawImage()
    {
        string guardId = string.Empty;
        bool usingGuard = false;
        
        // Picks the first guardian, in the dictionary's enumeration order, whose guardian_using is
        // 1.
        foreach (string guardCode in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.data_Dict.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardCode).guardian_using == 1)
            {
                guardId = guardCode;
                usingGuard = true;
                break;
            }
        }
        if (usingGuard)
        {
            guardRawImage.gameObject.SetActive(true);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardian(guardId, guardRawImage,true,()=>
            {
                Utility.SetAlpha(guardRawImage.transform, 1);
            });
        }
        else
        {
            guardRawImage.gameObject.SetActive(false);
        } 
    }

    void SetGold()
    {
        goldText.text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().gold;
    }
    #endregion
    #endregion
}
