/*
 * Shows one inventory item slot with its icon, its quality frame and either a plain count or a
 * "have/need" count. Click handling is wired up in Awake, but the handler does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using APIClass;

public class Item_Control : MonoBehaviour
{
    public Image itemImage;
    public Image itemBgImage;
    public Text countText;
    public Master_Data.Item_Data itemDetailInfo;
    public int itemCount;
    string itemId;
    private void Awake()
    {
        EventListener.Get(gameObject).onClick += OnClick;
    }

    void OnClick(GameObject go)
    {
        
    }
    /// <summary>
    /// This plain-count form sets the slot's GameObject name to the item id and loads the icon and
    /// the frame sprite for the item's quality.
    /// </summary>
    public void SetInfo(string id, int count, Master_Data.Item_Data item_data)
    {
        itemId = id;
        name = id;
        itemCount = count;
        itemDetailInfo = item_data;
        name = id;
        countText.text = itemCount.ToString();
        itemImage.sprite = SpriteManager.Instance.LoadSprite(item_data.icon_resource);
        itemBgImage.sprite = SpriteManager.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + item_data.quality);

    }
    /// <summary>
    /// This form shows "count/need". For example, count 3 with need 5 gives "3/5" and turns the
    /// text red because 3 &lt; 5. The colour is only ever set to red, never set back.
    /// </summary>
    public void SetInfo(string id, int count,int need, Master_Data.Item_Data item_data)
    {
        itemId = id;
        name = id;
        itemCount = count;
        itemDetailInfo = item_data;
        name = id;
        countText.text = itemCount + "/" + need;
        if (itemCount < need)
        {
            countText.color = Color.red;
        }
        itemImage.sprite = SpriteManager.Instance.LoadSprite(item_data.icon_resource);
        itemBgImage.sprite = SpriteManager.Instance.LoadSprite(CONST.ITEM_FRAME_BASE_SPRITE_NAME + item_data.quality);

    }
    /// <summary>
    /// This rewrites only the bare count, so a "/need" suffix set by the four-argument SetInfo is
    /// dropped.
    /// </summary>
    public void UpdateCountText()
    {
        countText.text = itemCount.ToString();

    }
}
