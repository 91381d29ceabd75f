/*
 * Drives the party member detail panel. In preloads art for every unit across all parties, then
 * fills the equipment slots, the central character card and the left portrait once the assets and
 * player unit data are ready. The shown character is held in char_id, set through SetInfo or
 * SetAllInfo, and every refresh reads it. Refreshing the card queries the character's fates, and
 * OnQueryFate colors the fate labels by whether each fate is fully met. Clicks route through
 * OnClickFunction and OnClickEquip to other panels, and OnOut returns the pooled star and
 * equipment objects.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using ElneRo;
using ENUM;
using CLASS;
using System.Collections.Generic;

public class Party_Main : GamePanel
{
    //---[UI]
    #region UI
    public Text name_Text;
    public Image rare_Sprite;
    public RawImage char_Texture;
    public RawImage background_rawImage;
    public GameObject star_obj;
    public GameObject charInfo_btn;
    public GameObject changeChar_btn;
    public GameObject charForging_btn;
    public Party_CharInfo charInfo;
    /// <summary>
    /// Master rows for the shown character's quality and rarity, refreshed by SetMiddleCharInfo.
    /// </summary>
    public APIClass.Master_Data.Char_Quality_Data quality_data;
    public APIClass.Master_Data.Char_Rarity_Data rarity_data;
    public APIClass.Master_Data.Char_Equip_Data char_equip_data;
    public APIClass.Master_Data.Equip_Data equip_data;
    public APIClass.Master_Data.Equip_Level_Data equip_lv_data;
    public APIClass.Master_Data.Equip_Quality_Data equip_Quality_data;
    public APIClass.Master_Data.Equip_Rarity_Data equip_rarity_data;
    /// <summary>
    /// Character currently displayed; every refresh and every button handler reads this id.
    /// </summary>
    public int char_id;
    /// <summary>
    /// Taken from SetInfo's second argument.
    /// </summary>
    public int nowUseParty;
    /// <summary>
    /// Page index received in SetAllInfo and forwarded unchanged to the unit select panel.
    /// </summary>
    public int selectindex;
    //---[SLOT]
    public GameObject equip_Obj;
    /// <summary>
    /// Static, so a single list of spawned star objects is shared by every Party_Main instance;
    /// Reset and OnOut return its contents to the "Star_Grid" pool.
    /// </summary>
    public static List<GameObject> m_slotObjects = new List<GameObject>();
    /// <summary>
    /// Pool name under which the equipment slot objects are spawned and despawned.
    /// </summary>
    private readonly string EQUIP_OBJ_NAME = "Party_Main";
    //---[Fake Unit]
    private Dictionary<string, Vector2> fakeUnitPos = new Dictionary<string, Vector2>();
    private float duration = 3f;
    private float delayTime = 1f;
    private float end_x = 1f;
    private List<GameObject> m_EquipObjList = new List<GameObject>();
    /// <summary>
    /// Local position the character image is put back to on each SetCharInfo.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-27f, -125f);
    //---[Char info]
    public RawImage charName_Texture;
    //---[SD]
    public GameObject changeSD_btn;
    /// <summary>
    /// True while the flat character image is the chosen view; the SD button flips it.
    /// </summary>
    private bool isRawImage = true;
    //---[Fate]
    public Text[] fate_Text = new Text[6];
    
    public Spine.Unity.SkeletonGraphic spine_Skeleton;
    public Text Fate_Title_Text;
    #endregion
    #region MonoBehaviour

   
    private void Start()
    {
        Fate_Title_Text.text = Localization.GetString("036000115");

        Utility.GetComponent<Text>(changeChar_btn, "Btn_Text").text = Localization.GetString("036000117"); 
        Utility.GetComponent<Text>(charForging_btn, "Btn_Text").text = Localization.GetString("036000118"); 

        // All four buttons share one handler, which tells them apart by comparing the clicked
        // object.
        EventListener.Get(charInfo_btn).onClick += OnClickFunction;
        EventListener.Get(changeChar_btn).onClick += OnClickFunction;
        EventListener.Get(charForging_btn).onClick += OnClickFunction;
        EventListener.Get(changeSD_btn).onClick += OnClickFunction;
    }
    #endregion

    #region Panel
    public override void In()
    {
        // The image stays hidden until the SD toggle shows it.
        char_Texture.gameObject.SetActive(false);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background2", background_rawImage);

        // [Load AB] - Party 所有角色
        // 預先讀取角色 "角色圖 / 角色名字 / 角頭小圖" 及裝備圖示 "武器 / 武器突破 / 衣服 / 衣服突破 / 道具 / 道具突破 / 紀念徽章 / 紀念徽章突破 / 印章 / 印章突破"

        // 過濾重複 , 不重複讀取
        List<int> loadedIds = new List<int>();

        // Party entries of 0 are skipped as empty, and loadedIds keeps each unit id once, so a
        // unit placed in two parties has its images queued only once.
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.Keys)
        {
            for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[key].Length; i++)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[key][i] != 0 && loadedIds.Contains(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[key][i]) == false)
                {
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[key][i].ToString());
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[key][i].ToString());
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[key][i].ToString());
                 

                    loadedIds.Add(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[key][i]);
                }
            }
        }

        // Each unit's equipment row names twelve items, a base and an awake form for each of six
        // slots, and the icon resource of every one is queued.
        foreach (int id in loadedIds)
        {

            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).weapon).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).weapon_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).clothes).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).clothes_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).artifact_a).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).artifact_a_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).artifact_b).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).artifact_b_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).medal).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).medal_awake).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).seal).icon_resource);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().equip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_equip_data.GetData(id.ToString()).seal_awake).icon_resource);
        }

        // The callback runs after the queued loads. Because base.In is called inside it, the panel
        // enters only once loading is done.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            spine_Skeleton.gameObject.SetActive(false);

            // Cached unit data lets the panel fill at once; otherwise it is requested, and
            // OnPlayerUnit performs the same three steps.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit() != null)
            {
                PopulateEquipInfo(char_id.ToString());
                SetMiddleCharInfo();
                SetLeftCharInfo();
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(OnPlayerUnit);
            }

            base.In();
        });
    }

    protected override void OnIn()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.AddPastPanel(GamePanelType.GameLobby);
    }

    /// <summary>
    /// Clears references and returns pooled objects, so the next In starts with no stale stars or
    /// equipment slots.
    /// </summary>
    protected override void OnOut()
    {
        rare_Sprite.sprite = null;
        char_Texture.texture = null;
        charName_Texture.texture = null;
        spine_Skeleton.skeletonDataAsset = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EQUIP_OBJ_NAME, m_EquipObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList("Star_Grid", m_slotObjects);
    }

    //  接口
    public override void SetInfo(params object[] _data)
    {
        // Expects _data[0] to be the character id and _data[1] the party in use, each converted
        // with LoadInt.
        char_id = Utility.LoadInt(_data[0]);
        nowUseParty = Utility.LoadInt(_data[1]);
    }

    /// <summary>
    /// Refreshes the panel for another character in place, without the asset preloading done by In.
    /// </summary>
    public void SetAllInfo(string mid , int mindex)
    {
        //change取得id , 和頁面index
        char_id = int.Parse(mid);
        selectindex = mindex;
        PopulateEquipInfo(char_id.ToString());
        SetMiddleCharInfo();
        SetLeftCharInfo();
        spine_Skeleton.gameObject.SetActive(false);
    }

    private void SetMiddleCharInfo()
    {
        // Quality master rows are keyed one above quality_lv, so quality_lv 2 reads row "3";
        // rarity rows are keyed by star_lv directly.
        quality_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_quality_data.GetData(((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).quality_lv + 1).ToString());
        rarity_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_rarity_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).star_lv.ToString());
        SetCharInfo();

        // The fate labels update later, when OnQueryFate receives the result.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Fate(char_id, OnQueryFate);
    }

    /// <summary>
    /// 角色命數資料
    /// </summary>
    private void SetCharFate()
    {
        // A 1 marks a fate whose every requirement count is nonzero. Entries stay 0 otherwise,
        // including for a fate with an empty requirement list.
        int[] isHaveFate = new int[6];
        string[] fate_Keys = new string[6];

        int i = 0;
        // Expects at most six fates; their enumeration order decides which label each one fills.
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate().fate_data.data_Dict.Keys)
        {
            fate_Keys[i] = key;

            foreach (string v in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate().fate_data.GetData(key).fate_list.Keys)
            {
                // The first zero count marks the fate unmet and stops checking it.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Fate().fate_data.GetData(key).fate_list[v] == 0)
                {
                    isHaveFate[i] = 0;
                    break;
                }

                isHaveFate[i] = 1;
            }

            i++;
        }

        //---Text

        for (int j = 0; j < fate_Text.Length; j++)
        {
            // Each label shows the localized master name of the fate with the same index, white
            // when met and gray when not.
            fate_Text[j].text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().fate_data.GetData(fate_Keys[j]).name);
            fate_Text[j].color = isHaveFate[j] == 1 ? Color.white : Color.gray;
        }
    }

    /// <summary>
    /// 司令部人物 (左側大圖)
    /// </summary>
    private void SetLeftCharInfo()
    {
        charInfo.SetChar(char_id.ToString());
    }

    public void SetCharInfo()
    {
        // Returns the previous stars to the pool first, so repeated calls do not stack them.
        Reset();
       
        int qualityIndex = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).quality_lv;
        int star_lv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(char_id.ToString()).star_lv;

        //---顏色
        string strColor = "#" + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(qualityIndex.ToString()).color;
        Color tempColor;
        // The quality display color, prefixed with '#', must parse as an HTML color. On failure
        // the name keeps its previous color and only a log line is written.
        if (ColorUtility.TryParseHtmlString(strColor, out tempColor))
        {
            name_Text.color = tempColor;
        }
        else
        {
            Debug.Log("色碼錯誤");
        }

        //---名字+號
        int showPlus = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(qualityIndex.ToString()).quality_star;
        // A quality_star of 2 appends " + 2" to the name, while 0 or less appends nothing.
        string plus = showPlus > 0 ? " + " + showPlus : string.Empty;

        //---文字
        name_Text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(char_id.ToString()).name.ToString()) + plus;
        rare_Sprite.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(char_id.ToString());
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(char_id.ToString(), char_Texture);
        // The name texture is sized to its native size only after it finishes loading.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(char_id.ToString(), charName_Texture, false,() =>
        {
            charName_Texture.SetNativeSize();
        });

        //---重製位置
        char_Texture.transform.localPosition = defaultPosi;
        // Position reset and hidden before the image is handed to SetCharTexture with the wide
        // display type.
        char_Texture.gameObject.SetActive(false);

        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.wide, char_id.ToString(), char_Texture);
        // One star is spawned per star level.
        CreateStar(star_lv);
    }

    public void SetButtonEffect(Image effect, float end_pos)
    {
        //---tween
        RectTransform circle_img_trans = effect.rectTransform;
        Vector3 circle_defalt_pos = effect.GetComponent<RectTransform>().anchoredPosition3D;
        // Starts an endless DOTween move along world X, from the current position to end_pos
        // further, over duration seconds; SetLoops(-1) repeats it forever.
        Tweener rotateTween = effect.rectTransform.DOMoveX(circle_img_trans.position.x + end_pos, duration).SetLoops(-1);
    }

    /// <summary>
    /// 裝備
    /// </summary>
    /// <param name="charID"></param>
    private void PopulateEquipInfo(string charID)
    {
        APIClass.Player_Unit.Unit_Data info = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charID);
        // Clears the previous character's slots before spawning new ones.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EQUIP_OBJ_NAME, m_EquipObjList);

        // One slot per equip_info entry. The index is cast to EquipType, so the entries must
        // follow that enum's order.
        for (int i = 0; i < info.equip_info.Length; i++)
        {
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EQUIP_OBJ_NAME, equip_Obj, m_EquipObjList);
            // The name holds the slot index, which OnClickEquip parses back instead of storing it
            // per slot.
            go.name = i.ToString();
            EquipControl equip = go.GetComponent<EquipControl>();
            EquipInfo equipInfo = new EquipInfo(charID, (EquipType)i);
            equip.SetEquip(equipInfo);

            // Assigned with = rather than +=, so a reused pooled object keeps a single click
            // handler.
            EventListener.Get(go).onClick = OnClickEquip;

            go.SetActive(true);
        }
    }

    //---------事件
    public void OnClickEquip(GameObject go)
    {
        EquipInfo equipInfo = new EquipInfo(char_id.ToString(), (EquipType)Utility.LoadInt(go.name));

        // Locked slots ignore clicks; otherwise the equipment panel is focused on this slot and
        // character before it is shown.
        if (!equipInfo.isLock)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).SetFocusEquipIndex(Utility.LoadInt(go.name), char_id.ToString());
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(GamePanelType.Equip, PanelType.Bottom).SetCharacteID(char_id.ToString());
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Equip, PanelType.Bottom, char_id);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Equip, 0f);
        }
    }

    private void CreateStar(int star_lv)
    {
        // A negative level spawns nothing, and so does zero, through the empty loop.
        if (star_lv < 0)
        {
            return;
        }

        for (int i = 0; i < star_lv; i++)
        {
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList("Star_Grid", star_obj, m_slotObjects);
            go.SetActive(true);
        }
    }

    private void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList("Star_Grid", m_slotObjects);
    }

    #endregion

    #region Events
    public void OnClickFunction(GameObject btn)
    {
        if (btn == charInfo_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, char_id.ToString());
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.PartyUnitInfo, 0f);
        }
        else if (btn == changeChar_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.PartyUnitSelect, PanelType.Main, selectindex);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.PartyUnitSelect, 0f);
        }
        else if (btn == charForging_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Forging, PanelType.Main, char_id, GamePanelType.Party);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Forging, PanelType.Bottom, char_id);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(GamePanelType.Forging, PanelType.Bottom).SetCharacteID(char_id.ToString());
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Forging, 0f);
        }else if (btn == changeSD_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // isRawImage starts true, so the first press after loading switches to the Spine view.
            isRawImage = !isRawImage;

            if (isRawImage)
            {
                char_Texture.gameObject.SetActive(true);
                spine_Skeleton.gameObject.SetActive(false);

            }
            else
            {
                char_Texture.gameObject.SetActive(false);
                // The skeleton loads asynchronously. Once loaded, it is initialized, set to loop
                // "idle" on track 0 and shown.
                MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(char_id.ToString(), spine_Skeleton, false, () =>
                {
                    char_Texture.gameObject.SetActive(false);

                    spine_Skeleton.Initialize(true);
                    spine_Skeleton.AnimationState.SetAnimation(0, "idle", true);

                    spine_Skeleton.gameObject.SetActive(true);
                });
            }
        }
    }

    private void OnPlayerUnit(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            PopulateEquipInfo(char_id.ToString());
            SetMiddleCharInfo();
            SetLeftCharInfo();
        }
        else
        {
            // On failure the localized error code appears as a toast and the panel stays unfilled.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()));
        }
    }

    void OnQueryFate(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            SetCharFate();
        }
        else
        {
            // On failure the fate labels keep their previous text and the error appears as a
            // toast.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()));
        }
    }
    #endregion
}
