/*
 * Shows the travel shop: on entry it loads the art, requests shop data and, on success, lays the
 * travel items out six to a pooled page inside a ScrollSnap. Once data has arrived, Update polls
 * the shop's close time every frame, showing the time left and going back to the previous panel
 * when it expires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UnityEngine.UI.Extensions;
using ENUM;
using ElneRo;

public class TravelShop_Main : GamePanel
{
    [SerializeField] public Text titleText;
    [SerializeField] public RawImage characterRawImage;
    [SerializeField] public RawImage background_RawImage;
    [SerializeField] public GameObject shopItemLayoutObj;
    [SerializeField] public GameObject shopItemObj;
    [SerializeField] public ScrollSnap shopItemSnap;
    [SerializeField] public ScrollRect shopItemScrollRect;
    [SerializeField] public GameObject leftArrowBtnObj;
    [SerializeField] public GameObject rightArrowBtnObj;
    [SerializeField] public Text timeLeftTitleText;
    [SerializeField] public Text timeLeftText;

    private List<GameObject> m_ShopItemObjList = new List<GameObject>();
    private List<GameObject> m_ShopItemLayOutObjList = new List<GameObject>();

    /// <summary>
    /// Gates the per-frame countdown; false until a shop request succeeds, cleared on each new
    /// request and on timeout.
    /// </summary>
    private bool startCheckRefreshTime;

    private readonly int MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP = 6;
    private readonly string SHOP_ITEM_OBJ_TAG = "SHOP_ITEM_OBJ";
    private readonly string SHOP_ITEM_LAYOUT_OBJ_TAG = "SHOP_ITEM_LAYOUT_OBJ_TAG";

    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void Start()
    {
        startCheckRefreshTime = false;
    }

    private void Update()
    {
        CheckGetTravelShopOpenStatus();
    }

    public override void In()
    {
        AssetBundleManager.Instance.LoadBackground("lobby_bg", background_RawImage);
        AssetBundleManager.Instance.LoadCharacter("116", characterRawImage);
        // Shop data is requested only after the preload finishes; the items are built later in
        // OnGetShopInfo.
        AssetBundleManager.Instance.Preload(() =>
        {
            GetShopInfo(new[] { (int)SHOP_STORE_TYPE.Travel });
            base.In();
        });
    }

    protected override void OnIn()
    {
        background_RawImage.transform.SetAlpha(1f);
        characterRawImage.transform.SetAlpha(1f);
    }

    protected override void OnOut()
    {
        Reset();
    }

    private void Reset()
    {
        background_RawImage.transform.SetAlpha(0f);
        characterRawImage.transform.SetAlpha(0f);
        background_RawImage.texture = null;
        characterRawImage.texture = null;
        PoolManager.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        PoolManager.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);
    }

    private void RegisterBtnEvent()
    {
        shopItemSnap.onPageChange += OnPageChange;
    }

    /// <summary>
    /// With MaxPage 3, page 0 hides the left arrow and page 2 hides the right one.
    /// </summary>
    private void OnPageChange(int page)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        leftArrowBtnObj.SetActive(page != 0);
        rightArrowBtnObj.SetActive(page != shopItemSnap.MaxPage - 1);
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("001000057");
        timeLeftTitleText.text = Localization.GetString("001000058");
    }

    private void GetShopInfo(int[] shopType)
    {
        startCheckRefreshTime = false;
        DataManager.Instance.Player_Shop_Info(shopType, OnGetShopInfo);
    }

    private void OnGetShopInfo(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            startCheckRefreshTime = true;
            CreateShopItemsAndSetInfo();
        }
        else
        {
            // A failed request offers a game restart rather than a retry.
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.RestartGame);
        }
    }

    private void CreateShopItemsAndSetInfo()
    {
        PoolManager.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        PoolManager.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);
        // Travel商店
        APIClass.Player_Shop_Info.Shop_Type travelShopItem = DataManager.Instance.GetPlayer_Shop_Infos()[SHOP_STORE_TYPE.Travel];
        if (travelShopItem.item_list.Length > 0)
        {
            GameObject layOutItem = null;
            // Every sixth item (i = 0, 6, 12) opens a new page beside the template, so 14 items
            // give pages of 6, 6 and 2. Each item joins the current page with its scale reset and
            // its index passed to SetInfo.
            for (int i = 0; i < travelShopItem.item_list.Length; i++)
            {
                if (i % MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP == 0)
                {
                    layOutItem = PoolManager.Instance.SpawnInList(SHOP_ITEM_LAYOUT_OBJ_TAG, shopItemLayoutObj, m_ShopItemLayOutObjList);
                    layOutItem.transform.SetParent(shopItemLayoutObj.transform.parent);
                    layOutItem.SetActive(true);
                }
                var shopItem = PoolManager.Instance.SpawnInList(SHOP_ITEM_OBJ_TAG, shopItemObj, m_ShopItemObjList);
                shopItem.transform.SetParent(layOutItem.transform);
                shopItem.transform.localScale = Vector3.one;
                shopItem.GetComponent<ShopItem_OneSlot>().SetInfo(travelShopItem.item_list[i],false,i, SHOP_STORE_TYPE.Travel);
                shopItem.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Skipped until data has arrived and while travelShopCloseTime is 0. Clearing the flag on
    /// timeout keeps later frames from asking for the previous panel again.
    /// </summary>
    private void CheckGetTravelShopOpenStatus()
    {
        if (startCheckRefreshTime && DataManager.Instance.travelShopCloseTime != 0)
        {
            var refreshInfo = GameManager.Instance.CheckTimeLeft((long)DataManager.Instance.travelShopCloseTime, true);
            if (refreshInfo.timeOut)
            {
                PanelManager.Instance.ShowPreviousPanel();
                startCheckRefreshTime = false;
            }
            else
            {
                timeLeftText.text = refreshInfo.displayString;
            }
        }
    }
}
