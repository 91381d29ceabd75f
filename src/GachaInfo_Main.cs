/*
 * Shows the gacha machines as a three-slot carousel and, for the centered machine, a snapping
 * strip of its rewards with a detail view of the focused reward. In() requests the machine list.
 * The response picks the machine to center and fills the three slots, then preloads reward art;
 * only after that does it build the reward strip and play the panel's opening. The Left and Right
 * buttons set a target slot, Update slides the strip there, then the slot children are rotated
 * back around the center and assets are preloaded again. viewIndex, gridIndex and gachaDataList
 * are shared state read by all of these steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;

public class GachaInfo_Main : GamePanel
{
    public FourAnchorScrollSnap fourAnchorScrollSnap;

    public GameObject unit_root;

    public GameObject gachaScrol;

    public GameObject buttons_obj;

    public GameObject icon_obj;

    /// <summary>
    /// Only its length is read, in Start, to decide how many slot positions gridList gets; the
    /// later code works with child indices 0 to 2.
    /// </summary>
    public GachaView[] gachaView = new GachaView[3];

    public GachaUnit unitView;

    public GachaItem itemView;

    private enum moveDir
    {
        NULL = 0,
        LEFT = 1,
        RIGHT = 2
    }

    private moveDir _movetype;

    public RawImage backghround_rawImage;

    /// <summary>
    /// Anchored positions the strip can slide to; with item_width 400 it holds (400,540), (0,540),
    /// (-400,540), so index 1 is the resting center.
    /// </summary>
    private List<Vector3> gridList = new List<Vector3>();

    /// <summary>
    /// Series id of the machine to center; empty means the first machine in the list is used.
    /// </summary>
    private string m_MachineID = string.Empty;

    public float item_width;

    /// <summary>
    /// Slot position the strip rests at or is moving toward: 1 is centered, 0 and 2 are the side
    /// targets.
    /// </summary>
    private int gridIndex = 1;

    private int nextIndex;

    /// <summary>
    /// Index into gachaDataList of the machine shown in the center slot.
    /// </summary>
    private int viewIndex;

    private int previousIndex;

    private bool isLerp = false;

    /// <summary>
    /// Used as the maximum step of Vector3.MoveTowards, so it is a distance per frame, not a time.
    /// </summary>
    private float duration = 200f;

    private APIClass.Gacha_List.Gacha_List_Data[] gachaDataList;

    private List<APIClass.Gacha_List.Reward_List> m_Reward_List = new List<APIClass.Gacha_List.Reward_List>();

    private void Start()
    {
        for (int i = 0; i < gachaView.Length; i++)
            gridList.Add(new Vector3(item_width - (i * item_width), 540, 0));

        // 换机台按钮
        GameObject left_btn = ElneRo.Utility.GetGameObject(buttons_obj, "Left_Btn");
        EventListener.Get(left_btn).onClick = OnClickFunction;
        GameObject right_btn = ElneRo.Utility.GetGameObject(buttons_obj, "Right_Btn");
        EventListener.Get(right_btn).onClick = OnClickFunction;
    }

    private void Update()
    {
        if (isLerp)
        {
            // Moves at most duration units per frame toward the target slot position.
            gachaScrol.GetComponent<RectTransform>().anchoredPosition3D = Vector3.MoveTowards(gachaScrol.GetComponent<RectTransform>().anchoredPosition3D, gridList[gridIndex], duration);
            // Once within 0.1 units the slide ends: slots are recentered and rotated, then the new
            // center machine's rewards are loaded; the "Update" state keeps the panel's opening
            // from running again.
            if (Vector3.Distance(gachaScrol.GetComponent<RectTransform>().anchoredPosition3D, gridList[gridIndex]) < 0.1f)
            {
                isLerp = false;
                CheckLastItem();

                LoadUnitResources("Update");
            }
        }
    }

    /// <summary>
    /// 開啟動畫
    /// </summary>
    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("gacha_bgm_Loop");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("gacha_bg", backghround_rawImage);

        // The "OnIn" tag travels through the response's userData to LoadUnitResources, which then
        // runs base.In() once assets are loaded.
        MonoBehaviourSingleton<GameAPI>.Instance.Gacha_List(OnGachaList, true, "OnIn");
    }

    protected override void OnIn()
    {
        MonoBehaviourSingleton<GamePanelManager>.Instance.RemovePastPanel(ENUM.GamePanelType.GachaInfo);
    }

    protected override void OnOut()
    {
        // Clearing the id makes the next opening center the first machine unless SetInfo supplies
        // another.
        m_MachineID = string.Empty;
    }

    private void OnGachaList(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // Defaults to the first machine's series id when no machine was requested.
            if (m_MachineID == string.Empty)
                m_MachineID = MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List().gacha_list[0].gacha_series_id;

            gachaDataList = MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_List().gacha_list;
            // The switching buttons appear only when there is more than one machine.
            buttons_obj.SetActive(gachaDataList.Length > 1);

            for (int i = 0; i < gachaDataList.Length; i++)
            {
                // If no series id matches, viewIndex keeps its previous value and the slots are
                // not refilled.
                if (m_MachineID != string.Empty && gachaDataList[i].gacha_series_id == m_MachineID)
                {
                    viewIndex = i;
                    UpdateItem();
                }
            }

            LoadUnitResources(Utility.LoadString(userData));
        }
        else
        {
            // On failure the error code itself is used as the localization key for the message
            // body.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
        }
    }

    public override void SetInfo(params object[] _data)
    {
        // Takes the requested machine's series id from the first argument; it is read when the
        // list response arrives.
        m_MachineID = Utility.LoadString(_data[0]);
    }

    private void CheckLastItem()
    {
        // Slot 0 means the previous machine: with 4 machines and viewIndex 0 it wraps to 3, and
        // the child at index 2 is moved to the front so the children again read previous, center,
        // next.
        if (gridIndex == 0)
        {
            viewIndex = ((viewIndex - 1) < 0) ? (gachaDataList.Length - 1) : (viewIndex - 1);
            UpdateScrollView(2, 0);
        }
        else if (gridIndex == 2)
        {
            // Slot 2 means the next machine, wrapping from the last back to 0; the first child is
            // moved to the end.
            viewIndex = ((viewIndex + 1) >= gachaDataList.Length) ? 0 : (viewIndex + 1);
            UpdateScrollView(0, 2);
        }
    }

    private void UpdateScrollView(int targetIndex, int newIndex)
    {
        gridIndex = 1;
        // Resets the strip to the center position and gridIndex to 1 before the reorder, so the
        // next slide again starts from the middle slot.
        gachaScrol.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, 540, 0);
        gachaScrol.transform.GetChild(targetIndex).transform.SetSiblingIndex(newIndex);
        UpdateItem();
    }

    private void UpdateItem()
    {
        // Neighbours wrap around the list: with 4 machines and viewIndex 3, preIndex is 2 and
        // nextIndex is 0; with one machine all three slots show machine 0.
        int preIndex = ((viewIndex - 1) < 0) ? (gachaDataList.Length - 1) : (viewIndex - 1);
        int nextIndex = ((viewIndex + 1) > (gachaDataList.Length - 1)) ? 0 : (viewIndex + 1);

        // Children are renamed to their machine index and filled by sibling position as center,
        // previous, next.
        gachaScrol.transform.GetChild(1).name = viewIndex.ToString();
        gachaScrol.transform.GetChild(0).name = preIndex.ToString();
        gachaScrol.transform.GetChild(2).name = nextIndex.ToString();

        gachaScrol.transform.GetChild(1).GetComponent<GachaView>().SetInfo(gachaDataList[viewIndex], viewIndex);
        gachaScrol.transform.GetChild(0).GetComponent<GachaView>().SetInfo(gachaDataList[preIndex], preIndex);
        gachaScrol.transform.GetChild(2).GetComponent<GachaView>().SetInfo(gachaDataList[nextIndex], nextIndex);
    }

    private void CreateCharIcons()
    {
        fourAnchorScrollSnap.Clear();
        m_Reward_List.Clear();
        // Only rewards with a positive sequence get an icon; LoadUnitResources still preloads the
        // full list.
        for (int i = 0; i < gachaDataList[viewIndex].reward_list.Length; i++)
            if (gachaDataList[viewIndex].reward_list[i].sequence > 0)
                m_Reward_List.Add(gachaDataList[viewIndex].reward_list[i]);

        // Indices passed to FocusObject and UpdateObject refer to m_Reward_List, so the list must
        // be filled before this call.
        GameObject[] items = fourAnchorScrollSnap.Populate(icon_obj, m_Reward_List.Count, FocusObject, UpdateObject);
        for (int i = 0; i < items.Length; i++)
            UpdateObject(items[i], i);
        // If a slide started while assets were loading, the reward area stays hidden until the
        // next load.
        unit_root.SetActive(!isLerp);
    }

    /// <summary>
    /// FourAnchorScrollSnap 的指定event
    /// </summary>
    /// <param name="go">GameObject</param>
    /// <param name="index">FourAnchorScrollSnap上的順位 0開始</param>
    private void FocusObject(GameObject go, int index)
    {
        // Unit rewards use the unit view and its parent container; every other type uses the item
        // view.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetRewardType(m_Reward_List[index].type) == ENUM.GACHA_REWARD_TYPE.Unit)
        {
            itemView.gameObject.SetActive(false);
            unitView.gameObject.SetActive(true);
            unitView.transform.parent.gameObject.SetActive(true);
            unitView.SetInfo(GetRewardID(index));

            // The unit view fades in over one second only when it reports shouldReset, while the
            // item view always fades over half a second.
            if (unitView.shouldReset)
            {
                float alpha = 0f;
                // The tween drives the captured local alpha from 0 to 1 and applies it to the view
                // on each update.
                DOTween.To(() => alpha, x => alpha = x, 1f, 1f).OnUpdate(() =>
                {
                    Utility.SetAlpha(unitView.transform, alpha);
                });
            }
        }
        else
        {
            unitView.gameObject.SetActive(false);
            unitView.transform.parent.gameObject.SetActive(false);
            itemView.gameObject.SetActive(true);
            itemView.SetInfo(m_Reward_List[index]);

            float alpha = 0f;
            DOTween.To(() => alpha, x => alpha = x, 1f, 0.5f).OnUpdate(() =>
            {
                Utility.SetAlpha(itemView.transform, alpha);
            });
        }
    }

    private void UpdateObject(GameObject go, int index)
    {
        go.GetComponent<Gacha_OneSlot>().SetInfo(m_Reward_List[index]);
    }

    private string GetRewardID(int index)
    {
        return m_Reward_List[index].id;
    }

    private void LoadUnitResources(string state)
    {
        List<string> temps = new List<string>();
        // Walks the full reward list and records ids in temps so each id is queued once.
        foreach (var item in gachaDataList[viewIndex].reward_list)
        {
            // Character
            if (item.type == 1)
            {
                // Characters (type 1) get their body, head, spine and name assets.
                if (!temps.Contains(item.id))
                {
                    temps.Add(item.id);

                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(item.id);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(item.id);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(item.id);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(item.id);
                }
            }
            // Item
            else if (item.type == 2)
            {
                // frag_
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemData(item.id).type == 3)
                {
                    // Fragment items (item type 3) only need the head of the character whose id is
                    // left after removing frag_; an id already queued above is skipped.
                    string id = Utility.LoadString(item.id).Replace("frag_", string.Empty);
                    if (!temps.Contains(id))
                    {
                        temps.Add(id);
                        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(id);
                    }
                }
                // soul_
                else if (MonoBehaviourSingleton<DataManager>.Instance.GetItemData(item.id).type == 4)
                {
                    // Soul items (item type 4) do the same with soul_ removed.
                    string id = Utility.LoadString(item.id).Replace("soul_", string.Empty);
                    if (!temps.Contains(id))
                    {
                        temps.Add(id);
                        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(id);
                    }                   
                }
            }
        }

        // Preload runs as a coroutine; the icon strip is built only when it finishes, and only the
        // "OnIn" path starts the BGM fade and the panel's opening.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(croutine: true, onFinished: () =>
        {
            CreateCharIcons();
            if (state == "OnIn")
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("gacha_bgm_Loop",fadeOut:true,fadeIn:true);
                base.In();
            }
        });
    }

    private void ChangeGacha(int index)
    {
        // Starting a slide hides the reward area and both detail views until the next load
        // finishes.
        isLerp = true;
        unit_root.SetActive(!isLerp);
        unitView.gameObject.SetActive(false);
        itemView.gameObject.SetActive(false);
        // Update picks up this target on the next frame.
        gridIndex = index;        
    }

    private void OnClickFunction(GameObject btn)
    {
        // The buttons are told apart by looking up the children by name on each click.
        if (btn == ElneRo.Utility.GetGameObject(buttons_obj, "Left_Btn"))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Left targets the slot one lower, wrapping from 0 to the last slot; right targets one
            // higher, wrapping back to 0.
            ChangeGacha((gridIndex - 1 >= 0) ? (gridIndex - 1) : (gridList.Count - 1));
        }
        else if (btn == ElneRo.Utility.GetGameObject(buttons_obj, "Right_Btn"))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            ChangeGacha((gridIndex + 1 < gridList.Count) ? (gridIndex + 1) : 0);
        }
    }
}
