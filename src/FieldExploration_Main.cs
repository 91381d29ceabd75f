/*
 * Builds the field exploration screen. On entry it clears pooled objects, loads the music and
 * background, and asks the server for the player's exploration list. It then fills a paged scroll
 * view with one pooled slot per area key from the master data, three slots per layout page. The
 * panel only calls base.In once that request succeeds and the asset preload finishes; a failed
 * request shows an error message instead. Slot and layout clones are tracked in two lists so they
 * can go back to the pool on leaving or rebuilding, and the page-change handler toggles the arrows
 * at either end of the scroll.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FieldExploration_Main : GamePanel
{
    #region Variables
    public RawImage bgRawImage;

    public Text hintText;

    public GameObject helpBtnObj, leftArrowObj, rightArrowObj, fieldAreaObj, fieldAreaLayoutObj;
    public UnityEngine.UI.Extensions.ScrollSnap fieldAreaSnap;
    #endregion

    #region Variables – Flyweight pool keys
    /// <summary>
    /// Slots per layout page; CreateFieldExploreObjAndSetInfo starts a new layout whenever the
    /// running index is a multiple of this.
    /// </summary>
    private readonly int MAX_FIELD_AREA_AMOUNT_IN_ONE_GROUP = 3;
    /// <summary>
    /// Pool tags under which layout and slot clones are spawned and despawned; each tag must stay
    /// paired with its own list.
    /// </summary>
    private readonly string FIELD_AREA_LAYOUT_OBJ_TAG = "FIELD_AREA_LAYOUT_OBJ_TAG", FIELD_AREA_OBJ_TAG = "FIELD_AREA_OBJ_TAG";
    /// <summary>
    /// Clones currently taken from the pool, kept so Reset and the rebuild can hand every one back
    /// before new ones are spawned.
    /// </summary>
    private List<GameObject> m_FieldAreaLayoutObjList = new List<GameObject>(), m_FieldAreaObjList = new List<GameObject>();
    #endregion

    #region Custom functions
    #region Overrides
    // Use this for initialization
    private void Awake()
    {
        // Register buttons event
        RegisterBtnsEvent();

        // Set all localization string
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        // Set localization string with key "~".
        hintText.text = Localization.GetString("034000013");
        // These labels are written on the template object fieldAreaObj, which is the object the
        // pool is given to spawn slots from.
        Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/BlessingLv/Btn/Text").text = Localization.GetString("034000016");
        Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/Hint_Text").text = Localization.GetString("034000017");
        Utility.GetComponent<Text>(fieldAreaObj, "FieldArea/Explore/Difficulty/Title_Text").text = Localization.GetString("034000014");
    }
    #endregion Overrides

    #region Event recipient functions
    /// <summary>
    /// Register buttons event.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        // On button clicked.
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;

        // On fieldAreaSnap page changed.
        fieldAreaSnap.onPageChange += OnPageChange;
    }

    private void OnPageChange(int page)
    {
        // Arrows hide at the ends: with MaxPage 3 the pages are 0 to 2, so the left arrow is off
        // on page 0 and the right arrow off on page 2.
        leftArrowObj.SetActive(page != 0);
        rightArrowObj.SetActive(page != fieldAreaSnap.MaxPage - 1);
    }
    #endregion

    #region On button clicked
    /// <summary>
    /// On button clicked – for the button object that only clicked handler.
    /// </summary>
    /// <param name="clickedObj"></param>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The information popup is given its text key before it is shown.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "034000040");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }
    #endregion On button clicked
    #endregion

    #region Custom functions
    /// <summary>
    /// Reset this panel.
    /// </summary>
    private void Reset()
    {
        // Slots are returned before the layouts that hold them.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIELD_AREA_OBJ_TAG, m_FieldAreaObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIELD_AREA_LAYOUT_OBJ_TAG, m_FieldAreaLayoutObjList);
    }


    #region Other
    protected override void OnOut()
    {
        Reset();

        // Leaving switches back to the lobby track without recording the current track as the one
        // to restore, and drops the background texture reference.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", is_save_last_bgm: false);
        bgRawImage.texture = null;
    }

    /// <summary>
    /// Shown again while in (an exploration was started), it reloads as on entry.
    /// </summary>
    public override void OnUpdated()
    {
        In();
    }

    public override void In()
    {
        // Clears slots from a previous visit before the new request, so a failed request leaves no
        // old slots behind.
        Reset();

        // Both tracks are loaded here: the adventure track plays once the panel is shown, and the
        // lobby track is the one OnOut switches back to.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("adventure_bgm_Loop");

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg", bgRawImage);

        // The callback runs when the server answers; until then base.In has not been called.
        MonoBehaviourSingleton<GameAPI>.Instance.Explore_Get_Explore_List(
            (_isSuccess, _errorCode, _userData) =>
            {
                if (_isSuccess)
                {
                    // Slots are built only once the player's exploration list has arrived.
                    CreateFieldExploreObjAndSetInfo();

                    MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("adventure_bgm_Loop");

                        // The panel is shown only after the preload completes.
                        base.In();
                    });
                }
                else
                {
                    // The error code itself is used as the localization key for the message body.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("" + _errorCode), MessageType.Confirm);
                }
            });
    }
    #endregion Other

    #region On get JSON file data and set info
    private void CreateFieldExploreObjAndSetInfo()
    {
        // index counts slots across all areas; layoutGameObject is set before first use because
        // index 0 always starts a layout.
        int index = 0;
        GameObject layoutGameObject = null;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIELD_AREA_OBJ_TAG, m_FieldAreaObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIELD_AREA_LAYOUT_OBJ_TAG, m_FieldAreaLayoutObjList);

        // One slot per area key in the dictionary's enumeration order; with no keys nothing is
        // spawned. Example: 7 keys give layouts at indexes 0, 3 and 6 holding 3, 3 and 1 slots.
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().explore_data.data_Dict.Keys)
        {
            if (index % MAX_FIELD_AREA_AMOUNT_IN_ONE_GROUP == 0)
            {
                layoutGameObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FIELD_AREA_LAYOUT_OBJ_TAG, fieldAreaLayoutObj, m_FieldAreaLayoutObjList);
                // Each layout is placed under the same parent as the layout template.
                layoutGameObject.transform.SetParent(fieldAreaLayoutObj.transform.parent);
                layoutGameObject.SetActive(true);
            }

            GameObject fieldAreaObjClone = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FIELD_AREA_OBJ_TAG, fieldAreaObj, m_FieldAreaObjList);
            fieldAreaObjClone.transform.SetParent(layoutGameObject.transform);

            // Each slot is given the area key it was iterated with.
            fieldAreaObjClone.GetComponent<FieldArea_OneSlot>().SetInfo(key);

            // Activated after SetInfo, so the slot is filled before it becomes visible.
            fieldAreaObjClone.SetActive(true);

            ++index;
        }
    }
    #endregion
    #endregion
}
