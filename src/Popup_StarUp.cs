/*
 * Shows a unit's star-up result as a popup. SetInfo fills the name, fragment frame, stat rows and
 * a row of pooled star icons for one unit ID. In resets every animated object through
 * AnimationInit, and OnIn plays a long DOTween timeline that darkens the mask, drains the bar,
 * flies a star to the centre, plays the particle, grows the background, slides both boards in and
 * sweeps a line. A click on the mask is accepted only after the timeline's last callback sets
 * isShowEnd; it tells the forging screen's charStarUp that the show ended and closes the popup.
 * Out returns the spawned stars to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class Popup_StarUp : GamePanel
{
    /// <summary>
    /// Pool tag that CreateStar spawns star icons under and Out despawns them with; both calls must
    /// use the same tag.
    /// </summary>
    private readonly string STAR_ITEM_TAG = "STAR_ITEM_TAG";

    public GameObject starOneSlot_obj;
    public GameObject fragBoard_obj;
    public GameObject lightRoot_obj;
    public GameObject frag_obj;
    public GameObject center_obj;
    public GameObject leftBoard_obj;
    public GameObject rightBoard_obj;
    public GameObject tabTip_obj;
    public GameObject power_obj;
    public GameObject attack_obj;
    public GameObject hp_obj;
    public GameObject pDef_obj;
    public GameObject mDef_obj;

    public Image lightEffect1_image;
    public Image lightEffect2_image;
    public Image star_image;
    public Image mask_image;
    public Image bg_image;
    public Image expBar_image;
    public Image shine_image;
    public Image line_image;

    public Text name_text;
    public Text tip_text;

    public ParticleSystem starUp_particle;

    /// <summary>
    /// The speed fields are passed to DOTween as durations in seconds, except particleSpeed, which
    /// InsertCallback uses as a position measured from the start of the main sequence.
    /// </summary>
    public float lightEffectRotSpeed;
    public float lightEffectScaleSpeed;
    public float lightEffect2RotSpeed;
    public float lightEffect2ScaleSpeed;
    public float lightEffect2NewScaleSpeed;
    public float barValueSpeed;
    public float fragAlphaSpeed;
    public float starMoveSpeed;
    public float starRotSpeed;
    public float starScaleSpeed;
    public float fragBoardAlphaSpeed;
    public float bgScaleSpeed;
    public float lightEffect3ScaleSpeed;
    public float particleSpeed;
    public float lineMoveSpeed;
    public float lineAlphaSpeed;

    /// <summary>
    /// Set true only by the last callback of StarUpAnimation and set false by AnimationInit; until
    /// then OnClickFunction ignores clicks on the mask.
    /// </summary>
    private bool isShowEnd;
    /// <summary>
    /// Holds the star icons spawned for the current unit; SetParticle parents the shine to its last
    /// element.
    /// </summary>
    private List<GameObject> starList = new List<GameObject>();
    private Sequence lightEffect1Loop;
    private Sequence lightEffect2Loop;

    /// <summary>
    /// The public default is overwritten with the unit's star_lv each time CreateStar runs.
    /// </summary>
    public int fakeStarCount = 4;
    /// <summary>
    /// Both keys are set by SetInfo before it calls CreateStar, SetIcon, SetState and SetName,
    /// which read them.
    /// </summary>
    private string qualityKey = string.Empty;
    private string unitID = string.Empty;

    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        // Returns the star icons to the pool and clears the fragment frame sprite before the base
        // panel closes.
        PoolManager.Instance.DespawnList(STAR_ITEM_TAG, starList);
        Utility.GetComponent<Image>(frag_obj, "Frame_Image").sprite = null;
        base.Out(action);
    }

    private void Start()
    {
        // The mask image is the close target; OnClickFunction decides when a click takes effect.
        EventListener.Get(mask_image.gameObject).onClick += OnClickFunction;
        Utility.GetComponent<Text>(tabTip_obj, "Text").text = Localization.GetString("009000028");
    }

    public override void In()
    {
        // Runs before base.In so every object the previous run moved, reparented or faded is back
        // at its start value.
        AnimationInit();
        base.In();
    }

    protected override void OnIn()
    {
        StarUpAnimation();
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the unit ID; the unit's quality_lv becomes the string key SetName uses to
        // look up the name colour and star suffix.
        unitID = Utility.LoadString(_data[0]);
        qualityKey = DataManager.Instance.GetUnitData(unitID).quality_lv.ToString();
        CreateStar();
        SetIcon();
        SetState();
        SetName();
    }

    private void StarUpAnimation()
    {
        // These locals are captured by the tween getters and setters below, each starting at its
        // from value: value drains the bar from 1 to 0, fargAlpha fades the fragment board,
        // lineAlpha fades the line and shine, and boardAlpha raises both side boards from 0 to 1.
        float value = 1;
        float effectAlpha = 1;
        float fargAlpha = 1;
        float lineAlpha = 1;
        float boardAlpha = 0;

        // This sequence and the next loop forever (SetLoops(-1)); they are stored and the previous
        // pair is killed here, so each In runs only one pair on the same transforms.
        if (lightEffect1Loop != null) lightEffect1Loop.Kill();
        if (lightEffect2Loop != null) lightEffect2Loop.Kill();
        // Each pass turns the outer glow to 180 and then 360 degrees at a linear ease while its
        // scale moves to 0.9 and then 0.8.
        lightEffect1Loop = DOTween.Sequence()
            .Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 180), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
            .Join(lightEffect1_image.transform.DOScale(new Vector3(0.9f, 0.9f, 1), lightEffectScaleSpeed))
            .Append(lightEffect1_image.transform.DORotate(new Vector3(0, 0, 360), lightEffectRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
                .Join(lightEffect1_image.transform.DOScale(new Vector3(0.8f, 0.8f, 1), lightEffectScaleSpeed))
            .SetLoops(-1);

        // The inner glow makes two full turns per pass, at a linear ease.
        lightEffect2Loop = DOTween.Sequence()
           .Append(lightEffect2_image.transform.DORotate(new Vector3(0, 0, 720), lightEffect2RotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear))
           .SetLoops(-1);

        // Main timeline, neither stored nor looped. Append chains a step, Join runs a tween
        // alongside the previous Append, and InsertCallback fires at an absolute time from the
        // sequence start. So SubLightAnimation starts at 0.75 s: the 0.5 s mask fade has ended and
        // the bar drain, which began at 0.5 s, is under way if barValueSpeed exceeds 0.25 s.
        DOTween.Sequence()
            .PrependCallback(() => { })
            .Append(mask_image.DOColor(new Color(0, 0, 0, 0.5f), 0.5f))
                .InsertCallback(0.75f, () => SubLightAnimation())
            .Append(DOTween.To(() => value, x => value = x, 0, barValueSpeed).OnUpdate(() => SetExpBar(value)))
                .Join(DOTween.To(() => effectAlpha, x => effectAlpha = x, 0, fragAlphaSpeed).OnUpdate(() => Utility.SetAlpha(lightEffect1_image.transform, value)))
            .Append(lightEffect2_image.transform.DOScale(new Vector3(0, 0, 1), lightEffect2NewScaleSpeed).SetEase(Ease.InBack))
            .AppendInterval(0.5f)
            .AppendCallback(() =>
            {
                // The glow and star move under center_obj here. The glow sits at (-29, -8) with
                // zero scale, so the following star move lands on the glow's spot and the later
                // 1.5 scale grows the glow from nothing.
                lightEffect2_image.transform.SetParent(center_obj.transform);
                lightEffect2_image.transform.localPosition = new Vector3(-29f, -8f, 0);
                lightEffect2_image.transform.localScale = new Vector3(0, 0, 1);

                star_image.transform.SetParent(center_obj.transform);
            })
            .Append(star_image.transform.DOLocalMove(new Vector3(-29f, -8f, 0), starMoveSpeed))
                .Join(star_image.transform.DORotate(new Vector3(0, 0, 1080), starRotSpeed, RotateMode.FastBeyond360))
                .Join(star_image.transform.DOScale(new Vector3(2.1f, 2.1f, 1), starScaleSpeed))
                .Join(DOTween.To(() => fargAlpha, x => fargAlpha = x, 0, fragBoardAlphaSpeed).OnUpdate(() => Utility.SetAlpha(fragBoard_obj.transform, fargAlpha)))
                .InsertCallback(particleSpeed, () => SetParticle())
            .Append(bg_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(0,221), bgScaleSpeed).SetEase(Ease.OutBack))
                .Join(lightEffect2_image.transform.DOScale(new Vector3(1.5f, 1.5f, 1), lightEffect3ScaleSpeed))
            .Append(leftBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(390, 0.25f).SetEase(Ease.OutBack))
                .Join(rightBoard_obj.GetComponent<RectTransform>().DOLocalMoveX(-962, 0.25f).SetEase(Ease.OutBack))
                .Join(DOTween.To(() => boardAlpha, x => boardAlpha = x, 1, 0.25f).OnUpdate(() => Utility.SetAlpha(leftBoard_obj.transform, boardAlpha)))
                .Join(DOTween.To(() => boardAlpha, x => boardAlpha = x, 1, 0.25f).OnUpdate(() => Utility.SetAlpha(rightBoard_obj.transform, boardAlpha)))

            .AppendInterval(0.5f)
            .Append(line_image.GetComponent<RectTransform>().DOLocalMoveX(250, lineMoveSpeed))
                .Join(DOTween.To(() => lineAlpha, x => lineAlpha = x, 0, lineAlphaSpeed).OnUpdate(() => SetLine(lineAlpha)))
            .AppendCallback(() => 
            {
                // The tap hint appears in the same callback that sets isShowEnd, so it shows only
                // once a click will be accepted.
                tabTip_obj.SetActive(true);
                isShowEnd = true;
            });
    }

    /// <summary>
    /// Pops the inner glow from zero to 0.5, 1, 1.5 and then 2 times its size in four OutBack
    /// steps, which takes four times lightEffect2ScaleSpeed. It then sets the fragment icon's alpha
    /// to 0. This sequence runs on its own beside the main timeline, which later scales the same
    /// transform to zero.
    /// </summary>
    private void SubLightAnimation()
    {
        DOTween.Sequence()
            .PrependCallback(() => lightEffect2_image.transform.localScale = Vector3.zero)
            .Append(lightEffect2_image.transform.DOScale(new Vector3(0.5f, 0.5f, 1), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
            .Append(lightEffect2_image.transform.DOScale(new Vector3(1, 1, 1), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
            .Append(lightEffect2_image.transform.DOScale(new Vector3(1.5f, 1.5f, 1), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
            .Append(lightEffect2_image.transform.DOScale(new Vector3(2f, 2f, 1), lightEffect2ScaleSpeed).SetEase(Ease.OutBack))
            .AppendCallback(() => Utility.SetAlpha(frag_obj.transform,0));
    }

    private void CreateStar()
    {
        // The icon count comes from the unit's star_lv. For example, star_lv 3 spawns three icons
        // and adds a Mask to starList[2], so star_lv must be at least 1 for that index.
        fakeStarCount = (int)DataManager.Instance.GetUnitData(unitID).star_lv;

        for (int i = 0; i < fakeStarCount; i++)
        {
            var star = PoolManager.Instance.SpawnInList(STAR_ITEM_TAG, starOneSlot_obj, starList);
            star.SetActive(true);
        }
        starList[fakeStarCount - 1].AddComponent<Mask>();
    }
    /// <summary>
    /// Called from the main timeline at particleSpeed seconds. Moves the shine to the local origin
    /// of the last star in starList, so SetLine's fade later shows it on that star.
    /// </summary>
    private void SetParticle()
    {
        starUp_particle.Play();
        shine_image.transform.SetParent(starList[starList.Count - 1].transform);
        shine_image.transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Runs on every update of the line fade, so the line and shine switch on at the first frame
    /// and then share one alpha as it falls from 1 to 0.
    /// </summary>
    private void SetLine(float value)
    {
        line_image.gameObject.SetActive(true);
        shine_image.gameObject.SetActive(true);
        Utility.SetAlpha(line_image.transform, value);
        Utility.SetAlpha(shine_image.transform, value);
    }

    /// <summary>
    /// A fill of 1 is full and 0 is empty; AnimationInit sets 1 and the timeline drains it.
    /// </summary>
    private void SetExpBar(float value) { expBar_image.fillAmount = value; }

    private void SetName()
    {
        tip_text.text = Localization.GetString("036000152");

        string color = GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(qualityKey).color;
        int starCount = GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(qualityKey).quality_star;
        // For example, quality_star 2 turns the name into name + " + 2", and 0 leaves the name
        // unchanged. The hex colour string from the same quality entry is converted by
        // Utility.HexToColor.
        string star = starCount > 0 ? " + " + starCount : string.Empty;

        name_text.text = Localization.GetString((string)DataManager.Instance.GetCharacterData(unitID).name) + star;
        name_text.color = Utility.HexToColor(color);
    }

    private void SetState()
    {
        // ConvertToData builds the stat data that every row below reads. Each row fills three
        // children, Title_Text, Value_Text and TypeIcon_Image. Icon sprites are named by appending
        // the FightingValueType integer, while power uses the fixed suffix 0.
        var data = CharacterStatManager.Instance.ConvertToData(unitID,DataManager.Instance.GetUnitData(unitID));
        Utility.GetComponent<Text>(power_obj, "Title_Text").text = Localization.GetString("036000033");
        Utility.GetComponent<Text>(power_obj, "Value_Text").text = CharacterStatManager.Instance.Power(data).ToString();
        Utility.GetComponent<Image>(power_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_0");

        // Physics careers show physical attack; every other career type falls through to the magic
        // attack row.
        if (DataManager.Instance.GetCharCareerType(unitID)  == ENUM.CareerType.physics )
        {
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString((int)ENUM.FightingValueType.physicsAtk);
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = DataManager.Instance.GetValueString((int)ENUM.FightingValueType.physicsAtk, CharacterStatManager.Instance.StatValue(data,ENUM.StatType.p_atk));
            Utility.GetComponent<Image>(attack_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + (int)ENUM.FightingValueType.physicsAtk);
        }
        else
        {
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString((int)ENUM.FightingValueType.magicAtk);
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = DataManager.Instance.GetValueString((int)ENUM.FightingValueType.magicAtk, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.m_atk));
            Utility.GetComponent<Image>(attack_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + (int)ENUM.FightingValueType.magicAtk);
        }

        Utility.GetComponent<Text>(hp_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString((int)ENUM.FightingValueType.hp);
        Utility.GetComponent<Text>(hp_obj, "Value_Text").text = DataManager.Instance.GetValueString((int)ENUM.FightingValueType.hp, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.hp));
        Utility.GetComponent<Image>(hp_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + (int)ENUM.FightingValueType.hp);

        Utility.GetComponent<Text>(pDef_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString((int)ENUM.FightingValueType.physicsDef);
        Utility.GetComponent<Text>(pDef_obj, "Value_Text").text = DataManager.Instance.GetValueString((int)ENUM.FightingValueType.physicsDef, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.p_def));
        Utility.GetComponent<Image>(pDef_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + (int)ENUM.FightingValueType.physicsDef);

        Utility.GetComponent<Text>(mDef_obj, "Title_Text").text = DataManager.Instance.GetValueTypeString((int)ENUM.FightingValueType.magicDef);
        Utility.GetComponent<Text>(mDef_obj, "Value_Text").text = DataManager.Instance.GetValueString((int)ENUM.FightingValueType.magicDef, CharacterStatManager.Instance.StatValue(data, ENUM.StatType.m_def));
        Utility.GetComponent<Image>(mDef_obj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + (int)ENUM.FightingValueType.magicDef);
    }
    private void SetIcon()
    {
        // The fragment item named in the character data supplies the quality for the frame sprite,
        // which is CONST.ITEM_FRAME_BASE_SPRITE_NAME followed by that number. The head image is
        // loaded into the fragment's RawImage by unit ID.
        string fragID = (string)DataManager.Instance.GetCharacterData(unitID).frag;
        int quality = DataManager.Instance.GetItemData(fragID).quality;
        string iconName = DataManager.Instance.GetItemData(fragID).icon_resource;

        Utility.GetComponent<Image>(frag_obj , "Frame_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + quality);
        AssetBundleManager.Instance.LoadCharacterHead(unitID, Utility.GetComponent<RawImage>(frag_obj, "Item_RawImage"));
    }
    private void AnimationInit()
    {
        expBar_image.fillAmount = 1f;

        // The mask starts white and the timeline's first step fades it to black at 0.5 alpha.
        mask_image.color = Color.white;

        // The star and inner glow return under lightRoot at (504, 89), the spot the timeline moves
        // them from. Sibling indices 0 and 3 restore their draw order there.
        star_image.transform.SetParent(lightRoot_obj.transform);
        star_image.transform.SetSiblingIndex(0);
        star_image.transform.localPosition = new Vector3(504, 89, 0);
        star_image.transform.localScale = Vector3.one;
        
        lightEffect2_image.transform.localScale = Vector3.zero;
        lightEffect2_image.transform.SetParent(lightRoot_obj.transform);
        lightEffect2_image.transform.SetSiblingIndex(3);
        lightEffect2_image.transform.localPosition = new Vector3(504, 89, 0);

        lightEffect1_image.color = new Color(1, 1, 1, 1);
        lightEffect2_image.color = new Color(1, 1, 1, 1);

        Utility.SetAlpha(frag_obj.transform, 1);

        // The background starts at zero size so the OutBack tween grows it to (0, 221).
        bg_image.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        Utility.SetAlpha(fragBoard_obj.transform, 1);

        shine_image.color = Color.white;

        // The shine goes back under center_obj, hidden, because SetParticle moved it onto a pooled
        // star that Out returns to the pool.
        shine_image.transform.SetParent(center_obj.transform);
        shine_image.transform.localPosition = Vector3.zero;
        Utility.SetAlpha(shine_image.transform, 1);
        shine_image.gameObject.SetActive(false);

        // The left board starts at x -1000 and the timeline slides it to 390; the right board
        // starts at 0 and slides to -962.
        leftBoard_obj.transform.localPosition = new Vector3(-1000, 0, 0);
        rightBoard_obj.transform.localPosition = Vector3.zero;

        // The line starts hidden at x 913; SetLine shows it when the final sweep to x 250 begins.
        line_image.transform.localPosition = new Vector3(913, -89, 0);
        Utility.SetAlpha(line_image.transform, 1);
        line_image.gameObject.SetActive(false);

        tabTip_obj.SetActive(false);

        isShowEnd = false;
    }

    private void OnClickFunction(GameObject btn)
    {
        // Clicks during the animation are ignored. After it ends, charStarUp is notified before
        // the popup closes.
        if (btn == mask_image.gameObject && isShowEnd == true)
        {
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charStarUp.OnStarUpShowEnd();
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.StarUp);
        }
    }
}
