/*
 * Shows the result screen after a stage is cleared: player level and experience, clear time, coin
 * total, rank icons, the met clear conditions as stars, the active guardian, the lead unit's Spine
 * animation and the reward slots. SetInfo must run first, because In calls SetStateInfo, which
 * builds every part from the clear time and condition flags stored there plus data read from
 * GameAPI. OnIn then plays the stars one after another and reveals the tap button when they
 * finish, and a tap loads the menu scene. Stars, rank icons and reward slots come from PoolManager
 * under their own tags and go back to the pool in OnOut.
 */
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_SPStageFinish : GamePanel
{
    public GameObject star_obj;
    public GameObject rank_obj;
    public GameObject reward_obj;
    public GameObject[] starRoots_obj;
    public GameObject arrow_obj;
    public GameObject tap_btn;
    public Image exp_image;
    public RawImage guard_rawImage;
    public SkeletonGraphic unit_spine;
    public Text lv_text;
    public Text exp_text;
    public Text[] stars_text;
    public Text time_text;
    public Text gold_text;
    public Text bonus_text;
    public Text tap_text;



    private ENUM.StageType stage_type;
    /// <summary>
    /// Pool keys; each list below holds the objects spawned under the matching key, so OnOut and
    /// the Set methods can despawn them as a group.
    /// </summary>
    readonly string CLEARSTAR_ITEM_TAG = "CLEARSTAR_ITEM_TAG";
    readonly string RANK_ITEM_TAG = "RANK_ITEM_TAG";
    readonly string REWARD_ITEM_TAG = "REWARD_ITEM_TAG";

    private int clearStageTime;
    private List<GameObject> starList = new List<GameObject>();
    private List<GameObject> rankList = new List<GameObject>();
    private List<GameObject> rewardList = new List<GameObject>();

    /// <summary>
    /// One flag per clear condition, replaced as a whole by SetInfo; only entries equal to 1 count
    /// as met. Its length drives the star loops, so starRoots_obj needs at least as many entries.
    /// </summary>
    int[] threeStarConditionReachedArray = new int[3];

    private void Start()
    {
        // The tap button is only activated by OnIn or at the end of StarAnimation, so clicks reach
        // OnClickFunction after the stars have played.
        EventListener.Get(tap_btn).onClick = OnClickFunction;
    }
    /// <summary>
    /// Expects _data[0] as the clear time, _data[1] as an int[] of condition flags and _data[2] as
    /// the stage type; a value of another type at index 1 or 2 throws on the cast.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        clearStageTime = Utility.LoadInt(_data[0], 0);
        threeStarConditionReachedArray = (int[])_data[1];
        stage_type = (ENUM.StageType)_data[2];
    }

    public override void In()
    {
        // SetStateInfo runs before the base In so every text, icon and slot is filled before the
        // panel is shown and the star animation starts.
        SetStateInfo();
        base.In();
    }

    protected override void OnIn()
    {

        // Stars are animated only when at least one condition was met. With none, StarAnimation is
        // never started, so the tap button is shown directly from here.
        int stage_star_by_threeStarCondition = 0; 
        for (int i = 0; i < threeStarConditionReachedArray.Length; i++)
        {
            if (threeStarConditionReachedArray[i] == 1)
            {
                stage_star_by_threeStarCondition++;
            }
        }
        if (stage_star_by_threeStarCondition > 0)
        {
            // The first star waits one second; each later star waits 0.1 seconds after the
            // previous one finishes.
            StarAnimation(0, 1f);
        }
        else
        {
            tap_btn.SetActive(true);
        }


    }

    protected override void OnOut()
    {
        // Releases the guardian texture and Spine data loaded for this showing before the pooled
        // objects are returned.
        guard_rawImage.texture = null;
        unit_spine.skeletonDataAsset = null;
        PoolManager.Instance.DespawnList(CLEARSTAR_ITEM_TAG, starList);
        PoolManager.Instance.DespawnList(RANK_ITEM_TAG, rankList);
        PoolManager.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
    }

    public void SetStateInfo()
    {
        int nextLv = 0;
        lv_text.text = "Lv." + GameAPI.Instance.GetPlayer_Me().user_data.level;
        // Experience is measured against the next level's exp value when that level exists in
        // master data; at the highest level the current level's entry is used. Example: a level 5
        // player with a "6" entry sees exp / data["6"].exp.
        if (GameAPI.Instance.GetMaster_Data().user_level_data.ContainsKey((GameAPI.Instance.GetPlayer_Me().user_data.level + 1).ToString()))
        {
            nextLv = GameAPI.Instance.GetPlayer_Me().user_data.level + 1;
        }
        else
        {
            nextLv = GameAPI.Instance.GetPlayer_Me().user_data.level;
        }
        float maxExp = GameAPI.Instance.GetMaster_Data().user_level_data.GetData(nextLv.ToString()).exp;
        exp_text.text = GameAPI.Instance.GetPlayer_Me().user_data.exp + " / " + maxExp;
        // maxExp is a float, so this is not integer division; 300 experience against 1200 gives a
        // fill of 0.25.
        exp_image.fillAmount = GameAPI.Instance.GetPlayer_Me().user_data.exp / maxExp;
        time_text.text = Localization.GetString("009000025", clearStageTime);
        // SetThreeStarCondition must fill starList here, before OnIn animates it; SetRank and
        // SetThreeStarCondition both read the flags stored by SetInfo.
        CheckCoin();
        SetRank();
        SetThreeStarCondition();
        SetGuardRawImage();
        SetCharSpine();
        CreateItem();
        bonus_text.text = Localization.GetString("031000007");
        tap_text.text = Localization.GetString("009000028");
    }

    /// <summary>
    /// Adds the quantities of coin entries from both the fight-start loot and the victory bonus
    /// loot. Example: a 100-coin loot entry and a 50-coin bonus entry show "+150"; with no coin
    /// entries it shows "+0".
    /// </summary>
    private void CheckCoin()
    {
        int coin = 0;
        for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
        {
            if (GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type == (int)ENUM.PartyDataSelectType.coin)
            {
                coin += GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
            }
        }
        for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot.Length; i++)
        {
            if (GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot[i].reward_type == (int)ENUM.PartyDataSelectType.coin)
            {
                coin += GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot[i].quantity;
            }
        }
        gold_text.text = "+" + coin;
    }

    private void SetThreeStarCondition()
    {
        PoolManager.Instance.DespawnList(CLEARSTAR_ITEM_TAG, starList);
        // Labels are set for exactly three conditions, so stars_text and the localization key
        // array need at least three entries whatever the flag array's length.
        for (int i = 0; i < 3; i++)
        {
            stars_text[i].text = Localization.GetString(CONST.stageThreeStarConditionLocalizationKey[i]);

        }
        // Stars are spawned only for met conditions, each under the root with the same index, so
        // starList holds them in condition order without gaps. Flags {1,0,1} give two stars, under
        // roots 0 and 2.
        for (int i = 0; i < threeStarConditionReachedArray.Length; i++)
        {
            if (threeStarConditionReachedArray[i] == 1)
            {
                var star = PoolManager.Instance.SpawnInList(CLEARSTAR_ITEM_TAG, star_obj, starList);
                star.transform.SetParent(starRoots_obj[i].transform);
                star.transform.localPosition = Vector3.zero;
                star.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Fades starList[index] from alpha 0 to 1 over one second while scaling it to full size in the
    /// first 0.25 seconds, then chains to the next star or, after the last, activates the tap
    /// button. index must be valid; OnIn calls it only when some flag is 1, which matches a
    /// nonempty starList. With two stars the button appears about 1 + 1 + 0.1 + 1 = 3.1 seconds
    /// after OnIn.
    /// </summary>
    private void StarAnimation(int index, float delayTime)
    {
        float alpha = 0f;
        Sequence mySequence = DOTween.Sequence();
        mySequence.AppendInterval(delayTime)
            .Append(DOTween.To(() => alpha, x => alpha = x, 1, 1).OnUpdate(() => Utility.SetAlpha(starList[index].transform, alpha)))
            .Join(starList[index].transform.DOScale(Vector3.one, 0.25f))
            .AppendCallback(() =>
            {
                if (index + 1 < starList.Count)
                {
                    StarAnimation(index + 1, 0.1f);
                }
                else
                {
                    tap_btn.SetActive(true);
                }
            });
    }

    private void SetRank()
    {
        // DataManager turns the condition flags and clear time into a score, and the score into a
        // rank.
        int score = DataManager.Instance.CalculateStageScore(threeStarConditionReachedArray, clearStageTime);
        ENUM.StageRank rank = DataManager.Instance.CalculateRanKByStageScore(score);
        PoolManager.Instance.DespawnList(RANK_ITEM_TAG, rankList);
        // The rank decides how many icons appear: ss shows 2, s shows 3, any other rank 1.
        int rankAmount = 1;
        switch (rank)
        {
            case ENUM.StageRank.ss:
                rankAmount = 2;
                break;
            case ENUM.StageRank.s:
                rankAmount = 3;
                break;
            default:
                break;
        }
        for (int i = 0; i < rankAmount; i++)
        {
            var star = PoolManager.Instance.SpawnInList(RANK_ITEM_TAG, rank_obj, rankList);
            star.SetActive(true);
            // Every icon uses the same sprite, named by appending the rank's enum member name to
            // the base name, such as base + "ss".
            star.GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME + rank.ToString());
        }
    }

    private void SetGuardRawImage()
    {
        string guardUid = string.Empty;
        bool isGuard = false;
        // Picks the first guardian with guardian_using == 1 in the dictionary's enumeration order;
        // with none in use the raw image is hidden.
        foreach (string uid in GameAPI.Instance.GetPlayer_Guardian().guardian_data.data_Dict.Keys)
        {
            if (GameAPI.Instance.GetPlayer_Guardian().guardian_data.GetData(uid).guardian_using == 1)
            {
                guardUid = uid;
                isGuard = true;
                break;
            }
        }
        if (isGuard)
        {
            guard_rawImage.gameObject.SetActive(true);
            AssetBundleManager.Instance.LoadGuardian(guardUid, guard_rawImage);
        }
        else
        {
            guard_rawImage.gameObject.SetActive(false);
        }
    }

    private void SetCharSpine()
    {
        string unitUid = string.Empty;
        int nowPartyNumber = GameAPI.Instance.GetPlayer_Party().use_party;
        // Takes the first unit of the active party; party_data is keyed by the party number as a
        // string.
        unitUid = GameAPI.Instance.GetPlayer_Party().party_data[nowPartyNumber.ToString()][0].ToString();
        // The load callback starts WaitUnitSpine, which needs the newly assigned Spine data to
        // initialize.
        AssetBundleManager.Instance.LoadCharacterSpine(unitUid, unit_spine, false, () => { StartCoroutine(WaitUnitSpine()); });
    }

    IEnumerator WaitUnitSpine()
    {
        // Initialize(true) rebuilds the skeleton from the new data; the animation state may not
        // exist at once, so the coroutine checks every frame until it does before looping "attack"
        // on track 0.
        unit_spine.Initialize(true);

        yield return new WaitUntil(() =>
        {
            return unit_spine.AnimationState != null;
        });

        unit_spine.AnimationState.SetAnimation(0, "attack", true);
    }


    /// <summary>
    /// Spawns one pooled slot per fight-start loot entry, then one per victory bonus entry, in that
    /// order. Experience items and equipment use the overload that takes a level (reward_lv for
    /// loot, 0 for bonus); other items use the shorter one, and coins get no long-press detail.
    /// </summary>
    private void CreateItem()
    {
        for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
        {
            APIClass.Dungeon_Fight_Start.Reward_Data listData = GameAPI.Instance.GetDungeon_Fight_Start().dungeon_loot[i];

            var list = PoolManager.Instance.SpawnInList(REWARD_ITEM_TAG, reward_obj, rewardList);
            var rewardItem = list.GetComponentInChildren<Item_OneSlot2>(true);
            if (listData.reward_type == (int)ENUM.PartyDataSelectType.item)
            {
                if (DataManager.Instance.GetItemType(listData.reward_id) == (int)ENUM.ItemType.ExpItem || DataManager.Instance.GetItemType(listData.reward_id) == (int)ENUM.ItemType.Equip)
                {
                    rewardItem.SetInfo(listData.reward_id, listData.quantity, listData.reward_lv, (ENUM.ItemOneSlotType)listData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    rewardItem.SetInfo(listData.reward_id, listData.quantity, (ENUM.ItemOneSlotType)listData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else if (listData.reward_type == (int)ENUM.PartyDataSelectType.coin)
            {
                rewardItem.SetInfo(listData.reward_id, listData.quantity, (ENUM.ItemOneSlotType)listData.reward_type);
            }
            list.SetActive(true);

        }

        for (int i = 0; i < GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot.Length; i++)
        {
            APIClass.Dungeon_Fight_Victory.Reward_Data listData = GameAPI.Instance.GetDungeon_Fight_Victory().bonus_loot[i];
            var list = PoolManager.Instance.SpawnInList(REWARD_ITEM_TAG, reward_obj, rewardList);
            var rewardItem = list.GetComponentInChildren<Item_OneSlot2>(true);
            if (listData.reward_type == (int)ENUM.PartyDataSelectType.item)
            {
                if (DataManager.Instance.GetItemType(listData.reward_id) == (int)ENUM.ItemType.ExpItem || DataManager.Instance.GetItemType(listData.reward_id) == (int)ENUM.ItemType.Equip)
                {
                    rewardItem.SetInfo(listData.reward_id, listData.quantity, 0, (ENUM.ItemOneSlotType)listData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    rewardItem.SetInfo(listData.reward_id, listData.quantity, (ENUM.ItemOneSlotType)listData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else if (listData.reward_type == (int)ENUM.PartyDataSelectType.coin)
            {
                rewardItem.SetInfo(listData.reward_id, listData.quantity, (ENUM.ItemOneSlotType)listData.reward_type);
            }
            list.SetActive(true);
        }
    }


    private void OnClickFunction(GameObject btn)
    {
        // Only the tap button is wired here; it plays a click sound and loads the Menu scene
        // through GameManager's coroutine.
        if (btn == tap_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con01");

            StartCoroutine(GameManager.Instance.LoadScene("Menu"));
        }

    }
}
