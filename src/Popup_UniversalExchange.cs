/*
 * Lets the player choose how many of one item to trade for currency. The slider and the min, max,
 * minus and plus buttons all feed UpdateExchangeCount, which clamps the amount to 1..itemCount,
 * locks or unlocks the step buttons, recolours the min/max labels and refreshes the preview counts
 * in both item slots. SetInfo must be called with the item data, the owned count and the item id;
 * it sizes the slider and resets the amount to 1. The exchange button does not trade here: it
 * passes the chosen amount and total price to the confirm popup.
 */
using UnityEngine;
using UnityEngine.UI;

using ElneRo;

public class Popup_UniversalExchange : GamePanel 
{
    public Text titleText;
    public GameObject closeBtn;
    public GameObject forExchangeItemObj;
    /// <summary>
    /// Resolved in Awake by FindObjScript. UpdateExchangeCount and SetItemInfo use it without a
    /// null check.
    /// </summary>
    Item_OneSlot2 forExchangeItemObjItemOneSlotScript;
    public Text forExchangeItemTitleText;
    public GameObject getFragObj;
    Item_OneSlot2 getFragObjItemOneSlotScript;
    public Text getFragTitleText;
    public GameObject minBtnObj;
    public Text minText;
    public GameObject decBtnObj;
    public Text exchangeAmountTitleText;
    public Text exchangeAmountText;
    public GameObject addBtnObj;
    public GameObject maxBtnObj;
    public Text maxText;
    public Slider exchangeSlider;
    public GameObject exchangeBtnObj;

    APIClass.Master_Data.Item_Data itemDetailInfo;
    /// <summary>
    /// Owned quantity from SetInfo. It is also the slider maximum and the upper clamp for
    /// exchangeCount.
    /// </summary>
    int itemCount;
    /// <summary>
    /// Amount currently chosen. UpdateExchangeCount keeps it within 1..itemCount.
    /// </summary>
    int exchangeCount;
    string itemId;

    private void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnEvent();
        FindObjScript();
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("001000012");
        forExchangeItemTitleText.text = Localization.GetString("020000019");
        getFragTitleText.text = Localization.GetString("020000020");
        exchangeAmountTitleText.text = Localization.GetString("020000014");
        minText.text = Localization.GetString("020000023");
        maxText.text = Localization.GetString("020000024");
    }

    private void RegisterBtnEvent()
    {        
        EventListener.Get(closeBtn).onClick = OnClickFunction;
        EventListener.Get(exchangeBtnObj).onClick = OnClickFunction;
        EventListener.Get(minBtnObj).onClick = OnClickFunction;
        EventListener.Get(maxBtnObj).onClick = OnClickFunction;
        EventListener.Get(decBtnObj).onClick = OnClickFunction;
        EventListener.Get(addBtnObj).onClick = OnClickFunction;
        // The slider's float value is truncated to an int. UpdateExchangeCount writes the clamped
        // amount back to the slider, so dragging and the buttons stay in step.
        exchangeSlider.onValueChanged.AddListener((float a) => { ChangeScrollPos(); });                
    }

    private void FindObjScript()
    {
        forExchangeItemObjItemOneSlotScript = forExchangeItemObj.GetComponent<Item_OneSlot2>();
        getFragObjItemOneSlotScript = getFragObj.GetComponent<Item_OneSlot2>();
    }

    void Start()
    {        
        exchangeCount = 1;
    }

    public void ChangeScrollPos()
    {
        UpdateExchangeCount((int)exchangeSlider.value);
    }

    /// <summary>
    /// Only the raycastTarget of the button's Bg_Image child changes, so a locked step button
    /// ignores clicks but its graphic is left as is.
    /// </summary>
    private void EnableSellRelateBtn(GameObject btn, bool enable)
    {   
        Utility.GetComponent<Image>(btn, "Bg_Image").raycastTarget = enable;
    }

    /// <summary>
    /// Any object other than maxBtnObj is treated as the min button. The colour is only replaced
    /// while the label is white, so repeated calls change nothing.
    /// </summary>
    private void EnableObjTextHint(GameObject obj)
    {
        if (obj == maxBtnObj)
        {
            if (maxText.color == Color.white)
            {
                maxText.color = Utility.HexToColor("#8FFF72FF");
            }          
        }
        else
        {
            if (minText.color == Color.white)
            {
                minText.color = Utility.HexToColor("#8FFF72FF");
            }
        }
    }

    /// <summary>
    /// Undoes EnableObjTextHint by resetting the chosen label to white. As there, anything other
    /// than maxBtnObj means the min label.
    /// </summary>
    private void DisableObjTextHint(GameObject obj)
    {
        if (obj == maxBtnObj)
        {
            if (maxText.color != Color.white)
            {
                maxText.color = Color.white;
            }
        }
        else
        {
            if (minText.color != Color.white)
            {
                minText.color = Color.white;
            }
        }
    }

    /// <summary>
    /// The branch order decides the outcome. A single owned item locks both step buttons and lights
    /// both labels, whatever the count. Otherwise, with itemCount 5: a count of 7 clamps to 5 and
    /// locks plus; 0 clamps to 1 and locks minus; 3 unlocks both.
    /// </summary>
    private void UpdateExchangeCount(int count)
    {                  
        if (itemCount == 1)
        {
            exchangeCount = 1;  
            EnableSellRelateBtn(decBtnObj, false);
            EnableSellRelateBtn(addBtnObj, false);
            EnableObjTextHint(maxBtnObj);
            EnableObjTextHint(minBtnObj);
        }
        else if (count >= itemCount)
        {
            exchangeCount = itemCount;    
            EnableSellRelateBtn(decBtnObj, true);
            EnableSellRelateBtn(addBtnObj, false);
            EnableObjTextHint(maxBtnObj);
            DisableObjTextHint(minBtnObj);
        }
        else if (count <= 1)
        {
            exchangeCount = 1;
            EnableSellRelateBtn(decBtnObj, false);
            EnableSellRelateBtn(addBtnObj, true);
            DisableObjTextHint(maxBtnObj);
            EnableObjTextHint(minBtnObj);
        }
        else
        {
            exchangeCount = count; 
            EnableSellRelateBtn(decBtnObj, true);
            EnableSellRelateBtn(addBtnObj, true);
            DisableObjTextHint(maxBtnObj);
            DisableObjTextHint(minBtnObj);
        }

        exchangeAmountText.text = exchangeCount.ToString();
        // The currency slot previews amount times sale_price, for example 3 × 20 = 60. The item
        // slot shows the amount negated, as those items are given up.
        getFragObjItemOneSlotScript.UpdateCountText(exchangeCount * itemDetailInfo.sale_price, true, false);
        forExchangeItemObjItemOneSlotScript.UpdateCountText(-exchangeCount, false, true);
        // Syncs the slider to the clamped value, for example after a button press or an
        // out-of-range drag value.
        exchangeSlider.value = exchangeCount;
    }

    /// <summary>
    /// _data must hold, in order, the item data, the owned count as an int and the item id as a
    /// string. The casts throw if the order or types differ.
    /// </summary>
    public override void SetInfo(params object [] _data)
    {
        itemDetailInfo  = (APIClass.Master_Data.Item_Data)_data[0];
        itemCount       = (int)_data[1]; 
        itemId          = (string)_data[2];

        // Slider range is 1..itemCount, the same bounds UpdateExchangeCount enforces.
        exchangeSlider.minValue = 1;
        exchangeSlider.maxValue = itemCount;
        
        SetItemInfo();
        UpdateExchangeCount(1);
    }

    private void SetItemInfo()
    {        
        forExchangeItemObjItemOneSlotScript.SetInfo(itemId, itemCount, ENUM.ItemOneSlotType.Item, null);
        // The currency slot uses id "1" with count 0. The same "1" goes to the confirm popup as
        // the currency id.
        getFragObjItemOneSlotScript.SetInfo("1", 0, ENUM.ItemOneSlotType.Currency, null);
    }

    private void OnClickFunction(GameObject go)
    {
        if (go == closeBtn)
        {
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.UniversalExchange);
        }        
        else if (go == minBtnObj)
        {
            UpdateExchangeCount(1);
        }
        else if (go == maxBtnObj)
        {
            UpdateExchangeCount(itemCount);
        }
        else if (go == decBtnObj)
        {
            // The pre-decrement changes exchangeCount before the clamp runs. At 1 it becomes 0 and
            // is then clamped back to 1; the plus branch likewise clamps at itemCount.
            int newCount = (--exchangeCount);
            UpdateExchangeCount(newCount);
        }
        else if (go == addBtnObj)
        {
            int newCount = (++exchangeCount);
            UpdateExchangeCount(newCount);
        }
        else if (go == exchangeBtnObj)
        {
            // Arguments are the item id, the amount, the currency id "1" and the total price,
            // amount × sale_price.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExchangeConfirm, itemId, exchangeCount, "1", exchangeCount * itemDetailInfo.sale_price);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ExchangeConfirm);
        }
    }                 
}
