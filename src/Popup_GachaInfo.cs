/*
 * Lists a gacha pool's rewards in a scroll view with category tabs. SetInfo stores the reward
 * array, In clears any pooled slots and turns the first tab on before base.In, and OnIn spawns one
 * pooled Gacha_OneSlot per reward. A tab click passes that tab's position in tab_Objs to
 * SetNowTab, which shows only slots whose Type matches (tab 0 shows all), reorders the visible
 * ones and scrolls back to the top. The confirm button closes the popup, and OnOut returns the
 * slots to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using ElneRo;

/// <summary>
/// 角色檢視
/// </summary>
public class Popup_GachaInfo : GamePanel
{
    /// <summary>
    /// 物件池
    /// </summary>
    private readonly string ITEM_OBJ_TAG = "GACHA_OBJ";

    /// <summary>
    /// 物件池列表
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// 標題
    /// </summary>
    public Text title_text;

    /// <summary>
    /// 獎勵物件
    /// </summary>
    public GameObject item_Obj;

    /// <summary>
    /// 捲軸
    /// </summary>
    public ScrollRect item_ScrollRect;

    /// <summary>
    /// 篩選物件
    /// </summary>
    public GameObject[] tab_Objs;

    /// <summary>
    /// 確認
    /// </summary>
    public GameObject confirm_Obj;

    /// <summary>
    /// 獎勵清單
    /// </summary>
    private APIClass.Gacha_List.Reward_List[] m_RewardList;

    /// <summary>
    /// 當前篩選
    /// </summary>
    private ENUM.GACHA_TAB_TYPE m_NowTab;

    // ※設定文字顏色
    private Color m_OnColor = new Color(0.98039216f, 0.972549f, 0.8509804f);

    private Color m_OffColor = new Color(0.84705883f, 0.67058825f, 0.5803922f);

    private void Awake()
    {
        foreach (GameObject Obj in tab_Objs)
        {
            // Assignment clears earlier handlers; the lambda then turns the clicked tab into its
            // index in tab_Objs, which is cast to GACHA_TAB_TYPE, so tab order has to match the
            // enum values.
            EventListener.Get(Obj).onClick = OnClickFunction;
            EventListener.Get(Obj).onClick += tab => SetNowTab(System.Array.IndexOf(tab_Objs, tab));
        }

        // Tab clicks also reach OnClickFunction, which reacts only to confirm_Obj.
        EventListener.Get(confirm_Obj).onClick = this.OnClickFunction;

        SetUILocalizationLabel();
    }

    public override void In()
    {
        // ※每次進入檢視時重置
        Reset();

        // ※進入檢視時先顯示全部類別
        tab_Objs[0].GetComponent<Toggle>().isOn = true;
        // The label colour follows isOn, which was just set, so the first tab's label takes
        // m_OnColor.
        ChangeButton(tab_Objs[0].GetComponent<Toggle>());
        ChangeButton(tab_Objs[0].GetComponent<Toggle>());

        base.In();
    }

    protected override void OnOut()
    {
        // Hide後進行按鈕Reset
        Reset();
    }

    public override void SetInfo(params object[] data)
    {
        // The cast succeeds only when the array given to SetInfo is itself the params array, as
        // when a Reward_List[] is passed directly; an array wrapped in another object[] would
        // throw.
        m_RewardList = (APIClass.Gacha_List.Reward_List[])data;
    }

    protected override void OnIn()
    {
        CreateItemsAndSetInfo();
    }

    /// <summary>
    /// OnToggle更換Button色階
    /// </summary>
    public void ChangeButton(Toggle obj)
    {
        Utility.GetComponent<Text>(obj.gameObject, "Label").color = obj.isOn ? m_OnColor : m_OffColor;
    }

    /// <summary>
    /// 設定當前顯示
    /// </summary>
    /// <param name="type"></param>
    public void SetNowTab(int type)
    {
        // The tab index becomes the filter; 0 stands for every type.
        m_NowTab = (ENUM.GACHA_TAB_TYPE)type;

        OpenItemsWithTargetTab(m_NowTab);
    }

    /// <summary>
    /// 設定Tab狀態
    /// </summary>
    /// <param name="gachaTabType"></param>
    /// <param name="turnOn"></param>
    private void ChangeTabImage(ENUM.GACHA_TAB_TYPE gachaTabType, bool turnOn = false)
    {
        Utility.GetComponent<Image>(tab_Objs[(int)gachaTabType], "Image").sprite = turnOn ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
        Utility.GetComponent<Image>(tab_Objs[(int)gachaTabType], "Image").SetNativeSize();
        Utility.GetComponent<Text>(tab_Objs[(int)gachaTabType], "Text").color = turnOn ? m_OnColor : m_OffColor;
    }

    /// <summary>
    /// 顯示目標類別之角色
    /// </summary>
    /// <param name="tabType"></param>
    private void OpenItemsWithTargetTab(ENUM.GACHA_TAB_TYPE tabType)
    {
        List<GameObject> targetItemList = new List<GameObject>();
        foreach (GameObject itemObj in m_ItemObjList)
        {
            // ※ 類別與傳入類別相同
            if (itemObj.GetComponent<Gacha_OneSlot>().Type == (int)tabType || (int)tabType == 0)
            {
                itemObj.SetActive(true);
                targetItemList.Add(itemObj);
            }
            else
            {
                itemObj.SetActive(false);
            }
        }

        //※按照屬性與稀有度重新排序背包物品
        ReSortBagItem(targetItemList);

        // ※Rebuild需要放再ACtive後面才有作用
        LayoutRebuilder.ForceRebuildLayoutImmediate(item_ScrollRect.GetComponent<RectTransform>());

        // ※重置位置
        item_ScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// 按照Type排序，在Type排序後按照Talent排序
    /// </summary>
    private void ReSortBagItem(List<GameObject> itemList)
    {
        Dictionary<int, List<GameObject>> dict = new Dictionary<int, List<GameObject>>();
        // Groups the visible slots by Type and orders each group by ascending Talent; OrderBy is
        // stable, so equal talents keep their current order.
        dict = itemList.GroupBy(o => o.GetComponent<Gacha_OneSlot>().Type).ToDictionary(o => o.Key, o => o.OrderBy(oneSlot => oneSlot.GetComponent<Gacha_OneSlot>().Talent).ToList());

        int siblingIndex = 0;

        // Groups are written one after another from sibling 0, so visible slots take the first
        // positions and hidden ones end up after them. Example: two visible slots of one Type with
        // Talent 3 and 1 become siblings 0 (Talent 1) and 1 (Talent 3).
        foreach (var key in dict.Keys)
        {
            for (int i = 0; i < dict[key].Count; i++)
            {
                dict[key][i].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }
        }
    }

    /// <summary>
    /// 設定角色列表並排序
    /// </summary>
    private void CreateItemsAndSetInfo()
    {
        // Returns earlier slots to the pool, then spawns one slot per reward into m_ItemObjList.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);

        // ※生成：GachaID清單角色
        for (int i = 0; i < m_RewardList.Length; i++)
        {
            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, item_Obj, m_ItemObjList);
            itemObj.GetComponent<Gacha_OneSlot>().SetInfo(m_RewardList[i]);
            itemObj.SetActive(true);
        }
    }

    /// <summary>
    /// 對取出物件池進行重置
    /// </summary>
    public void Reset()
    {
        // Runs both when the popup opens and after it is hidden.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
    }

    /// <summary>
    /// 設定文字
    /// </summary>
    private void SetUILocalizationLabel()
    {
        // ※標題
        title_text.text = Localization.GetString("023000014");

        // ※篩選
        Utility.GetComponent<Text>(tab_Objs[0], "Label").text = Localization.GetString("023000004");
        Utility.GetComponent<Text>(tab_Objs[1], "Label").text = Localization.GetString("033000016");
        Utility.GetComponent<Text>(tab_Objs[2], "Label").text = Localization.GetString("023000021");
        Utility.GetComponent<Text>(tab_Objs[3], "Label").text = Localization.GetString("023000022");

        // ※確認
        Utility.GetComponent<Text>(confirm_Obj, "Text").text = Localization.GetString("016000005");
    }

    public void OnClickFunction(GameObject obj)
    {
        if (obj == confirm_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GachaInfo);
        }
    }
}
