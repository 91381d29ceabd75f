/*
 * Shows one area treasure box and opens a confirm popup when it is tapped. SetInfo stores the area
 * and box key, renames the GameObject to the key and calls RefreshAreaBoxUI. RefreshAreaBoxUI asks
 * DataManager for the box's open state and picks the chest sprite and gold marker from it. The
 * click handler passes the stored key, area, current sprite name and this component to
 * PanelManager, so SetInfo has to run before the box is tapped.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class AreaBox_OneSlot : MonoBehaviourExtend, IReset
{
    public Image boxImage;
    public GameObject goldImageObj;

    private string areaBoxKey;
    private ENUM.AreaType areaType;

    private const string BOX_OPENED_IMG_NAME = "battle_button_treasurechest2";
    private const string BOX_CLOSED_IMG_NAME = "battle_button_treasurechest1";

    private ENUM.BoxOpenType boxOpenType;

    private void Awake()
    {
        // Registered once in Awake; the delegate reads the fields at click time, so it sees
        // whatever SetInfo last stored.
        EventListener.Get(gameObject).onClick = delegate (GameObject go) {

            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(
                    ENUM.PopPanelType.TreasureBoxConfirm,
                    areaBoxKey, areaType, boxImage.sprite.name, gameObject.GetComponent<AreaBox_OneSlot>(), null);

            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
        };
    }

    #region Main Funciton

    public void SetInfo(ENUM.AreaType _areaType, string _areaBoxKey)
    {
        areaType = _areaType;
        gameObject.name = _areaBoxKey;
        areaBoxKey = _areaBoxKey;
        RefreshAreaBoxUI();
    }

    public void RefreshAreaBoxUI()
    {
        boxOpenType = MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(areaBoxKey);
        // CanOpen and Opened share the opened-chest sprite, and only CanOpen shows the gold
        // marker; a state outside these three cases leaves sprite and marker as they were.
        switch (boxOpenType)
        {
            case ENUM.BoxOpenType.CanNotOpen:
            boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BOX_CLOSED_IMG_NAME);
            goldImageObj.SetActive(false);
            break;
            case ENUM.BoxOpenType.CanOpen:
            boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BOX_OPENED_IMG_NAME);
            goldImageObj.SetActive(true);
            break;
            case ENUM.BoxOpenType.Opened:
            boxImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BOX_OPENED_IMG_NAME);
            goldImageObj.SetActive(false);
            break;
        }
    }

    #endregion

    #region Interface Function

    /// <summary>
    /// Clears only the sprite; RefreshAreaBoxUI assigns it again.
    /// </summary>
    public void Reset()
    {
        boxImage.sprite = null;

    }
    #endregion
}
