/*
 * Shows the reveal popup for a newly obtained unit. SetInfo fills it for one unit id: it starts
 * asynchronous loads whose callbacks make each image visible, and it reads type, voice and
 * voice-actor text from master data. In resets every element to its hidden start state and starts
 * a looping cross-fade of the two light images. It then runs one long sequence that slides the
 * unit art in, stops the lights, and brings in the frames, name, talent icon, small Spine figure
 * and OK button. Once loaded, the Spine figure loops idle and plays attack every five seconds; OK
 * closes the popup.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine;
using Spine.Unity;
using ElneRo;
using UnityEngine.UI;
using System.Collections.Generic;
using Sequence = DG.Tweening.Sequence;

public class Popup_GetNewUnit : GamePanel
{
    //口上
    public UnityEngine.RectTransform frameTop_obj;
    public UnityEngine.RectTransform frameBottom_obj;
    public UnityEngine.RectTransform name_obj;
    public UnityEngine.RectTransform type_obj;
    public GameObject ok_btn;
    public Image nameBg_image;
    public Image talent_image;
    public RawImage[] lights_rawImage;
    public RawImage nameTW_rawImage;
    public RawImage unit_rawImage;
    public SkeletonGraphic sdUnit_spine;

    /// <summary>
    /// Holds the latest attack-delay sequence; each PlaySpine call replaces it.
    /// </summary>
    private DG.Tweening.Sequence m_Sequence;
    public Text nameEN_text;                                //英文角色名稱
    public Text type_text;                                  //角色類型
    public Text cv_text;                                    //聲優

    private string unitId;
    private bool isSSRUP;
    private bool isFromGacha;

    private Color lightAlphaMax = new Color(1, 1, 1, 1);
    private Color lightAlphaMin = new Color(1, 1, 1, 0);
    /// <summary>
    /// Duration of each half of the light fade, and of the frame, name and type-bar tweens.
    /// </summary>
    private float light_duration = 0.25f;
    /// <summary>
    /// Time the unit art takes for its first slide to y -1555.
    /// </summary>
    private float unitMoveDuration = 2f;

    //光源與角色的循環動畫(saving place)
    private Dictionary<string, Sequence> loopAnimationList = new Dictionary<string, Sequence>();

    /// <summary>
    /// Filled from the unit's motto voice in SetInfo and played when the reveal sequence reaches
    /// its last callback.
    /// </summary>
    private string voiceKey = string.Empty;

    #region//override
    private void Start()
    {
        EventListener.Get(ok_btn).onClick = OnClickFunction;
    }
    /// <summary>
    /// Order matters: LightAnimation stores the loop that the move-in sequence later kills by key,
    /// so it must run first or that lookup throws.
    /// </summary>
    public override void In()
    {
        Init();
        LightAnimation();

        NormalUnitMoveInAnimation();
        base.In();
    }

    /// <summary>
    /// Kills every stored loop, completing it first, and drops the loaded textures and the Spine
    /// asset so the next unit loads fresh.
    /// </summary>
    protected override void OnOut()
    {
        foreach (string key in loopAnimationList.Keys)
        {
            loopAnimationList[key].Kill(true);
        }

        unit_rawImage.texture = null;
        sdUnit_spine.skeletonDataAsset = null;
        nameTW_rawImage.texture = null;
        lights_rawImage[0].texture = null;
        lights_rawImage[1].texture = null;
    }

    public override void SetInfo(params object[] _data)
	{
        // _data[0] is the unit id and _data[1] says whether it came from the gacha; both must be
        // present.
        unitId = _data[0].LoadString();
        isFromGacha = _data[1].LoadBool();

        AssetBundleManager.Instance.LoadUI("gachaEffect_bg", lights_rawImage[0], true);
        AssetBundleManager.Instance.LoadUI("gachaEffect_bg", lights_rawImage[1], true);
        isSSRUP = CheckUnitTalent(unitId);
        talent_image.sprite = SpriteManager.Instance.GetTalentImage(unitId);
        nameEN_text.text = string.Empty;

        // The load callbacks restore full alpha, since Init starts the art, the name and the Spine
        // figure transparent.
        AssetBundleManager.Instance.LoadCharacter(unitId, unit_rawImage, false, () => {
            unit_rawImage.color = new Color(1, 1, 1, 1);

        });

        AssetBundleManager.Instance.LoadCharacterName(unitId, nameTW_rawImage, false, () => {
            nameTW_rawImage.color = new Color(1, 1, 1, 1);

            nameTW_rawImage.SetNativeSize();
            // Keeps the background's width and sets its height to the name image's native height
            // plus 203.5; a name 120 high gives 323.5.
            Vector2 bg_size = new Vector2(nameBg_image.GetComponent<RectTransform>().sizeDelta.x, nameTW_rawImage.GetComponent<RectTransform>().sizeDelta.y + 203.5f);
            nameBg_image.GetComponent<RectTransform>().sizeDelta = bg_size;
        });

        // Once the Spine data arrives, the figure is made visible and its animation setup waits in
        // a coroutine.
        AssetBundleManager.Instance.LoadCharacterSpine(unitId, sdUnit_spine, false, () => {
            sdUnit_spine.transform.SetAlpha(1);
            StartCoroutine(WaitUnitSpine());
        });

        type_text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_info_data.GetData(unitId).position);
        voiceKey = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_intimacy_data.GetData(unitId).motto_voice_1;

        string CV_num = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_info_data.GetData(unitId).cv);
        cv_text.text = "CV：" + CV_num;
        ok_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000005");
    }

    //等spine完成才播放
    IEnumerator WaitUnitSpine()
    {
        // Rebuilds the skeleton for the new data asset, then waits frame by frame until
        // AnimationState exists before using it.
        sdUnit_spine.Initialize(true);

        yield return new WaitUntil(() => sdUnit_spine.AnimationState != null);
        // Removing the handler before adding it keeps only one Complete handler, even when the
        // coroutine runs for several units.
        sdUnit_spine.AnimationState.Complete -= OnAnimationComplete;
        sdUnit_spine.AnimationState.Complete += OnAnimationComplete;

        // Starts the looping idle, then schedules the first attack.
        sdUnit_spine.AnimationState.SetAnimation(0, "idle", true);

        PlaySpine();
    }

    /// <summary>
    /// The looping idle also raises Complete on each cycle but falls through to default. Only a
    /// finished attack returns to idle and schedules the next one, giving idle for 5 s, attack,
    /// idle for 5 s, and so on.
    /// </summary>
    void OnAnimationComplete(TrackEntry entry)
    {
        switch (entry.Animation.name)
        {
            case "attack":
                sdUnit_spine.AnimationState.SetAnimation(0, "idle", true);
                PlaySpine();
                break;
            default:
                break;
        }
    }
    void PlaySpine()
    {
        m_Sequence = DOTween.Sequence();

        float delayTime = 5f;
        // After a 5-second interval, plays attack once on track 0, replacing idle.
        m_Sequence.AppendInterval (delayTime).AppendCallback(delegate ()
        {
            sdUnit_spine.AnimationState.SetAnimation(0, "attack", false);
        });
    }

    #endregion

    #region//check
    /// <summary>
    /// 確認unit是不是SSR的身分
    /// </summary>
    /// <param name="id"></param>
    private bool CheckUnitTalent(string id)
    {
        // Casts the talent to int and counts 13 or above as true: 12 gives false, 13 gives true.
        return (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(id).talent >= 13 ? true : false;
    }
    #endregion


    #region//normal unit
    private void NormalUnitMoveInAnimation()
    {
        // Shared by the two fade tweens below, which set name_obj's alpha and the talent icon's
        // alpha from it.
        float alpha = 0;
        Sequence normalUnitMoveIn_sequence = DOTween.Sequence();
        // The unit art first slides to y -1555 over unitMoveDuration, then holds for 0.5 s.
        normalUnitMoveIn_sequence.Append(
            unit_rawImage.GetComponent<RectTransform>()
            .DOAnchorPosY(-1555f, unitMoveDuration)
        ).AppendInterval(0.5f)
        .AppendCallback(() => {
            // Stops the light loop, looked up by key. Kill leaves the lights at whatever color
            // they had, so both are then forced transparent.
            loopAnimationList["lightEffectSequence"].Kill();

            lights_rawImage[0].color = new Color(1, 1, 1, 0f);
            lights_rawImage[1].color = new Color(1, 1, 1, 0f);
        })
        .Append(
            unit_rawImage.GetComponent<RectTransform>()
            .DOAnchorPos(new Vector2(-253f, -1015), 0.1f)
            .SetEase(Ease.InExpo)
        )
        .Join(
            unit_rawImage.transform
            .DOScale(new Vector3(1, 1, 1), 0.1f)
            .SetEase(Ease.InExpo)
        )
       .AppendCallback(() => {
           // The joins after this callback start with it, right after the 0.1 s snap to (-253,
           // -1015) at scale 1 (down from the 2 set in Init). They run the shake, move the frames
           // to y 0, slide and fade in the name, and shrink and fade in the talent icon to 0.7.
           talent_image.gameObject.SetActive(true);
       })
        .Join(
            unit_rawImage.GetComponent<RectTransform>()
            .DOShakeAnchorPos(0.5f, new Vector3(10, 10, 0), 10, 90, false, true)
            .SetEase(Ease.InExpo)
        )
        .Join(
            frameTop_obj.DOAnchorPosY(0f, light_duration)
            .SetEase(Ease.OutQuint)
        )
        .Join(
            frameBottom_obj.DOAnchorPosY(0f, light_duration)
            .SetEase(Ease.OutQuint)
        )
        .Join(
            name_obj.DOAnchorPosX(0, light_duration)
            .SetEase(Ease.OutQuint)
        )
        .Join(
            DOTween.To(() => alpha, x => alpha = x, 1, 0.5f)
            .SetEase(Ease.OutBack)
            .OnUpdate(() => { name_obj.SetAlpha(alpha); })
        )
        .Join(
            talent_image.transform
            .DOScale(new Vector3(0.7f, 0.7f, 1), 0.25f)
            .SetEase(Ease.InExpo)
        )
         .Join(
            DOTween.To(() => alpha, x => alpha = x, 1, 0.5f)
            .SetEase(Ease.OutBack)
            .OnUpdate(() => { talent_image.transform.SetAlpha(alpha); })
        )
        .AppendCallback(() => {   
            // This callback waits for the longest of those joined tweens (0.5 s). It then plays
            // the voice and shows the Spine figure and OK button while the type bar widens from
            // 73.5 to 500.
            AudioManager.Instance.PlayVoice(voiceKey);
            sdUnit_spine.gameObject.SetActive(true);
            ok_btn.SetActive(true);
        })
        .Join(
            type_obj.DOSizeDelta(new Vector2(500f, 88f), light_duration)
            .SetEase(Ease.OutExpo)
       );
    }
    #endregion

    #region//other methods
    private void LightAnimation()
    {
        // Cross-fades the two light images, one rising to full alpha as the other falls, 0.25 s
        // each way, looping forever as a yoyo.
        Sequence mv = DOTween.Sequence();
        mv.Append(
            lights_rawImage[0].DOColor(lightAlphaMax, light_duration)
        ).Join(
            lights_rawImage[1].DOColor(lightAlphaMin, light_duration)
        ).Append(
            lights_rawImage[0].DOColor(lightAlphaMin, light_duration)
        ).Join(
            lights_rawImage[1].DOColor(lightAlphaMax, light_duration)
        ).SetLoops(-1, LoopType.Yoyo);

        // The latest sequence is stored on every opening; the stored entry is the one killed
        // in OnOut and when the reveal completes.
        loopAnimationList["lightEffectSequence"] = mv;
    }

    //初始化
    private void Init()
    {
        //light
        frameTop_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-6f, 113f, 0f);
        // Like frameTop above, frameBottom starts away from its resting y, and the reveal moves
        // both to y 0.
        frameBottom_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-6f, -130f, 0f);
        unit_rawImage.color = new Color(1, 1, 1, 0f);
        // Double size until the snap step scales it back to 1.
        unit_rawImage.transform.localScale = new Vector3(2f, 2f, 2f);
        unit_rawImage.transform.localPosition = Vector3.zero;
        sdUnit_spine.transform.SetAlpha(0);
        nameTW_rawImage.color = new Color(1, 1, 1, 0f);
        // Starts 310 units to the left and hidden; the reveal slides it to x 0 and fades it in.
        name_obj.GetComponent<RectTransform>().anchoredPosition = new Vector3(-310f, 0f, 0f);
        name_obj.SetAlpha(0);
        // Starts at 1.5 and shrinks to 0.7 during the reveal.
        talent_image.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        talent_image.color = new Color(1, 1, 1, 0f);
        sdUnit_spine.gameObject.SetActive(false);
        type_obj.GetComponent<RectTransform>().sizeDelta = new Vector2(73.5f, 88f);
        // Stays hidden until the reveal's final callback, so the popup cannot be closed
        // mid-animation.
        ok_btn.SetActive(false);
    }
    #endregion
    private void OnClickFunction(GameObject btn)
    {
        if (btn == ok_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            // Only gacha results set the static flag before the popup closes.
            if (isFromGacha)
            {
                GachaShow_Main.isNewUnitShowEnd = true; //是否為召喚後的獲得角色
            }
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GetNewUnit);
        }
    }
}
