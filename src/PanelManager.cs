/*
 * Builds the UI root once, with a Panel layer and a PopPanel layer above it, and loads panel
 * prefabs from Resources on first use. A screen group maps to up to three parts, Main, Top and
 * Bottom. A prefab path gets one instance, so groups naming the same path share it. ShowPanel and
 * ShowPreviousPanel move between groups through ShowGroup, which sends the parts Out, In or
 * OnUpdated and keeps the back history. Popups are loaded per type and tracked in opening order;
 * when the last one closes, the shown parts get OnFocus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ElneRo;
using ENUM;

/// <summary>
/// Loads the panels from their prefabs (PANEL_PATHS / POP_PANEL_PATHS) under one UI root it keeps
/// across scenes, switches the shown screen group, keeps the back history and the open popups.
/// </summary>
public class PanelManager : MonoBehaviourSingleton<PanelManager>
{
    #region Table
    /// <summary>
    /// These are the Resources folders of the prefabs; a full path is, for example,
    /// "UI/Panel/Guild_Main".
    /// </summary>
    const string PANEL = "UI/Panel/";
    const string POP_PANEL = "UI/PopPanel/";

    /// <summary>
    /// Prefab of each part of a screen group: { Main, Top, Bottom } (null: the group has no such part).
    /// A prefab is named after the panel class on it. Groups naming the same prefab share one instance
    /// (the Member_Top bar is one panel for every sub screen, reached as the Equip group's Top).
    /// </summary>
    static readonly Dictionary<GamePanelType, string[]> PANEL_PATHS = new Dictionary<GamePanelType, string[]>
    {
        { GamePanelType.Title,                   new string[] { PANEL + "Title_Main" } },
        { GamePanelType.Loading,                 new string[] { PANEL + "Loading_Main" } },
        { GamePanelType.GameLobby,               new string[] { PANEL + "GameLobby_Main", PANEL + "GameLobby_Top", PANEL + "GameLobby_Bottom" } },
        { GamePanelType.Gameplay,                new string[] { PANEL + "Gameplay_Main" } },
        { GamePanelType.GachaShow,               new string[] { PANEL + "GachaShow_Main" } },
        { GamePanelType.Arena,                   new string[] { PANEL + "Arena_Main", PANEL + "Member_Top" } },
        { GamePanelType.Bag,                     new string[] { PANEL + "Bag_Main", PANEL + "Member_Top" } },
        { GamePanelType.Cave,                    new string[] { PANEL + "Cave_Main", PANEL + "Member_Top" } },
        { GamePanelType.Equip,                   new string[] { PANEL + "Equip_Main", PANEL + "Member_Top", PANEL + "Member_Bot" } },
        { GamePanelType.Event,                   new string[] { PANEL + "Event_Main", PANEL + "Member_Top" } },
        { GamePanelType.EventIAP,                new string[] { PANEL + "EventIAP_Main", PANEL + "Member_Top" } },
        { GamePanelType.ExploreChoiceDifficulty, new string[] { PANEL + "ExploreChoiceDifficulty", PANEL + "Member_Top" } },
        { GamePanelType.FieldExploration,        new string[] { PANEL + "FieldExploration_Main", PANEL + "Member_Top" } },
        { GamePanelType.FirstPurchase,           new string[] { PANEL + "FirstPurchase_Main", PANEL + "Member_Top" } },
        { GamePanelType.Forging,                 new string[] { PANEL + "Forging_Main", PANEL + "Member_Top", PANEL + "Member_Bot" } },
        { GamePanelType.GachaInfo,               new string[] { PANEL + "GachaInfo_Main", PANEL + "Member_Top" } },
        { GamePanelType.Guardian,                new string[] { PANEL + "Guardian", PANEL + "Member_Top" } },
        { GamePanelType.Guild,                   new string[] { PANEL + "Guild_Main", PANEL + "Member_Top" } },
        { GamePanelType.IAP,                     new string[] { PANEL + "IAP_Main", PANEL + "Member_Top" } },
        { GamePanelType.Improve,                 new string[] { PANEL + "ImproveMenu", PANEL + "Member_Top" } },
        { GamePanelType.Leaderboard,             new string[] { PANEL + "Leaderboard", PANEL + "Member_Top" } },
        { GamePanelType.Mail,                    new string[] { PANEL + "Mail", PANEL + "Member_Top" } },
        { GamePanelType.Mission,                 new string[] { PANEL + "Mission_Main", PANEL + "Member_Top" } },
        { GamePanelType.Party,                   new string[] { PANEL + "Party_Main", PANEL + "Member_Top", PANEL + "Party_Bot" } },
        { GamePanelType.PartyUnitInfo,           new string[] { PANEL + "PartyUnitInfo_Main", PANEL + "Member_Top" } },
        { GamePanelType.PartyUnitSelect,         new string[] { PANEL + "PartyUnitSelect_Main", PANEL + "Member_Top", PANEL + "Party_Bot" } },
        { GamePanelType.Practice,                new string[] { PANEL + "Practice_Main", PANEL + "Member_Top", PANEL + "Member_Bot" } },
        { GamePanelType.PracticeMenu,            new string[] { PANEL + "PracticeMenu_Main", PANEL + "Member_Top" } },
        { GamePanelType.SPStage,                 new string[] { PANEL + "SPStage_Main", PANEL + "Member_Top", PANEL + "SPStage_Bottom" } },
        { GamePanelType.Shop,                    new string[] { PANEL + "Shop_Main", PANEL + "Member_Top" } },
        { GamePanelType.SignIn,                  new string[] { PANEL + "SignIn_Main", PANEL + "Member_Top" } },
        { GamePanelType.Soul,                    new string[] { PANEL + "Soul_Main", PANEL + "Member_Top", PANEL + "Member_Bot" } },
        { GamePanelType.SoulWeapon,              new string[] { PANEL + "SoulWeapon_Main", PANEL + "Member_Top", PANEL + "Member_Bot" } },
        { GamePanelType.Stage,                   new string[] { PANEL + "Stage_Main", PANEL + "Member_Top", PANEL + "Stage_Bottom" } },
        { GamePanelType.TravelShop,              new string[] { PANEL + "TravelShop_Main", PANEL + "Member_Top" } },
    };

    /// <summary>
    /// Prefab of each popup, named after the popup class on it.
    /// </summary>
    static readonly Dictionary<PopPanelType, string> POP_PANEL_PATHS = new Dictionary<PopPanelType, string>
    {
        { PopPanelType.ArenaChallengeReward,       POP_PANEL + "Popup_ArenaChallengeReward" },
        { PopPanelType.ArenaReport,                POP_PANEL + "Popup_ArenaReport" },
        { PopPanelType.ArenaBattleResult,          POP_PANEL + "Popup_ArenaBattleResult" },
        { PopPanelType.SPStageFinish,              POP_PANEL + "Popup_SPStageFinish" },
        { PopPanelType.BattleWin,                  POP_PANEL + "Popup_BattleWin" },
        { PopPanelType.BigBanner,                  POP_PANEL + "Popup_BigBanner" },
        { PopPanelType.BuyAp,                      POP_PANEL + "Popup_BuyAp" },
        { PopPanelType.BuyGold,                    POP_PANEL + "Popup_BuyGold" },
        { PopPanelType.BuySkillPoint,              POP_PANEL + "Popup_BuySkillPoint" },
        { PopPanelType.CaveBuffList,               POP_PANEL + "CaveBuffList" },
        { PopPanelType.CaveBuffSelect,             POP_PANEL + "CaveBuffSelect" },
        { PopPanelType.CaveDrop,                   POP_PANEL + "CaveDrop" },
        { PopPanelType.CaveFinish,                 POP_PANEL + "CaveFinish" },
        { PopPanelType.CaveRewardList,             POP_PANEL + "CaveRewardList" },
        { PopPanelType.CaveStrongEnemy,            POP_PANEL + "CaveStrongEnemy" },
        { PopPanelType.CaveSweepResult,            POP_PANEL + "CaveSweepResult" },
        { PopPanelType.ChangeName,                 POP_PANEL + "Popup_ChangeName" },
        { PopPanelType.ChoiceServer,               POP_PANEL + "Popup_ChoiceServer" },
        { PopPanelType.CommonMessage,              POP_PANEL + "Popup_CommonMessage" },
        { PopPanelType.CommonObtain,               POP_PANEL + "Popup_CommonObtain" },
        { PopPanelType.EditorTest,                 POP_PANEL + "Popup_EditorTest" },
        { PopPanelType.EnterStageConfirm,          POP_PANEL + "Popup_EnterStageConfirm" },
        { PopPanelType.EquipDowngradeConfirm,      POP_PANEL + "Popup_EquipDowngradeConfirm" },
        { PopPanelType.EquipQualityUp,             POP_PANEL + "Popup_EquipQualityUp" },
        { PopPanelType.EquipStarUp,                POP_PANEL + "Popup_EquipStarUp" },
        { PopPanelType.ExchangeConfirm,            POP_PANEL + "ExchangeConfirm" },
        { PopPanelType.ExploreBlessingLvUpConfirm, POP_PANEL + "Popup_ExploreBlessingLvUpConfirm" },
        { PopPanelType.GachaInfo,                  POP_PANEL + "Popup_GachaInfo" },
        { PopPanelType.GetNewUnit,                 POP_PANEL + "Popup_GetNewUnit" },
        { PopPanelType.GuardianReleaseConfirm,     POP_PANEL + "Popup_GuardianReleaseConfirm" },
        { PopPanelType.Information,                POP_PANEL + "Popup_Information" },
        { PopPanelType.ItemExchange,               POP_PANEL + "ItemExchange" },
        { PopPanelType.ItemGetWay,                 POP_PANEL + "ItemGetWay" },
        { PopPanelType.ItemInfo,                   POP_PANEL + "ItemInfo" },
        { PopPanelType.LargeQuantityBuy,           POP_PANEL + "LargeQuantityBuy" },
        { PopPanelType.LimitBreakSuccess,          POP_PANEL + "Popup_LimitBreakSuccess" },
        { PopPanelType.Loading,                    POP_PANEL + "Popup_Loading" },
        { PopPanelType.News,                       POP_PANEL + "Popup_News" },
        { PopPanelType.Options,                    POP_PANEL + "Popup_Options" },
        { PopPanelType.PlayerInfo,                 POP_PANEL + "Popup_PlayerInfo" },
        { PopPanelType.ReceiveExploreReward,       POP_PANEL + "Popup_ReceiveExploreReward" },
        { PopPanelType.Relationship,               POP_PANEL + "Popup_Relationship" },
        { PopPanelType.RelationshipGradeUp,        POP_PANEL + "RelationshipGradeUp" },
        { PopPanelType.SPStageSweepResult,         POP_PANEL + "Popup_SPStageSweepResult" },
        { PopPanelType.SelectExploreTime,          POP_PANEL + "Popup_SelectExploreTime" },
        { PopPanelType.SelectUnit,                 POP_PANEL + "Popup_SelectUnit" },
        { PopPanelType.SelectedFriendSupport,      POP_PANEL + "Popup_SelectedFriendSupport" },
        { PopPanelType.SetGuildIcon,               POP_PANEL + "Popup_SetGuildIcon" },
        { PopPanelType.ShopBuy,                    POP_PANEL + "Popup_ShopBuy" },
        { PopPanelType.SkillInfo,                  POP_PANEL + "Popup_SkillInfo" },
        { PopPanelType.SoulCombine,                POP_PANEL + "Popup_SoulCombine" },
        { PopPanelType.SoulExchange,               POP_PANEL + "SoulExchange" },
        { PopPanelType.SoulSelect,                 POP_PANEL + "Popup_SoulSelect" },
        { PopPanelType.SoulWeaponCombine,          POP_PANEL + "Popup_SoulWeaponCombine" },
        { PopPanelType.StageFinish,                POP_PANEL + "Popup_StageFinish" },
        { PopPanelType.StageSweepResult,           POP_PANEL + "Popup_StageSweepResult" },
        { PopPanelType.StarUp,                     POP_PANEL + "Popup_StarUp" },
        { PopPanelType.ToastMessage,               POP_PANEL + "Popup_ToastMessage" },
        { PopPanelType.TreasureBoxConfirm,         POP_PANEL + "Popup_TreasureBoxConfirm" },
        { PopPanelType.UniversalExchange,          POP_PANEL + "Popup_UniversalExchange" },
        { PopPanelType.VIPTips,                    POP_PANEL + "Popup_VIPTips" },
        { PopPanelType.VipUp,                      POP_PANEL + "Popup_VipUp" },
    };

    /// <summary>
    /// Gives the part for each index of a PANEL_PATHS entry: index 0 is Main, 1 is Top and 2 is
    /// Bottom. LoadPanel ignores any path past index 2.
    /// </summary>
    static readonly PanelType[] PARTS = new PanelType[] { PanelType.Main, PanelType.Top, PanelType.Bottom };

    /// <summary>
    /// Order the parts of a group come in: the bars first, so the main panel can set up the shared bars.
    /// </summary>
    static readonly PanelType[] IN_ORDER = new PanelType[] { PanelType.Top, PanelType.Bottom, PanelType.Main };
    #endregion

    /// <summary>
    /// These parent the created panels and popups; both sit under the UIRoot canvas built in
    /// OnAwake.
    /// </summary>
    Transform m_PanelRoot;
    Transform m_PopPanelRoot;
    /// <summary>
    /// Loaded groups by type; an entry stays until RemovePanel or Clear.
    /// </summary>
    Dictionary<GamePanelType, CLASS.GamePanelInfo> m_Panels = new Dictionary<GamePanelType, CLASS.GamePanelInfo>();
    /// <summary>
    /// Holds one instance per prefab path, which is how groups share a panel; Clear destroys group
    /// panels through this map.
    /// </summary>
    Dictionary<string, GamePanel> m_PanelByPath = new Dictionary<string, GamePanel>();
    /// <summary>
    /// Holds one popup instance per type, reused on every show.
    /// </summary>
    Dictionary<PopPanelType, GamePanel> m_PopPanels = new Dictionary<PopPanelType, GamePanel>();
    /// <summary>
    /// Lists the open popups in the order shown, the last being the top one. A type appears at most
    /// once.
    /// </summary>
    List<PopPanelType> m_OpenPopPanels = new List<PopPanelType>();
    /// <summary>
    /// The back history, oldest first; ShowPreviousPanel takes from the end.
    /// </summary>
    List<GamePanelType> m_PastPanels = new List<GamePanelType>();
    /// <summary>
    /// Null before the first ShowPanel, and after its group is removed or everything is cleared.
    /// </summary>
    CLASS.GamePanelInfo m_CurrentPanel;
    /// <summary>
    /// 1 when no preload is running; PreloadPanel sets it to 0 at its start.
    /// </summary>
    float m_PreloadProgress = 1f;

    public CLASS.GamePanelInfo CurrentPanel { get { return m_CurrentPanel; } }

    /// <summary>
    /// The popup opened last and still open, None when no popup is open.
    /// </summary>
    public PopPanelType CurrentPopPanelType
    {
        get { return m_OpenPopPanels.Count > 0 ? m_OpenPopPanels[m_OpenPopPanels.Count - 1] : PopPanelType.None; }
    }

    protected override void OnAwake()
    {
        // The UI root is built under this object, so the panels also survive scene loads until
        // Clear destroys them.
        DontDestroyOnLoad(gameObject);
        GameObject root = new GameObject("UIRoot");
        root.AddComponent<Canvas>();
        root.transform.SetParent(transform, false);
        m_PanelRoot = new GameObject("Panel").transform;
        m_PanelRoot.SetParent(root.transform, false);
        // PopPanel is created after Panel, and later siblings draw on top in Unity UI, so popups
        // cover panels.
        m_PopPanelRoot = new GameObject("PopPanel").transform;
        m_PopPanelRoot.SetParent(root.transform, false);
    }

    #region Panel
    /// <summary>
    /// Makes type the shown screen group: the parts of the current group go out, the current group
    /// goes into the back history (Title and Loading never do), and the parts of type come in.
    /// </summary>
    public void ShowPanel(GamePanelType type, float delay = 0f)
    {
        if (delay > 0f)
        {
            // A delayed call returns at once; after the wait, the coroutine calls ShowPanel again
            // with no delay.
            StartCoroutine(ShowPanelLater(type, delay));
            return;
        }
        CLASS.GamePanelInfo next = LoadPanel(type);
        // An unknown type changes nothing.
        if (next == null)
            return;

        CLASS.GamePanelInfo previous = m_CurrentPanel;
        // Showing the current group again adds no history; ShowGroup then only gives its parts
        // OnUpdated.
        if (previous != null && previous != next)
        {
            // Title and Loading are never pushed, so going back can't return to them.
            if (previous.type != GamePanelType.Title && previous.type != GamePanelType.Loading)
                AddPastPanel(previous.type);
        }
        ShowGroup(next);
    }

    IEnumerator ShowPanelLater(GamePanelType type, float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowPanel(type);
    }

    /// <summary>
    /// Goes back to the last group of the back history.
    /// </summary>
    public void ShowPreviousPanel()
    {
        if (m_PastPanels.Count == 0)
            return;
        // The last entry is popped and the group being left is not pushed, so going back builds no
        // forward history.
        GamePanelType type = m_PastPanels[m_PastPanels.Count - 1];
        m_PastPanels.RemoveAt(m_PastPanels.Count - 1);
        CLASS.GamePanelInfo next = LoadPanel(type);
        if (next != null)
            ShowGroup(next);
    }

    /// <summary>
    /// Panels of the old group that the new one does not use go out; panels of the new group come in,
    /// except shared ones already in, which only get OnUpdated.
    /// </summary>
    void ShowGroup(CLASS.GamePanelInfo next)
    {
        // Coming to a group that is in the history drops that entry and everything after it.
        int index = m_PastPanels.IndexOf(next.type);
        // For example, with history [GameLobby, Stage, Party] while Equip is shown,
        // ShowPanel(Stage) pushes Equip first, then finds Stage at index 1 and removes four
        // entries, leaving [GameLobby].
        if (index >= 0)
            m_PastPanels.RemoveRange(index, m_PastPanels.Count - index);

        CLASS.GamePanelInfo previous = m_CurrentPanel;
        m_CurrentPanel = next;
        List<GamePanel> kept = new List<GamePanel>();
        if (previous != null)
        {
            // The loop walks a copy of the values, so changes to the dictionary during Out cannot
            // break the enumeration.
            foreach (GamePanel panel in new List<GamePanel>(previous.panels.Values))
            {
                // Parts that are not in are neither kept nor sent Out.
                if (panel == null || !panel.IsIn)
                    continue;
                // A panel shared with the next group stays in, such as Member_Top when going from
                // Bag to Guild.
                if (next.panels.ContainsValue(panel))
                    kept.Add(panel);
                else
                    panel.Out();
            }
        }
        // All old parts have gone Out before any new part comes in; the new ones come in Top,
        // Bottom, then Main.
        foreach (PanelType part in IN_ORDER)
        {
            GamePanel panel;
            if (!next.panels.TryGetValue(part, out panel) || panel == null)
                continue;
            // A kept panel gets OnUpdated instead of a second In.
            if (kept.Contains(panel))
                panel.OnUpdated();
            else
            {
                // A panel fills itself (and starts its coroutines) in In before base.In shows it.
                panel.gameObject.SetActive(true);
                panel.In();
            }
        }
    }

    public void SetPanelInfo(GamePanelType type, PanelType part, params object[] data)
    {
        // The group is loaded if needed, so info can be set before the group is shown.
        CLASS.GamePanelInfo info = LoadPanel(type);
        if (info == null)
            return;
        // For example, Guild has no Bottom part, so SetPanelInfo(Guild, Bottom, ...) only logs an
        // error.
        if (!info.panels.ContainsKey(part))
        {
            Debug.LogError("PanelManager.SetPanelInfo: " + type + " has no " + part + " panel");
            return;
        }
        info.SetInfo(part, data);
    }

    public T GetPanelScript<T>(GamePanelType type, PanelType part = PanelType.Main) where T : GamePanel
    {
        // Loads the group as a side effect, even when only the script is wanted.
        CLASS.GamePanelInfo info = LoadPanel(type);
        GamePanel panel;
        if (info == null || !info.panels.TryGetValue(part, out panel))
        {
            Debug.LogError("PanelManager.GetPanelScript: " + type + " has no " + part + " panel");
            return null;
        }
        T script = panel as T;
        // A wrong T logs an error and returns null, so callers get null both for a missing part
        // and for a wrong type.
        if (script == null)
            Debug.LogError("PanelManager.GetPanelScript: " + type + "/" + part + " is " + panel.GetType().Name + ", not " + typeof(T).Name);
        return script;
    }

    public bool ContainsPanel(GamePanelType type, PanelType part)
    {
        CLASS.GamePanelInfo info;
        // Unlike GetPanelScript, this checks only groups already loaded and loads nothing.
        return m_Panels.TryGetValue(type, out info) && info.panels.ContainsKey(part) && info.panels[part] != null;
    }

    /// <summary>
    /// Destroys the loaded parts of type; a later use loads them again.
    /// </summary>
    public void RemovePanel(GamePanelType type)
    {
        CLASS.GamePanelInfo info;
        if (!m_Panels.TryGetValue(type, out info))
            return;
        // The group leaves m_Panels before the loop, so IsUsed finds only other groups still
        // holding a panel. A shared bar such as Member_Top is kept while another loaded group
        // names it.
        m_Panels.Remove(type);
        m_PastPanels.RemoveAll(t => t == type);
        if (m_CurrentPanel == info)
            m_CurrentPanel = null;
        foreach (GamePanel panel in info.panels.Values)
        {
            if (panel == null || IsUsed(panel))
                continue;
            // A copy of the keys is walked because entries are removed inside the loop.
            foreach (string path in new List<string>(m_PanelByPath.Keys))
            {
                if (m_PanelByPath[path] == panel)
                    m_PanelByPath.Remove(path);
            }
            // Unity destroys the object at the end of the frame, not at once.
            Destroy(panel.gameObject);
        }
    }

    bool IsUsed(GamePanel panel)
    {
        // Walks every loaded group's parts; the cost grows with the number of loaded groups.
        foreach (CLASS.GamePanelInfo info in m_Panels.Values)
        {
            if (info.panels.ContainsValue(panel))
                return true;
        }
        return false;
    }

    public void AddPastPanel(GamePanelType type)
    {
        // Only a repeat of the last entry is skipped: pushing Stage onto [GameLobby, Stage]
        // changes nothing, but pushing it onto [Stage, GameLobby] adds a second Stage.
        if (m_PastPanels.Count > 0 && m_PastPanels[m_PastPanels.Count - 1] == type)
            return;
        m_PastPanels.Add(type);
    }

    public void RemovePastPanel(GamePanelType type)
    {
        // Removes every entry of type, wherever it sits.
        m_PastPanels.RemoveAll(t => t == type);
    }

    /// <summary>
    /// Loads the groups one a frame; PreloadProgress goes from 0 to 1.
    /// </summary>
    public IEnumerator PreloadPanel(GamePanelType[] types)
    {
        m_PreloadProgress = 0f;
        for (int i = 0; i < types.Length; i++)
        {
            LoadPanel(types[i]);
            // For example, four types give 0.25, 0.5, 0.75 and 1, one per frame. An empty array
            // goes from 0 straight to 1 without yielding.
            m_PreloadProgress = (float)(i + 1) / types.Length;
            yield return null;
        }
        m_PreloadProgress = 1f;
    }

    public float PreloadProgress()
    {
        return m_PreloadProgress;
    }

    CLASS.GamePanelInfo LoadPanel(GamePanelType type)
    {
        CLASS.GamePanelInfo info;
        // A loaded group is returned as it is, without loading its paths again.
        if (m_Panels.TryGetValue(type, out info))
            return info;

        string[] paths;
        if (!PANEL_PATHS.TryGetValue(type, out paths))
        {
            Debug.LogError("PanelManager: no panel path for GamePanelType." + type);
            return null;
        }
        List<GamePanel> panels = new List<GamePanel>();
        // Shorter arrays give fewer parts; Title has only Main.
        for (int i = 0; i < paths.Length && i < PARTS.Length; i++)
        {
            if (paths[i] == null)
                continue;
            GamePanel panel;
            // A destroyed instance compares equal to null in Unity, so it is created again.
            if (!m_PanelByPath.TryGetValue(paths[i], out panel) || panel == null)
            {
                panel = Create(paths[i], m_PanelRoot);
                // A prefab that fails to load is left out, and the group is built from the
                // remaining parts.
                if (panel == null)
                    continue;
                // type is set only when an instance is created, so a shared panel keeps the part
                // of the group that created it. Member_Top sits at index 1 in every group, so it
                // is always Top.
                panel.type = PARTS[i];
                m_PanelByPath[paths[i]] = panel;
            }
            panels.Add(panel);
        }
        info = new CLASS.GamePanelInfo(type, panels.ToArray());
        // The group is cached as built, including any parts that failed to load.
        m_Panels.Add(type, info);
        return info;
    }

    /// <summary>
    /// Instantiates the prefab at path under parent, lets it wake up, and leaves it hidden until In.
    /// </summary>
    GamePanel Create(string path, Transform parent)
    {
        GameObject prefab = Resources.Load(path) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PanelManager: panel prefab not found: " + path);
            return null;
        }
        GameObject obj = Instantiate(prefab);
        // Instantiate adds "(Clone)" to the name; this restores the prefab's name.
        obj.name = prefab.name;
        // false keeps the prefab's local layout instead of its world position.
        obj.transform.SetParent(parent, false);
        GamePanel panel = obj.GetComponent<GamePanel>();
        // A prefab without a GamePanel gets a plain one, so it can still be shown and hidden.
        if (panel == null)
            panel = obj.AddComponent<GamePanel>();
        // The panel stays hidden until ShowGroup or ShowPopPanel activates it just before In.
        obj.SetActive(false);
        return panel;
    }
    #endregion

    #region PopPanel
    public void ShowPopPanel(PopPanelType type)
    {
        GamePanel panel = LoadPopPanel(type);
        if (panel == null)
            return;
        // Remove then Add moves an already open popup to the end, making it the top one without a
        // second entry.
        m_OpenPopPanels.Remove(type);
        m_OpenPopPanels.Add(type);
        // A popup fills itself (and starts its coroutines) in In before base.In shows it.
        panel.gameObject.SetActive(true);
        panel.In();
    }

    public void SetPopPanelInfo(PopPanelType type, params object[] data)
    {
        GamePanel panel = LoadPopPanel(type);
        // The popup is loaded if needed, so its info can be set before ShowPopPanel.
        if (panel != null)
            panel.SetInfo(data);
    }

    public T GetPopPanelScript<T>(PopPanelType type) where T : GamePanel
    {
        GamePanel panel = LoadPopPanel(type);
        if (panel == null)
            return null;
        T script = panel as T;
        if (script == null)
            Debug.LogError("PanelManager.GetPopPanelScript: " + type + " is " + panel.GetType().Name + ", not " + typeof(T).Name);
        return script;
    }

    public void ClosePopPanel(PopPanelType type)
    {
        // Closing a popup that is not open does nothing, so Out runs once per show.
        if (!m_OpenPopPanels.Remove(type))
            return;
        GamePanel panel;
        if (m_PopPanels.TryGetValue(type, out panel) && panel != null)
            panel.Out();
        // The shown parts get OnFocus only after the last popup closes, not after each one.
        if (m_OpenPopPanels.Count == 0 && m_CurrentPanel != null)
        {
            foreach (GamePanel part in new List<GamePanel>(m_CurrentPanel.panels.Values))
            {
                if (part != null && part.IsIn)
                    part.OnFocus();
            }
        }
    }

    public void CloseAllPopPanel()
    {
        // Walks a copy because ClosePopPanel removes from the list. Popups close oldest first, and
        // OnFocus fires once, at the last close.
        foreach (PopPanelType type in new List<PopPanelType>(m_OpenPopPanels))
            ClosePopPanel(type);
    }

    /// <summary>
    /// Title and message with one Confirm button.
    /// </summary>
    public void ShowCommonMessage(string title, string message)
    {
        // data holds two items here and three in the overloads below.
        SetPopPanelInfo(PopPanelType.CommonMessage, title, message);
        ShowPopPanel(PopPanelType.CommonMessage);
    }

    public void ShowCommonMessage(string title, string message, MessageType messageType)
    {
        SetPopPanelInfo(PopPanelType.CommonMessage, title, message, messageType);
        ShowPopPanel(PopPanelType.CommonMessage);
    }

    /// <summary>
    /// Buttons with these actions: one = middle, two = left/right, three = left/middle/right.
    /// </summary>
    public void ShowCommonMessage(string title, string message, params UnityAction[] actions)
    {
        // The actions array arrives as a single third item of data, not as separate items.
        SetPopPanelInfo(PopPanelType.CommonMessage, title, message, actions);
        ShowPopPanel(PopPanelType.CommonMessage);
    }

    public void ShowToastMessage(string message, float duration = 1f)
    {
        // duration arrives boxed as the second item.
        SetPopPanelInfo(PopPanelType.ToastMessage, message, duration);
        ShowPopPanel(PopPanelType.ToastMessage);
    }

    GamePanel LoadPopPanel(PopPanelType type)
    {
        GamePanel panel;
        // The cached popup is reused unless it has been destroyed.
        if (m_PopPanels.TryGetValue(type, out panel) && panel != null)
            return panel;

        string path;
        if (!POP_PANEL_PATHS.TryGetValue(type, out path))
        {
            Debug.LogError("PanelManager: no pop panel path for PopPanelType." + type);
            return null;
        }
        // A popup that fails to load is not cached, so the next call tries to load it again.
        panel = Create(path, m_PopPanelRoot);
        if (panel != null)
            m_PopPanels[type] = panel;
        return panel;
    }
    #endregion

    /// <summary>
    /// Drops every panel, popup and the history (on a scene change).
    /// </summary>
    public void Clear()
    {
        // Every group part is registered in m_PanelByPath, so a shared panel is destroyed only
        // once here.
        foreach (GamePanel panel in m_PanelByPath.Values)
        {
            if (panel != null)
                Destroy(panel.gameObject);
        }
        foreach (GamePanel panel in m_PopPanels.Values)
        {
            if (panel != null)
                Destroy(panel.gameObject);
        }
        m_Panels.Clear();
        m_PanelByPath.Clear();
        m_PopPanels.Clear();
        m_OpenPopPanels.Clear();
        m_PastPanels.Clear();
        m_CurrentPanel = null;
        // Resetting to 1 makes PreloadProgress report that no preload is running.
        m_PreloadProgress = 1f;
    }
}
