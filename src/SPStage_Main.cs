/*
 * Panel that lists the dungeon stages of one type (Coin, Exp or Challenge) and shows today's
 * remaining fight count. SetInfo stores the type, and In loads background and music. After
 * preload, In requests the dungeon list with the type code from CheckType. OnDungeon_List builds
 * one pooled SPStage_OneSlot per stage key and fills the tip and limit texts. It calls base.In
 * only after a second preload. OnOut returns the pooled slots and drops the background texture.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SPStage_Main : GamePanel
{
    public RawImage bg_RawImage;

    public GameObject stageOneSlot_obj;
    public GameObject tip_obj;
    public GameObject limit_obj;

    public ScrollRect stageList_scrol;

    public GameObject info_btn;

    /// <summary>
    /// Pool tag shared by every spawn and despawn here; stageList holds the spawned slots so
    /// DespawnList can return them together.
    /// </summary>
    readonly string STAGE_ITEM_TAG = "STAGE_ITEM";

    List<GameObject> stageList = new List<GameObject>();

    /// <summary>
    /// Stays Coin until SetInfo supplies a type.
    /// </summary>
    ENUM.StageType stageType = ENUM.StageType.Coin;

    #region System function
    void Start()
    {
        EventListener.Get(info_btn).onClick += OnClickFunction;
    }
    #endregion System function

    #region Virtual function
    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg", bg_RawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");
        // The music and the dungeon list request start only after the preload finishes.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
            MonoBehaviourSingleton<GameAPI>.Instance.Dungeon_List(CheckType(), OnDungeon_List);
        });
    }
    protected override void OnIn()
    {
        // In a ScrollRect, 0 is the bottom end of the vertical range.
        stageList_scrol.verticalNormalizedPosition =0;
    }
    public override void SetInfo(params object[] _data)
    {
        // _data[0] must be a StageType; an empty array or another type makes this line throw.
        stageType = (StageType)_data[0];
    }
    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ITEM_TAG, stageList);

        bg_RawImage.texture = null;
    }
    #endregion
    #region Main function
    /// <summary>
    /// Maps the type to the code sent to the server: Coin 1, Exp 2, and any other value, including
    /// Challenge, 3.
    /// </summary>
    int CheckType()
    {
        if (stageType == StageType.Coin)
        {
            return 1;
        }
        else if (stageType == StageType.Exp)
        {
            return 2;
        }
        else // StageType.challenge
        {
            return 3;
        }
    }
    // Create Stage Level
    private void CreateStage()
    {
        // Despawns the previous rows first, so a repeated list response replaces them rather than
        // adding to them.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ITEM_TAG, stageList);

        // One slot per entry of stage_list; GetKeyByIndex turns position i into the difficulty key
        // the slot uses.
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().stage_list.Count; i++)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAGE_ITEM_TAG, stageOneSlot_obj, stageList);
            string key = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().stage_list.GetKeyByIndex(i);
            obj.GetComponent<SPStage_OneSlot>().SetStageInfo(stageType,key);
            obj.SetActive(true);
        }
    }
    public StageType GetStageType()
    {
        return stageType;
    }
    public void UpdateCount()
    {
        APIClass.Dungeon_List dungeon_List = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List();
        // Lowers the cached count locally without a server call, e.g. 3 becomes 2 and the label
        // reads "2 / " followed by challenge_count.
        dungeon_List.today_last_fight_count = dungeon_List.today_last_fight_count - 1;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(limit_obj, Localization.GetString("027000011"), MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().today_last_fight_count + " / " + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().game_settings_table_data.challenge_count);
    }
    #endregion

    #region Button function
    void OnDungeon_List(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            CreateStage();
            tip_obj.SetActive(stageType == ENUM.StageType.Challenge);
            // Label shows the remaining fights over challenge_count from the master game settings.
            MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(limit_obj, Localization.GetString("027000011"), MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().today_last_fight_count + " / " + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().game_settings_table_data.challenge_count);
            // Only the Challenge list shows a tip, so the tip text is filled only when that object
            // is active.
            if (tip_obj.activeSelf) Utility.GetComponent<Text>(tip_obj, "Tip_Text").text = Localization.GetString("027000004");

            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => {
                // The panel's base In runs after the slots' assets are preloaded, not right after
                // the rows are created.
                base.In();
            });
        }
        else
        {
            //API Error
        }
    }
    /// <summary>
    /// Each of the three types opens the Information popup with its own localized key; any other
    /// type only plays the sound.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        if (btn == info_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (stageType == ENUM.StageType.Coin)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "027000009");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
            else if (stageType == ENUM.StageType.Exp)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "027000010");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
            else if (stageType == ENUM.StageType.Challenge)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "027000003");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
    }
    #endregion button function
}
