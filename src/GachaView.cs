/*
 * Fills one gacha pool page from a Gacha_List_Data record: title text and gradient colours, the
 * draw buttons, ticket count and icon, the daily free or limited counter, the banner and the
 * remaining time. SetInfo stores the record and does all of this once; Update then rewrites the
 * time text every frame while a record is set. Banners are fetched by URL through DownloadManager,
 * which is handed mSpriteDic to store results in, while alreadyLoad keeps a URL from being
 * requested twice. The reward list button opens the GachaInfo popup with the pool's reward_list.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CLASS;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using ElneRo;

/// <summary>
/// 各個卡池
/// </summary>
public class GachaView : MonoBehaviour
{
    /// <summary>
    /// 抽數
    /// </summary>
    public GameObject amount_obj;

    /// <summary>
    /// 票券數
    /// </summary>
    public GameObject itemCount_obj;
    
    /// <summary>
    /// 檢視獎勵
    /// </summary>
    public GameObject rewardList_btn;

    /// <summary>
    /// 單抽
    /// </summary>
    public GameObject oneGacha_btn;

    /// <summary>
    /// 十抽
    /// </summary>
    public GameObject tenGacha_btn;
    
    /// <summary>
    /// 橫幅
    /// </summary>
    public Image banner_Image;
    
    /// <summary>
    /// 讀取圖示
    /// </summary>
    public Image loading_Image;

    /// <summary>
    /// 標題
    /// </summary>
    public Text title_text;

    /// <summary>
    /// 時間
    /// </summary>
    public Text timeTitle_text;

    /// <summary>
    /// 剩餘時間
    /// </summary>
    public Text time_text;

    /// <summary>
    /// 卡池資料
    /// </summary>
    private APIClass.Gacha_List.Gacha_List_Data gachaData;

    /// <summary>
    /// 卡池Index
    /// </summary>
    private int gachaIndex;

    /// <summary>
    /// 計時的key
    /// </summary>
    private readonly string TIME_KEY = "GachaLimitTime";

    /// <summary>
    /// 已讀取資源清單
    /// </summary>
    private List<string> alreadyLoad = new List<string>();

    /// <summary>
    /// 存放橫幅Sprite
    /// </summary>
    private Dictionary<string, Sprite> mSpriteDic = new Dictionary<string, Sprite>();

    private void Start()
    {
        EventListener.Get(rewardList_btn).onClick += this.OnClickFunction;
    }

    private void Update()
    {
        // CheckLimitTime reads gachaData, so nothing runs until SetInfo has supplied a record.
        if (gachaData != null)
        {
            CheckLimitTime();
        }
    }

    /// <summary>
    /// 設置卡池內資訊
    /// </summary>
    /// <param name="data"></param>
    /// <param name="_gachaIndex"></param>
    public void SetInfo(APIClass.Gacha_List.Gacha_List_Data data, int _gachaIndex)
    {
        gachaData = data;
        gachaIndex = _gachaIndex;

        title_text.text = Localization.GetString(data.title);
        title_text.GetComponent<GradientColor>().firstColor = Utility.HexToColor(data.title_color_1);
        title_text.GetComponent<GradientColor>().m_SecondColor = Utility.HexToColor(data.title_color_2);

        Utility.GetComponent<Text>(rewardList_btn, "Btn_Text").text = Localization.GetString("023000005");

        // With at most two draw entries, entry 0 goes to the single-draw button and entry 1 to the
        // ten-draw button; with more, the single button is hidden and the ten button uses entry 0.
        if (gachaData.gachas.Length <= 2)
        {
            oneGacha_btn.SetActive(true);
            tenGacha_btn.SetActive(true);

            oneGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(gachaData, 0, gachaIndex, false);
            tenGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(gachaData, 1, gachaIndex, false);
        }
        else
        {
            oneGacha_btn.SetActive(false);
            tenGacha_btn.SetActive(true);

            tenGacha_btn.GetComponent<GachaButton_Slot>().SetInfo(gachaData, 0, gachaIndex, false);
        }

        CheckItemCount();
        UpdateLimitGachaCount();
        UpdateBanner(_gachaIndex);

        CheckLimitTime();
    }

    /// <summary>
    /// 更新票券數量
    /// </summary>
    private void CheckItemCount()
    {
        // Shows the owned count of the pool's ticket item, for example "x 3", and loads that
        // item's icon into the child RawImage.
        itemCount_obj.GetComponent<Text>().text = "x " + MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gachaData.reception_item_id);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<DataManager>.Instance.GetItemData(gachaData.reception_item_id).icon_resource, 
            Utility.GetComponent<RawImage>(itemCount_obj, "Item_RawImage"));
    }

    /// <summary>
    /// 檢查剩餘時間
    /// </summary>
    private void CheckLimitTime()
    {
        timeTitle_text.text = Localization.GetString("023000001");
        // An end_time of 0 shows a fixed localized text instead of a countdown.
        if (gachaData.end_time == 0)
        {
            time_text.text = Localization.GetString("023000031");
        }
        else
        {
            TimeLeftInfo info = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(gachaData.end_time, true);
            // Once timed out the text is no longer rewritten and keeps the last countdown shown.
            if (!info.timeOut)
            {
                time_text.text = info.displayString;
            }
        }
    }

    /// <summary>
    /// 更新Banner
    /// </summary>
    private void UpdateBanner(int index)
    {   
        // A cached sprite is applied at once; otherwise the loading icon spins one full turn per
        // second, linearly and without end.
        if (mSpriteDic.ContainsKey(gachaData.inner_bn))
        {
            banner_Image.sprite = mSpriteDic[gachaData.inner_bn];
        }
        else
        {
            // 讀取圖示旋轉
            loading_Image.transform.DOLocalRotate(new Vector3(0f, 0f, -360f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);

            // The literal "null" marks a pool with no banner. A URL already requested is not
            // requested again, so the loading icon is shown only for the first request, and
            // onBannerDownload hides it.
            if (!alreadyLoad.Contains(gachaData.inner_bn) && gachaData.inner_bn != "null")
            {
                loading_Image.gameObject.SetActive(true);
                MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(gachaData.inner_bn, banner_Image, onBannerDownload, mSpriteDic);
                alreadyLoad.Add(gachaData.inner_bn);
            } 
        }
    }

    private void onBannerDownload()
    {
        loading_Image.gameObject.SetActive(false);
    }

    /// <summary>
    /// 更新限定抽卡次數
    /// </summary>
    private void UpdateLimitGachaCount()
    {
        // Rich text tags: the remaining count is drawn in the first colour, or in the second when
        // it is zero.
        string nowColor = "<color=#FFFFFFFF>";
        string endColor = "<color=#FF3000FF>";
        string closeColor = "</color>";
        string amountStr = string.Empty;
        string nowColorStr = string.Empty;
        amount_obj.SetActive(true);
        // Free draws are shown when some remain, or when none remain and the limit count is 0.
        // Example: daily_free_last_count 0, daily_free_count 1, daily_limit_count 0 gives "0" in
        // the zero colour followed by " / 1". ToString("N0") adds group separators to large
        // counts.
        if (gachaData.daily_free_last_count > 0 || (gachaData.daily_free_last_count == 0 && gachaData.daily_limit_count == 0))
        {
            nowColorStr = gachaData.daily_free_last_count == 0 ? endColor : nowColor;

            amountStr = nowColorStr + gachaData.daily_free_last_count.ToString("N0") + closeColor + " / " + gachaData.daily_free_count.ToString("N0");
            MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(amount_obj, Localization.GetString("023000006"), amountStr);
        }
        else if (gachaData.daily_limit_last_count >= 0 && gachaData.daily_limit_count != -1)
        {
            // Reached when no free draws remain and a daily limit applies: remaining limited draws
            // over the daily limit, under their own label.
            nowColorStr = gachaData.daily_limit_last_count == 0 ? endColor : nowColor;

            amountStr = nowColorStr + gachaData.daily_limit_last_count.ToString("N0") + closeColor + " / " + gachaData.daily_limit_count.ToString("N0");
            MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(amount_obj, Localization.GetString("023000023"), amountStr);
        }
        else if (gachaData.daily_limit_count == -1)
        {
            // A daily limit of -1 hides the counter; a record matching none of the three branches
            // leaves the object active with its previous text.
            amount_obj.SetActive(false);
        }
    }

    /// <summary>
    /// 按鈕事件監聽
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == rewardList_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The reward array is passed as the popup's data; Popup_GachaInfo.SetInfo casts it
            // back to Reward_List[].
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GachaInfo, gachaData.reward_list);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GachaInfo);
        }
    }
}
