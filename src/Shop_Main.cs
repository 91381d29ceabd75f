using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ENUM;
using ElneRo;

/// <summary>
/// Shop screen. Lists the items of the store SetInfo names (the normal store when opened with
/// none, the honor store from the arena) and counts down to the store's refresh.
/// </summary>
public class Shop_Main : GamePanel
{
    [SerializeField] public GameObject shopItemObj;
    [SerializeField] public Text timeLeftTitleText;
    [SerializeField] public Text timeLeftText;

    private List<GameObject> m_ShopItemObjList = new List<GameObject>();

    /// <summary>
    /// The store shown. It returns to Normal once the panel is out, so an opening without
    /// SetInfo shows the normal store.
    /// </summary>
    private SHOP_STORE_TYPE shopStoreType = SHOP_STORE_TYPE.Normal;

    /// <summary>
    /// Gates the countdown in Update: true only while the shown store's info is loaded.
    /// </summary>
    private bool startCheckRefreshTime;

    private readonly string SHOP_ITEM_OBJ_TAG = "SHOP_ITEM_OBJ";

    private void Awake()
    {
        timeLeftTitleText.text = Localization.GetString("001000058");
    }

    private void Update()
    {
        CheckRefreshTime();
    }

    /// <summary>
    /// data[0] must be a SHOP_STORE_TYPE value.
    /// </summary>
    public override void SetInfo(params object[] data)
    {
        shopStoreType = (SHOP_STORE_TYPE)data[0];
    }

    public override void In()
    {
        GetShopInfo();
        base.In();
    }

    protected override void OnOut()
    {
        startCheckRefreshTime = false;
        shopStoreType = SHOP_STORE_TYPE.Normal;
        PoolManager.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
    }

    private void GetShopInfo()
    {
        startCheckRefreshTime = false;
        DataManager.Instance.Player_Shop_Info(new[] { (int)shopStoreType }, OnGetShopInfo);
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
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.RestartGame);
        }
    }

    private void CreateShopItemsAndSetInfo()
    {
        // Returns the items of any earlier load first, so a reload does not stack duplicates.
        PoolManager.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        APIClass.Player_Shop_Info.Shop_Type shop = DataManager.Instance.GetPlayer_Shop_Infos()[shopStoreType];
        for (int i = 0; i < shop.item_list.Length; i++)
        {
            var shopItem = PoolManager.Instance.SpawnInList(SHOP_ITEM_OBJ_TAG, shopItemObj, m_ShopItemObjList);
            shopItem.transform.localScale = Vector3.one;
            shopItem.GetComponent<ShopItem_OneSlot>().SetInfo(shop.item_list[i], false, i, shopStoreType);
        }
    }

    private void CheckRefreshTime()
    {
        // A refresh time of zero means no refresh, and the countdown is skipped.
        if (startCheckRefreshTime && DataManager.Instance.GetPlayer_Shop_Infos()[shopStoreType].refresh_time != 0)
        {
            var refreshInfo = GameManager.Instance.CheckTimeLeft(DataManager.Instance.GetPlayer_Shop_Infos()[shopStoreType].refresh_time, true);
            if (refreshInfo.timeOut)
            {
                // The store has refreshed: its new items are loaded.
                GetShopInfo();
            }
            else
            {
                timeLeftText.text = refreshInfo.displayString;
            }
        }
    }
}
