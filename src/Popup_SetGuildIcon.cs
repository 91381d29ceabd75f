/*
 * Lets the player pick one of ten pooled guild icons. SetInfo fills the localized texts and spawns
 * the icon items. Clicking an item stores its name in icon_id and moves a pulsing highlight onto
 * it. The change button then either sends icon_id to the server or passes it to the guild main
 * panel, depending on the flag given to SetInfo. OnOut returns the items to the pool and hides the
 * highlight. The highlight's alpha tween is started once in Start and keeps running.
 */
using UnityEngine;

using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// class GameObject 工會建立編輯 取得圖示
/// </summary>
public class Popup_SetGuildIcon : GamePanel
{
    /// <summary>
    /// icon UI物件
    /// </summary>
    public GameObject icon_obj;
    /// <summary>
    /// 選取icon效果UI物件
    /// </summary>
    public GameObject effect_obj;
    /// <summary>
    /// 更換按鈕
    /// </summary>
    public GameObject change_btn;
    /// <summary>
    /// 關閉按鈕
    /// </summary>
    public GameObject close_btn;
    /// <summary>
    /// 標題
    /// </summary>
    public Text title_text;

    /// <summary>
    /// 是否為編輯
    /// </summary>
    private bool isChenageIcon;
    /// <summary>
    /// icon 所有
    /// </summary>
    private List<GameObject> icon_list = new List<GameObject>();
    /// <summary>
    /// Pool
    /// </summary>
    private readonly string ICON_ITEM_TAG = "ICON_ITEM_OBJ";
    /// <summary>
    ///  列表語系key dictionary
    /// </summary>
    private Dictionary<string, string> keyList = new Dictionary<string, string>();
    /// <summary>
    /// 工會icon id
    /// </summary>
    public string icon_id = string.Empty;

    protected override void OnOut()
    {
        // Items go back to the pool under the same tag they were spawned with in CreateIconList.
        PoolManager.Instance.DespawnList(ICON_ITEM_TAG, icon_list);
        foreach (GameObject item in icon_list)
        {
            item.GetComponent<Image>().sprite = null;
        }
        // Hiding the highlight keeps a stale selection from showing when the popup is reused;
        // icon_id is left as it was.
        effect_obj.SetActive(false);
    }

    #region UI
    /// <summary>
    /// 起始事件
    /// </summary>
    private void Start()
    {
        // Both buttons share one handler, which tells them apart by comparing the clicked object.
        EventListener.Get(change_btn).onClick += OnClickFunction;
        EventListener.Get(close_btn).onClick += OnClickFunction;
        SelectEffect();
    }

    /// <summary>
    /// 傳入參數
    /// </summary>
    /// <param name="_data"></param>
    public override void SetInfo(params object[] _data)
    {
        ListInit();
        // 判斷是否為編輯
        isChenageIcon = ElneRo.Utility.LoadBool(_data[0], false);
        // ListInit must run first, or indexing keyList here throws KeyNotFoundException.
        title_text.text = ElneRo.Localization.GetString(keyList["Title"]);
        ElneRo.Utility.GetComponent<Text>(change_btn, "Text").text = ElneRo.Localization.GetString(keyList["ChangeBtn"]);
        CreateIconList();
    }
    #endregion

    #region Tool

    /// <summary>
    /// 生成所有icon可選清單
    /// </summary>
    private void CreateIconList()
    {
        // Item i is named i+1 and gets sprite guild_icon_guild(i+1), so i=0 gives name "1" and
        // sprite guild_icon_guild1; that name later becomes icon_id.
        for (int i = 0; i < 10; i++)
        {
            GameObject iconObj = PoolManager.Instance.SpawnInList(ICON_ITEM_TAG, icon_obj, icon_list);
            iconObj.name = (i + 1).ToString();
            // 依順序將此次清單icon讀取出
            SetGuildIconSprite(iconObj, i);
            // 點選icon事件
            EventListenerScroll.Get(iconObj).onClick -= OnSelectIcon;
            // The removal just before this keeps a reused pooled item from calling OnSelectIcon
            // twice per click.
            EventListenerScroll.Get(iconObj).onClick += OnSelectIcon;
            iconObj.SetActive(true);
        }
    }



    /// <summary>
    /// 取得該工會icon Sprite
    /// </summary>
    /// <param name="icon_obj"></param>
    /// <param name="index"></param>
    private void SetGuildIconSprite(GameObject icon_obj, int index)
    {
        // The sprite goes on the child named Icon_Image, not on the item's own Image.
        ElneRo.Utility.GetComponent<Image>(icon_obj, "Icon_Image").sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild" + (index + 1));
    }

    /// <summary>
    /// 設定選取效果動態
    /// </summary>
    private void SelectEffect()
    {
        Sequence mySequence = DOTween.Sequence();
        float alpha = 0.5f;
        // A local alpha is tweened linearly from 0.5 to 1 over 0.75 s, and OnUpdate copies it to
        // the highlight. SetLoops(-1, Yoyo) makes it swing back and forth without end.
        mySequence.Append(DOTween.To(() => { return alpha; }, x => alpha = x, 1f, 0.75f).SetEase(Ease.Linear)
                      .OnUpdate(() => {
                          ElneRo.Utility.SetAlpha(effect_obj.transform, alpha);
                      })).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// 設定選取位置
    /// </summary>
    public void SetSelect(GameObject icon_obj)
    {
        // The highlight is reparented to the chosen icon, centered and set to unit scale. Sibling
        // index 0 draws it behind that icon's other children.
        effect_obj.transform.SetParent(icon_obj.transform);
        effect_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        effect_obj.transform.localScale = Vector3.one;
        effect_obj.transform.SetSiblingIndex(0);
        effect_obj.SetActive(true);
    }
    #endregion

    #region 語系

    /// <summary>
    /// 語系列表初始化
    /// </summary>
    private void ListInit()
    {
        // The keys are added only on the first SetInfo, so later calls do not throw on duplicate
        // keys.
        if (keyList.Count == 0)
        {
            // 取得公會icon
            keyList.Add("Title", "024000028");
            keyList.Add("ChangeBtn", "024000029");
            keyList.Add("SystemTitle", "016000012");
            keyList.Add("ChangeIconSuccess", "024000069");
        }
    }
    #endregion

    #region API Call Back
    /// <summary>
    /// 公會變更icon
    /// </summary>
    /// <param name="isSuccess">是否成功</param>
    /// <param name="errorCode">錯誤代碼</param>
    /// <param name="userData">傳入參數</param>
    private void OnSystem_Corps_Edit_Icon(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // On success the guild main panel's icon is refreshed with the icon_id held when the
            // callback runs.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main).UpdateIcon(icon_id);
            // 變更icon成功提示
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(keyList["ChangeIconSuccess"]), MessageType.Confirm);
        }
        else
        {
            // On failure the numeric error code, turned into a string, is itself used as the
            // localization key.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
        }
    }
    #endregion

    #region 事件

    /// <summary>
    /// 按鈕點擊事件
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == change_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The change button acts even if no icon was clicked; icon_id is then whatever it
            // already held.
            if (isChenageIcon)
            {
                // API - 變更公會icon
                GameAPI.Instance.System_Corps_Edit_Icon(icon_id, OnSystem_Corps_Edit_Icon, true, null);
            }
            else
            {
                ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Guild, ENUM.PanelType.Main,
                                   ENUM.GuildSetting.SelectIcon, icon_id);
            }
            // The popup closes right after the request is sent, without waiting for
            // OnSystem_Corps_Edit_Icon.
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SetGuildIcon);
        }
        else if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SetGuildIcon);
        }
    }

    /// <summary>
    /// 選取icon事件
    /// </summary>
    /// <param name="btn">選取物件</param>
    private void OnSelectIcon(GameObject btn)
    {
        // 防呆點到自己項目外
        if (btn == icon_list[int.Parse(btn.name) - 1])
        {
            // Reached only when the item's name maps back to the same list entry, e.g. name "3"
            // must be icon_list[2]. A non-numeric name would make int.Parse throw.
            icon_id = btn.name;
            SetSelect(btn);
        }
    }
    #endregion
}
