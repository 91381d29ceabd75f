/*
 * Drives a character detail panel that shows a unit's portrait, name, voice-actor line, intimacy
 * level and two switchable tabs, filled by PartyUnitInfo_Info and PartyUnitInfo_Wiki. SetInfo must
 * run before In, because it stores the unit id, whether the player owns the unit, and the intimacy
 * talk data that later steps read. In takes one of two paths. For an owned unit it queries the
 * server and builds the view in OnPlayer_Query_Fate; otherwise it builds a grayed view at once.
 * Both paths end with base.In after assets preload. A shared DOTween sequence shows random speech
 * lines with voice, and Reset stops it when the panel leaves.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ElneRo;
using NPDebug;
using DG.Tweening;

public class PartyUnitInfo_Main : GamePanel
{
    public GameObject talk_obj;
    public GameObject[] tabs_obj;
    public GameObject noGet_obj;
    public GameObject intimate_btn;
    public GameObject cv_btn;
    public RawImage unit_image;
    public RawImage name_rawImage;
    public RawImage background_rawImage;
    public Image intimateEXP_image;
    public Image talent_image;
    public Text nameEN_text;
    public Text cv_text;
    public Text intimateLv_text;
    public PartyUnitInfo_Info unitInfo;
    public PartyUnitInfo_Wiki unitWiki;

    /// <summary>
    /// Currently shown tab. SetTabSprite and SetPageState both read it, so ChangePage sets it
    /// before calling them.
    /// </summary>
    private tab_type page;
    private APIClass.Master_Data.Char_Intimacy_Data charIntimacy_data;
    private APIClass.Master_Data.Intimacy_Lv_Data intimacyLv_data;
    private APIClass.Master_Data.Intimacy_Lv_Data nextIntimacy_data;
    /// <summary>
    /// Intimacy talk and voice tables for the unit, loaded in SetInfo and read by GetIntimateTalk
    /// and GetIntimateVoice for owned and unowned units alike.
    /// </summary>
    private APIClass.Master_Data.Char_Intimacy_Data intimacy_data;

    /// <summary>
    /// Index of the current speech line. The voice step reuses it so the voice matches the shown
    /// text, which requires the talk and voice arrays of a tier to line up entry by entry.
    /// </summary>
    private int talkID;
    private string unitID = string.Empty;
    private bool isHaveUnit;
    /// <summary>
    /// Local position the portrait is moved back to each time SetUnit runs.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-398, -218);
    private Sequence talkSequence;
    private enum tab_type { INFOMATION, STORY };

    /// <summary>
    /// Button sprites indexed by intimacy grade minus one: grade 1 uses the first entry and grade 5
    /// the last.
    /// </summary>
    private readonly List<string> ICOM_IMAGE = new List<string> {
        "member_button_feeling1",
        "member_button_feeling2",
        "member_button_feeling3",
        "member_button_feeling4",
        "member_button_feeling5"
    };
    void Start()
    {
        EventListener.Get(cv_btn).onClick = OnClickFunction;
        EventListener.Get(tabs_obj[0]).onClick = OnClickFunction;
        EventListener.Get(tabs_obj[1]).onClick = OnClickFunction;
        EventListener.Get(intimate_btn).onClick = OnClickFunction;
        EventListener.Get(unit_image.gameObject).onClick = OnClickFunction;
        for(int i=0; i<tabs_obj.Length; i++)
        {
            // Keys come from consecutive numbers: tab 0 gets "036000092" and tab 1 gets
            // "036000093". The leading "0" puts back the zero that integer addition drops.
            string stringKey = "0" + (36000092 + i);

            Utility.GetComponent<Text>(tabs_obj[i], "Tab_Text").text = Localization.GetString(stringKey);
        }

        Utility.GetComponent<Text>(noGet_obj, "Text").text = Localization.GetString("036000094");
    }

    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background2", background_rawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");

        // Owned units need fresh data from the server first, so their view is built in
        // OnPlayer_Query_Fate. Unowned units have nothing to fetch and are built here directly.
        if (isHaveUnit)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Fate(int.Parse(unitID), OnPlayer_Query_Fate);
        }
        else
        {
            noGet_obj.SetActive(true);
            intimate_btn.SetActive(false);
            LayoutRebuilder.ForceRebuildLayoutImmediate(unitInfo.GetComponent<RectTransform>());
            SetUnit();
            unitInfo.SetInfo(unitID);
            unitWiki.SetInfo(unitID);
            unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
            ChangePage(tab_type.INFOMATION);

            // base.In runs only inside the preload callback, so the panel is not shown before its
            // assets are ready.
            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
                base.In();
            });
        }
    }

    protected override void OnIn()
    {
        // Opening the panel plays a single talk round; looping starts only from the voice-actor
        // button.
        SetTalk(false);
    }

    protected override void OnOut()
    {
        Reset();
    }

    public override void SetInfo(params object [] _data)
    {
        unitID = Utility.LoadString(_data[0]);
        isHaveUnit = MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unitID);
        intimacy_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_intimacy_data.GetData(unitID);
    }

    /// <summary>
    /// Builds one speech cycle: hide the bubble and pick a random line, scale it in over 0.25 s,
    /// play the matching voice, hold 5 s, scale out over 0.25 s, then wait 15 s, about 20.5 s in
    /// all. With isLoop set, the final callback starts a new cycle, so it repeats until the
    /// sequence is killed.
    /// </summary>
    public void SetTalk(bool isLoop)
    {
        // 之前的動畫播完
        talkSequence.Kill(true);

        talkSequence = DOTween.Sequence();
        // 對話開始前先縮小
        talkSequence.PrependCallback(() =>
        {
            talk_obj.transform.localScale = Vector3.zero;
            string[] talkDatas = GetIntimateTalk();
            // Random.Range with int bounds excludes the upper one, so a non-empty array gives a
            // valid index; for example, length 3 yields 0, 1 or 2.
            talkID = Random.Range(0, talkDatas.Length);
            string stringKey = talkDatas[talkID];
            Utility.GetComponent<Text>(talk_obj, "Talk_Text").text = Localization.GetString(stringKey);
        })
        .Append(talk_obj.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack))
        // 播放語音
        .AppendCallback(() =>
        {
            string[] voiceDatas = GetIntimateVoice();
            string voice_id = voiceDatas[talkID];
            MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voice_id);
        })
        // 停五秒
        .AppendInterval(5).Append(talk_obj.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InBack)).AppendInterval(15)
        .AppendCallback(() =>
        {
            if (isLoop == true)
            {
                SetTalk(true);
            }
        });
    }

    /// <summary>
    /// Maps the favorite level to a talk tier in steps of 20. For example, 45 falls in 40–59 and
    /// gives tier 3. Levels above 99 return 0, which the talk and voice lookups turn into a
    /// two-element array of nulls.
    /// </summary>
    int GetIntimateLv()
    {
        if (GetFavoriteLv() < 20)
            return 1;

        if (GetFavoriteLv() >= 20 && GetFavoriteLv() < 40)
            return 2;

        if (GetFavoriteLv() >= 40 && GetFavoriteLv() < 60)
            return 3;

        if (GetFavoriteLv() >= 60 && GetFavoriteLv() <= 99)
            return 4;

        return 0;
    }

    string[] GetIntimateTalk()
    {
        switch (GetIntimateLv())
        {
            case 1: return intimacy_data.quality_1;
            case 2: return intimacy_data.quality_2;
            case 3: return intimacy_data.quality_3;
            case 4: return intimacy_data.quality_4;
        }

        return new string[2];
    }

    string[] GetIntimateVoice()
    {
        switch (GetIntimateLv())
        {
            case 1: return intimacy_data.quality_voice_1;
            case 2: return intimacy_data.quality_voice_2;
            case 3: return intimacy_data.quality_voice_3;
            case 4: return intimacy_data.quality_voice_4;
        }

        return new string[2];
    }

    /// <summary>
    /// Unowned units have no unit data, so they read as level 1 and always use tier 1 lines.
    /// </summary>
    private int GetFavoriteLv()
    {
        if (isHaveUnit)
        {
            return (int)MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID).favorite_lv;
        }
        else
        {
            return 1;
        }
    }

    /// <summary>
    /// Works only for owned units, since it reads their unit data, and only after intimacyLv_data
    /// is loaded. The bar fill is current experience divided by the experience needed for the next
    /// level: 30 of 120 gives 0.25. The float cast on the divisor avoids integer division.
    /// </summary>
    private void SetIntimate()
    {
        intimateEXP_image.fillAmount = (int)MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID).favorite_exp / (float)MonoBehaviourSingleton<DataManager>.Instance.CharNextFavoriteExp(unitID);
        intimateLv_text.text = Localization.GetString("033000004") + GetFavoriteLv();

        Utility.GetComponent<Text>(intimate_btn, "Title_Text").text = Localization.GetString(intimacyLv_data.grade_name);
        // grade - 1 indexes ICOM_IMAGE, so grade must lie between 1 and 5.
        Utility.GetComponent<Image>(intimate_btn, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(ICOM_IMAGE[intimacyLv_data.grade - 1]);
    }

    private void SetUnit()
    {
        talent_image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(unitID);

        // When the portrait finishes loading, unowned units get the Gray material and owned ones
        // keep the default material.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(unitID, unit_image, true, () =>
        {
            unit_image.color = Color.white;
            unit_image.material = isHaveUnit ? null:Resources.Load("Materials/Gray") as Material;
        });
        unit_image.transform.localPosition = defaultPosi;

        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.wide, unitID, unit_image);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(unitID, name_rawImage);
        nameEN_text.text = string.Empty;
        cv_text.text = Localization.GetString("036000091") + Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_info_data.GetData(unitID).cv);
        // The intimacy button appears only for units the player owns.
        intimate_btn.SetActive(isHaveUnit);
    }

    void ChangePage(tab_type type)
    {
        page = type;
        SetTabState();
        SetPageState();
    }

    void SetTabState()
    {
        SetTabSprite(tabs_obj[0], tab_type.INFOMATION);
        SetTabSprite(tabs_obj[1], tab_type.STORY);
    }

    /// <summary>
    /// The tab matching the current page gets the ...02 sprite and the first text color; the other
    /// tab gets ...01 and the second color.
    /// </summary>
    void SetTabSprite(GameObject tab_btn, tab_type targetPage)
    {
        Sprite targetSprite = page == targetPage ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal02") : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal01");
        string colorStr = page == targetPage ? "FAF8D9FF" : "D8AB93FF";
        Utility.GetComponent<Text>(tab_btn, "Tab_Text").color = Utility.HexToColor(colorStr);
        Utility.GetComponent<Image>(tab_btn, "Tab_Image").sprite = targetSprite;
    }

    /// <summary>
    /// Variant of SetTabSprite that finds the first Image and Text anywhere under the tab instead
    /// of the named children, and uses different colors.
    /// </summary>
    void CheckTab(int index, tab_type targetType)
    {
        string path = string.Empty;
        path = targetType == page ? "common_tab_horizontal02" : "common_tab_horizontal01";
        tabs_obj[index].GetComponentInChildren<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(path);
        tabs_obj[index].GetComponentInChildren<Text>().color = targetType == page ? Utility.HexToColor("F9F6D3FF") : Utility.HexToColor("CD9D86FF");
    }

    void SetPageState()
    {
        unitInfo.gameObject.SetActive(page == tab_type.INFOMATION);
        unitWiki.gameObject.SetActive(page == tab_type.STORY);
    }

    /// <summary>
    /// Server reply for an owned unit. It loads the intimacy level row for the current favorite
    /// level and for the next one, capped at 99: 45 also loads 46, while 99 loads 99 twice. Info,
    /// wiki and intimacy widgets are filled inside the preload callback, and the layout is rebuilt
    /// after them so it measures the new content. On failure only the error code is logged and
    /// base.In is not called.
    /// </summary>
    void OnPlayer_Query_Fate(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess)
        {
            charIntimacy_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().char_intimacy_data.GetData(unitID);

            intimacyLv_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().intimacy_lv_data.GetData(GetFavoriteLv().ToString());
            int nextLv = GetFavoriteLv() == 99 ? GetFavoriteLv() : GetFavoriteLv() + 1;
            nextIntimacy_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().intimacy_lv_data.GetData(nextLv.ToString());
            unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
            ChangePage(tab_type.INFOMATION);

            noGet_obj.SetActive(false);
            SetUnit();

            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop", true);
                unitInfo.SetInfo(unitID);
                unitWiki.SetInfo(unitID);
                SetIntimate();

                LayoutRebuilder.ForceRebuildLayoutImmediate(unitInfo.GetComponent<RectTransform>());
                base.In();
            });
        }
        else
        {
            NGDebug.Log("error: " + errorCode);
        }
    }

    /// <summary>
    /// Runs when the panel leaves, so the next unit starts with empty images, a hidden bubble and
    /// no running talk loop. It also stops the wiki's looping icon tween through unitWiki.Reset.
    /// </summary>
    private void Reset()
    {
        talk_obj.transform.localScale = Vector3.zero;
        unitInfo.Reset();
        unitWiki.Reset();
        unit_image.texture = null;
        name_rawImage.texture = null;
        noGet_obj.SetActive(false);

        // Complete then Kill ends the talk animation at its final state. Its callbacks do not
        // fire.
        talkSequence.Complete(false);
        talkSequence.Kill(false);
    }

    /// <summary>
    /// Routes every registered click by comparing the sender with each known object. The
    /// voice-actor button starts a looping talk and the portrait starts a single one.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        if (btn == tabs_obj[0])
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            // Each tab switch scrolls the newly shown content back to the top.
            unitInfo.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
            ChangePage(tab_type.INFOMATION);
        }
        else if (btn == tabs_obj[1])
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            unitWiki.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
            ChangePage(tab_type.STORY);
        }
        else if (btn == cv_btn)
        {
            SetTalk(true);
        }
        else if (btn == intimate_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The relationship popup opens only when the player's level is at least act_lv of
            // activation entry "21". Otherwise a toast shows that required level for one second.
            if ( MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("21").act_lv <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level )
            {
                // The talk bubble is hidden and its sequence stopped before the popup opens.
                talk_obj.transform.localScale = Vector3.zero;
                talkSequence.Kill(true);

                // After the popup, this callback refreshes the intimacy display through the panel
                // looked up from PanelManager.
                UnityEngine.Events.UnityAction unitAction = () => 
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<PartyUnitInfo_Main>(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main).UpdateCharDataFrom_PopupRelationship();
                };

                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Relationship, unitID, unitAction);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Relationship);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("21").act_lv), 1.0f);
            }
            
        }
        else if (btn == unit_image.gameObject)
        {
            SetTalk(false);
        }
    }

    // popup親密圖回來之後，會改變到角色的一些數值， 並且需要碼更新其他 UI 元件。
    public void UpdateCharDataFrom_PopupRelationship()
    {
        // Re-reads the favorite level from DataManager, so it relies on the unit data having been
        // updated by the popup. nextIntimacy_data keeps the value loaded in OnPlayer_Query_Fate.
        var master_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data();

        charIntimacy_data = master_data.char_intimacy_data.GetData(unitID);
        intimacyLv_data = master_data.intimacy_lv_data.GetData(GetFavoriteLv().ToString());

        SetIntimate();
    }
}
