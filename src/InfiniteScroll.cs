/*
 * Runs a looping banner carousel with recycled slots under scrollView_grid. The content moves
 * between three x positions in gridList, and the middle position shows the centre slot. OnMove,
 * reached from the arrow buttons, a drag or the auto-scroll timer, picks a new target, and Update
 * slides the content toward it. On arrival, viewIndex steps with wrap-around, the slot that
 * scrolled past moves to the far side, and the content snaps back to the centre. UpdateItem then
 * renames the slots and raises myEvent so the owner refills them. SetInfo supplies the starting
 * index and item count.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using ElneRo;

/// <summary>
/// 卡池橫幅捲軸
/// </summary>
public class InfiniteScroll : MonoBehaviour
{
    /// <summary>
    /// 圖片位置物件
    /// </summary>
    private readonly string ITEM_OBJ_TAG = "POINT_OBJ";

    /// <summary>
    /// 圖片位置物件列表
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// 圖片位置物件
    /// </summary>
    public GameObject pointSlot_obj;

    /// <summary>
    /// 左移按鈕
    /// </summary>
    public GameObject left_btn;

    /// <summary>
    /// 右移按鈕
    /// </summary>
    public GameObject right_btn;

    /// <summary>
    /// 捲軸
    /// </summary>
    public GameObject scrollView_grid;

    /// <summary>
    /// 圖片位置
    /// </summary>
    public GameObject viewPoint_grid;

    /// <summary>
    /// scrollview
    /// </summary>
    public ScrollRect scrollview;
    
    /// <summary>
    /// 起始位置
    /// </summary>
    private Vector3 startScrollPos;

    /// <summary>
    /// 結束位置
    /// </summary>
    private Vector3 endScrollPos;

    /// <summary>
    /// 格子列表
    /// </summary>
    private List<Vector3> gridList = new List<Vector3>();

    /// <summary>
    /// 移動速度
    /// </summary>
    private float duration = 50;

    /// <summary>
    /// 格子Index
    /// </summary>
    private int gridIndex = 1;

    /// <summary>
    /// 移動類型
    /// </summary>
    private moveDir _movetype = moveDir.NULL;

    /// <summary>
    /// 移動類型
    /// </summary>
    public enum moveDir
    {
        /// <summary>
        /// NULL means no move is pending; Update returns to it after each arrival.
        /// </summary>
        NULL,
        LEFT,
        RIGHT
    }

    /// <summary>
    /// 橫幅item寬度
    /// </summary>
    public float item_width;

    /// <summary>
    /// 橫幅item高度
    /// </summary>
    public float item_height;

    /// <summary>
    /// 顯示Index 
    /// </summary>
    public int viewIndex;

    /// <summary>
    /// scrollViewItem數量
    /// </summary>
    private int scrollviewItemCount;

    /// <summary>
    /// 圖示item數量
    /// </summary>
    private int viewPointItemCount;

    /// <summary>
    /// 清單數量
    /// </summary>
    private int viewCount;

    /// <summary>
    /// 是否移動
    /// </summary>
    private bool isLerp = false;

    /// <summary>
    /// 有無點選圖示
    /// </summary>
    public bool haveViewPoint = false;

    /// <summary>
    /// 有無點選控制按鈕
    /// </summary>
    public bool haveLRButton = false;

    /// <summary>
    /// 是否可移動
    /// </summary>
    public bool isCanScrol = false;

    /// <summary>
    /// 是否啟動自動移動
    /// </summary>
    public bool AutoScrol = false;

    /// <summary>
    /// 自動移動時間
    /// </summary>
    public float autoScrolTime;

    /// <summary>
    /// 自動移動方向
    /// </summary>
    public moveDir autoScrolDir;

    /// <summary>
    /// Event
    /// </summary>
    public MyEvent myEvent = new MyEvent();

    /// <summary>
    /// UpdateItemAction
    /// </summary>
    public UnityAction<int> updateAction;

    private void Start()
    {
        // Builds the three content positions x = item_width, 0, -item_width at indices 0, 1, 2.
        // Example: width 600 gives 600, 0, -600; index 1 is the centre and index 0 shifts the
        // content right by one item.
        for (int i = 1; i > -2; i--)
        {
            gridList.Add(new Vector3(item_width * i, item_height, 0));
        }

        // Only active children count as banner slots; GetBannerCount returns this number for
        // wrapping gridIndex and for picking the edge slot in CheckLastItem.
        for (int i = 0; i < scrollView_grid.transform.childCount; i++)
        {
            if (scrollView_grid.transform.GetChild(i).gameObject.activeSelf)
            {
                scrollviewItemCount++;
            }
        }

        EventListener.Get(scrollview.gameObject).onDragBegin += this.OnDragBeginFunction;
        EventListener.Get(scrollview.gameObject).onDragEnd += this.OnDragEndFunction;

        if (haveLRButton)
        {
            EventListener.Get(left_btn).onClick += this.OnClickFunction;
            EventListener.Get(right_btn).onClick += this.OnClickFunction;
        }
    }

    /// <summary>
    /// 設置資訊
    /// </summary>
    /// <param name="_updateAction"></param>
    /// <param name="_data"></param>
    public void SetInfo(UnityAction<int> _updateAction, params object[] _data)
    {
        // _data[0] is the starting index and _data[1] the item count, both boxed ints; any other
        // type throws when unboxed.
        viewIndex = (int)_data[0];

        // 取得點選更新action
        if (updateAction != null)
        {
            // Removing the previous callback keeps it from being called alongside the new one.
            myEvent.RemoveListener(updateAction);
        }
        updateAction = _updateAction;
        
        // 添加Event
        myEvent.AddListener(_updateAction);

        // 更新GachaItem
        viewCount = (int)_data[1];
        UpdateItem();

        if (haveViewPoint)
        {
            CreateItems((int)_data[1]);
            // With one item or none, the dots, arrows and scrolling are turned off.
            SetViewControl((int)_data[1] > 1 ? true : false);
            // _movetype is normally NULL here, so this only repaints the dots for the starting
            // index.
            ChackViewPoint();
        }

        // 自動移動條件
        CancelInvoke("AutoScrolBanner");
        // CancelInvoke first so repeated SetInfo calls do not stack timers; the first auto move
        // comes after autoScrolTime seconds and then repeats at that interval.
        if (AutoScrol && autoScrolTime > 0)
        {
            InvokeRepeating("AutoScrolBanner", autoScrolTime, autoScrolTime);
        }
    }

    private void Update()
    {
        if (isCanScrol && isLerp)
        {
            // MoveTowards advances at most duration units per frame, so with a width of 600 and
            // duration 50 a slide takes 12 frames whatever the frame time.
            scrollView_grid.GetComponent<RectTransform>().localPosition = Vector3.MoveTowards(scrollView_grid.GetComponent<RectTransform>().localPosition, gridList[gridIndex], duration);
            // Within 0.1 the content is snapped exactly onto the target and the move ends.
            if (Vector3.Distance(scrollView_grid.GetComponent<RectTransform>().localPosition, gridList[gridIndex]) < 0.1f) // 0.1
            {
                scrollView_grid.GetComponent<RectTransform>().localPosition = gridList[gridIndex];
                isLerp = false;

                // Stops ScrollRect inertia so it does not carry the snapped content further.
                scrollview.StopMovement();

                // viewIndex must be stepped before CheckLastItem, because UpdateItem inside it
                // names and refreshes the slots from it. With dots, ChackViewPoint does the
                // stepping; otherwise it wraps here over viewCount, e.g. LEFT from 0 with 4 items
                // gives 3.
                if (haveViewPoint)
                {
                    ChackViewPoint();
                }
                else
                {
                    if (_movetype == moveDir.LEFT)
                    {
                        viewIndex = viewIndex - 1 < 0 ? viewCount - 1 : viewIndex - 1;
                    }
                    else if (_movetype == moveDir.RIGHT)
                    {
                        viewIndex = viewIndex + 1 >= viewCount ? 0 : viewIndex + 1;
                    }
                }

                // 最後一個Item格子
                CheckLastItem();

                // Cleared last, so a later ChackViewPoint call made without a move only repaints.
                _movetype = moveDir.NULL;
            }
        }
    }

    /// <summary>
    /// 自動移動
    /// </summary>
    private void AutoScrolBanner()
    {
        // 左側
        if (!isLerp)
        {
            // Ticks that land during a slide are dropped, not queued.
            if (autoScrolDir == moveDir.LEFT)
            {
                OnMove(moveDir.LEFT);
            }

            // 右側
            else if (autoScrolDir == moveDir.RIGHT)
            {
                OnMove(moveDir.RIGHT);
            }
        }
    }

    /// <summary>
    /// 設置Item控制
    /// </summary>
    /// <param name="flag"></param>
    private void SetViewControl(bool flag)
    {
        // flag is false for a single item: dots, arrows, the slide in Update and this object's
        // ScrollRect are all disabled.
        viewPoint_grid.SetActive(flag);

        if (haveLRButton)
        {
            left_btn.SetActive(flag);
            right_btn.SetActive(flag);
        }

        isCanScrol = flag;
        GetComponent<ScrollRect>().enabled = flag;
    }

    /// <summary>
    /// 生成位置物件
    /// </summary>
    /// <param name="count"></param>
    private void CreateItems(int count)
    {
        // Returns the previous dots to the pool before spawning count new ones into m_ItemObjList.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);

        for (int i = 0; i < count; i++)
        {
            GameObject objSlot = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, pointSlot_obj, m_ItemObjList);
            objSlot.SetActive(true);
        }

        viewPointItemCount = count;
    }

    /// <summary>
    /// 取得圖示裝物件數量
    /// </summary>
    /// <returns></returns>
    private int GetViewPointCount()
    {
        return viewPointItemCount;
    }

    /// <summary>
    /// 取得橫幅數量
    /// </summary>
    /// <returns></returns>
    private int GetBannerCount()
    {
        return scrollviewItemCount;
    }

    /// <summary>
    /// 檢查viewpointUI
    /// </summary>
    private void ChackViewPoint()
    {
        if (_movetype == moveDir.LEFT)
        {
            // Wraps over the dot count, which CreateItems set to the item count.
            viewIndex = viewIndex - 1 < 0 ? GetViewPointCount() - 1 : viewIndex - 1;
        }
        else if (_movetype == moveDir.RIGHT)
        {
            viewIndex = viewIndex + 1 >= GetViewPointCount() ? 0 : viewIndex + 1;
        }

        for (int i = 0; i < GetViewPointCount(); i++)
        {
            string spritePath = (i ==viewIndex) ? "gacha_icon_point01" : "gacha_icon_point02";
            // Dot i is child i + 1 of viewPoint_grid, and child 0 is left untouched; the current
            // index gets gacha_icon_point01 and the rest gacha_icon_point02.
            viewPoint_grid.transform.GetChild(i + 1).GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spritePath);
        }
    }

    /// <summary>
    /// 更新item
    /// </summary>
    private void UpdateItem()
    {
        // Neighbours wrap around the item count. Example: viewCount 4, viewIndex 0 gives left 3
        // and right 1; with viewCount 1 only the centre slot is named and refreshed below.
        int viewIndex_left = viewIndex - 1 < 0 ? viewCount - 1 : viewIndex - 1;
        int viewIndex_right = viewIndex + 1 > viewCount - 1 ? 0 : viewIndex + 1;

        // Each slot is named with its item index and myEvent is raised once per index, centre
        // first; listeners receive only the index.
        scrollView_grid.transform.GetChild(1).name = viewIndex.ToString();
        myEvent.Invoke(viewIndex);
        if (viewCount > 1)
        {
            scrollView_grid.transform.GetChild(0).name = viewIndex_left.ToString();
            scrollView_grid.transform.GetChild(2).name = viewIndex_right.ToString();

            // 刷新
            myEvent.Invoke(viewIndex_left);
            myEvent.Invoke(viewIndex_right);
        }
    }

    /// <summary>
    /// 更新滑動畫面
    /// </summary>
    /// <param name="targetIndex"></param>
    /// <param name="newIndex"></param>
    private void UpdateScrollView(int targetIndex, int newIndex)
    {
        gridIndex = 1;
        // Content and gridIndex return to the centre together, and the sibling move below puts the
        // slot that was on screen at index 1.
        scrollView_grid.GetComponent<RectTransform>().localPosition = new Vector3(0, item_height, 0);
        scrollView_grid.transform.GetChild(targetIndex).transform.SetSiblingIndex(newIndex);
        UpdateItem();
    }

    /// <summary>
    /// 檢查最後一個Item格子位置
    /// </summary>
    private void CheckLastItem()
    {
        // Example with three slots: after a LEFT move gridIndex is 0, so the last slot becomes the
        // first; after a RIGHT move it is 2, so the first slot becomes the last.
        if (gridIndex == 0)
        {
            UpdateScrollView(GetBannerCount() - 1, 0);
        }
        else if (gridIndex == GetBannerCount() - 1)
        {
            UpdateScrollView(0, GetBannerCount() - 1);
        }
    }

    /// <summary>
    /// 橫幅移動
    /// </summary>
    /// <param name="dir">移動方向</param>
    private void OnMove(moveDir dir)
    {
        isLerp = true;
        _movetype = dir;

        // 移動至左側
        if (dir == moveDir.LEFT)
        {
            // gridIndex wraps over the banner count; from the centre (1), LEFT targets 0 and RIGHT
            // targets 2.
            gridIndex = gridIndex - 1 >= 0 ? gridIndex - 1 : GetBannerCount() - 1;
        }

        // 移動至右側
        else if (dir == moveDir.RIGHT)
        {
            gridIndex = gridIndex + 1 < GetBannerCount() ? gridIndex + 1 : 0;
        }
    }

    /// <summary>
    /// 按鈕監聽
    /// </summary>
    /// <param name="btn"></param>
    private void OnClickFunction(GameObject btn)
    {
        // Clicks during a slide are ignored.
        if (btn == left_btn && !isLerp)
        {
            OnMove(moveDir.LEFT);
        }
        else if (btn == right_btn && !isLerp)
        {
            OnMove(moveDir.RIGHT);
        }
    }

    /// <summary>
    /// 拖曳開始
    /// </summary>
    /// <param name="go"></param>
    private void OnDragBeginFunction(GameObject go)
    {
        // Records the pointer position; only its x is compared when the drag ends.
        startScrollPos = Input.mousePosition;
    }

    /// <summary>
    /// 拖曳結束
    /// </summary>
    /// <param name="go"></param>
    private void OnDragEndFunction(GameObject go)
    {
        if (!isLerp)
        {
            endScrollPos = Input.mousePosition;
            
            RectTransform temp_rectPos = scrollView_grid.GetComponent<RectTransform>();
            // Drops the fractional part of the content's x before the slide starts.
            scrollView_grid.GetComponent<RectTransform>().localPosition = new Vector3((int)temp_rectPos.localPosition.x, temp_rectPos.localPosition.y, 0);

            // 向右
            if (startScrollPos.x - endScrollPos.x > 0)
            {
                // Dragging leftward (start x greater than end x) moves RIGHT to the next item and
                // dragging rightward moves LEFT; with no horizontal change no move starts.
                OnMove(moveDir.RIGHT);
            }

            // 向左
            else if (startScrollPos.x - endScrollPos.x < 0)
            {
                OnMove(moveDir.LEFT);
            }
        }
    }


}

/// <summary>
/// Concrete UnityEvent&lt;int&gt; type for myEvent; listeners get the item index to refresh.
/// </summary>
public class MyEvent : UnityEvent<int>
{

}
