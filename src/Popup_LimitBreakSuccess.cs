/*
 * Plays a limit-break success popup for one unit: it shows the unit's new stats and its old and
 * new quality names, then plays an animation in which four material slots burst into fire, fly to
 * the unit and fade its mask in step by step. SetInfo stores the unit id and display mode and
 * fills the stat, icon and name text. In resets the scene and loads either a flat image or a Spine
 * skeleton, and OnIn starts the DOTween sequence. A tap on tab_btn skips the running animation, or
 * closes the popup once isShowEnd is set.
 */
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 界面 - 突破 - 完成
/// </summary>
public class Popup_LimitBreakSuccess : GamePanel
{
    [Header("特效")]
    public ParticleSystem[] fireEffect_particle = new ParticleSystem[4];
    public ParticleSystem slash_particle;
    public ParticleSystem levelUp_particle;
    public ParticleSystem hit_particle;

    [Header("素材")]
    public GameObject moveEnd_obj;
    /// <summary>
    /// Pivots that MoveFireEffect spins a full turn while the fire particle with the same index
    /// flies to it.
    /// </summary>
    public GameObject[] fireRoot_obj = new GameObject[4];

    [Header("數值")]
    public GameObject power_obj;
    public GameObject attack_obj;
    public GameObject hp_obj;
    public GameObject pDef_obj;
    public GameObject mDef_obj;
    public GameObject state_obj;
    public GameObject updateBoard_obj;
    public GameObject limit_obj;

    [Header("其他")]
    public GameObject tabTip_obj;
    /// <summary>
    /// Material slots, filled by SetIcon from the quality's material items followed by the "breath"
    /// item; they fade out as their fire plays.
    /// </summary>
    public GameObject[] mats_obj = new GameObject[4];
    public Vector3[] fireRootList;
    public GameObject tab_btn;
    public RawImage unit_image;
    public Image mask_image;
    public Image bg_image;
    public Text tip_text;
    public Text newQuality_text;
    public Text oldQuality_text;
    public SkeletonGraphic spine_Skeleton;

    /// <summary>
    /// Main timeline. Animation kills and rebuilds it, and SkipAnimation jumps it to the end.
    /// </summary>
    private Sequence limitBreakSequence;
    private APIClass.Master_Data.Char_Quality_Data quality_data;
    private readonly string EFFECT_ITEM_TAG = "EFFECT_ITEM";                    //佇列特效的TAG
    private List<GameObject> effectList = new List<GameObject>();               //佇列特效列表
    private string unitID = string.Empty;
    private string qualityKey = string.Empty;
    /// <summary>
    /// Picks the flat character image (true) or the Spine skeleton (false). CheckSDUnit and the
    /// loading code in In both branch on it.
    /// </summary>
    private bool isRawImage = true;
    /// <summary>
    /// Anchored position the flat unit image is reset to on every In.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-226f, -127f);    // 卡片 預設位置                   
    /// <summary>
    /// Set only by the final callback of the timeline; OnClickFunction uses it to choose between
    /// skipping and closing.
    /// </summary>
    private bool isShowEnd;    //是否播完

    private void Start()
    {
        // The same handler serves every tap, so the meaning of a tap depends on isShowEnd.
        EventListener.Get(tab_btn).onClick += OnClickFunction;
    }

    /// <summary>
    /// 進入後做動畫
    /// </summary>
    public override void In()
    {
        // Relies on unitID and isRawImage already stored by SetInfo. Both displays stay hidden
        // until their asset is ready.
        unit_image.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(false);
        AnimationInit();
        if (isRawImage)
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unitID, unit_image, true, null);
        else
        {
            // For Spine, the skeleton is shown only after WaitUnitSpine sees its AnimationState,
            // not in the Preload callback below.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(unitID, spine_Skeleton, true, () =>
            {
                StartCoroutine(WaitUnitSpine());
            }
            );
        }

        // Only after Preload reports completion is the end point placed and base.In called. For
        // Spine only the x of the skeleton is kept, with y and z set to 0.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            if (isRawImage)
            {
                moveEnd_obj.transform.localPosition = unit_image.transform.localPosition;
                unit_image.gameObject.SetActive(true);
                spine_Skeleton.gameObject.SetActive(false);
            }
            else
            {
                moveEnd_obj.transform.localPosition = new Vector3(spine_Skeleton.transform.localPosition.x, 0, 0);
            }
            unit_image.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
            MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.wide, unitID.ToString(), unit_image);
            base.In();
        }, true);
    }

    protected override void OnIn()
    {
        Animation();
    }

    /// <summary>
    /// _data[0] is the unit id and _data[1] the raw-image flag. A missing or unreadable flag falls
    /// back to false, so the Spine path is used. The quality key is the unit's current quality
    /// level as a string.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        unitID = Utility.LoadString(_data[0], string.Empty);
        isRawImage = Utility.LoadBool(_data[1], false);
        qualityKey = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID).quality_lv.ToString();
        quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_quality_data.GetData(qualityKey);
        SetIcon();
        SetState();
        SetInfo();
    }

    //Wait until spine loaded
    IEnumerator WaitUnitSpine()
    {
        // Waits frame by frame until the skeleton has an AnimationState, then loops "idle" and
        // swaps the flat image for the skeleton.
        spine_Skeleton.Initialize(true);
        yield return new WaitUntil(() => spine_Skeleton.AnimationState != null);
        //輪播動畫
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        unit_image.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 設置icon
    /// </summary>
    private void SetIcon()
    {
        // The two lists are filled in step, so index i holds both the icon and the frame quality
        // of one item. The material entries come first and "breath" is appended last.
        List<string> materIconList = new List<string>();
        List<int> qualityList = new List<int>();
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_quality_data.GetData(qualityKey).material.Keys)
        {
            materIconList.Add(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(key).icon_resource);
            qualityList.Add(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(key).quality);
        }
        materIconList.Add(MonoBehaviourSingleton<DataManager>.Instance.GetItemData("breath").icon_resource);
        qualityList.Add(MonoBehaviourSingleton<DataManager>.Instance.GetItemData("breath").quality);
        // Reads the lists by index up to mats_obj.Length, so the quality's materials plus "breath"
        // must supply at least that many entries.
        for (int i = 0; i < mats_obj.Length; i++)
        {
            mats_obj[i].GetComponent<Image>("Frame_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + qualityList[i]);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(materIconList[i], mats_obj[i].GetComponent<RawImage>("Item_RawImage"), true, null);
        }
    }

    /// <summary>
    ///各項數值
    /// </summary>
    private void SetState()
    {
        // Stats come from the unit's current data, which already holds the raised quality, so the
        // panel shows values after the break.
        CharacterStatManager.Data curCharStatData = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unitID, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID));

        // 戰力
        int combat = MonoBehaviourSingleton<CharacterStatManager>.Instance.Power(MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unitID, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID)));
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(power_obj, Localization.GetString("036000033"), combat.ToString());
        power_obj.GetComponent<Image>("TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_0");

        // 攻防設置
        // 物攻or魔攻
        int PM;
        // Warriors show physical attack and every other career shows magic attack. PM carries the
        // chosen type (1 or 2) into the icon sprite name.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) == ENUM.CharCareerType.warrior)
        {
            attack_obj.GetComponent<Text>("Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(1);
            attack_obj.GetComponent<Text>("Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(1, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(curCharStatData, ENUM.StatType.p_atk));
            PM = 1;
        }
        else
        {
            attack_obj.GetComponent<Text>("Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(2);
            attack_obj.GetComponent<Text>("Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(2, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(curCharStatData, ENUM.StatType.m_atk));
            PM = 2;
        }
        attack_obj.GetComponent<Image>("TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + PM);

        // Hp
        hp_obj.GetComponent<Text>("Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(3);
        hp_obj.GetComponent<Text>("Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(3, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(curCharStatData, ENUM.StatType.hp));
        hp_obj.GetComponent<Image>("TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 3);

        // 物防
        pDef_obj.GetComponent<Text>("Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(4);
        pDef_obj.GetComponent<Text>("Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(4, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(curCharStatData, ENUM.StatType.p_def));
        pDef_obj.GetComponent<Image>("TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 4);

        // 魔防
        mDef_obj.GetComponent<Text>("Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(5);
        mDef_obj.GetComponent<Text>("Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(5, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(curCharStatData, ENUM.StatType.m_def));
        mDef_obj.GetComponent<Image>("TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 5);
    }

    /// <summary>
    /// 其他顯示
    /// </summary>
    private void SetInfo()
    {
        // The new name uses the current quality key. The old name uses the key one lower, so
        // quality "5" is compared against "4".
        tip_text.text = Localization.GetString("036000151");
        string color = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(qualityKey).color;
        int star = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(qualityKey).quality_star;
        // A star count above zero adds a suffix, for example 2 becomes " + 2". A count of 0 adds
        // nothing.
        string star_str = star > 0 ? " + " + star : string.Empty;
        newQuality_text.text = Localization.GetString((string)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).name) + star_str;
        newQuality_text.color = Utility.HexToColor(color);
        int oldQualityKey = int.Parse(qualityKey) - 1;
        color = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(oldQualityKey.ToString()).color;
        star = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(oldQualityKey.ToString()).quality_star;
        star_str = star > 0 ? " + " + star : string.Empty;
        oldQuality_text.text = Localization.GetString((string)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID).name) + star_str;
        oldQuality_text.color = Utility.HexToColor(color);
    }

    /// <summary>
    /// 播完動畫
    /// </summary>
    private void Animation()
    {
        // Kills any earlier run, so calling this again does not stack two timelines.
        limitBreakSequence.Kill();
        limitBreakSequence = DOTween.Sequence();
        float alpha = 0;
        // Timing: the mask darkens over 0.5s, and ShowFires starts at 0.5s. The four fires start
        // 0.75s apart and each fade lasts 1s, so the last ends at 3.25s, inside the 3.5s wait.
        // MoveFireEffect starts at 4.0s, and its last flight ends after 1.5+1+0.25 = 2.75s, inside
        // the 4s wait. The hit then lands at 8.0s.
        limitBreakSequence.Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.5f))
            .AppendCallback(() => ShowFires()).AppendInterval(3.5f)
            .AppendCallback(() => MoveFireEffect()).AppendInterval(4f)
            .AppendCallback(() =>
            {
                hit_particle.Play();
                //最後隱藏圖
                CheckSDUnit().SetAlpha(0);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_ic03");
            }).Append(bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0, 221), 0.25f).SetEase(Ease.OutBack))
            .Join(limit_obj.GetComponent<RectTransform>().DOLocalMoveX(0, 0.25f).SetEase(Ease.OutBack))
            .Join(state_obj.GetComponent<RectTransform>().DOLocalMoveX(390.5f, 0.25f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() => limit_obj.transform.SetAlpha(alpha)))
            .Join(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f).OnUpdate(() => state_obj.transform.SetAlpha(alpha))).AppendCallback(() =>
            {
                // Reached naturally or through SkipAnimation's Complete call, and it turns the
                // next tap into a close.
                tabTip_obj.SetActive(true);
                isShowEnd = true;
            });
    }

    /// <summary>
    /// 依序顯示要進化的素材
    /// </summary>
    private void ShowFires()
    {
        // Each coroutine waits index × 0.75s, so the materials ignite one after another at 0,
        // 0.75, 1.5 and 2.25s.
        for (int i = 0; i < mats_obj.Length; i++)
        {
            StartCoroutine(PlayFireEffect(i));
        }
    }

    /// <summary>
    /// 依序跑移動動畫
    /// </summary>
    private void MoveFireEffect()
    {
        // Both durations are 1s. The coroutine's parameters are declared as moveSpeed then
        // rotSpeed.
        float moveSpeed = 1f, rotSpeed = 1f;
        for (int i = 0; i < mats_obj.Length; i++)
        {
            StartCoroutine(MoveFireEffect(i, rotSpeed, moveSpeed));
        }
    }
    
    /// <summary>
    /// 顯示單個火元素
    /// </summary>
    private IEnumerator PlayFireEffect(int index)
    {
        yield return new WaitForSeconds(index * 0.75f);
        float alpha = 1f;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_fi01");
        fireEffect_particle[index].Play();
        DOTween.To(() => alpha, x => alpha = x, 0, 1f).OnUpdate(() =>
        {
           mats_obj[index].transform.SetAlpha(alpha);
        });
    }

    /// <summary>
    /// 移動火元素
    /// </summary>
    private IEnumerator MoveFireEffect(int index, float moveSpeed, float rotSpeed)
    {
        yield return new WaitForSeconds(index * 0.5f);
        // Each fire raises the mask alpha by one quarter, from index×0.25 to (index+1)×0.25. Index
        // 2, for example, goes from 0.5 to 0.75, so after all four the alpha is 1.
        float alpha = index * 0.25f;
        // The particle is moved under its fire root so that the move to the local origin lands on
        // the root, while the root's spin carries it around.
        fireEffect_particle[index].transform.SetParent(fireRoot_obj[index].transform);
        Sequence rotSequence = DOTween.Sequence();
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_fi05");
        rotSequence.Append(fireEffect_particle[index].GetComponent<RectTransform>().DOLocalMove(new Vector3(0, 0, 0), moveSpeed)).
            Join(fireRoot_obj[index].GetComponent<RectTransform>().DORotate(new Vector3(0, 0, 360), rotSpeed, RotateMode.FastBeyond360))
            .AppendCallback(()=>
            {
                fireEffect_particle[index].Stop();
                slash_particle.Play();
                levelUp_particle.Play();
            }) 
            .Append(DOTween.To(() => alpha, x => alpha = x, (index + 1) * 0.25f, 0.25f).OnUpdate(() =>
            {
                CheckSDUnit().SetAlpha(alpha);
            })
            );
    }

    /// <summary>
    /// 判斷當前角色為立繪或SD角色
    /// </summary>
   private Transform CheckSDUnit()
    {
        // Both displays keep a child named "Mask_Image", and the animation fades whichever one
        // belongs to the active display.
        if (isRawImage)
        {
            return unit_image.gameObject.GetComponent<Transform>("Mask_Image");
        }
        else
            return spine_Skeleton.gameObject.GetComponent<Transform>("Mask_Image");
    }

    /// <summary>
    /// 如果動畫播放中，點擊直接刪除所有粒子、直接跳到動畫結束
    /// </summary>
    private void SkipAnimation()
    {
        // Completing with callbacks runs every pending step, including those that start the fire
        // coroutines. StopAllCoroutines right after cancels those coroutines, and the particles
        // and slots are hidden.
        limitBreakSequence.Complete(true);
        StopAllCoroutines();
        for (int i = 0; i < fireEffect_particle.Length; i++)
        {
            fireEffect_particle[i].gameObject.SetActive(false);
            mats_obj[i].SetActive(false);
        }
    }

    /// <summary>
    /// 動畫初始化
    /// </summary>
    private void AnimationInit()
    {
        // Undoes what an earlier run left behind so the popup can open again. The panels go back
        // off-screen, the fire roots lose their spin and the slots become opaque again.
        effectList.Clear();
        unit_image.gameObject.SetActive(false);
        spine_Skeleton.gameObject.SetActive(false);
        limit_obj.transform.localPosition = new Vector3(1000, 0, 0);
        state_obj.transform.localPosition = new Vector3(-1000, 0, 0);
        for (int i = 0; i < mats_obj.Length; i++)
        {
            fireRoot_obj[i].transform.localRotation = Quaternion.identity;
            mats_obj[i].transform.SetAlpha(1);
            // Puts each particle back under its material slot at the origin, because
            // MoveFireEffect moved it under a fire root.
            fireEffect_particle[i].transform.SetParent(mats_obj[i].transform);
            fireEffect_particle[i].transform.localPosition = Vector3.zero;
        }
        tabTip_obj.SetActive(false);
        bg_image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        isShowEnd = false;
        //隱藏角色圖
        CheckSDUnit().SetAlpha(0);
        //顯示素材
        for (int i = 0; i < fireEffect_particle.Length; i++)
        {
            fireEffect_particle[i].gameObject.SetActive(true);
            mats_obj[i].SetActive(true);
        }
    }
    

    /// <summary>
    /// 點擊事件
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == tab_btn)
        {
            // 如果動畫已經結束，關閉結果彈窗
            if (isShowEnd)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.LimitBreakSuccess);
                // After closing, the forging main panel's limit-break view is told that the result
                // display has ended.
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charLimitBreak.OnLimitbreakShowEnd();
            }
            else
            {
                // A tap during the animation only skips to the end. A second tap is needed to
                // close.
                SkipAnimation();
                return;
            }

        }
    }
}
