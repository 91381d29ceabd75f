/*
 * Drives the character enhancement panel, with four tabs: limit break, level up, awakening and
 * skill up. SetInfo stores the character id and opens the level-up tab, and In requests the
 * player's unit data. Its callback loads art and tab labels, fills every sub-panel through
 * SetCharactertInfo, and calls base.In only once preloading finishes. Tab clicks go through
 * SetPageType and SetBoardActive, and the skill tab waits for a server query first. The figure is
 * shown either as a flat texture or as a Spine skeleton, whose endless blink loop lives in
 * spineCharSequence and is killed on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Spine.Unity;
using ElneRo;

public class Forging_Main : GamePanel
{
    public RawImage bg_rawImage;
    public RawImage char_rawImage;

    public GameObject limitPage_obj;
    public GameObject lvUpPage_obj;
    public GameObject starUp_obj;
    public GameObject skillUp_obj;
    public GameObject charPage_obj;

    public GameObject limit_btn;
    public GameObject levelUp_btn;
    public GameObject starUp_btn;
    public GameObject skillUp_btn;


    //Master
    public APIClass.Master_Data masterData;
    public Forging_CharInfo charInfo;
    public Forging_LimitBreak charLimitBreak;
    public Forging_UpGrade charUpGrade;
    public Forging_Awake charStarUp;
    public Forging_SkillUp charSkillUp;

    //角色資料
    public APIClass.Master_Data.Character_Data char_data;
    public APIClass.Master_Data.Char_Quality_Data quality_data;
    public APIClass.Master_Data.Char_Rarity_Data rarity_data;
    public APIClass.Master_Data.Char_Skill_Data charSkill_data;
    public APIClass.Master_Data.Vip_Data vip_data;
    private ENUM.GamePanelType fromPanel;

    /// <summary>
    /// Tracks the open tab and is kept in step with each SetPageType call; for the skill tab it
    /// changes only when OnQueryFate runs.
    /// </summary>
    public pageType nowPage;

    public string char_id;

    //動效
    public GameObject exp_obj;
    public GameObject bg_Frame;
    public GameObject bg_FrameSkill;
    public GameObject leftFrame;
    public GameObject change_Btn;
    //spine
    public SkeletonGraphic spine_Skeleton;

    public ParticleSystem levelUp01_Particle;
    public ParticleSystem levelUp02_Particle;
    public GameObject levelText_Obj;

    /// <summary>
    /// True from the start of ShowLevelUp until its last callback runs about 0.8 seconds later.
    /// </summary>
    public bool isShow;

    /// <summary>
    /// Chooses the figure display: true uses char_rawImage, false uses spine_Skeleton. change_Btn
    /// flips it.
    /// </summary>
    public bool isRawImage = true;
    /// <summary>
    /// Local position that the flat figure is reset to before its texture is applied.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-226f, -127f);
    /// <summary>
    /// World position of the flat figure, used as the DOJump target in ShowLevelUp so each jump
    /// lands back where it started.
    /// </summary>
    Vector3 jumpOri = new Vector3();
    /// <summary>
    /// Endless loop that plays the blink on track 1; at most one is kept alive, and the old one is
    /// killed before a new one is built.
    /// </summary>
    private Sequence spineCharSequence;

    /// <summary>
    /// The values 1 to 4 match the four tab buttons one to one.
    /// </summary>
    public enum pageType
    {
        limitBreak = 1,
        UpGrade = 2,
        Awake = 3,
        SkillUp = 4,
    }

    void Start()
    {
        // All five buttons share one handler, which tells them apart by comparing the sender.
        EventListener.Get(limit_btn).onClick += OnClickFunction;
        EventListener.Get(levelUp_btn).onClick += OnClickFunction;
        EventListener.Get(starUp_btn).onClick += OnClickFunction;
        EventListener.Get(skillUp_btn).onClick += OnClickFunction;
        EventListener.Get(change_Btn).onClick += OnClickFunction;
    }

    //設定UI
    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the character id, and an optional _data[1] is the panel type; with one
        // element, fromPanel keeps its previous value.
        if(_data.Length > 1)
        {
            fromPanel = (ENUM.GamePanelType)_data[1];
        }
        // Only prepares the tabs and display mode; the character itself is loaded later in In,
        // through onPlayerUnit and SetCharactertInfo.
        SetPageType(pageType.UpGrade);
        nowPage = pageType.UpGrade;
        char_id = Utility.LoadString(_data[0], string.Empty);
        char_rawImage.gameObject.SetActive(isRawImage);
        spine_Skeleton.gameObject.SetActive(!isRawImage);
    }

    /// <summary>
    /// Rebuilds everything for one character: master rows, the skill, info, limit-break, awakening
    /// and upgrade sub-panels, the VIP row for the player's level, and the figure.
    /// </summary>
    public void SetCharactertInfo(string id)
    {
        char_id = id;
        masterData = GameAPI.Instance.GetMaster_Data();
        char_data = masterData.character_data.GetData(char_id);

        charSkillUp.SetInfo();

        charInfo.SetChar(char_id);
        charLimitBreak.SetInfo();
        charStarUp.SetFragmentInfo();
        vip_data = masterData.vip_data.GetData(GameAPI.Instance.GetPlayer_Me().user_data.vip_level.ToString());

        // The position is reset before SetCharTexture and before jumpOri is read, so a jump left
        // unfinished cannot shift the stored origin.
        char_rawImage.transform.localPosition = defaultPosi;
        GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.wide, id, char_rawImage);

        jumpOri = char_rawImage.transform.position;
        if(isRawImage)
            AssetBundleManager.Instance.LoadCharacter(char_id, char_rawImage);
        else
        {
            char_rawImage.gameObject.SetActive(false);
            // The skeleton loads asynchronously; its callback initializes it, loops "idle" on
            // track 0 and only then shows it.
            AssetBundleManager.Instance.LoadCharacterSpine(char_id, spine_Skeleton, false, () =>
            {
                spine_Skeleton.Initialize(true);
                spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                spine_Skeleton.gameObject.SetActive(true);
            });
            spineCharSequence?.Kill();
            spineCharSequence = DOTween.Sequence();
            // Random.Range is evaluated once, when the sequence is built, so every loop repeats
            // the same gap; a roll of 4.2 blinks every 4.2 seconds until the sequence is killed.
            spineCharSequence.AppendInterval(UnityEngine.Random.Range(3f, 6f)).AppendCallback(() =>
            {
                spine_Skeleton.AnimationState.SetAnimation(1, "eye", false);
            }).SetLoops(-1);
        }
        charUpGrade.SetInfo();
    }

    /// <summary>
    /// Does not enter the panel directly; base.In is deferred until the unit data has arrived and
    /// the asset preload has finished.
    /// </summary>
    public override void In()
    {
        GameAPI.Instance.Player_Unit(onPlayerUnit);
    }

    public void onPlayerUnit(bool isSuccess, int errorCode, object mobj)
    {
        APIClass.Player_Unit response = GameAPI.Instance.GetPlayer_Unit();

        AssetBundleManager.Instance.LoadBGM("lobby_bgm_Loop");
        AssetBundleManager.Instance.LoadBackground("member_background", bg_rawImage, true);
        // Requests a head image for every unit key the player owns, not just the current
        // character.
        foreach (var i in response.unit_data.data_Dict.Keys)
        {
            AssetBundleManager.Instance.LoadCharacterHead(i);
        }

        Utility.GetComponent<Text>(limit_btn, "Tab_Text").text = Localization.GetString("036000049");
        Utility.GetComponent<Text>(levelUp_btn, "Tab_Text").text = Localization.GetString("036000050");
        Utility.GetComponent<Text>(starUp_btn, "Tab_Text").text = Localization.GetString("036000051");
        Utility.GetComponent<Text>(skillUp_btn, "Tab_Text").text = Localization.GetString("036000052");
        // Called with the char_id that SetInfo stored.
        SetCharactertInfo(char_id);

        // The background music and the panel entrance both wait for the preload callback, so the
        // panel appears only once queued assets are ready.
        AssetBundleManager.Instance.Preload(() =>
        {
            AudioManager.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
            base.In();
        }, true);
    }

    /// <summary>
    /// Recaptures the jump origin once the panel has come in, overriding the value taken in
    /// SetCharactertInfo.
    /// </summary>
    protected override void OnIn()
    {
        jumpOri = char_rawImage.transform.position;
    }

    /// <summary>
    /// Killing the endless blink loop stops its callback from reaching the skeleton after this
    /// object is gone.
    /// </summary>
    private void OnDestroy()
    {
        spineCharSequence?.Kill();
        spineCharSequence = null;
    }

    /// <summary>
    /// Fully rebuilds the panel for the current char_id, including the figure and the blink loop.
    /// </summary>
    public void UpdatePlayerData()
    {
        SetCharactertInfo(char_id);
    }

    public void UpdateAwakeData()
    {
        charStarUp.SetFragmentInfo();
    }

    public void UpdateSkillData()
    {
        charSkillUp.SetInfo();
    }

    public bool GetUnitImageType()
    {
        return isRawImage;
    }

    /// <summary>
    /// char_data is looked up by the id passed in, while both unit lookups use the stored char_id.
    /// Quality reads the row after the current one (quality_lv 2 reads key "3"), and rarity reads
    /// the current star_lv row.
    /// </summary>
    public void GetMasterData(string id)
    {
        char_data = masterData.character_data.GetData(id);
        quality_data = masterData.char_quality_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id).quality_lv + 1).ToString());
        rarity_data = masterData.char_rarity_data.GetData(GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id).star_lv.ToString());
    }

    public void ShowLimitBreakSuccess(ENUM.LevelUpType up_type)
    {
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.LimitBreakSuccess, char_id, up_type, GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id));
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.LimitBreakSuccess);
    }

    /// <summary>
    /// Sets the tab sprites and frames for the given page, then shows its board through
    /// SetBoardActive with the figure visible. exp_obj appears only on the level-up tab, and the
    /// skill tab swaps bg_Frame for bg_FrameSkill and hides leftFrame.
    /// </summary>
    public void SetPageType(pageType type)
    {
        Utility.GetComponent<Image>(limit_btn, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(type == pageType.limitBreak ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(levelUp_btn, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(type == pageType.UpGrade ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(starUp_btn, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(type == pageType.Awake ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(skillUp_btn, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(type == pageType.SkillUp ? CONST.TAB_H_ON_SPRITE_NAME : CONST.TAB_H_OFF_SPRITE_NAME);

        if (type == pageType.UpGrade)
            exp_obj.SetActive(true);
        else
            exp_obj.SetActive(false);

        leftFrame.SetActive(type != pageType.SkillUp);

        bg_Frame.SetActive(type != pageType.SkillUp);
        bg_FrameSkill.SetActive(type == pageType.SkillUp);

        switch (type)
        {
            case pageType.UpGrade:
                SetBoardActive(lvUpPage_obj, true);
                break;
            case pageType.limitBreak:
                SetBoardActive(limitPage_obj, true);
                break;
            case pageType.Awake:
                SetBoardActive(starUp_obj, true);
                break;
            case pageType.SkillUp:
                SetBoardActive(skillUp_obj, true);
                break;
        }
    }

    /// <summary>
    /// Each of the first three tabs refreshes its sub-panel and the info panel, then shows its
    /// board; the skill tab instead waits for a server reply.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == limit_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");
            nowPage = pageType.limitBreak;
            SetPageType(pageType.limitBreak);
            charInfo.SetChar(char_id);
            charLimitBreak.SetInfo();
            SetBoardActive(limitPage_obj, true);
        }
        else if (btn == levelUp_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");
            nowPage = pageType.UpGrade;
            SetPageType(pageType.UpGrade);
            charInfo.SetChar(char_id);
            charUpGrade.SetInfo();
            SetBoardActive(lvUpPage_obj, true);
        }
        else if (btn == starUp_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");
            nowPage = pageType.Awake;
            SetPageType(pageType.Awake);
            charStarUp.SetFragmentInfo();
            charInfo.SetChar(char_id);
            SetBoardActive(starUp_obj, true);
        }
        else if (btn == skillUp_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");
            // char_id is parsed to an int for the query; the page switch happens only in
            // OnQueryFate.
            GameAPI.Instance.Player_Query_Fate(Utility.LoadInt(char_id), OnQueryFate);
        }else if (btn == change_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The raw-image branch kills the blink loop and hides the skeleton; the Spine branch
            // hides the texture and loads the skeleton.
            isRawImage = !isRawImage;
            if (isRawImage)
            {
                AssetBundleManager.Instance.LoadCharacter(char_id, char_rawImage);
                char_rawImage.transform.localPosition = defaultPosi;
                GameManager.Instance.SetCharTexture(ENUM.CharDisplayType.wide, char_id, char_rawImage);
                spineCharSequence?.Kill();
                spineCharSequence = null;
                spine_Skeleton.gameObject.SetActive(false);
            }
            else
            {
                char_rawImage.gameObject.SetActive(false);
                AssetBundleManager.Instance.LoadCharacterSpine(char_id,spine_Skeleton,false, () =>
                {
                    // Unlike SetCharactertInfo, this waits in a coroutine until the animation
                    // state exists before starting "idle".
                    StartCoroutine(WaitUnitSpine());
                });
                // Each switch to the animated figure replaces the previous endless loop, so only
                // one loop fires the blink on track 1.
                spineCharSequence?.Kill();
                spineCharSequence = DOTween.Sequence();
                spineCharSequence.AppendInterval(UnityEngine.Random.Range(3f, 6f)).AppendCallback(() =>
                {
                    spine_Skeleton.AnimationState.SetAnimation(1, "eye", false);
                }).SetLoops(-1);
            }
        }
    }

    /// <summary>
    /// Initialize(true) rebuilds the skeleton, and WaitUntil checks once per frame until
    /// AnimationState is non-null, so SetAnimation never runs on a missing state.
    /// </summary>
    IEnumerator WaitUnitSpine()
    {
        spine_Skeleton.Initialize(true);
        yield return new WaitUntil(() => spine_Skeleton.AnimationState != null);
        spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        spine_Skeleton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs when the skill query returns; the result arguments are not read.
    /// </summary>
    public void OnQueryFate(bool isSuccess, int errorCode, object mobj)
    {
        nowPage = pageType.SkillUp;
        SetPageType(pageType.SkillUp);
        charSkillUp.SetInfo();
        // Passing false overrides the true set inside SetPageType, hiding charPage_obj and
        // change_Btn, so the skill tab shows no figure and no display toggle.
        SetBoardActive(skillUp_obj, false);
    }

    /// <summary>
    /// Reads the level-table row for lv+1 when that row exists, otherwise the row for lv. For
    /// example, lv 10 reads row "11", while a top level whose next row is missing reads its own
    /// row. The column is picked by talent 11 to 14, and any other talent returns 0. The parameter
    /// hides the char_data field.
    /// </summary>
    public int GetCharNextExp(APIClass.Master_Data.Character_Data char_data)
    {
        int char_lv = masterData.char_level_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id).lv + 1).ToString()) != null ? (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id).lv+1 : (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(char_id).lv;
        switch ((int)char_data.talent)
        {
            case 11:
                return (int)masterData.char_level_data.GetData(char_lv.ToString()).talent_11;
            case 12:
                return (int)masterData.char_level_data.GetData(char_lv.ToString()).talent_12;
            case 13:
                return (int)masterData.char_level_data.GetData(char_lv.ToString()).talent_13;
            case 14:
                return (int)masterData.char_level_data.GetData(char_lv.ToString()).talent_14;
            default:
                return 0;
        }
    }

    private void SetFrameScale(int w, int h)
    {
    }

    /// <summary>
    /// Shows only the board that matches btn and hides the other three; an object that is none of
    /// the four hides all of them. active controls the figure page and the display toggle together.
    /// </summary>
    private void SetBoardActive(GameObject btn, bool active)
    {
        limitPage_obj.SetActive(limitPage_obj == btn);
        lvUpPage_obj.SetActive(lvUpPage_obj == btn);
        starUp_obj.SetActive(starUp_obj == btn);
        skillUp_obj.SetActive(skillUp_obj == btn);
        charPage_obj.SetActive(active);
        change_Btn.SetActive(active);
    }

    /// <summary>
    /// Plays in two phases. First, the level text and five stat objects grow to 1.3 over 0.3
    /// seconds, and a callback swaps the stat and level colors, fires both particles, and plays
    /// "attack" or a jump. Then they shrink back to 1 over 0.5 seconds, and a last callback
    /// restores the colors and "idle" and clears isShow.
    /// </summary>
    public void ShowLevelUp()
    {
        isShow = true;
        Sequence levelUpSequnce = DOTween.Sequence();
        levelUpSequnce.Append(levelText_Obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .Join(charInfo.power_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .Join(charInfo.attack_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .Join(charInfo.hp_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .Join(charInfo.pDef_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .Join(charInfo.mDef_obj.transform.DOScale(new Vector3(1.3f, 1.3f, 1f), 0.3f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                charInfo.power_obj.SetActive(false);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Title_Text").topColor = new Color32(255, 240, 1, 255);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Title_Text").bottomColor = new Color32(150, 255, 93, 255);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Value_Text").topColor = new Color32(255, 240, 1, 255);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Value_Text").bottomColor = new Color32(150, 255, 93, 255);
                charInfo.power_obj.SetActive(true);
                Utility.GetComponent<Text>(charInfo.attack_obj, "Value_Text").color = new Color(44f / 255f, 162f / 255f, 20f / 255f);
                Utility.GetComponent<Text>(charInfo.hp_obj, "Value_Text").color = new Color(44f / 255f, 162f / 255f, 20f / 255f);
                Utility.GetComponent<Text>(charInfo.pDef_obj, "Value_Text").color = new Color(44f / 255f, 162f / 255f, 20f / 255f);
                Utility.GetComponent<Text>(charInfo.mDef_obj, "Value_Text").color = new Color(44f / 255f, 162f / 255f, 20f / 255f);
                levelUp01_Particle.Play();
                levelUp02_Particle.Play();

                if (!isRawImage)
                {
                    // "attack" does not loop; it is replaced by "idle" in the final callback 0.5
                    // seconds later, which cuts off any longer clip.
                    spine_Skeleton.AnimationState.SetAnimation(0, "attack", false);
                }
                else
                {
                    // Two hops of height 0.2 over 0.5 seconds, ending at jumpOri.
                    char_rawImage.transform.DOJump(jumpOri, 0.2f, 2, 0.5f).SetEase(Ease.Linear);
                }
                levelText_Obj.GetComponent<Text>().color = new Color(126f/255f, 1f, 100f/255f, 1f);
            })
            .Append(levelText_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(charInfo.power_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(charInfo.attack_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(charInfo.hp_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(charInfo.pDef_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(charInfo.mDef_obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                charInfo.power_obj.SetActive(false);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Title_Text").topColor = new Color32(255, 240, 1, 255);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Title_Text").bottomColor = new Color32(238, 48, 61, 255);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Value_Text").topColor = new Color32(255, 240, 1, 255);
                Utility.GetComponent<TextGradient>(charInfo.power_obj, "Value_Text").bottomColor = new Color32(238, 48, 61, 255);
                charInfo.power_obj.SetActive(true);
                Utility.GetComponent<Text>(charInfo.attack_obj, "Value_Text").color = Color.black;
                Utility.GetComponent<Text>(charInfo.hp_obj, "Value_Text").color = Color.black;
                Utility.GetComponent<Text>(charInfo.pDef_obj, "Value_Text").color = Color.black;
                Utility.GetComponent<Text>(charInfo.mDef_obj, "Value_Text").color = Color.black;
                levelText_Obj.GetComponent<Text>().color = new Color(204f/255f, 68f/255f, 34f/255f, 1f);
                if (!isRawImage)
                {
                    // Only the skeleton needs restoring, since the jump already ends at its
                    // origin.
                    spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);
                }
                isShow = false;
            });
    }
}
