/*
 * Runs a popup where the player raises one unit's affection level by giving gifts and replays that
 * unit's voice lines. In() loads master and unit data into fields, builds pooled gift, voice and
 * stat rows, and shows one of two tabs; later methods read and overwrite the shared level, exp and
 * grade fields. A short tap on a gift sends one gift through GiveGift. Holding a gift for over a
 * second runs coroutines that simulate growing batches locally, animate exp and level-ups, and on
 * release send the total in one batch request. Speech bubbles are pooled objects animated by
 * DOTween sequences: a touch bubble, and a one-off bubble for gifts and voice buttons that hides
 * the touch bubble until it is gone.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;
using APIClass;
public class Popup_Relationship : GamePanel
{
    /// <summary>
    /// Selects which of the two panels is visible; the tab buttons set it and SetPageType reads it.
    /// </summary>
    private enum TabType
    {
        Relationship,
        Sound
    }

    public GameObject relationship_Btn;
    public GameObject sound_Btn;
    public GameObject close_Btn;
    public GameObject relationship_Panel;
    public GameObject sound_Panel;
    public GameObject talk_Obj;
    public GameObject relationship_Icon_Obj;
    public GameObject level_Obj;
    public GameObject stat_Obj;
    public GameObject sound_Obj;
    public GameObject item_Obj;
    public ParticleSystem levelUp_Particle;
    public ParticleSystem gradeUp_ParticleSystem;
    public List<ParticleSystem> give_Gift_Particle = new List<ParticleSystem>();
    public Text attributes_Title_Text;
    public Text title_Text;
    public RawImage character_Image;

    /// <summary>
    /// Working copy of the affection level. During a long press the coroutines raise it locally
    /// before the server has answered, and server results overwrite it.
    /// </summary>
    private int favorite_Lv;
    private int favorite_Exp;
    /// <summary>
    /// Exp needed to reach the next level: the next level's master exp times exp_Magnification,
    /// rounded up, and 0 once the level is at max_Lv.
    /// </summary>
    private int favorite_Next_Exp;
    private int favorite_Grade;
    /// <summary>
    /// Highest affection level, taken from DataManager in GetMasterData; every gift path is blocked
    /// once favorite_Lv reaches it.
    /// </summary>
    private int max_Lv;

    /// <summary>
    /// Batch size for a long press grows by 2 per batch from 10 and stops at 50: the batches are
    /// 10, 12, 14 … and from the 21st batch on they stay at 50.
    /// </summary>
    private int continued_GiveGift_Add_Quantity = 2;
    private int initial_Continued_GiveGift_Quantity = 10;
    private int continued_GiveGift_Max_Quantity = 50;

    /// <summary>
    /// Number of gifts counted during one long press; it is sent in a single batch request when the
    /// press ends.
    /// </summary>
    private int all_GiveGift_Quantity;
    /// <summary>
    /// Running exp pool during a long press. It starts with the current exp, and levels are paid
    /// out of it as the pool crosses each threshold.
    /// </summary>
    private int all_Get_Exp;
    private int batch_Continued_GiveGift_Quantity;

    private string unit_Id;

    /// <summary>
    /// Talent multiplier on every level's exp cost, looked up in TALENTOFMAGNIFICATION when the
    /// panel opens.
    /// </summary>
    private float exp_Magnification;
    private float press_Time = 1f;
    /// <summary>
    /// Seconds between two batches while a gift button is held.
    /// </summary>
    private float press_Gap_Time = 1f;
    private bool is_Press;
    /// <summary>
    /// False while a batch request is pending. Results of single-gift requests are only applied
    /// while it is true.
    /// </summary>
    private bool is_Press_Event_End;

    /// <summary>
    /// Optional callback from SetInfo, invoked after the popup closes.
    /// </summary>
    private UnityAction updateUnitData;

    /// <summary>
    /// Anchored position of the character image before In() offsets it, so that closing can put it
    /// back.
    /// </summary>
    private Vector2 character_Position;

    /// <summary>
    /// Current pooled bubbles: the loop one belongs to the touch line, the temp one to gift and
    /// voice-button lines. DespawnTalkObj recognises objects only by comparing them with these two
    /// fields.
    /// </summary>
    private GameObject loop_Talk_Obj;
    private GameObject temp_Talk_Obj;

    private Sequence loop_Talk_Sequence;
    private Sequence temp_Talk_Sequence;

    private TabType now_Panel_Type;

    private Player_Unit.Unit_Data unit_Data;
    private Player_Unit_Intimacy_Up player_Unit_Intimacy_Up_Data;
    private Player_Unit_Intimacy_Batch_Up player_Unit_Intimacy_Batch_Up_Data;
    private Master_Data master_Data;
    private Master_Data.Character_Data character_Data;
    private Master_Data.Intimacy_Lv_Data intimacy_Lv_Data;
    private Master_Data.Char_Intimacy_Data char_Intimacy_Data;
    private Master_Data.Role_Ambiguous_Value_Data role_Ambiguous_Value_Data;
    private List<GameObject> m_Stat_Obj_List = new List<GameObject>();
    private List<GameObject> m_Item_Obj_List = new List<GameObject>();
    private List<GameObject> m_Sound_Obj_List = new List<GameObject>();

    private readonly string TAB_BACKGROUND01 = "common_tab_horizontal01";
    private readonly string TAB_BACKGROUND02 = "common_tab_horizontal02";
    /// <summary>
    /// Pool keys: each list must be despawned under the same key it was spawned with.
    /// </summary>
    private readonly string STAT_OBJ = "STAT_OBJ";
    private readonly string ITEM_OBJ = "ITEN_OBJ";
    private readonly string SOUND_OBJ = "SOUND_OBJ";
    private readonly string LOOP_TALK = "loop_Talk_Obj";
    private readonly string TEMP_TALK = "temp_Talk_Obj";
    /// <summary>
    /// Exp per single gift by material index. The batch request array also has three slots, so the
    /// character's material list is expected to hold at most three gifts.
    /// </summary>
    private readonly List<int> GIVEGIFT_EXP = new List<int>() { 5, 10, 20 };
    /// <summary>
    /// Affection icons indexed by grade minus one, so grades 1 to 5 are expected.
    /// </summary>
    private readonly List<string> ICOM_IMAGE = new List<string>() { "member_button_feeling1", "member_button_feeling2", "member_button_feeling3", "member_button_feeling4", "member_button_feeling5" };
    /// <summary>
    /// Index 0 colours the inactive tab label, 1 the active tab label, 2 the bubble text.
    /// </summary>
    private readonly List<Color> OBJ_COLOR = new List<Color> { Utility.HexToColor("D8AB94"), Utility.HexToColor("FAF8D9"), Utility.HexToColor("3E220C") };
    /// <summary>
    /// Talent value to exp multiplier; a talent outside 11–14 makes the dictionary lookup in In()
    /// throw KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<int, float> TALENTOFMAGNIFICATION = new Dictionary<int, float> { { 11, 1f }, { 12, 2f }, { 13, 3f }, { 14, 4f } };

    private bool NowPanelTypeIsType(TabType type)
    {
        return now_Panel_Type == type;
    }

    /// <summary>
    /// Returns the localized grade name of the first level (counting from 1) whose grade equals the
    /// given key and is above the current grade, and null otherwise. Voice slots show this as the
    /// requirement of a locked line.
    /// </summary>
    private string SearchGradeName(string grade)
    {
        for (int i = 1; i <= master_Data.intimacy_lv_data.Count; i++)
        {
            Master_Data.Intimacy_Lv_Data data = master_Data.intimacy_lv_data.GetData(i.ToString());
            if (data.grade > intimacy_Lv_Data.grade && data.grade.ToString() == grade) { return Localization.GetString(data.grade_name); }
        }
        return null;
    }

    private void Start()
    {
        RegisterBtnEvent();
    }

    /// <summary>
    /// Expects the unit id at index 0 and, optionally, a UnityAction at index 1 to run on close.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        unit_Id = Utility.LoadString(_data[0], string.Empty);
        if (_data.Length > 1) { updateUnitData = (UnityAction)_data[1]; }
    }

    /// <summary>
    /// Order matters: GetMasterData fills the fields that the talent lookup and every later step
    /// read, and SetCharInfo sets favorite_Grade and favorite_Lv before the stat rows and the level
    /// label use them.
    /// </summary>
    public override void In()
    {
        now_Panel_Type = TabType.Relationship;
        AssetBundleManager.Instance.LoadCharacter(unit_Id, null, false, null);
        gradeUp_ParticleSystem.gameObject.SetActive(false);
        GetMasterData();
        exp_Magnification = TALENTOFMAGNIFICATION[(int)character_Data.talent];
        is_Press_Event_End = true;
        CreateItemBtnsAndSetInfo();
        SetCharacterPositionAndScale(true);
        SetCharInfo();
        SetPageType();
        CreateSoundbtns();
        CreateStatText();
        LocalizationGetString();
        // The base panel only opens after the asset bundle preload completes.
        AssetBundleManager.Instance.Preload(() => { base.In(); }, true);
    }

    /// <summary>
    /// Releases sprite and texture references and returns all three pooled lists, the stat rows
    /// included, which the close button leaves in place.
    /// </summary>
    protected override void OnOut()
    {
        character_Image.texture = null;
        Utility.GetComponent<Image>(relationship_Btn, "Bg_Image").sprite = null;
        Utility.GetComponent<Image>(sound_Btn, "Bg_Image").sprite = null;
        Utility.GetComponent<Image>(relationship_Icon_Obj, "Icon_Image").sprite = null;
        PoolManager.Instance.DespawnList(ITEM_OBJ, m_Item_Obj_List);
        PoolManager.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
        PoolManager.Instance.DespawnList(STAT_OBJ, m_Stat_Obj_List);
    }

    /// <summary>
    /// Loads the saved level and exp and derives the grade and next-level cost. Example: next level
    /// exp 30 with magnification 2 gives favorite_Next_Exp 60.
    /// </summary>
    private void SetCharInfo()
    {
        favorite_Lv = (int)unit_Data.favorite_lv;
        favorite_Exp = (int)unit_Data.favorite_exp;
        intimacy_Lv_Data = master_Data.intimacy_lv_data.GetData(favorite_Lv.ToString());
        favorite_Grade = master_Data.intimacy_lv_data.GetData(favorite_Lv.ToString()).grade;
        if (favorite_Lv >= max_Lv)
        {
            favorite_Exp = 0;
            favorite_Next_Exp = 0;
        }
        else
        {
            // Mathf.Ceil rounds fractional costs up, so a cost of 25 with magnification 1.5 (37.5)
            // needs 38 exp.
            favorite_Next_Exp = Utility.LoadInt(Mathf.Ceil(master_Data.intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * exp_Magnification));
        }
        ResetLevelUI(true);
        AssetBundleManager.Instance.LoadCharacter(unit_Id, character_Image, true, null);
    }

    /// <summary>
    /// 註冊按鈕事件
    /// </summary>
    private void RegisterBtnEvent()
    {
        // All four targets share one handler, which tells them apart by the sender object.
        EventListener.Get(relationship_Btn).onClick = OnClickFunction;
        EventListener.Get(sound_Btn).onClick = OnClickFunction;
        EventListener.Get(close_Btn).onClick = OnClickFunction;
        EventListener.Get(character_Image.gameObject).onClick = OnClickFunction;
    }

    /// <summary>
    /// Close tears down bubbles, particles and pooled rows before closing, then calls the optional
    /// callback. Tabs switch panels; touching the character starts a touch line.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");//關閉界面
            PoolManager.Instance.DespawnList(ITEM_OBJ, m_Item_Obj_List);
            PoolManager.Instance.DespawnList(SOUND_OBJ, m_Sound_Obj_List);
            StopAllGiveGiftParticle();
            SetCharacterPositionAndScale(false);
            DespawnTalkObj(loop_Talk_Obj, true);
            DespawnTalkObj(temp_Talk_Obj, true);
            // The unit info panel's own talk is resumed only when its object is found in the
            // scene.
            if (GameObject.Find("PartyUnitInfo_Main")) { PanelManager.Instance.GetPanelScript<PartyUnitInfo_Main>(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main).SetTalk(true); }
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.Relationship);
            if (updateUnitData != null) { updateUnitData(); }
        }
        else if (btn == relationship_Btn || btn == sound_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");//點擊界面新的Tab
            StopAllGiveGiftParticle();
            // Any sender other than the relationship tab counts as the sound tab here.
            now_Panel_Type = btn == relationship_Btn ? TabType.Relationship : TabType.Sound;
            SetPageType();
            // Re-checks locks on every switch to the sound tab, because gifts may have raised the
            // grade since the slots were built.
            if (btn == sound_Btn) { UpdateSoundBtns(); }
        }
        else if (btn == character_Image.gameObject) { CreateTalkObj("Touch"); }
    }

    /// <summary>
    /// Fills the bubble text, shows the bubble and builds its DOTween sequence. The sequence pops
    /// in and fades to opaque, plays voiceName as it is at that moment, holds for showTalkTime,
    /// then shrinks and fades out and refills the text for its next showing.
    /// </summary>
    private void UnitTalk(GameObject talk_Obj, int time = -1, float showTalkTime = 5f, float coolTime = 5f, int no_Voice = -1, string voice_Name = "Touch")
    {
        SetTalk(talk_Obj, voice_Name, no_Voice);
        talk_Obj.SetActive(true);
        if (voice_Name == "Touch")
        {
            // Stops the previous touch sequence, without despawning its object, before the new one
            // is stored.
            DespawnTalkObj(loop_Talk_Obj, false);
            // Touch variant: 0.25 s pop and fade steps, no SetLoops call, ends with a coolTime
            // interval.
            loop_Talk_Sequence = DOTween.Sequence().Append(talk_Obj.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBack))
            .Join(talk_Obj.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 0.25f))
            .Join(Utility.GetComponent<Image>(talk_Obj, "Image").DOColor(new Color(1f, 1f, 1f, 1f), 0.25f))
            .Join(Utility.GetComponent<Text>(talk_Obj, "Text").DOColor(new Color(0.16f, 0.16f, 0.16f, 1f), 0.25f))
            .AppendCallback(() => AudioManager.Instance.PlayVoice(voiceName)).AppendInterval(showTalkTime)
            .Append(talk_Obj.GetComponent<RectTransform>().DOScale(new Vector3(0.1f, 0.1f, 1f), 0.25f).SetEase(Ease.InBack))
            .Join(talk_Obj.transform.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 0.25f))
            .Join(Utility.GetComponent<Image>(talk_Obj, "Image").DOColor(new Color(1f, 1f, 1f, 0f), 0.25f))
            .Join(Utility.GetComponent<Text>(talk_Obj, "Text").DOColor(new Color(0.16f, 0.16f, 0.16f, 0f), 0.25f))
            .AppendCallback(() => SetTalk(talk_Obj, voice_Name, no_Voice)).AppendInterval(coolTime);
        } else
        {
            // Stops the previous one-off sequence without despawning it.
            DespawnTalkObj(temp_Talk_Obj, false);
            // One-off variant: 0.5 s steps, SetLoops(time), and after fading out it despawns its
            // own bubble, which also kills this sequence.
            temp_Talk_Sequence = DOTween.Sequence().Append(talk_Obj.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBack))
            .Join(talk_Obj.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 1f), 0.5f))
            .Join(Utility.GetComponent<Image>(talk_Obj, "Image").DOColor(new Color(1f, 1f, 1f, 1f), 0.5f))
            .Join(Utility.GetComponent<Text>(talk_Obj, "Text").DOColor(new Color(0.16f, 0.16f, 0.16f, 1f), 0.5f))
            .AppendCallback(() => AudioManager.Instance.PlayVoice(voiceName)).AppendInterval(showTalkTime)
            .Append(talk_Obj.GetComponent<RectTransform>().DOScale(new Vector3(0.1f, 0.1f, 1f), 0.5f).SetEase(Ease.InBack))
            .Join(talk_Obj.transform.GetComponent<Image>().DOColor(new Color(1f, 1f, 1f, 0f), 0.5f))
            .Join(Utility.GetComponent<Image>(talk_Obj, "Image").DOColor(new Color(1f, 1f, 1f, 0f), 0.5f))
            .Join(Utility.GetComponent<Text>(talk_Obj, "Text").DOColor(new Color(0.16f, 0.16f, 0.16f, 0f), 0.5f))
            .AppendCallback(() => SetTalk(talk_Obj, voice_Name, no_Voice)).AppendCallback(() => DespawnTalkObj(talk_Obj, true)).AppendInterval(coolTime)
            .SetLoops(time);
        }
    }
    /// <summary>
    /// Clip name the sequence callback plays. It must be set before that callback runs; SetTalk and
    /// the voice and gift handlers all write it.
    /// </summary>
    private string voiceName;

    /// <summary>
    /// Random pick from the last touch line, shared by the entry choice and the array index.
    /// </summary>
    private int talkID;
    /// <summary>
    /// Touch: collects the current grade's voice entries whose word field starts with "quality" and
    /// picks one at random. Other names: a "quality_" field yields an array element at no_Voice;
    /// any other field yields a single string.
    /// </summary>
    private void SetTalk(GameObject talk_Obj, string voice_Name, int no_Voice = 0)
    {
        talkID = 0;
        if (voice_Name == "Touch")
        {
            List<string> l_QualityIds = new List<string>();
            Master_Data.Char_Voice_Info_Data char_Voice_Info_Data = master_Data.char_voice_info_data.GetData(intimacy_Lv_Data.grade.ToString());
            foreach (string id in char_Voice_Info_Data.voice_data.data_Dict.Keys)
            {
                string[] words = char_Voice_Info_Data.voice_data.GetData(id).target_word_field.Split('_');
                if (words[0] == "quality") { l_QualityIds.Add(id); }
            }
            // Random.Range with int bounds excludes the upper bound, so talkID lies in [0, count).
            talkID = UnityEngine.Random.Range(0, l_QualityIds.Count);
            var quality = Utility.GetValue<string[]>(char_Intimacy_Data, char_Voice_Info_Data.voice_data.GetData(l_QualityIds[talkID]).target_word_field);
            // The same talkID both chooses the voice entry and indexes the word and voice arrays
            // of the unit's intimacy data.
            voiceName = Utility.GetValue<string[]>(master_Data.char_intimacy_data.GetData(this.unit_Id), char_Voice_Info_Data.voice_data.GetData(l_QualityIds[talkID]).target_voice_field).GetValue(talkID).ToString();
            Utility.GetComponent<Text>(talk_Obj, "Text").text = Localization.GetString(quality.GetValue(talkID).ToString());
        }
        else
        {
            // The prefix before the first underscore decides whether the field holds an array or a
            // single string.
            string[] word_s = voice_Name.Split('_');
            if (word_s[0] == "quality")
            {
                Utility.GetComponent<Text>(talk_Obj, "Text").text = Localization.GetString(Utility.GetValue<string[]>(char_Intimacy_Data, voice_Name).GetValue(no_Voice).ToString());
            }
            else { Utility.GetComponent<Text>(talk_Obj, "Text").text = Localization.GetString(Utility.GetValue<string>(char_Intimacy_Data, voice_Name)); }
        }
        // The text starts fully transparent so the sequence can fade it in.
        Utility.GetComponent<Text>(talk_Obj, "Text").color = new Color(0.16f, 0.16f, 0.16f, 0f);
    }

    /// <summary>
    /// Kills the matching sequence with completion, leaving it in its final shrunken, transparent
    /// state, and returns the object to its pool only when isDespawn is true. Objects that are
    /// neither current bubble are ignored.
    /// </summary>
    private void DespawnTalkObj(GameObject obj, bool isDespawn)
    {
        if (obj == temp_Talk_Obj)
        {
            temp_Talk_Sequence.Kill(true);
            if (isDespawn)
            {
                PoolManager.Instance.Despawn(TEMP_TALK, obj, true);
            }
        }
        else if (obj == loop_Talk_Obj)
        {
            loop_Talk_Sequence.Kill(true);
            if (isDespawn)
            {
                PoolManager.Instance.Despawn(LOOP_TALK, obj, true);
            }
        }
    }

    /// <summary>
    /// Builds one slot for every voice entry of every grade, in dictionary order. A slot is
    /// unlocked when its grade is at or below the current grade, otherwise it shows the required
    /// grade name.
    /// </summary>
    private void CreateSoundbtns()
    {
        foreach (string grade in master_Data.char_voice_info_data.data_Dict.Keys)
        {
            foreach (string soundbtn_Id in master_Data.char_voice_info_data.GetData(grade).voice_data.data_Dict.Keys)
            {
                Master_Data.Char_Voice_Info_Data.Voice_Data data = master_Data.char_voice_info_data.GetData(grade).voice_data.GetData(soundbtn_Id);
                GameObject newObj = PoolManager.Instance.SpawnInList(SOUND_OBJ, sound_Obj, m_Sound_Obj_List);
                string no_Sound = null;
                // Ids below 10 get a leading zero for display: "7" becomes "07", while "12" stays
                // "12".
                no_Sound = Utility.LoadInt(soundbtn_Id) < 10 ? '0' + soundbtn_Id : soundbtn_Id;
                // The click handler runs later, so it reads the master data again when the slot is
                // pressed.
                UnityAction clickEvent = () =>
                {
                    // The button number is the slot's list position plus one. This relies on voice
                    // ids running 1, 2, 3… across all grades in the order the slots were spawned.
                    int iddd = m_Sound_Obj_List.IndexOf(newObj) + 1;
                    foreach (string gradeKey in master_Data.char_voice_info_data.data_Dict.Keys)
                    {
                        // no counts the "quality" entries before the match within the same grade,
                        // which gives the index into the quality arrays. Example: if ids 1 and 3
                        // are quality and 2 is not, clicking slot 3 gives no = 1.
                        int no = 0;
                        foreach (string idId in master_Data.char_voice_info_data.GetData(gradeKey).voice_data.data_Dict.Keys)
                        {
                            string[] words = master_Data.char_voice_info_data.GetData(gradeKey).voice_data.GetData(idId).target_word_field.Split('_');
                            if (iddd.ToString() == idId)
                            {
                                string text_Id = master_Data.char_voice_info_data.GetData(gradeKey).voice_data.GetData(idId).target_word_field;
                                if (words[0] == "quality")
                                {
                                    voiceName = Utility.GetValue<string[]>(master_Data.char_intimacy_data.GetData(this.unit_Id), master_Data.char_voice_info_data.GetData(gradeKey).voice_data.GetData(idId).target_voice_field).GetValue(no).ToString();
                                    CreateTalkObj(text_Id, no);
                                }
                                else
                                {
                                    voiceName = Utility.GetValue<string>(master_Data.char_intimacy_data.GetData(this.unit_Id), master_Data.char_voice_info_data.GetData(gradeKey).voice_data.GetData(idId).target_voice_field);
                                    CreateTalkObj(text_Id);
                                }
                            }
                            else if (words[0] == "quality") { no++; }
                        }
                    }
                };
                int gradeInt = Utility.LoadInt(grade);
                // The slot is unlocked when its grade is at or below the grade read from
                // intimacy_Lv_Data when the slots were built.
                newObj.GetComponent<Sound_OneSlot>().SetInfo(Localization.GetString(data.text_id), no_Sound, gradeInt <= this.intimacy_Lv_Data.grade, SearchGradeName(grade), clickEvent);
                newObj.GetComponent<Sound_OneSlot>().grade = gradeInt;
                newObj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 送禮物方法
    /// </summary>
    private void GiveGift(int no_Gift, int past_Level, int past_Grade)
    {
        // Sends one gift of material index no_Gift. On success it takes the server's level and
        // exp, refreshes the UI, lowers the slot count by one and plays effects; on failure it
        // shows the error toast.
        GameAPI.Instance.Player_Unit_Intimacy_Up(Utility.LoadInt(unit_Id), no_Gift, ((isSuccess, errorCode, userData) =>
        {
            // A result that arrives while a batch is pending changes nothing and shows no toast.
            if (isSuccess && is_Press_Event_End)
            {
                string gift_Id = char_Intimacy_Data.material_list[no_Gift];
                player_Unit_Intimacy_Up_Data = GameAPI.Instance.GetPlayer_Unit_Intimacy_Up();
                favorite_Lv = player_Unit_Intimacy_Up_Data.favorite_lv;
                favorite_Exp = player_Unit_Intimacy_Up_Data.favorite_exp;
                UpdateLevelInfo(past_Level, past_Grade, true);
                m_Item_Obj_List[Utility.LoadInt(no_Gift)].GetComponent<Item_OneSlot2>().UpdateCountText(-1, false);
                // UpdateLevelInfo has already refreshed intimacy_Lv_Data, so comparing it with
                // past_Grade detects a grade change caused by this gift.
                GiveGiftAnim(no_Gift, true, past_Level != player_Unit_Intimacy_Up_Data.favorite_lv, past_Grade != intimacy_Lv_Data.grade);
                // The local inventory is reduced only while it is still positive.
                if (DataManager.Instance.GetPlayerItem(gift_Id) > 0) { DataManager.Instance.DeductPlayerItem(gift_Id, 1); }
            }
            else if (!isSuccess)
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
            }
        }), true, null);
    }

    /// <summary>
    /// 送禮物與升等特效/ChangeRelationGrade
    /// </summary>
    private void GiveGiftAnim(int no_Gift, bool isGiveGift, bool isChangeLevel, bool isChangeGrade = false, int giveGift_Quantity = 1)
    {
        // The gift effect limits maxParticles to the number of gifts, so a batch of 14 shows at
        // most 14 particles. The particle at index 1 is set through its children, the others on
        // the root.
        if (isGiveGift)
        {
            if (no_Gift == 1)
            {
                for (int j = 0; j < give_Gift_Particle[no_Gift].transform.childCount; j++)
                {
                    var main = give_Gift_Particle[no_Gift].transform.GetChild(j).GetComponent<ParticleSystem>().main;
                    main.maxParticles = giveGift_Quantity;
                }
            }
            else
            {
                var main = give_Gift_Particle[no_Gift].main;
                main.maxParticles = giveGift_Quantity;
            }
            // A coroutine stops the effect once its particles have died out.
            give_Gift_Particle[no_Gift].Play();
            AudioManager.Instance.PlayEffect("sys_sh_bb01");
            StartCoroutine(StopGiveGiftParticle(give_Gift_Particle[no_Gift]));
        }
        if (isChangeLevel) { LevelUpTextAnim(); levelUp_Particle.Play(); AudioManager.Instance.PlayEffect("bat_ma_he03"); StartCoroutine(StopGiveGiftParticle(levelUp_Particle)); }
        // Shows the grade-up particle object, and the grade-up popup after a short delay.
        if (isChangeGrade) { gradeUp_ParticleSystem.gameObject.SetActive(true); StartCoroutine(ShowRelationshipGradeUpPanel()); }
    }

    /// <summary>
    /// 建立Stat Text
    /// </summary>
    private void CreateStatText()
    {
        // Lists each stat granted by grades 1 through favorite_Grade once, in first-seen order,
        // and shows its bonus at the current level.
        PoolManager.Instance.DespawnList(STAT_OBJ, m_Stat_Obj_List);
        List<ENUM.StatType> l_Degree = new List<ENUM.StatType>();
        for (int i = 1; i <= favorite_Grade; i++)
        {
            for (int j = 0; j < role_Ambiguous_Value_Data.degree[i.ToString()].Length; j++)
            {
                // Each degree entry is an array whose element 0 holds the stat type id.
                ENUM.StatType degreeType = (ENUM.StatType)Utility.LoadInt(role_Ambiguous_Value_Data.degree[i.ToString()][j][0]);
                if (!l_Degree.Contains(degreeType)) { l_Degree.Add(degreeType); }
            }
        }
        for (int i = 0; i < l_Degree.Count; i++)
        {
            GameObject go = PoolManager.Instance.SpawnInList(STAT_OBJ, stat_Obj, m_Stat_Obj_List);
            go.SetActive(true);
            Utility.GetComponent<Text>(go, "Name_Text").text = DataManager.Instance.GetValueTypeString(Utility.LoadInt(l_Degree[i]));
            // Flat stats are rounded to whole numbers; all others are shown as percentages with
            // two decimals, so 1.5 becomes "+1.50%".
            switch (l_Degree[i])
            {
                case ENUM.StatType.p_atk:
                case ENUM.StatType.m_atk:
                case ENUM.StatType.hp:
                case ENUM.StatType.p_def:
                case ENUM.StatType.m_def:
				case ENUM.StatType.pm_atk:
				case ENUM.StatType.pm_def:
				case ENUM.StatType.penetration:
                    Utility.GetComponent<Text>(go, "Number_Text").text = "+" + Mathf.Round(DataManager.Instance.GetCharRelationshipStat(unit_Id, l_Degree[i], favorite_Lv)).ToString();
                    break;
                default:
                    Utility.GetComponent<Text>(go, "Number_Text").text = "+" + DataManager.Instance.GetCharRelationshipStat(unit_Id, l_Degree[i], favorite_Lv).ToString("0.00") + "%";
                    break;
            }
            // The bottom line image is shown only under the first two rows.
            if (i > 1) { Utility.GetComponent<Image>(go, "Text_Bottom_Image").gameObject.SetActive(false); } else { Utility.GetComponent<Image>(go, "Text_Bottom_Image").gameObject.SetActive(true); }
        }
    }

    /// <summary>
    /// "Touch" replaces the touch bubble. Any other key shows a one-off bubble and hides the touch
    /// bubble until the one-off is gone.
    /// </summary>
    private void CreateTalkObj(string voice_Name, int no_Voice = 0)
    {
        if (voice_Name == "Touch")
        {
            DespawnTalkObj(loop_Talk_Obj, true);
            var obj = PoolManager.Instance.Spawn(LOOP_TALK, talk_Obj);
            Utility.GetComponent<Text>(obj, "Text").color = OBJ_COLOR[2];
            loop_Talk_Obj = obj;
            // Touch bubble: shown for 3 s, followed by a 5 s cooldown interval.
            UnitTalk(loop_Talk_Obj, -1, 3f, 5f, -1, voice_Name);
        }
        else
        {
            DespawnTalkObj(temp_Talk_Obj, true);

            var obj = PoolManager.Instance.Spawn(TEMP_TALK, talk_Obj);
            Utility.GetComponent<Text>(obj, "Text").color = OBJ_COLOR[2];
            temp_Talk_Obj = obj;
            // One-off bubble: plays once, shown 4 s, no cooldown.
            UnitTalk(obj, 1, 4f, 0f, no_Voice, voice_Name);
            // Hides the touch bubble and brings it back once the one-off bubble is inactive.
            StartCoroutine(CloseLoopTalk());
        }
    }

    /// <summary>
    /// 送禮升等之等級字眼動畫
    /// </summary>
    private void LevelUpTextAnim()
    {
        // Grows the level label to 1.5× in 0.5 s, swaps its text at the peak (the localized max
        // label when at max_Lv), then shrinks it back in 0.5 s.
        Sequence seq = DOTween.Sequence();
        GameObject go = Utility.GetComponent<Text>(level_Obj, "Icon/Level_Text").gameObject;
        seq.SetLoops(1);
        seq.Append(go.GetComponent<RectTransform>().DOScale(new Vector3(1.5f, 1.5f, 1f), 0.5f).SetEase(Ease.OutBack));
        seq.AppendCallback(() =>
        {
            if (favorite_Lv >= max_Lv) { go.GetComponent<Text>().text = Localization.GetString("020000024"); } else { go.GetComponent<Text>().text = favorite_Lv.ToString(); }
        });
        seq.Append(go.GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.InBack));
    }

    /// <summary>
    /// 只創建一次
    /// </summary>
    private void CreateItemBtnsAndSetInfo()
    {
        // Slots are built only when their number differs from the material count; otherwise the
        // existing slots and their counts are kept as they are.
        if (m_Item_Obj_List.Count != char_Intimacy_Data.material_list.Length)
        {
            for (int i = 0; i < char_Intimacy_Data.material_list.Length; i++)
            {
                var giftId = char_Intimacy_Data.material_list[i];
                GameObject go = PoolManager.Instance.SpawnInList(ITEM_OBJ, item_Obj, m_Item_Obj_List);
                // The label shows the exp of one gift of this index, for example "+ 10" for index
                // 1.
                Utility.GetComponent<Text>(go, "Love_Icon/Text").text = "+ " + GIVEGIFT_EXP[i].ToString();
                go.SetActive(true);
                // The press listener sits on the "Icon" child, so OnPressFunction matches the slot
                // through the pressed object's parent.
                go.GetComponent<Item_OneSlot2>().SetInfo(giftId, DataManager.Instance.GetPlayerItem(giftId), ENUM.ItemOneSlotType.Item, null);
                //禮物點擊事件
                EventListener.Get(Utility.GetGameObject(go, "Icon")).onPress = OnPressFunction;
            }
        }
    }

    /// <summary>
    /// 停止禮物粒子特效
    /// </summary>
    private void StopAllGiveGiftParticle()
    {
        // Stops every gift particle and the level-up particle, without touching the grade-up
        // particle.
        foreach (ParticleSystem particle in give_Gift_Particle)
        {
            particle.Stop();
        }
        levelUp_Particle.Stop();
    }

    /// <summary>
    /// Re-derives grade and next cost from favorite_Lv and refreshes the bar, redrawing the icon
    /// only on a grade change. It writes level and exp back into the cached player unit.
    /// </summary>
    private void UpdateLevelInfo(int past_Level, int past_Grade, bool is_OnClick)
    {
        intimacy_Lv_Data = master_Data.intimacy_lv_data.GetData(favorite_Lv.ToString());
        favorite_Grade = intimacy_Lv_Data.grade;
        if (favorite_Lv >= max_Lv)
        {
            favorite_Exp = 0;
            favorite_Next_Exp = 0;
        }
        else
        {
            favorite_Next_Exp = Utility.LoadInt(Mathf.Ceil(master_Data.intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * exp_Magnification));
        }
        ResetLevelUI(intimacy_Lv_Data.grade != past_Grade);
        // Stat rows are rebuilt here only for a single gift that changed the level; the batch path
        // rebuilds them while simulating.
        if (is_OnClick && past_Level != favorite_Lv) { CreateStatText(); }
        GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_Id).favorite_lv = favorite_Lv;
        GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_Id).favorite_exp = favorite_Exp;
    }

    /// <summary>
    /// 切換Type介面顯示
    /// </summary>
    private void SetPageType()
    {
        // Shows the chosen panel and sets the title, tab backgrounds and label colours for the
        // active tab.
        relationship_Panel.SetActive(NowPanelTypeIsType(TabType.Relationship));
        sound_Panel.SetActive(NowPanelTypeIsType(TabType.Sound));
        title_Text.text = NowPanelTypeIsType(TabType.Relationship) ? Localization.GetString("035000006") : Localization.GetString("035000031");
        Utility.GetComponent<Image>(relationship_Btn, "Bg_Image").sprite = NowPanelTypeIsType(TabType.Relationship) ? SpriteManager.Instance.LoadSprite(TAB_BACKGROUND02) : SpriteManager.Instance.LoadSprite(TAB_BACKGROUND01);
        Utility.GetComponent<Image>(sound_Btn, "Bg_Image").sprite = NowPanelTypeIsType(TabType.Sound) ? SpriteManager.Instance.LoadSprite(TAB_BACKGROUND02) : SpriteManager.Instance.LoadSprite(TAB_BACKGROUND01);
        Utility.GetComponent<Text>(relationship_Btn, "Text").color = now_Panel_Type == TabType.Relationship ? OBJ_COLOR[1] : OBJ_COLOR[0];
        Utility.GetComponent<Text>(sound_Btn, "Text").color = now_Panel_Type == TabType.Sound ? OBJ_COLOR[1] : OBJ_COLOR[0];
    }

    /// <summary>
    /// Sends a batch request whose three-slot array is zero except at no_Gift: no_Gift 2 with 14
    /// gifts sends {0, 0, 14}. On success it syncs level and exp from the server and resets the
    /// slot to the real inventory.
    /// </summary>
    private void GiveGifts(int no_Gift, int gift_Quantity, bool onlickGiveGiftIsCall = true)
    {
        int[] item_quantity = new int[3];
        item_quantity[no_Gift] = gift_Quantity;
        string gift_Id = char_Intimacy_Data.material_list[no_Gift];
        GameAPI.Instance.Player_Unit_Intimacy_Batch_Up(Utility.LoadInt(unit_Id), item_quantity, ((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                player_Unit_Intimacy_Batch_Up_Data = GameAPI.Instance.GetPlayer_Unit_Intimacy_Batch_Up();
                favorite_Lv = player_Unit_Intimacy_Batch_Up_Data.favorite_lv;
                favorite_Exp = player_Unit_Intimacy_Batch_Up_Data.favorite_exp;
                // The past level comes from unit_Data, which was loaded when the panel opened.
                UpdateLevelInfo(unit_Data.favorite_lv, master_Data.intimacy_lv_data.GetData(unit_Data.favorite_lv.ToString()).grade, false);
                DataManager.Instance.DeductPlayerItem(gift_Id, gift_Quantity);
                // SetInfo with the deducted inventory replaces the count that was lowered while
                // the button was held.
                m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().SetInfo(gift_Id, DataManager.Instance.GetPlayerItem(gift_Id), ENUM.ItemOneSlotType.Item, null);
                // Clears the pending flag on both success and failure, so single-gift results are
                // applied again.
                is_Press_Event_End = true;
            }
            else if (!isSuccess)
            {
                is_Press_Event_End = true;
                PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
            }
        }), true, null);
    }

    /// <summary>
    /// 按下禮物按鈕時，進行判斷是否長按/計算給予禮物的經驗值
    /// </summary>
    /// <param name="_isPress"></param>
    private void OnPressFunction(GameObject btn, bool _isPress)
    {
        // Stores the press state that the timing and batch coroutines poll. A press starts timing
        // only on the matching slot and only below max level.
        is_Press = _isPress;
        if (is_Press)
        {
            foreach (GameObject go in m_Item_Obj_List)
            {
                if (go == btn.transform.parent.gameObject && favorite_Lv < max_Lv)
                {
                    int no_Gift = m_Item_Obj_List.IndexOf(go);
                    StartCoroutine(CalculatePressGiveGiftTime(no_Gift));
                }
            }
        }
    }

    /// <summary>
    /// 1.重置血條
    /// 2.重置等級
    /// 3.重置好感度等級圖
    /// </summary>
    private void ResetLevelUI(bool isChangeGrade)
    {
        // Below max: shows "exp/next" and fills the bar with exp ÷ next, so 45/60 gives 0.75; the
        // icon is redrawn only on a grade change. At max: hides the exp text, fills the bar and
        // always redraws the icon.
        if (favorite_Lv < max_Lv)
        {
            Utility.GetComponent<Text>(level_Obj, "Exp_Text").gameObject.SetActive(true);
            Utility.GetComponent<Text>(level_Obj, "Exp_Text").text = string.Format("{0}/{1}", favorite_Exp.ToString(), favorite_Next_Exp.ToString());
            Utility.GetComponent<Image>(level_Obj, "Bar/Bar_Image").fillAmount = favorite_Exp / (float)favorite_Next_Exp;
            if (isChangeGrade)
            {
                Utility.GetComponent<Text>(relationship_Icon_Obj, "Text").text = Localization.GetString(intimacy_Lv_Data.grade_name);
                Utility.GetComponent<Image>(relationship_Icon_Obj, "Icon_Image").sprite = SpriteManager.Instance.LoadSprite(ICOM_IMAGE[intimacy_Lv_Data.grade - 1]);
            }
        }
        else
        {
            Utility.GetComponent<Text>(level_Obj, "Exp_Text").gameObject.SetActive(false);
            Utility.GetComponent<Image>(level_Obj, "Bar/Bar_Image").fillAmount = 1;
            Utility.GetComponent<Text>(relationship_Icon_Obj, "Text").text = Localization.GetString(intimacy_Lv_Data.grade_name);
            Utility.GetComponent<Image>(relationship_Icon_Obj, "Icon_Image").sprite = SpriteManager.Instance.LoadSprite(ICOM_IMAGE[intimacy_Lv_Data.grade - 1]);
        }
    }

    /// <summary>
    /// Unlocks every slot whose grade has been reached and that is not unlocked yet.
    /// </summary>
    private void UpdateSoundBtns()
    {
        foreach (GameObject go in m_Sound_Obj_List)
        {
            if (go.GetComponent<Sound_OneSlot>().grade <= favorite_Grade && !go.GetComponent<Sound_OneSlot>().unlock)
            {
                go.GetComponent<Sound_OneSlot>().UnlockSoundBtn();
            }
        }
    }

    /// <summary>
    /// 1.進入Panel時位移角色圖
    /// 2.離開Panel時從新設置回規全
    /// </summary>
    private void SetCharacterPositionAndScale(bool change_Char_PositionAndScale)
    {
        // Calls are expected to pair: true saves the position before adding the character's offset
        // and scale, and false restores that saved position and a unit scale.
        if (change_Char_PositionAndScale)
        {
            character_Position = character_Image.GetComponent<RectTransform>().anchoredPosition;
            character_Image.gameObject.SetActive(true);
            character_Image.GetComponent<RectTransform>().anchoredPosition += new Vector2(character_Data.picture_big_x, character_Data.picture_big_y);
            character_Image.GetComponent<RectTransform>().localScale = new Vector3(character_Data.picture_big_scale_xy, character_Data.picture_big_scale_xy, 1f);
        }
        else
        {
            character_Image.gameObject.SetActive(false);
            character_Image.GetComponent<RectTransform>().anchoredPosition = character_Position;
            character_Image.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }
    }

    /// <summary>
    /// 取得文字
    /// </summary>
    private void LocalizationGetString()
    {
        Utility.GetComponent<Text>(relationship_Btn, "Text").text = Localization.GetString("035000010");
        Utility.GetComponent<Text>(sound_Btn, "Text").text = Localization.GetString("035000011");
        Utility.GetComponent<Text>(level_Obj, "Prompt_Text").text = Localization.GetString("035000009");
        Utility.GetComponent<Text>(level_Obj, "Icon/Title_Text").text = Localization.GetString("035000008");
        attributes_Title_Text.GetComponent<Text>().text = Localization.GetString("035000007");
        if (favorite_Lv >= max_Lv)
        {
            Utility.GetComponent<Text>(level_Obj, "Icon/Level_Text").text = Localization.GetString("020000024");
        }
        else
        {
            Utility.GetComponent<Text>(level_Obj, "Icon/Level_Text").text = favorite_Lv.ToString();
        }
    }

    /// <summary>
    /// 1.取得MasterData
    /// </summary>
    private void GetMasterData()
    {
        // Fills the master data, unit data and table rows that every later method reads.
        master_Data = GameAPI.Instance.GetMaster_Data();
        char_Intimacy_Data = master_Data.char_intimacy_data.GetData(unit_Id);
        unit_Data = DataManager.Instance.GetUnitData(unit_Id);
        intimacy_Lv_Data = master_Data.intimacy_lv_data.GetData(unit_Data.favorite_lv.ToString());
        character_Data = master_Data.character_data.GetData(unit_Id);
        role_Ambiguous_Value_Data = master_Data.role_ambiguous_value_data.GetData(unit_Id);
        // The max-level table is computed once, on first use.
        if (DataManager.Instance.RelationshipGradeOfMaxLevel_Dic.Count <= 0) { DataManager.Instance.CalculateRelationGradeOfMaxLevel(); }
        // max_Lv is the entry whose key equals the table's count.
        max_Lv = DataManager.Instance.RelationshipGradeOfMaxLevel_Dic[DataManager.Instance.RelationshipGradeOfMaxLevel_Dic.Count];
    }

    /// <summary>
    /// Stops and hides the touch bubble, resetting its scale and colours to the sequence's start
    /// state. After the one-off bubble becomes inactive, it shows the touch bubble again with a new
    /// touch sequence.
    /// </summary>
    private IEnumerator CloseLoopTalk()
    {
        if (loop_Talk_Obj != null)
        {
            DespawnTalkObj(loop_Talk_Obj, false);
            loop_Talk_Obj.SetActive(false);
            loop_Talk_Obj.GetComponent<RectTransform>().localScale = new Vector3(0.1f, 0.1f, 1f);
            loop_Talk_Obj.transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            Utility.GetComponent<Image>(loop_Talk_Obj, "Image").color = new Color(1f, 1f, 1f, 0f);
            Utility.GetComponent<Text>(loop_Talk_Obj, "Text").color = new Color(0.16f, 0.16f, 0.16f, 0f);
        }
        // Polls the temp bubble's activeSelf once per frame.
        yield return new WaitUntil(() => !temp_Talk_Obj.activeSelf);
        if (loop_Talk_Obj != null)
        {
            loop_Talk_Obj.SetActive(true);
            UnitTalk(loop_Talk_Obj, -1, 3f, 5f, -1, "Touch");
        }
    }

    /// <summary>
    /// 用於計算按鈕按著時送禮物的數量
    /// </summary>
    /// <param name="no_Gift"></param>
    /// <returns></returns>
    private IEnumerator CalculatePressGiveGiftTime(int no_Gift)
    {
        // Times a press on one gift slot. Over one second of holding starts ContinuousGiveGift
        // once; on release after one second or more the counted gifts go out in a batch, otherwise
        // one gift is sent. Either way, the matching gift voice line plays.
        all_GiveGift_Quantity = 0;
        all_Get_Exp = 0;
        float time = 0f;
        bool press_GiveGift_Anim = false;
        var gift_Id = char_Intimacy_Data.material_list[no_Gift];
        // Stock is read once, at the start of the press.
        int gift_Quantity = DataManager.Instance.GetPlayerItem(gift_Id);
        // With no stock the press only shows a toast.
        if (gift_Quantity <= 0) { PanelManager.Instance.ShowToastMessage(Localization.GetString("016000048"), 1f); }
        else
        {
            while (is_Press)
            {
                //以滑鼠按鈕長按大於一秒時觸發送連續禮物，否則只送一次禮物
                time += Time.deltaTime;
                if (time > 1 && !press_GiveGift_Anim && gift_Quantity >= 1 && favorite_Lv < max_Lv)
                {
                    // all_Get_Exp was reset to 0 above, so this seeds the pool with the current
                    // exp.
                    all_Get_Exp += favorite_Exp;
                    StartCoroutine(ContinuousGiveGift(no_Gift));
                    press_GiveGift_Anim = true;
                }
                yield return 0;
            }
            // The loop above only ends on release, so this wait returns at once.
            yield return new WaitUntil(() => !is_Press);
            if (time >= 1)
            {
                if (gift_Quantity >= 1)
                {
                    // Marks a batch as pending, so results of single-gift requests are not applied
                    // until GiveGifts answers.
                    is_Press_Event_End = false;
                    //當好感度等級不等於好感度等級上限時以及當可以送出的禮物數量小於本來計算的禮物數量時，把計算出來的all_Gift_Quantity換成禮物數量
                    if (favorite_Lv < max_Lv && all_GiveGift_Quantity >= gift_Quantity) { all_GiveGift_Quantity = gift_Quantity; }
                    // Sends the counted total, capped at the stock read when the press began while
                    // below max level.
                    GiveGifts(no_Gift, all_GiveGift_Quantity);
                    // Picks the grade "1" voice entry whose word field is "gift" followed by a
                    // third part equal to the gift index plus one, and shows that line.
                    foreach (string qualityId in master_Data.char_voice_info_data.GetData("1").voice_data.data_Dict.Keys)
                    {
                        string[] words = master_Data.char_voice_info_data.GetData("1").voice_data.GetData(qualityId).target_word_field.Split('_');
                        if (words[0] == "gift")
                        {
                            if (words[2] == (no_Gift + 1).ToString())
                            {
                                voiceName = Utility.GetValue<string>(master_Data.char_intimacy_data.GetData(unit_Id), master_Data.char_voice_info_data.GetData("1").voice_data.GetData(qualityId).target_voice_field);
                                CreateTalkObj(master_Data.char_voice_info_data.GetData("1").voice_data.GetData(qualityId).target_word_field);
                            }
                        }
                    }
                }
                // Stops every coroutine on this component, ending the batch loop and the
                // simulation coroutines.
                StopAllCoroutines();
            }
            else if (gift_Quantity >= 1)
            {
                // Level and grade before the gift, for GiveGift to detect changes.
                int lv = favorite_Lv;
                int grade = intimacy_Lv_Data.grade;
                GiveGift(no_Gift, lv, grade);
                foreach (string qualityId in master_Data.char_voice_info_data.GetData("1").voice_data.data_Dict.Keys)
                {
                    string[] words = master_Data.char_voice_info_data.GetData("1").voice_data.GetData(qualityId).target_word_field.Split('_');
                    if (words[0] == "gift")
                    {
                        if (words[2] == (no_Gift + 1).ToString())
                        {
                            voiceName = Utility.GetValue<string>(master_Data.char_intimacy_data.GetData(unit_Id), master_Data.char_voice_info_data.GetData("1").voice_data.GetData(qualityId).target_voice_field);
                            CreateTalkObj(master_Data.char_voice_info_data.GetData("1").voice_data.GetData(qualityId).target_word_field);
                        }
                    }
                }
                StopAllCoroutines();
            }
        }
    }

    /// <summary>
    /// 處理好感度升等
    /// </summary>
    /// <param name="no_Gift"></param>
    /// <returns></returns>
    private IEnumerator ContinuousGiveGiftOfLevelUp(int no_Gift)
    {
        // Pays levels out of the exp pool, one per loop pass, updating level, cost, grade, level
        // UI and stat rows. At the end, the rest of the pool becomes the current exp.
        int past_level = 0;
        // Each pass moves at most one level; it repeats while the pool still covers the next cost.
        while (all_Get_Exp >= favorite_Next_Exp)
        {
            if (favorite_Lv >= max_Lv)
            {
                past_level = favorite_Lv;
                favorite_Next_Exp = 0;
                intimacy_Lv_Data = master_Data.intimacy_lv_data.GetData(past_level.ToString());
            }
            else
            {
                past_level = favorite_Lv;
                favorite_Lv += 1;
                intimacy_Lv_Data = master_Data.intimacy_lv_data.GetData(favorite_Lv.ToString());
                // The cost drops to 0 when the new level is the last one.
                favorite_Next_Exp = favorite_Lv + 1 > max_Lv ? 0 : Utility.LoadInt(Mathf.Ceil(master_Data.intimacy_lv_data.GetData((favorite_Lv + 1).ToString()).exp * exp_Magnification));
            }
            favorite_Grade = intimacy_Lv_Data.grade;

            ////當升等時將剩餘all_Get_Exp扣除and達成每一級後的Exp取上限數
            int get_Exp = Utility.LoadInt(Mathf.Ceil(master_Data.intimacy_lv_data.GetData(favorite_Lv.ToString()).exp * exp_Magnification));
            // Subtracts the rounded exp cost of the level just reached.
            all_Get_Exp -= get_Exp;
            ResetLevelUI(intimacy_Lv_Data.grade != master_Data.intimacy_lv_data.GetData(past_level.ToString()).grade);

            ////好感度UI設置/稱號的stat加成
            CreateStatText();
            // On a grade change, sends the gifts counted so far right away, halts the hold
            // coroutines and starts the grade-up effect after the stop. The post-decrement passes
            // the current count and leaves the field one lower.
            if (master_Data.intimacy_lv_data.GetData(past_level.ToString()).grade != intimacy_Lv_Data.grade) { GiveGifts(no_Gift, all_GiveGift_Quantity--, false); StopAllCoroutines(); GiveGiftAnim(0, false, false, true); }
        }
        // Then waits until the pool is below the next cost or the level is capped.
        yield return new WaitUntil(() => favorite_Next_Exp > all_Get_Exp || favorite_Lv >= max_Lv);
        favorite_Exp = all_Get_Exp;
        ResetLevelUI(false);
    }

    /// <summary>
    /// 連續送禮
    /// </summary>
    /// <param name="no_Gift"></param>
    /// <returns></returns>
    private IEnumerator ContinuousGiveGift(int no_Gift)
    {
        // While the button is held, every press_Gap_Time seconds this adds one batch of gifts to
        // the exp pool and the count, triggers level-up handling when the pool reaches the next
        // cost, and plays a gift effect while lowering the slot's count.
        int total_GiveGift_Time = 0;
        while (is_Press)
        {
            if (m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count > 0 && favorite_Lv < max_Lv)
            {
                //計算批次送禮的數量
                batch_Continued_GiveGift_Quantity = initial_Continued_GiveGift_Quantity + continued_GiveGift_Add_Quantity * total_GiveGift_Time;
                // The 50 cap takes precedence; below it the batch is limited to the slot's count.
                // Example: the fourth batch is 16, but with 12 gifts left it becomes 12.
                if (batch_Continued_GiveGift_Quantity >= continued_GiveGift_Max_Quantity) { batch_Continued_GiveGift_Quantity = continued_GiveGift_Max_Quantity; }
                else if (batch_Continued_GiveGift_Quantity > m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count) { batch_Continued_GiveGift_Quantity = m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count; }
                total_GiveGift_Time++;
                // Example: gift index 2 (20 exp) with a batch of 14 adds 280 exp.
                all_Get_Exp += GIVEGIFT_EXP[no_Gift] * batch_Continued_GiveGift_Quantity;
                // CalculateGiveGiftQuantity runs up to its first yield before the batch is
                // counted, so its trim of the batch size lands in time.
                if (all_Get_Exp >= favorite_Next_Exp)
                {
                    GiveGiftAnim(no_Gift, false, true);
                    StartCoroutine(CalculateGiveGiftQuantity(no_Gift));
                    all_GiveGift_Quantity += batch_Continued_GiveGift_Quantity;
                    StartCoroutine(ContinuousGiveGiftOfLevelUp(no_Gift));
                }
                else
                {
                    favorite_Exp = all_Get_Exp;
                    ResetLevelUI(false);
                    all_GiveGift_Quantity += batch_Continued_GiveGift_Quantity;
                }
                //當可以送出的批次數小於50或大於可送出的禮物數量減少達成粒子送禮特效的時間，並扣除庫存可送禮物的數量
                if (m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count >= batch_Continued_GiveGift_Quantity)
                {
                    // The effect and the count change use the batch size, which is at most the
                    // remaining count here.
                    GiveGiftAnim(no_Gift, true, false, false, batch_Continued_GiveGift_Quantity);
                    m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().UpdateCountText(batch_Continued_GiveGift_Quantity * -1, false);
                }
                else if (m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count < batch_Continued_GiveGift_Quantity && m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count > 0)
                {
                    GiveGiftAnim(no_Gift, true, false, false, m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count);
                    m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().UpdateCountText(m_Item_Obj_List[no_Gift].GetComponent<Item_OneSlot2>().count * -1, false);
                    StopCoroutine(ContinuousGiveGift(no_Gift));
                }
            }
            // The wait keeps batches one press_Gap_Time apart.
            yield return new WaitForSeconds(press_Gap_Time);
        }
        yield return new WaitUntil(() => !is_Press || favorite_Lv >= max_Lv);
    }

    /// <summary>
    /// 計算可以送出的禮物數量
    /// </summary>
    /// <returns></returns>
    private IEnumerator CalculateGiveGiftQuantity(int no_Gift)
    {
        // Simulates the levels the pool can reach, one per frame, on local copies. Its only shared
        // effect is trimming batch_Continued_GiveGift_Quantity when the final level is reached, so
        // no gifts are spent past the cap.
        int _All_Get_Exp = all_Get_Exp;
        int lv = favorite_Lv;
        int once_GiveGift_Exp = GIVEGIFT_EXP[no_Gift];
        bool is_Calculate = false;
        int next_Exp = favorite_Next_Exp;
        int exp = favorite_Exp;
        while (lv < max_Lv)
        {
            if (_All_Get_Exp >= next_Exp)
            {
                //當是好感度等級最大時，送禮Batch不斷取上限值，否則則重新從0開始送禮
                if (lv + 1 == max_Lv)
                {
                    // Removes this batch's exp again to get the exp held before the batch.
                    // Example: cost 100, exp before 70, gifts of 10 exp → 30 exp missing → 3
                    // gifts, so a batch of 14 becomes 3.
                    exp = _All_Get_Exp - once_GiveGift_Exp * batch_Continued_GiveGift_Quantity;
                    int exp_of_NeedToLevel10_Reminder = (next_Exp - exp);
                    // Rounds up, so a partial gift still counts as one whole gift.
                    int total_Quantity_of_GiveGift = Utility.LoadInt(Mathf.Ceil(exp_of_NeedToLevel10_Reminder / (float)once_GiveGift_Exp));
                    if (batch_Continued_GiveGift_Quantity > total_Quantity_of_GiveGift) { batch_Continued_GiveGift_Quantity = total_Quantity_of_GiveGift; }
                    _All_Get_Exp -= next_Exp;
                }
                else
                {
                    // Pays this level's cost and loads the cost of the level after the next one,
                    // since lv only advances at the end of the pass.
                    _All_Get_Exp -= next_Exp;
                    next_Exp = Utility.LoadInt(Mathf.Ceil(master_Data.intimacy_lv_data.GetData((lv + 2).ToString()).exp * exp_Magnification));
                    exp = 0;
                }
            }
            else
            {
                is_Calculate = true;
            }
            // Yields one frame per simulated level.
            yield return 0;
            lv++;
        }
        yield return new WaitUntil(() => is_Calculate || lv == max_Lv);
    }

    /// <summary>
    /// The level-up particle and gift particle 1 are judged by their first child, the others by
    /// themselves; each is stopped once its judged system is no longer alive.
    /// </summary>
    private IEnumerator StopGiveGiftParticle(ParticleSystem particle)
    {
        if (particle == levelUp_Particle)
        {
            ParticleSystem particle_Child = particle.transform.GetChild(0).GetComponent<ParticleSystem>();
            yield return new WaitUntil(() => !particle_Child.IsAlive());
            particle.Stop();
        }
        if (give_Gift_Particle.Contains(particle))
        {
            if (particle == give_Gift_Particle[1])
            {
                ParticleSystem particle_Child = particle.transform.GetChild(0).GetComponent<ParticleSystem>();
                yield return new WaitUntil(() => !particle_Child.IsAlive());
            }
            else
            {
                yield return new WaitUntil(() => !particle.IsAlive());
            }
            particle.Stop();
        }
    }

    /// <summary>
    /// Waits 0.5 s, opens the grade-up popup with unit id, grade, localized grade name, icon and
    /// level, and hides the grade-up particle object once it has finished.
    /// </summary>
    private IEnumerator ShowRelationshipGradeUpPanel()
    {
        yield return new WaitForSeconds(0.5f);
        // The popup's arguments are read from the fields as they are after the delay.
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.RelationshipGradeUp, new object[]{
            unit_Id,
            favorite_Grade,
            Localization.GetString(intimacy_Lv_Data.grade_name),
            ICOM_IMAGE[favorite_Grade - 1],
            favorite_Lv
        });
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.RelationshipGradeUp);
        yield return new WaitUntil(() => !gradeUp_ParticleSystem.IsAlive());
        gradeUp_ParticleSystem.gameObject.SetActive(false);
    }
}
