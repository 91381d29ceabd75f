/*
 * Drives one gacha purchase button: it shows the price, state tip and cost icon for one entry of a
 * gacha series, and on click runs the draw. SetInfo stores the series data and the chosen entry
 * and lays out the label. The click handler registered in Start asks for confirmation; GoGacha
 * then checks the player's balance (held item count for UseItem gachas, currency otherwise) and
 * either calls Gacha_Draw or offers a way to get more. A successful draw hands the results, series
 * data, index and re-gacha flag to the GachaShow panel.
 */
using UnityEngine;

public class GachaButton_Slot : MonoBehaviour {
    public GameObject state_obj;
    public UnityEngine.UI.VerticalLayoutGroup amount_root;
    public GameObject discountAmount_obj;
    public GameObject amount_obj;
    public GameObject gacha_btn;

    /// <summary>
    /// Chooses the shorter layout in SetInfo and is passed to the GachaShow panel after a
    /// successful draw.
    /// </summary>
    private bool isReGacha;
    private APIClass.Gacha_List.Gacha_List_Data gacha_Data;
    /// <summary>
    /// Index into gacha_Data.gachas for the entry this button buys; every price, state and id
    /// lookup uses it.
    /// </summary>
    private int gachaSeries;
    /// <summary>
    /// Not used for lookups here; only forwarded to the GachaShow panel.
    /// </summary>
    private int gachaIndex;

    void Start()
    {
        // Clicks are only handled after Start has run; OnClickFunction filters by the sender.
        EventListener.Get(gacha_btn).onClick += OnClickFunction;
    }

    public void SetInfo(APIClass.Gacha_List.Gacha_List_Data data, int series, int index, bool reGacha)
    {
        isReGacha = reGacha;
        gacha_Data = data;
        gachaSeries = series;
        gachaIndex = index;

        if(!reGacha)
        {
            Init();
            // Frequencies above 10 show as "10 + 1", so 11 gives "10 + 1" while 10 gives "10".
            string gachaFreq = (int)gacha_Data.gachas[gachaSeries].frequency > 10 ? "10 + 1" : ElneRo.Utility.LoadString(gacha_Data.gachas[gachaSeries].frequency);
            ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(gacha_btn, "Btn_Text").text = string.Format(ElneRo.Localization.GetString("023000003"), gachaFreq);

            // A stopped gacha stays visible but greyed; CheckGacha ignores its clicks.
            if(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState(gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.Stop)
            {
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(gacha_btn, "Btn_Text").color = Color.gray;
                ElneRo.Utility.GetComponent<UnityEngine.UI.Image>(gacha_btn, "Btn_Image").color = Color.gray;
            }
                
            // CheckState must run after Init, since Init re-enables the state tip and discount
            // objects that CheckState may hide again.
            CheckState();
            GetIcon();
        }
        else
        {
            // In re-gacha mode a stopped entry hides the button entirely, and CheckState and
            // GetIcon do not run, so the price objects keep whatever they showed before.
            if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)data.gachas[series].state) == ENUM.GACHA_STATE.Stop)
            {
                gacha_btn.SetActive(false);
            }
            else
            {
                string gachaFreq = (int)data.gachas[series].frequency > 10 ? "10 + 1" : ElneRo.Utility.LoadString(data.gachas[series].frequency);
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(gacha_btn, "Btn_Text").text = ElneRo.Localization.GetString("023000012", gachaFreq);
            }
        }
    }

    private void CheckState()
    {
        switch (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state))
        {
            case ENUM.GACHA_STATE.Discount:
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(state_obj, "Tip_Text").text = ElneRo.Localization.GetString("023000007");
                discountAmount_obj.SetActive(true);
                // The layout is recalculated after the discount line is enabled so the vertical
                // group makes room for it.
                amount_root.CalculateLayoutInputVertical();
                // The discount line shows twice the current cost as the old price, so a cost of
                // 150 shows 300 above 150.
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(discountAmount_obj, "Amount_Text").text = ElneRo.Utility.LoadString((int)gacha_Data.gachas[gachaSeries].cost * 2);
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(amount_obj, "Amount_Text").text = ElneRo.Utility.LoadString((int)gacha_Data.gachas[gachaSeries].cost);
                break;
            case ENUM.GACHA_STATE.Free:
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(state_obj, "Tip_Text").text = ElneRo.Localization.GetString("023000024");
                discountAmount_obj.SetActive(false);
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(amount_obj, "Amount_Text").text = ElneRo.Utility.LoadString((int)gacha_Data.gachas[gachaSeries].cost);
                break;
            case ENUM.GACHA_STATE.UseItem:
            case ENUM.GACHA_STATE.Normal:
            case ENUM.GACHA_STATE.Stop:
                // Normal, UseItem and Stop show no tip and no discount line, only the cost.
                state_obj.SetActive(false);
                discountAmount_obj.SetActive(false);
                ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(amount_obj, "Amount_Text").text = ElneRo.Utility.LoadString((int)gacha_Data.gachas[gachaSeries].cost);
                break;
            default:
                break;
        }
    }

    private void GetIcon()
    {
        //ItemIcon
        if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState(gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.UseItem)
        {
            // For UseItem gachas both price lines show the icon of the reception item instead of a
            // currency.
            string icon = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemData(gacha_Data.reception_item_id).icon_resource;
            ElneRo.Utility.GetComponent<UnityEngine.UI.Image>(discountAmount_obj, "Icon_Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(icon);
            ElneRo.Utility.GetComponent<UnityEngine.UI.Image>(amount_obj, "Icon_Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(icon);
        }
        //CurrencyIcon
        else
        {
            ElneRo.Utility.GetComponent<UnityEngine.UI.Image>(discountAmount_obj, "Icon_Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(GetCurrencyIcon());
            ElneRo.Utility.GetComponent<UnityEngine.UI.Image>(amount_obj, "Icon_Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(GetCurrencyIcon());
        }
    }

    /// <summary>
    /// Returns the player's balance in the series' consumption currency; an unmatched currency
    /// returns 0, which fails any positive cost in CheckCurrencyAmount.
    /// </summary>
    private int GetCurrencyAmount()
    {
        switch (GetCurrency((int)gacha_Data.consumption))
        {
            case ENUM.Currency.gold:
                return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold;
            case ENUM.Currency.honor_gold:
                return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold;
            case ENUM.Currency.honor_silver:
                return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_silver;
            case ENUM.Currency.guild_gold:
                return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.guild_gold;
            case ENUM.Currency.equip_frag_gold:
                return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.equip_frag_gold;
            case ENUM.Currency.quartz:
            {
                // Quartz is read through DataManager as a total, unlike the other currencies read
                // straight from the player's user data.
                return ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
            }
            case ENUM.Currency.friend_point:
                return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.friend_point;
            default:
                return 0;
        }
    }

    private string GetCurrencyIcon()
    {
        switch (GetCurrency((int)gacha_Data.consumption))
        {
            case ENUM.Currency.gold:
                return "common_icon_coin";
            case ENUM.Currency.honor_gold:
                return "common_icon_honorg";
            case ENUM.Currency.honor_silver:
                return "common_icon_honors";
            case ENUM.Currency.guild_gold:
                return "common_icon_fcoin";
            case ENUM.Currency.equip_frag_gold:
                return "common_icon_bcoin";
            case ENUM.Currency.quartz:
                return "common_icon_gem";
            case ENUM.Currency.friend_point:
                return "common_icon_friend";
            default:
                // An unmatched currency gives an empty sprite name.
                return string.Empty;
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == gacha_btn)
        {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            CheckGacha();
        }
    }

    /// <summary>
    /// Non-stopped gachas always ask first; GoGacha is the confirm action and the second button has
    /// no action.
    /// </summary>
    private void CheckGacha()
    {
        //grneral message
        if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState(gacha_Data.gachas[gachaSeries].state) != ENUM.GACHA_STATE.Stop)
        {
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), GetGachaMessage(),
                                                                                    new UnityEngine.Events.UnityAction[] { GoGacha, null });
        }
    }

    /// <summary>
    /// amount is the item count for UseItem gachas or the currency balance otherwise; enough means
    /// at least the entry's cost, so a cost of 0 always draws.
    /// </summary>
    private void CheckCurrencyAmount(int amount)
    {
        //confirm the amount is enough for genha consumption
        if (amount >= (int)gacha_Data.gachas[gachaSeries].cost)
        {
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Gacha_Draw((string)gacha_Data.gacha_series_id, (string)gacha_Data.gachas[gachaSeries].gacha_id, 0, OnGachaDraw);
        }
        else if(GetCurrency((int)gacha_Data.consumption) == ENUM.Currency.gold)
        {
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("810000001"), new UnityEngine.Events.UnityAction[] { GoBuyGold, null });
        }
        else if(GetCurrency((int)gacha_Data.consumption) == ENUM.Currency.quartz)
        {
            Debug.LogError("Test");
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("810000002"), new UnityEngine.Events.UnityAction[] { GoBuyQuartz, null });
        }
        else
        {
            string currencyName = string.Empty;
            // For UseItem gachas the missing resource is named after the reception item, otherwise
            // after the consumption currency.
            if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState(gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.UseItem)
            {
                currencyName = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemName(gacha_Data.reception_item_id);
            }
            else
            {
                currencyName = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCurrencyName((int)gacha_Data.consumption);
            }

            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), string.Format(ElneRo.Localization.GetString("023000030"), currencyName), ElneRo.MessageType.Confirm);
        }
    }

    private ENUM.Currency GetCurrency(int value)
    {
        // Enum.Parse throws when the text matches no member name or number, and every currency
        // lookup here goes through this.
        return (ENUM.Currency)System.Enum.Parse(typeof(ENUM.Currency), ElneRo.Utility.LoadString(value));
    }

    private void GoBuyGold()
    {
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
    }

    private void GoBuyQuartz()
    {
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        // Opens the IAP panel on its IAP tab.
        ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP });
        ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
    }

    private string GetGachaMessage()
    {
        if(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState(gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.Free)
        {
            return ElneRo.Localization.GetString("023000029");
        }
        else
        {
            //use reception_item condition
            if (gacha_Data.reception_item_id != null && ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gacha_Data.reception_item_id) > 0)
            {
                // The second format argument is empty here, so no cost is shown for an item-paid
                // draw.
                return string.Format(ElneRo.Localization.GetString("023000025"), ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemName(gacha_Data.reception_item_id), string.Empty);
            }
            else
            {
                return string.Format(ElneRo.Localization.GetString("023000025"), ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetCurrencyIconKey((int)gacha_Data.consumption), gacha_Data.gachas[gachaSeries].cost);
            }
        }
    }

    private void GoGacha()
    {
        // The confirmation message is closed before any draw or further prompt is shown.
        ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

        if(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState(gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.Free)
        {
            // Free gachas skip the balance check and draw at once.
            ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Gacha_Draw((string)gacha_Data.gacha_series_id, (string)gacha_Data.gachas[gachaSeries].gacha_id, 0, OnGachaDraw);
        }
        else
        {
            if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetGahaState(gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.UseItem)
            {
                CheckCurrencyAmount(ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gacha_Data.reception_item_id));
            }
            else
            {
                CheckCurrencyAmount(GetCurrencyAmount());
            }
        }
    }

    /// <summary>
    /// Re-enables objects that CheckState may have hidden for an earlier entry.
    /// </summary>
    private void Init()
    {
        state_obj.SetActive(true);
        discountAmount_obj.SetActive(true);
    }

    private void OnGachaDraw(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // On success the draw list is read from GameAPI and passed with the series data, index
            // and re-gacha flag to the GachaShow panel before it is shown.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.GachaShow, ENUM.PanelType.Main, new object[] { ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_Draw().draw_list, gacha_Data, gachaIndex, isReGacha });
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GachaShow);
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
        else
        {
            // The numeric error code is used directly as the localization key for the toast.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString(errorCode.ToString()));
        }
    }
}
