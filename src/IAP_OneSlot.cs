/*
 * Shows one in-app purchase product slot. SetInfo stores the product record and index, fills the
 * icon, store price, localized name and description, then sets the type badge and the countdown.
 * Update re-runs CheckLimitTime every frame while a record is set and the timer lookup for
 * TIME_KEY plus the product id does not return -1. CheckLimitTime may hide only the countdown or
 * deactivate the whole slot, and a deactivated slot no longer gets Update calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class IAP_OneSlot : MonoBehaviour, ElneRo.IReset
{
    #region UI

    /// <summary>
    /// 剩餘時間
    /// </summary>
    public GameObject time_Obj;

    /// <summary>
    /// 種類
    /// </summary>
    public GameObject type_Obj;

    /// <summary>
    /// 金額
    /// </summary>
    public Text price_Text;

    /// <summary>
    /// 名稱
    /// </summary>
    public Text name_Text;

    /// <summary>
    /// 說明
    /// </summary>
    public Text des_Text;

    /// <summary>
    /// 倒數時間
    /// </summary>
    public Text limitTime_Text;

    /// <summary>
    /// 物件圖示
    /// </summary>
    public Image icon_Image;

    /// <summary>
    /// 時間圖示
    /// </summary>
    public Image timeIcon_Image;

    #endregion

    /// <summary>
    /// ProductID
    /// </summary>
    private string m_ProductID;
    /// <summary>
    /// ProductID
    /// </summary>
    public string ProductID { get { return m_ProductID; } }

    /// <summary>
    /// 商品ID
    /// </summary>
    private string m_ID;

    /// <summary>
    /// 商品ID
    /// </summary>
    public string ID { get { return m_ID; } }

    /// <summary>
    /// 索引
    /// </summary>
    private int m_Index;

    /// <summary>
    /// 索引
    /// </summary>
    public int Index { get { return m_Index; } }

    /// <summary>
    /// 插入資料
    /// </summary>
    private APIClass.Player_Buy_Quartz_List.Buy_Quartz_List iap_data;

    /// <summary>
    /// 存取 預設值的key
    /// </summary>
    private string TIME_KEY = "TimeCountDown";

    private void Update()
    {
        if (iap_data != null)
        {
            // The timer key is per product: TIME_KEY followed by product_id. A result of -1 skips
            // the refresh for this frame.
            if (ElneRo.Utility.GetTimerInterval(TIME_KEY + iap_data.product_id) != -1)
            {
                CheckLimitTime(iap_data);
            }
        }   
    }

    /// <summary>
    /// 設定資訊
    /// </summary>
    /// <param name="id"></param>
    /// <param name="index"></param>
    public void SetInfo(string id, int index, APIClass.Player_Buy_Quartz_List.Buy_Quartz_List data)
    {
        // The raw numeric type from the record is cast straight to ENUM.IAP_TYPE, so its values
        // must match the enum's.
        var type = (ENUM.IAP_TYPE)data.type;

        iap_data = data;
        m_ProductID = data.product_id;
        m_ID = ElneRo.Utility.LoadString(id);
        m_Index = index;

        icon_Image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(data.image);
        // The same index stored in m_Index also picks products[index] from the store product info,
        // so slot order must line up with that list. The text reads "currencyCode: price".
        price_Text.text = ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products[index].currencyCode + ": " + ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.GetProductInfo().products[index].price;
        name_Text.text = ElneRo.Localization.GetString(data.name);
        // The description is localized only when StringCheck accepts it. Otherwise the text is
        // emptied, so a reused slot shows no leftover description.
        des_Text.text = ElneRo.Utility.StringCheck(data.description) ? ElneRo.Localization.GetString(data.description) : string.Empty;
        CheckType(type);
        CheckLimitTime(data);
    }

    /// <summary>
    /// 檢查是否剩餘時間
    /// </summary>
    /// <param name="data"></param>
    private void CheckLimitTime(APIClass.Player_Buy_Quartz_List.Buy_Quartz_List data)
    {
        // use_end_time wins when it is non-zero. If both are 0, the countdown is hidden. If only
        // end_time is set, that is counted down. If use_end_time is set, it is used whatever
        // end_time holds.
        long endTime = data.use_end_time != 0 ? data.use_end_time : data.end_time;

        if (data.use_end_time == 0)
        {
            // 無使用時間
            if (data.end_time == 0)
            {
                time_Obj.SetActive(false);
                return;
            }

            var time = ElneRo.MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(endTime);

            if (!time.timeOut)
            {
                // A remaining time that resolves to a date in year 2099 or later hides the
                // countdown but keeps the slot visible.
                if (time.dateTime.Year >= 2099)
                {
                    time_Obj.SetActive(false);
                }
                else
                {
                    time_Obj.SetActive(true);
                    timeIcon_Image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("vip_icon_important2");
                    limitTime_Text.text = $"{ElneRo.Localization.GetString("001000043")} {time.displayString}";
                }   
            }
            else
            {
                // When end_time has passed, the whole slot is deactivated, not just the countdown.
                gameObject.SetActive(false);
            }
        }
        else
        {
            // With a use end time, the slot is never deactivated. It shows the countdown with a
            // different icon until time runs out, then hides only time_Obj.
            var useTime = ElneRo.MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(endTime);

            if (!useTime.timeOut)
            {
                // 已使用時間
                time_Obj.SetActive(true);

                limitTime_Text.text = $"{ElneRo.Localization.GetString("001000043")} {useTime.displayString}";
                timeIcon_Image.sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("vip_icon_important3");
            }
            else
            {
                time_Obj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 確認類型
    /// </summary>
    /// <param name="_type"></param>
    private void CheckType(ENUM.IAP_TYPE _type)
    {
        // The badge shows for every type except Normal. Only Sales and Month set its label, icon
        // and gradient, so any other non-Normal value shows type_Obj with whatever it already
        // held.
        type_Obj.SetActive(_type != ENUM.IAP_TYPE.Normal ? true : false);

        switch (_type)
        {
            case ENUM.IAP_TYPE.Sales:
                ElneRo.Utility.GetComponent<Text>(type_Obj, "Type_Text").text = ElneRo.Localization.GetString("001000024");
                ElneRo.Utility.GetComponent<Image>(type_Obj, "Icon_Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("shop_icon_fan02");
                ElneRo.Utility.GetComponent<Text>(type_Obj, "Type_Text").GetComponent<GradientColor>().enabled = false;
                break;
            case ENUM.IAP_TYPE.Month:
                ElneRo.Utility.GetComponent<Text>(type_Obj, "Type_Text").text = ElneRo.Localization.GetString("001000023");
                ElneRo.Utility.GetComponent<Image>(type_Obj, "Icon_Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("shop_icon_fan_03");
                ElneRo.Utility.GetComponent<Text>(type_Obj, "Type_Text").GetComponent<GradientColor>().enabled = true;
                break;
        }
    }

    public void Reset()
    {
        // Called through ElneRo.IReset. It clears only the icon; the texts and badge are rewritten
        // by the next SetInfo.
        icon_Image.sprite = null;
    }
}
