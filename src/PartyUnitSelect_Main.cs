/*
 * Runs a character-selection panel that fills a horizontal scroll view with pooled character
 * frames under two tabs: units the player owns and units not yet owned. On entry, In queues asset
 * loads and, once preloading ends, requests the player's units; the callback builds the owned tab
 * and only then calls base.In(). Tab switches go through SetInfoTab, which sets nowType before
 * building so that PopulateCharacter routes each new frame to the right list, and then through
 * changeTab, which shows that list. A detail frame with four action buttons is toggled by
 * ShowDetailFrame, and any drag, any click or leaving the panel closes it. The buttons open other
 * panels for the character held in nowChar.
 */
using APIClass;
using static APIClass.Master_Data;
using DG.Tweening;
using ENUM;
using ElneRo;
using static ElneRo.ApiGenerator;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PartyUnitSelect_Main : GamePanel
{
    /// <summary>
    /// Selects which list a new frame joins in PopulateCharacter and which builder SetInfoTab runs.
    /// </summary>
    public enum TabType
    {
        Collected,
        Uncollected
    }

    public GameObject character_Obj;

    public GameObject collected_Obj;

    public GameObject uncollected_Obj;

    public ScrollRect mSrollRect;

    /// <summary>
    /// Character master data, cached in Start and read while building the Uncollected tab.
    /// </summary>
    private Dict<Character_Data> character_Data;

    public Player_Unit playerUnit;

    /// <summary>
    /// Taken from SetInfo's first argument when the panel is opened from the Party panel, and
    /// handed to every frame together with fromPanel.
    /// </summary>
    private int unit_index;

    /// <summary>
    /// Party or GameLobby, chosen in SetInfo and passed to each frame through SetFromPanel.
    /// </summary>
    private GamePanelType fromPanel;

    public PartyUnitSelect_Main.TabType nowType;

    public GameObject detailFrame_Obj;

    public bool isShowDetail;

    public GameObject detail_Btn;

    public GameObject enchance_Btn;

    public GameObject equip_Btn;

    public GameObject relationship_Btn;

    public RawImage background_rawImage;

    /// <summary>
    /// Character the detail frame was last toggled for; the detail, enhance, equipment and
    /// relationship buttons all act on this id.
    /// </summary>
    private string nowChar;

    public bool isShowing;

    /// <summary>
    /// Running counter used as the name of each frame that has a character. It is reset to 0 at the
    /// start of each tab build, and empty placeholders don't advance it.
    /// </summary>
    private int Characterindex;

    public Image white_Image;

    /// <summary>
    /// Pool key under which the frames of both tabs are spawned and despawned.
    /// </summary>
    private readonly string CHAROBJ = "PartyUnitSelect_Main_CharObj";

    private readonly string TABSPRITELIGHT = "common_tab_vertical02";

    private readonly string TABSPRITEDARK = "common_tab_vertical01";

    /// <summary>
    /// Frames of the Collected tab, including empty placeholders; the next list holds the
    /// Uncollected tab's frames.
    /// </summary>
    private List<GameObject> m_CharObjList = new List<GameObject>();

    private List<GameObject> m_unCollectCharObjList = new List<GameObject>();

    /// <summary>
    /// Ids already given a frame in the Collected tab, used to skip duplicates, such as a party
    /// member that also appears in unit_data.
    /// </summary>
    private List<string> m_IDList = new List<string>();

    /// <summary>
    /// Size of m_IDList after the last build. It starts at -1, which no list count can equal, so
    /// the first visit always builds; when the sizes match, later visits only refresh the existing
    /// frames.
    /// </summary>
    private int IdListCount = -1;

    private List<string> m_unCollectList = new List<string>();

    /// <summary>
    /// Uncollected counterpart of IdListCount, compared with m_unCollectList.Count.
    /// </summary>
    private int unCollectListCount = -1;

    /// <summary>
    /// Scratch buffers filled and emptied within one SetUnCollectedInfo call. Ids with enough
    /// fragments go into collectlist and are listed before those in uncollectlist.
    /// </summary>
    private List<string> collectlist = new List<string>();

    private List<string> uncollectlist = new List<string>();

    private void Start()
    {
        this.character_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data;
        // All six buttons share OnClicked, which tells them apart by the GameObject it receives.
        EventListener.Get(this.collected_Obj).onClick += new EventListener.VoidDelegate(this.OnClicked);
        EventListener.Get(this.uncollected_Obj).onClick += new EventListener.VoidDelegate(this.OnClicked);
        EventListener.Get(this.detail_Btn).onClick += new EventListener.VoidDelegate(this.OnClicked);
        EventListener.Get(this.enchance_Btn).onClick += new EventListener.VoidDelegate(this.OnClicked);
        EventListener.Get(this.equip_Btn).onClick += new EventListener.VoidDelegate(this.OnClicked);
        EventListener.Get(this.relationship_Btn).onClick += new EventListener.VoidDelegate(this.OnClicked);
        // Dragging the list closes an open detail frame through OnDrag.
        EventListener.Get(this.mSrollRect.gameObject).onDrag += new EventListener.VectorDelegate(this.OnDrag);
        Utility.GetComponent<Text>(this.collected_Obj, "Btn_Text").text = Localization.GetString("036000108");
        Utility.GetComponent<Text>(this.uncollected_Obj, "Btn_Text").text = Localization.GetString("036000109");
        Utility.GetComponent<Text>(this.detail_Btn, "Title_Text").text = Localization.GetString("036000110");
        Utility.GetComponent<Text>(this.enchance_Btn, "Title_Text").text = Localization.GetString("036000111");
        Utility.GetComponent<Text>(this.equip_Btn, "Title_Text").text = Localization.GetString("036000112");
        Utility.GetComponent<Text>(this.relationship_Btn, "Title_Text").text = Localization.GetString("036000113");
    }

    public override void In()
    {
        // The background and the assets of eligible characters are queued first. The Player_Unit
        // request runs only in the Preload callback, so frames are built after those loads.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background2", this.background_rawImage, true, null);
        foreach (string id in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.data_Dict.Keys)
        {
            // Ids are converted with Utility.LoadInt; only those below 1000 whose char_open equals
            // 1 are loaded.
            if (Utility.LoadInt(id, 0) < 1000 && (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(id).char_open == 1)
            {
                string model_id = (string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(id).model_id;
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(model_id, null, false, null);
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(model_id, null, false, null);
            }
        }
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(new GameAPI.OnCallback(this.OnPlayer_Unit), true, null);
        }, true);
    }

    protected override void OnIn()
    {
        // Rebuilds or refreshes the Collected tab from the left edge. changeTab is not called
        // here, so frame visibility stays as it was last set.
        this.mSrollRect.horizontalNormalizedPosition = 0f;
        this.SetInfoTab(PartyUnitSelect_Main.TabType.Collected);
    }

    protected override void OnOut()
    {
        // Closes the detail frame before all frames go back to the pool. The isShowDetail guard
        // matters because ShowDetailFrame toggles and would open a closed frame.
        if (this.isShowDetail)
        {
            this.ShowDetailFrame(0f, this.nowChar);
        }
        this.resetAllInfo();
    }

    public override void SetInfo(params object[] _data)
    {
        // When opened from the Party panel, the Uncollected tab is hidden and _data[0] is kept as
        // unit_index; any other caller gets both tabs and GameLobby as fromPanel.
        if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type == GamePanelType.Party)
        {
            this.unit_index = Utility.LoadInt(_data[0], 0);
            this.uncollected_Obj.SetActive(false);
            this.fromPanel = GamePanelType.Party;
        }
        else
        {
            this.uncollected_Obj.SetActive(true);
            this.fromPanel = GamePanelType.GameLobby;
        }
    }

    /// <summary>
    /// Callback of the Player_Unit request made in In. On success it stores the units, builds and
    /// shows the Collected tab, then calls base.In(). On failure it only logs the code and does not
    /// call base.In().
    /// </summary>
    private void OnPlayer_Unit(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            this.playerUnit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit();
            this.SetInfoTab(PartyUnitSelect_Main.TabType.Collected);
            this.changeTab(PartyUnitSelect_Main.TabType.Collected);
            base.In();
        }
        else
        {
            Debug.Log("errorCode : " + errorCode);
        }
    }

    /// <summary>
    /// Styles the tab buttons: the selected one gets the light sprite, FAF8D9 text, is made
    /// non-clickable and moves to sibling index 2 so it draws above the other, which gets the dark
    /// sprite, D8AB94 text and index 0. It then builds or refreshes that tab's frames but leaves
    /// visibility unchanged, so callers follow it with changeTab.
    /// </summary>
    public void SetInfoTab(PartyUnitSelect_Main.TabType type)
    {
        // Must be set before the builders below run, because PopulateCharacter reads it.
        this.nowType = type;
        Utility.GetComponent<Image>(this.collected_Obj, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((type != PartyUnitSelect_Main.TabType.Collected) ? this.TABSPRITEDARK : this.TABSPRITELIGHT);
        Utility.GetComponent<Image>(this.uncollected_Obj, "Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((type != PartyUnitSelect_Main.TabType.Collected) ? this.TABSPRITELIGHT : this.TABSPRITEDARK);
        Color a = Utility.HexToColor("D8AB94");
        Color a2 = Utility.HexToColor("FAF8D9");
        Utility.GetComponent<Text>(this.collected_Obj, "Btn_Text").color = ((type != PartyUnitSelect_Main.TabType.Collected) ? a : a2);
        Utility.GetComponent<Text>(this.uncollected_Obj, "Btn_Text").color = ((type != PartyUnitSelect_Main.TabType.Uncollected) ? a : a2);
        this.collected_Obj.GetComponent<Button>().interactable = (type != PartyUnitSelect_Main.TabType.Collected);
        this.uncollected_Obj.GetComponent<Button>().interactable = (type != PartyUnitSelect_Main.TabType.Uncollected);
        this.collected_Obj.transform.SetSiblingIndex((type != PartyUnitSelect_Main.TabType.Collected) ? 0 : 2);
        this.uncollected_Obj.transform.SetSiblingIndex((type != PartyUnitSelect_Main.TabType.Uncollected) ? 0 : 2);
        PartyUnitSelect_Main.TabType tabType = type;
        // The enum has exactly two values, so exactly one builder runs.
        if (tabType != PartyUnitSelect_Main.TabType.Collected)
        {
            if (tabType == PartyUnitSelect_Main.TabType.Uncollected)
            {
                this.SetUnCollectedInfo();
            }
        }
        else
        {
            this.SetCollectedInfo();
        }
        this.mSrollRect.horizontalNormalizedPosition = 0f;
    }

    /// <summary>
    /// Builds the Uncollected frames when m_unCollectList's size differs from unCollectListCount,
    /// which happens on the first visit and after resetAllInfo empties it. Otherwise it only
    /// redraws the existing frames through ResetInfo.
    /// </summary>
    private void SetUnCollectedInfo()
    {
        this.Characterindex = 0;
        if (this.m_unCollectList.Count != this.unCollectListCount)
        {
            foreach (string key in this.character_Data.data_Dict.Keys)
            {
                // Candidates are characters the player doesn't have and whose id converts to a
                // value below 1000.
                if (!MonoBehaviourSingleton<DataManager>.Instance.HasCharacter(key) && Utility.LoadInt(key, 0) < 1000)
                {
                    int characterFrag = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(key);
                    int frag_replace = (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(key).frag_replace;
                    // Example: 30 fragments with frag_replace 30 puts the id into collectlist
                    // regardless of char_open; with 29 fragments it is listed only when char_open
                    // is 1.
                    if (characterFrag >= frag_replace)
                    {
                        this.collectlist.Add(key);
                    }
                    else if ((int)this.character_Data.GetData(key).char_open == 1)
                    {
                        this.uncollectlist.Add(key);
                    }
                }
            }
            // The Contains checks skip ids that already have a frame.
            foreach (string text in this.collectlist)
            {
                if (!this.m_unCollectList.Contains(text))
                {
                    this.PopulateCharacter(text);
                }
            }
            foreach (string text2 in this.uncollectlist)
            {
                if (!this.m_unCollectList.Contains(text2))
                {
                    this.PopulateCharacter(text2);
                }
            }
            // Recording the size makes the next visit to this tab refresh instead of rebuild. The
            // buffers are cleared so the next build starts empty.
            this.unCollectListCount = this.m_unCollectList.Count;
            this.collectlist.Clear();
            this.uncollectlist.Clear();
        }
        else
        {
            this.ResetInfo();
        }
    }

    private void CheckCount()
    {
        // Pads the Collected tab to at least five frames. Example: with 3 ids the bound is 5 - 3 =
        // 2, giving two empty frames; PopulateCharacter(null) never adds to m_IDList, so the bound
        // stays fixed while the loop runs.
        if (this.m_IDList.Count < 5)
        {
            for (int i = 0; i < 5 - this.m_IDList.Count; i++)
            {
                this.PopulateCharacter(null);
            }
        }
    }

    /// <summary>
    /// Builds the Collected tab only when IdListCount differs from m_IDList's size. Members of the
    /// active party (party_data keyed by use_party) come first in slot order, then the remaining
    /// owned units. Afterwards it records the size and pads to five frames.
    /// </summary>
    private void SetCollectedInfo()
    {
        this.Characterindex = 0;
        if (this.IdListCount != this.m_IDList.Count)
        {
            int[] array = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()];
            for (int i = 0; i < array.Length; i++)
            {
                // A zero entry is an empty party slot and is skipped.
                if (array[i] != 0 && !this.m_IDList.Contains(array[i].ToString()))
                {
                    this.PopulateCharacter(Utility.LoadString(array[i], string.Empty));
                }
            }
            // Owned units not already added as party members follow, in the order data_Dict.Keys
            // yields them.
            foreach (string text in this.playerUnit.unit_data.data_Dict.Keys)
            {
                if (!this.m_IDList.Contains(text))
                {
                    this.PopulateCharacter(text);
                }
            }
            this.IdListCount = this.m_IDList.Count;
            this.CheckCount();
        }
        else
        {
            this.ResetInfo();
        }
    }

    /// <summary>
    /// Redraws every existing frame from its own CharacterID and reapplies fromPanel and
    /// unit_index, so changes from SetInfo or fresh unit data appear without respawning. Frames
    /// without an id are reset to empty. Collected frames pass true and Uncollected frames pass
    /// false, matching PopulateCharacter.
    /// </summary>
    private void ResetInfo()
    {
        foreach (GameObject gameObject in this.m_CharObjList)
        {
            if (!string.IsNullOrEmpty(gameObject.GetComponent<PartyFrame>().CharacterID))
            {
                gameObject.GetComponent<PartyFrame>().SetFromPanel(this.fromPanel, this.unit_index);
                gameObject.GetComponent<PartyFrame>().SetUnitInfo(gameObject.GetComponent<PartyFrame>().CharacterID, true);
            }
            else
            {
                gameObject.GetComponent<PartyFrame>().SetEmpty();
            }
        }
        foreach (GameObject gameObject2 in this.m_unCollectCharObjList)
        {
            if (!string.IsNullOrEmpty(gameObject2.GetComponent<PartyFrame>().CharacterID))
            {
                gameObject2.GetComponent<PartyFrame>().SetFromPanel(this.fromPanel, this.unit_index);
                gameObject2.GetComponent<PartyFrame>().SetUnitInfo(gameObject2.GetComponent<PartyFrame>().CharacterID, false);
            }
            else
            {
                gameObject2.GetComponent<PartyFrame>().SetEmpty();
            }
        }
    }

    /// <summary>
    /// Returns both tabs' frames to the pool and empties both id lists. The stored counts are kept,
    /// so the next build normally sees a size mismatch and respawns.
    /// </summary>
    public void resetAllInfo()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(this.CHAROBJ, this.m_CharObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(this.CHAROBJ, this.m_unCollectCharObjList);
        this.m_IDList.Clear();
        this.m_unCollectList.Clear();
    }

    /// <summary>
    /// Same as resetAllInfo but limited to the Collected tab.
    /// </summary>
    public void ResetCharObj()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(this.CHAROBJ, this.m_CharObjList);
        this.m_IDList.Clear();
    }

    /// <summary>
    /// Spawns one pooled frame. A null or empty id makes an empty placeholder, which always joins
    /// m_CharObjList, is not recorded and gets no name. Any other id goes to the list chosen by
    /// nowType, receives fromPanel, unit_index and its unit info, is named from Characterindex and
    /// is added to that tab's id list.
    /// </summary>
    private void PopulateCharacter(string id = null)
    {
        if (string.IsNullOrEmpty(id))
        {
            GameObject gameObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(this.CHAROBJ, this.character_Obj, this.m_CharObjList);
            gameObject.SetActive(true);
            gameObject.GetComponent<PartyFrame>().SetEmpty();
        }
        else
        {
            switch (this.nowType)
            {
                case PartyUnitSelect_Main.TabType.Collected:
                {
                    GameObject gameObject2 = null;
                    gameObject2 = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(this.CHAROBJ, this.character_Obj, this.m_CharObjList);
                    gameObject2.GetComponent<PartyFrame>().SetFromPanel(this.fromPanel, this.unit_index);
                    gameObject2.GetComponent<PartyFrame>().SetUnitInfo(id, true);
                    // Example: the third character frame of a build is named "2".
                    gameObject2.name = this.Characterindex.ToString();
                    this.Characterindex++;
                    gameObject2.SetActive(true);
                    this.m_IDList.Add(id);
                    break;
                }
                case PartyUnitSelect_Main.TabType.Uncollected:
                {
                    GameObject gameObject3 = null;
                    gameObject3 = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(this.CHAROBJ, this.character_Obj, this.m_unCollectCharObjList);
                    gameObject3.GetComponent<PartyFrame>().SetFromPanel(this.fromPanel, this.unit_index);
                    gameObject3.GetComponent<PartyFrame>().SetUnitInfo(id, false);
                    gameObject3.name = this.Characterindex.ToString();
                    this.Characterindex++;
                    gameObject3.SetActive(true);
                    this.m_unCollectList.Add(id);
                    break;
                }
            }
        }
    }

    private void OnDrag(GameObject go, Vector2 delta)
    {
        if (this.isShowDetail)
        {
            this.ShowDetailFrame(0f, this.nowChar);
        }
    }

    /// <summary>
    /// Only sets visibility: frames of the chosen tab are shown and the others hidden, including
    /// Collected placeholders when Uncollected is chosen.
    /// </summary>
    private void changeTab(PartyUnitSelect_Main.TabType mtab)
    {
        foreach (GameObject gameObject in this.m_CharObjList)
        {
            gameObject.SetActive(mtab == PartyUnitSelect_Main.TabType.Collected);
        }
        foreach (GameObject gameObject2 in this.m_unCollectCharObjList)
        {
            gameObject2.SetActive(mtab == PartyUnitSelect_Main.TabType.Uncollected);
        }
    }

    private void OnClicked(GameObject go)
    {
        if (go == this.collected_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo", false, 0f);
            this.SetInfoTab(PartyUnitSelect_Main.TabType.Collected);
            this.changeTab(PartyUnitSelect_Main.TabType.Collected);
        }
        else if (go == this.uncollected_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo", false, 0f);
            this.SetInfoTab(PartyUnitSelect_Main.TabType.Uncollected);
            this.changeTab(PartyUnitSelect_Main.TabType.Uncollected);
        }
        else if (go == this.detail_Btn)
        {
            // The detail button opens PartyUnitInfo for nowChar and, unlike the other buttons,
            // plays no sound.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, new object[]
            {
                this.nowChar
            });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.PartyUnitInfo, 0f);
        }
        else if (go == this.enchance_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02", false, 0f);
            // Forging receives nowChar plus PartyUnitSelect as its second argument, and the
            // Member_Bot script on the Equip bottom panel also receives the character id.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Forging, PanelType.Main, new object[]
            {
                this.nowChar,
                GamePanelType.PartyUnitSelect
            });
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(GamePanelType.Equip, PanelType.Bottom).SetCharacteID(this.nowChar);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Forging, 0f);
        }
        else if (go == this.equip_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02", false, 0f);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).nowCharId = this.nowChar;
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Equip, 0f);
        }
        else if (go == this.relationship_Btn)
        {
            // The relationship popup opens only when the player's level is at least act_lv of
            // ui_activate_data entry "21"; otherwise a toast shows that level. The sound plays in
            // both cases.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("21").act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Relationship, new object[]
                {
                    this.nowChar
                });
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Relationship);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", new object[]
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("21").act_lv
                }), 1f);
            }
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02", false, 0f);
        }
        // Every click, including tab switches, closes an open detail frame. The guard is required
        // because ShowDetailFrame toggles.
        if (this.isShowDetail)
        {
            this.ShowDetailFrame(0f, this.nowChar);
        }
    }

    /// <summary>
    /// Toggles the detail frame and stores charId as nowChar on both opening and closing. Callers
    /// that close it pass 0f, because the position is only applied when opening.
    /// </summary>
    public void ShowDetailFrame(float xposition, string charId)
    {
        this.nowChar = charId;
        this.isShowDetail = !this.isShowDetail;
        if (this.isShowDetail)
        {
            // xposition is a world x. Below -0.6 the frame goes to its right, with the background
            // mirrored and the buttons shifted 20 local units; otherwise it goes to its left.
            // Example: -1.0 gives -0.4 mirrored, and 0.2 gives -0.4 unmirrored.
            if (xposition < -0.6f)
            {
                this.detailFrame_Obj.transform.position = new Vector3(xposition + 0.6f, this.detailFrame_Obj.transform.position.y, 100f);
                this.detailFrame_Obj.transform.Find("BgFrame_Image").transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, -180f, 90f);
                this.detailFrame_Obj.transform.Find("ButtonRect").transform.localPosition = new Vector2(20f, 0f);
            }
            else
            {
                this.detailFrame_Obj.transform.position = new Vector3(xposition - 0.6f, this.detailFrame_Obj.transform.position.y, 100f);
                this.detailFrame_Obj.transform.Find("BgFrame_Image").transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0f, 0f, 90f);
                this.detailFrame_Obj.transform.Find("ButtonRect").transform.localPosition = new Vector2(0f, 0f);
            }
        }
        // Both cases pop to 1.1 over 0.1 s, then settle to 1 when opening or shrink to 0 when
        // closing, for 0.2 s in total.
        Sequence s = DOTween.Sequence();
        Tweener t3;
        Tweener t;
        if (this.isShowDetail)
        {
            t3 = this.detailFrame_Obj.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f);
            t = this.detailFrame_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
        }
        else
        {
            t3 = this.detailFrame_Obj.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f);
            t = this.detailFrame_Obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.1f);
        }
        s.Append(t3);
        s.Append(t);
    }

    /// <summary>
    /// Fades the white overlay to opaque over 1 s. At full white it requests fresh unit data, opens
    /// the GetNewUnit popup with unit_ID and false, and clears isShowing; the overlay then fades
    /// out over 0.5 s.
    /// </summary>
    public void turnToGetPage(string unit_ID)
    {
        Sequence sequence = DOTween.Sequence();
        sequence.Append(this.white_Image.DOColor(new Color(1f, 1f, 1f, 1f), 1f)).AppendCallback(delegate
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(new GameAPI.OnCallback(this.OnPlayer_UnitShowEnd), true, null);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.GetNewUnit, new object[]
            {
                unit_ID,
                false
            });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.GetNewUnit);
            this.isShowing = false;
        });
        sequence.Append(this.white_Image.DOColor(new Color(1f, 1f, 1f, 0f), 0.5f));
    }

    /// <summary>
    /// Unlike OnPlayer_Unit, it calls resetAllInfo first, so the Collected tab is rebuilt from
    /// scratch and includes any newly obtained unit instead of only being refreshed.
    /// </summary>
    private void OnPlayer_UnitShowEnd(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            this.resetAllInfo();
            this.playerUnit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit();
            this.SetInfoTab(PartyUnitSelect_Main.TabType.Collected);
            this.changeTab(PartyUnitSelect_Main.TabType.Collected);
            base.In();
        }
        else
        {
            Debug.Log("errorCode : " + errorCode);
        }
    }
}
