/*
 * Shows the player's inventory as a scrollable grid of item slots with category tabs. In() clears
 * old slots and asks GameAPI for the player's items. The callback, OnGetPlayerItems, spawns one
 * pooled slot per owned item, applies the All tab, loads the background and only then calls
 * base.In() to show the panel. Each tab change hides non-matching slots, reorders the visible ones
 * and rebuilds the trailing empty slots. UpdateItemCount patches single slots in place afterwards,
 * and a slider and the scroll rect are kept in step.
 */
using System;
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Bag_Main : GamePanel
{
	public override void In()
	{
        // Item slots are despawned before the request goes out, so a reopened bag never shows the
        // previous session's slots while waiting for the reply.
        Reset();
        GetPlayerItems();
    }
    
    private void GetPlayerItems()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Item(OnGetPlayerItems, true, null);
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
    }

    private void OnGetPlayerItems(bool isSuccess, int errorCode, object userData)
    {
        // The cached item dictionary is read before isSuccess is checked, so playerItems is
        // refreshed on failure as well.
        playerItems = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data;

        if (isSuccess)
        {
            // With no items, the grid is filled with 20 empty slots and no tab is applied.
            if (playerItems == null || playerItems.Count == 0)
            {
                CreateEmptySlot(0);
                itemScrollRect.verticalNormalizedPosition = 1f;
            }
            else
            {
                CreateItemsAndSetInfo();
                ChangeTab(ENUM.BAG_TAB_TYPE.All);
            }
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("lobby_bg", background_rawImage, true, null);

        // base.In() runs inside the preload callback, so the panel only opens once preloading
        // reports completion.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            base.In();
        }, true);
    }

    /// <summary>
    /// The old tab is switched off before nowTab changes, so exactly one tab image is in the "on"
    /// state afterwards.
    /// </summary>
    private void ChangeTab(ENUM.BAG_TAB_TYPE bagTabType)
    {
        ChangeTabImage(nowTab, false);
        nowTab = bagTabType;
        ChangeTabImage(nowTab, true);
        OpenItemsWithTargetTab(nowTab);
    }

    private void ChangeTabImage(ENUM.BAG_TAB_TYPE bagTabType, bool turnOn = false)
    {
        // Tabs are indexed by the enum's integer value, so tabs must be ordered to match
        // ENUM.BAG_TAB_TYPE. The on and off text colours are RGB (250,248,217) and (216,171,148).
        tabs[(int)bagTabType].GetComponent<Image>("Image").sprite = turnOn ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
        tabs[(int)bagTabType].GetComponent<Image>("Image").SetNativeSize();
        tabs[(int)bagTabType].GetComponent<Text>("Text").color = turnOn ? new Color(250f / 255f, 248f / 255f, 217f / 255f) : new Color(216f / 255f, 171f / 255f, 148f / 255f);
    }

    private void OpenItemsWithTargetTab(ENUM.BAG_TAB_TYPE tabType)
    {
        List<GameObject> itemList = new List<GameObject>();

        // A slot is shown when its item type equals the tab's integer value, or when the tab is
        // All.
        foreach (GameObject item in m_ItemObjList)
        {
            int type = item.GetComponent<Item_OneSlot2>().itemData.type;

            // Types above 3 are skipped entirely: they are neither toggled nor counted, and they
            // keep whatever active state they already had.
            if (type > 3)
                continue;

            if (type == (int)tabType || tabType == ENUM.BAG_TAB_TYPE.All)
            {
                item.SetActive(true);
                itemList.Add(item);
            }
            else
            {
                item.SetActive(false);
            }
        }

        // Only the visible slots are sorted and counted, so the empty-slot padding is sized for
        // the current tab.
        ReSortBagItem(itemList);
        CreateEmptySlot(itemList.Count);

        // The layout is rebuilt immediately so the scroll position set next applies to the new
        // content height; 1 means the top of the list.
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemScrollRect.GetComponent<RectTransform>());
        itemScrollRect.verticalNormalizedPosition = 1f;
    }

    private void ReSortBagItem(List<GameObject> itemList)
    {
        // The sort key is type * 10000 + priority, so type 2 with priority 35 becomes 20035.
        // Grouping by type holds only while priority stays below 10000.
        itemList.Sort(
            (frontObj, secondObj) =>
                (frontObj.GetComponent<Item_OneSlot2>().itemData.type * 10000 + frontObj.GetComponent<Item_OneSlot2>().itemData.priority).
                    CompareTo(secondObj.GetComponent<Item_OneSlot2>().itemData.type * 10000 + secondObj.GetComponent<Item_OneSlot2>().itemData.priority)
        );

        // Reversing the ascending sort gives descending order: the highest type first, then the
        // highest priority within each type.
        itemList.Reverse();

        int index = 0;

        // The sorted slots take sibling indices 0..n-1, which moves them to the top of the layout
        // in sorted order.
        foreach (GameObject item in itemList)
        {
            item.transform.SetSiblingIndex(index);
            index++;
        }
    }

    private void CreateItemsAndSetInfo()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);

        foreach (string itemKey in playerItems.Keys)
        {
            // Keys with a zero or negative quantity get no slot.
            if (playerItems[itemKey] <= 0)
                continue;

            APIClass.Master_Data.Item_Data itemData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().item_data.GetData(itemKey);

            GameObject item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);

            // The lambda captures this iteration's itemKey and itemData, but it reads
            // playerItems[itemKey] when the click happens, so the popup shows the quantity at
            // click time.
            UnityAction clickItemCB = () =>
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemInfo);
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemInfo, itemData, playerItems[itemKey], itemKey);
            };

            item.GetComponent<Item_OneSlot2>().SetInfo(itemKey, playerItems[itemKey], ENUM.ItemOneSlotType.Item, clickItemCB).EnableLongPressShowItemDetail().UsePreload();

			item.SetActive(true);
        }
    }

    private void CreateEmptySlot(int count)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EMPTY_OBJ_TAG, m_EmptyObjList);

        // Gives a grid of at least 20 cells, padded with complete rows of 5. With count ≤ 10, it
        // adds 20 - count (for example, 7 items give 13 empties, 20 in total). Above 10, count % 5
        // is used: 13 gives 3, then 10 - 3 = 7, so 20 cells in total. A remainder of 0 gives 5, so
        // 15 items get 5 empties.
        int emptyCount = count <= 10 ? 20 - count : count % 5;
        if (emptyCount < 10)
        {
            emptyCount = emptyCount == 0 ? 5 : 10 - emptyCount;
        }

        for (int i = 0; i < emptyCount; i++)
        {
			GameObject buildingEmpty = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EMPTY_OBJ_TAG, emptyObj, m_EmptyObjList);
			buildingEmpty.SetActive(true);
        }
    }

    private void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
    }

    #region RegisterBtnEvent
    private void RegisterBtnsEvent()
    {
        // Every tab routes to OnClickFunction, which works out which tab was clicked by comparing
        // objects.
        foreach (var tab in tabs)
        {
            EventListener.Get(tab).onClick = this.OnClickFunction;
        }
    }
    #endregion

    private void SetUILocalizationLabel()
    {
        tabs[0].GetComponent<Text>("Text").text = Localization.GetString("020000001");
        tabs[1].GetComponent<Text>("Text").text = Localization.GetString("020000002");
        tabs[2].GetComponent<Text>("Text").text = Localization.GetString("020000003");
        tabs[3].GetComponent<Text>("Text").text = Localization.GetString("020000004");
    }

    #region OnClick
    public void OnClickFunction(GameObject obj)
    {
        // Only objects whose parent is named "Tabs" count as tab clicks. Enum values of 4 or more
        // have no tab entry and are skipped.
        if (obj.transform.parent.name == "Tabs")
        {
            foreach (ENUM.BAG_TAB_TYPE value in System.Enum.GetValues(typeof(ENUM.BAG_TAB_TYPE)))
            {
                if ((int)value < 4 && obj == tabs[(int)value])
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
                    ChangeTab(value);
                }

            }
        }
    }
    #endregion

	public GameObject[] tabs;
	public GameObject itemObj;
    public GameObject emptyObj;
    public ScrollRect itemScrollRect;
    public Slider slider;
	public RawImage background_rawImage;

    readonly string ITEM_OBJ_TAG = "ITEM_OBJ";
    readonly string EMPTY_OBJ_TAG = "EMPTY_OBJ";

    private Dictionary<string, int> playerItems;
    private List<GameObject> m_ItemObjList = new List<GameObject>();
    private List<GameObject> m_EmptyObjList = new List<GameObject>();
    private ENUM.BAG_TAB_TYPE nowTab;

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
        // The slider is inverted against the scroll rect: scroll position 1 (top) maps to slider
        // 0, and each control's change handler writes the other.
        itemScrollRect.onValueChanged.AddListener((value) =>
        {
            ChangeScrollPos();
        });
        slider.onValueChanged.AddListener((value) =>
        {
            ChangeSliderPos();
        });
    }

    public void ChangeScrollPos()
    {
        slider.value = 1f - itemScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        itemScrollRect.verticalNormalizedPosition = 1f - slider.value;
    }

    /// <summary>
    /// count is a delta added to the slot's current quantity. The slot is found as a child of
    /// Item_List whose name equals id.
    /// </summary>
    public void UpdateItemCount(string id, int count)
    {
        if (itemScrollRect.gameObject.transform.Find("Item_List/" + id) != null)
        {
            GameObject itemObj = itemScrollRect.transform.Find("Item_List/" + id).gameObject;

            // When the new total reaches zero or below, the slot goes back to the pool and is
            // dropped from m_ItemObjList, so later tab changes no longer see it.
            if (itemObj.GetComponent<Item_OneSlot2>().count + count <= 0)
            {
                MonoBehaviourSingleton<PoolManager>.Instance.Despawn(ITEM_OBJ_TAG, itemObj, true);
                m_ItemObjList.Remove(itemObj);
            }
            else
            {
                itemObj.GetComponent<Item_OneSlot2>().count += count;
                itemObj.GetComponent<Item_OneSlot2>().SetCountAndCostAndExpText();
            }
        }
        else if (id == CONST.EQUIP_FRAGMENT_KEY)
        {
            APIClass.Master_Data.Item_Data itemData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().item_data.GetData(CONST.EQUIP_FRAGMENT_KEY);

            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, this.itemObj, m_ItemObjList);

            UnityAction clickItemCB = () =>
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemInfo);
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemInfo, itemData, count, CONST.EQUIP_FRAGMENT_KEY);
            };

            itemObj.GetComponent<Item_OneSlot2>().SetInfo(CONST.EQUIP_FRAGMENT_KEY, count, ENUM.ItemOneSlotType.Item, clickItemCB);

            if (nowTab == ENUM.BAG_TAB_TYPE.All || (int)nowTab == MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().item_data.GetData(CONST.EQUIP_FRAGMENT_KEY).type)
            {
                itemObj.SetActive(true);
            }
            else
            {
                itemObj.SetActive(false);
            }
        }
        else
        {
            // Any other unknown id only produces a toast made of a localized prefix followed by
            // the id.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000055") + id, 1f);
        }

        // 避免同一格object刪除又重建的上下跳動
        itemScrollRect.gameObject.transform.Find("Item_List").localPosition = new Vector3(itemScrollRect.gameObject.transform.Find("Item_List").localPosition.x, 0f, 0f);

        // The layout is rebuilt immediately so the reset position and the changed slots take
        // effect in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemScrollRect.GetComponent<RectTransform>());
    }
}
