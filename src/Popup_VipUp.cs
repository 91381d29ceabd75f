/*
 * Plays a VIP level-up popup. SetInfo reads the level, records the lanterns' rotations and fills
 * pooled text rows with that level's perks; OnIn then starts VipUpAnimation. That method spawns
 * eight pooled light rays, resets every animated part, and builds three DOTween sequences: a
 * looping spin of the light root, the one-shot level-up sequence, and a looping sweep of two light
 * bars started from the end of that sequence. OnOut returns pooled rows and rays and kills all
 * three sequences. Exit closes the popup, go-to opens the IAP VIP tab, and a mask click skips to
 * the end.
 */
using DG.Tweening;
using ElneRo;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Popup_VipUp : GamePanel
{
    #region Object

    public GameObject lightOneSlot_obj;
    public GameObject infoOneSlot_obj;
    public GameObject[] lanterns_obj;
    public GameObject lightRoot_obj;
    public GameObject top_obj;
    public GameObject bottom_obj;
    public GameObject exit_btn;
    public GameObject goto_btn;
    #endregion

    #region RectTransform

    public RectTransform middle_Rect;
    public RectTransform topLight_Rect;
    public RectTransform botLight_Rect;

    #endregion

    #region Image
    public Image frame_image;
    public Image[] arrows_image;
    public Image shine_image;
    public Image vip_image;
    public Image mask_image;
    #endregion

    #region ParticleSystem
    public ParticleSystem paper_particle;
    #endregion

    #region Text
    public Text vipLevel_text;
    public Text tip_text;

    #endregion

    #region 資料
    private APIClass.Master_Data.Vip_Pack_Data vip_pack_data;
    private APIClass.Master_Data.Vip_Data vip_data;
    /// <summary>
    /// Used as the middle bar's final width and as the x distance of the light-bar sweep; the
    /// opposite end is written as the literal -2500.
    /// </summary>
    private const float LENTH = 2500;
    #endregion

    #region Variable

    /// <summary>
    /// 文字透明度速度
    /// </summary>
    public float textAlphaSpeed;

    /// <summary>
    /// VIP框縮放速度
    /// </summary>
    public float frameScaleSpeed;

    /// <summary>
    /// 箭頭移動速度
    /// </summary>
    public float arrowMoveSpeed;

    /// <summary>
    /// 箭頭透明度速度
    /// </summary>
    public float arrowAlphaSpeed;

    /// <summary>
    /// 箭頭縮放速度
    /// </summary>
    public float arrowScaleSpeed;

    /// <summary>
    /// 箭頭移動距離
    /// </summary>
    public float arrowMove;

    /// <summary>
    /// 上方移動距離
    /// </summary>
    public float topMove;

    /// <summary>
    /// 閃光移動速度
    /// </summary>
    public float shineMoveSpeed;

    /// <summary>
    /// 光圈旋轉速度
    /// </summary>
    public float lightRotSpeed;

    /// <summary>
    /// 光圈NGUI淡入速度
    /// </summary>
    public float lightAlphaSpeed;

    /// <summary>
    /// 燈籠緩動速度
    /// </summary>
    public float lanternsRotSpeed;

    /// <summary>
    /// 燈籠透明度速度
    /// </summary>
    public float lanternsAlphaSpeed;

    /// <summary>
    /// 上方物件緩動移動速度
    /// </summary>
    public float topMoveSpeed;
    #endregion

    #region Value


    /// <summary>
    /// VIP等級
    /// </summary>
    private int vipLevel;

    /// <summary>
    /// 標籤
    /// </summary>
    private readonly string INFO_ITEM_TAG = "INFO_ITEM_TAG";
    /// <summary>
    /// 標籤
    /// </summary>
    private readonly string LIGHT_ITEM_TAG = "LIGHT_ITEM_TAG";

    /// <summary>
    /// 光圈清單
    /// </summary>
    private List<GameObject> lightList = new List<GameObject>();

    /// <summary>
    /// 資訊清單
    /// </summary>
    private List<GameObject> infoList = new List<GameObject>();

    /// <summary>
    /// 緩動序列
    /// </summary>
    private Sequence lightSequence;

    /// <summary>
    /// 緩動序列
    /// </summary>
    private Sequence m_LightSequence;

    /// <summary>
    /// 序列
    /// </summary>
    private Sequence vipUpSequence;

    /// <summary>
    /// These hold the lanterns' rotations as captured in SetInfo. AnimationInit tilts the lanterns,
    /// and the sequence's first callback puts these rotations back before the lanterns rotate to
    /// zero.
    /// </summary>
    private Quaternion lanternsRot1 = new Quaternion();
    private Quaternion lanternsRot2 = new Quaternion();
    #endregion
    #region Unity 
    // Start is called before the first frame update
    void Start()
    {
        EventListener.Get(exit_btn).onClick = OnClickFunction;
        EventListener.Get(goto_btn).onClick = OnClickFunction;

        Utility.GetComponent<Text>(exit_btn, "Btn_Text").text = Localization.GetString("016000069");
        Utility.GetComponent<Text>(goto_btn, "Btn_Text").text = Localization.GetString("016000008");

        tip_text.text = Localization.GetString("016000072");
    }
    #endregion

    public override void In()
    {
        base.In();
    }

    protected override void OnIn()
    {
        VipUpAnimation();   
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is the VIP level, read with LoadInt and a default of 0. It keys both the pack
        // data here and vip_data in CreateInfo.
        vipLevel = Utility.LoadInt(_data[0], 0);
        vip_pack_data = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetVip_Pack_Data(vipLevel);
        // These are captured here, before VipUpAnimation runs from OnIn, so the prepend callback
        // can restore them.
        lanternsRot1 = lanterns_obj[0].transform.localRotation;
        lanternsRot2 = lanterns_obj[1].transform.localRotation;
        CreateInfo();
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(INFO_ITEM_TAG, infoList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIGHT_ITEM_TAG, lightList);
        // Kill(true) completes each sequence before killing it, leaving the tweened objects at
        // their end values.
        m_LightSequence.Kill(true);
        lightSequence.Kill(true);
        vipUpSequence.Kill(true);
    }
    #region PrivateFuntion

    /// <summary>
    /// 建立資訊
    /// </summary>
    private void CreateInfo()
    {
        // ToString("00") pads to two digits: level 5 shows as 05, and level 12 as 12.
        vipLevel_text.text = Localization.GetString("036000045") + " " + vipLevel.ToString("00");
        // Old rows go back to the pool first, so calling SetInfo again does not stack rows.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(INFO_ITEM_TAG, infoList);
        for (int i = 0; i < vip_pack_data.v_func_id.Length; i++)
        {
            // An id equal to "v_func_01" gets no row. Every other id gets one pooled row whose
            // wording comes from vip_info_data.
            if (vip_pack_data.v_func_id[i] != "v_func_01")
            {
                var infoOneSlot = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(INFO_ITEM_TAG, infoOneSlot_obj, infoList);
                var t = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().vip_info_data.GetData(vip_pack_data.v_func_id[i]);
                // The same vip_data record, keyed by the level's string form, is fetched on each
                // pass. t.param_id names the field read from it.
                vip_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().vip_data.GetData(vipLevel.ToString());

                // arena_skip_battle is read as a bool and shown as 可 or 否. Every other param is
                // read as an int and passed as the format argument. The continue keeps the int
                // path from overwriting the bool text.
                if (t.param_id == "arena_skip_battle")
                {
                    var str = Utility.GetValue<bool>(vip_data, t.param_id) == true ? "可" : "否";
                    infoOneSlot.GetComponent<Text>().text = Localization.GetString(t.text, str);
                    continue;
                }
                infoOneSlot.GetComponent<Text>().text = Localization.GetString(t.text, Utility.GetValue<int>(vip_data, t.param_id));
            }
        }
    }

    /// <summary>
    /// vipUpUI動畫
    /// </summary>
    private void VipUpAnimation()
    {
        #region 動畫參數
        // These local values are tweened by DOTween.To and pushed into colors through OnUpdate.
        // The arrow alpha falls from 1 to 0; the others rise from 0 to 1.
        float textAlpha = 0;
        float arrowFadeOutAlpha = 1;
        float lightAlpha = 0;
        float lanternAlpha = 0;
        #endregion

        //== 動畫流程
        CreateLight();
        // This must come before any Append, because it kills and recreates all three sequences.
        // Tweens appended earlier would land on the killed ones.
        AnimationInit();

        //== VIP文字淡入 
        DOTween.To(() => textAlpha, x => textAlpha = x, 1, textAlphaSpeed).OnUpdate(() => SetTextAlpha(textAlpha));

        //== 光圈旋轉 1/25
        lightSequence.Append(lightRoot_obj.transform.DORotate(new Vector3(0, 0, 360f), lightRotSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear)).SetLoops(-1);

        //== UI整個動畫序列
        vipUpSequence.PrependCallback(() =>
        {
            // Runs when vipUpSequence starts. It puts the arrows at x ±258 with zero scale,
            // overriding the zero position from AnimationInit, restores the lantern rotations and
            // plays the sound.
            frame_image.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 84);

            arrows_image[0].transform.localPosition = new Vector3(258, 0, 0);
            arrows_image[1].transform.localPosition = new Vector3(-258, 0, 0);

            arrows_image[0].transform.localScale = new Vector3(0, 0, 1);
            arrows_image[1].transform.localScale = new Vector3(0, 0, 1);

            shine_image.transform.localPosition = new Vector3(-434, 0, 0);
            lanterns_obj[0].transform.localRotation = lanternsRot1;
            lanterns_obj[1].transform.localRotation = lanternsRot2;

            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_vip");
        })
        //== 單號背景橫向拉開 1/50 把功能按鈕上升
        .Append(frame_image.GetComponent<RectTransform>().DOSizeDelta(new Vector2(767, 84), frameScaleSpeed).SetEase(Ease.InQuint))

        .AppendCallback(() =>
        {
            // Runs only after the frame has widened from 0 to 767.
            paper_particle.Play();
        })
        //== 箭頭左右彈出
        .Append(arrows_image[0].transform.DOLocalMoveX(arrowMove, arrowMoveSpeed).SetEase(Ease.OutQuint))
        .Join(arrows_image[0].transform.DOScale(new Vector3(-1.5f, 1.5f, 0), arrowScaleSpeed).SetEase(Ease.OutQuint))
        .Join(DOTween.To(() => arrowFadeOutAlpha, x => arrowFadeOutAlpha = x, 0, arrowAlphaSpeed).OnUpdate(() => SetArrowAlpha(arrowFadeOutAlpha)))
        .Join(arrows_image[1].transform.DOLocalMoveX(-arrowMove, arrowMoveSpeed).SetEase(Ease.OutQuint))
        .Join(arrows_image[1].transform.DOScale(new Vector3(1.5f, 1.5f, 0), arrowScaleSpeed).SetEase(Ease.OutQuint))

        //==單號背景閃光
        .Join(shine_image.transform.DOLocalMoveX(438, shineMoveSpeed))

        //==光圈淡入
        .Join(DOTween.To(() => lightAlpha, x => lightAlpha = x, 1, lightAlphaSpeed).OnUpdate(() => Utility.SetAlpha(lightRoot_obj.transform, lightAlpha)))

        //==大燈籠開啟
        .Join(lanterns_obj[0].transform.DORotate(new Vector3(0, 0, 0), lanternsRotSpeed, RotateMode.Fast))
        .Join(lanterns_obj[1].transform.DORotate(new Vector3(0, 0, 0), lanternsRotSpeed, RotateMode.Fast))
        .Join(DOTween.To(() => lanternAlpha, x => lanternAlpha = x, 1, lanternsAlphaSpeed).OnUpdate(() => SetLanternAlpha(lanternAlpha)))

        //==上方物件緩動
        .AppendInterval(0.25f).Append(top_obj.transform.DOLocalMoveY(topMove, topMoveSpeed).SetEase(Ease.OutBack))

        //==黑色中橫該面積
        .Append(middle_Rect.DOSizeDelta(new Vector2(LENTH, 433), 0.25f).SetEase(Ease.OutBack))

        //開大小視窗
        .AppendCallback(() =>
        {
            // Runs once the middle bar reaches full width. The light sweep, perk rows and bottom
            // object appear only here.
            MiddleLightAnimation();
            OpenInfo();
            bottom_obj.SetActive(true);
        });
    }




    /// <summary>
    /// 中號光圈動畫
    /// </summary>
    private void MiddleLightAnimation()
    {
        // The top bar moves from -2500 to 2500 and the bottom bar from 2500 to -2500 over one
        // second. Both then snap (top to 0, bottom to 2500), are set transparent, wait three
        // seconds, and the loop repeats forever.
        m_LightSequence.Append(topLight_Rect.DOAnchorPosX(LENTH, 1f)).Join(botLight_Rect.DOAnchorPosX(-2500, 1f))
        .Append(topLight_Rect.DOAnchorPosX(0, 0)).Join(botLight_Rect.DOAnchorPosX(LENTH, 0))
        .AppendCallback(() =>
        {
            Utility.SetAlpha(topLight_Rect.transform, 0);
            Utility.SetAlpha(botLight_Rect.transform, 0);
        })
        .AppendInterval(3)
        .SetLoops(-1);
    }

    /// <summary>
    /// 開啟VIP資訊
    /// </summary>
    private void OpenInfo()
    {
        // Activates every pooled perk row built by CreateInfo.
        for (int i = 0; i < infoList.Count; i++)
        {
            infoList[i].SetActive(true);
        }
    }

    /// <summary>
    /// 建立光圈
    /// </summary>
    private void CreateLight()
    {
        float rot = 0;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIGHT_ITEM_TAG, lightList);

        // Eight rays 45 degrees apart (0, 45, ..., 315) cover the full circle. Each starts fully
        // transparent and is faded in through lightRoot_obj during the level-up sequence.
        for (int i = 0; i < 8; i++)
        {
            var newLight = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LIGHT_ITEM_TAG, lightOneSlot_obj, lightList);
            newLight.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            newLight.transform.localEulerAngles = new Vector3(0, 0, rot);
            newLight.SetActive(true);
            rot += 45;
        }
    }

    /// <summary>
    /// 設定VIP文字透明度
    /// </summary>
    /// <param name="value"></param>
    private void SetTextAlpha(float value)
    {
        vip_image.color = new Color(1, 1, 1, value);
        // The outline and both gradient ends take the same alpha, so the level text fades in
        // together with vip_image. The gradient colors are fixed RGB values written in 0–255 form.
        vipLevel_text.GetComponent<BetterOutline>().effectColor = new Color(0, 0, 0, value);
        vipLevel_text.GetComponent<TextGradient>().topColor = new Color(254f / 255, 238f / 255, 5f / 255, value);
        vipLevel_text.GetComponent<TextGradient>().bottomColor = new Color(236f / 255, 64f / 255, 14f / 255, value);
    }

    /// <summary>
    /// 設定箭頭透明度
    /// </summary>
    /// <param name="value"></param>
    private void SetArrowAlpha(float value)
    {
        Utility.SetAlpha(arrows_image[0].transform, value);
        Utility.SetAlpha(arrows_image[1].transform, value);
    }

    /// <summary>
    /// 設定燈籠透明度
    /// </summary>
    /// <param name="value"></param>
    private void SetLanternAlpha(float value)
    {
        Utility.SetAlpha(lanterns_obj[0].transform, value);
        Utility.SetAlpha(lanterns_obj[1].transform, value);
    }

    /// <summary>
    /// 初始化動畫參數
    /// </summary>
    private void AnimationInit()
    {
        //== 光圈動畫初始
        lightSequence.Kill(true);
        lightRoot_obj.transform.localRotation = new Quaternion(0, 0, 0, 0);
        // The spin sequence is recreated on each showing; the rotation loop is appended to it in
        // VipUpAnimation.
        lightSequence = DOTween.Sequence();


        //== 光圈左右移入
        m_LightSequence.Kill(true);
        // The light bars are made opaque and placed off to the sides (top at x -2500, y 10; bottom
        // at x 2500, y -10), ready for MiddleLightAnimation.
        Utility.SetAlpha(topLight_Rect.transform, 1);
        Utility.SetAlpha(botLight_Rect.transform, 1);

        topLight_Rect.GetComponent<RectTransform>().anchoredPosition = new Vector3(-2500, 10, 0);
        botLight_Rect.GetComponent<RectTransform>().anchoredPosition = new Vector3(LENTH, -10, 0);

        m_LightSequence = DOTween.Sequence();

        //== 整體動畫初始
        vipUpSequence.Kill(true);

        frame_image.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 84);

        arrows_image[0].transform.localPosition = Vector3.zero;
        arrows_image[0].transform.localScale = Vector3.zero;

        arrows_image[1].transform.localPosition = Vector3.zero;
        arrows_image[1].transform.localScale = Vector3.zero;

        shine_image.transform.localPosition = new Vector3(-434, 0, 0);

        SetLanternAlpha(0);
        // The lanterns start tilted in opposite directions and invisible.
        lanterns_obj[0].transform.localRotation = new Quaternion(0, 0, 0.2f, 1);
        lanterns_obj[1].transform.localRotation = new Quaternion(0, 0, -0.2f, 1);

        // The middle bar starts at zero width and later grows to LENTH by 433.
        middle_Rect.sizeDelta = new Vector2(0, 433);

        //== 上方物件動畫初始
        top_obj.transform.localPosition = Vector3.zero;

        // Stays hidden until the sequence's final callback.
        bottom_obj.SetActive(false);

        vipUpSequence = DOTween.Sequence();
    }

    #endregion

    #region OnClickFunction
    private void OnClickFunction(GameObject btn)
    {
        if (btn == exit_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.VipUp);
        }
        else if (btn == goto_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The IAP panel is given its Main type and VIP tab before ShowPanel, then this popup
            // closes.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.Vip);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.VipUp);
        }
        else if (btn == mask_image.gameObject)
        {
            // A mask click acts only while the level-up sequence plays. Complete(true) jumps to
            // its end and fires its callbacks, so the particles, light sweep, rows and bottom
            // object still appear.
            if (vipUpSequence.IsPlaying())
                vipUpSequence.Complete(true);
        }
    }
    #endregion
}
