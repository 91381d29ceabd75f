/*
 * Shows a panel where the player spends the "practice_item_1" item to raise a character's
 * per-attribute practice level. In() picks the first filled slot of the active party, preloads
 * assets and shows that character unless SetInfo already chose one. ChangeChar caches the
 * character's level table, loads its images, renames the state buttons to the master data's
 * value-type keys and selects the first one. Selecting a button moves the highlight and refreshes
 * the level, value and cost texts. The practice button checks the level cap and item count, asks
 * the server for a level-up, and on success raises the cached level and deducts the item locally.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using APIClass;
using ENUM;
using UnityEngine.Events;
public class Practice_Main : GamePanel
{
    public GameObject[] stateBtnObjArray;
    public GameObject practiceBtnObj;
    public GameObject infoBtnObj;
    public GameObject selectEffectObj;

    public Text messageText;
    public Text practiceBtnText;
    public Text practiceLvText;
    public Text practiceValueText;
    public Text soulMineHaveText;
    public Text soulMineCostText;
    public Text maxPracticeLvText;

    public CharacterFrame characterFrameScript;
    public RawImage characterRawImage;
    public RawImage characterNameRawImage;

    public RawImage background_RawImage;

    public Text stateTitleText;

    /// <summary>
    /// Id of the character on show; it stays null until In's preload callback or ChangeChar sets
    /// it.
    /// </summary>
    private string targetCharId;
    /// <summary>
    /// The selected state button; its name is the value-type key used by most lookups below.
    /// </summary>
    private GameObject targetStateObjSelected;
    private int maxPracticeLv;

    private const string FIGHTING_ICON_DEFAULT_NAME = "member_icon_fightingValue_";
    private const string SOUL_MINE_ITME_KEY = "practice_item_1";
    private const string CHARACTER_ATTRIBUTES_HEAD_STR = "03700" + "00";

    /// <summary>
    /// Anchored position given back to the character image on every character change.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-425, -235);

    /// <summary>
    /// Practice levels of the current character, keyed by value-type key; it is set in ChangeChar
    /// and read by every refresh.
    /// </summary>
    private Dictionary<string, int> playerUnitPracticeDataDic;
    private void Awake()
    {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnEvent()
    {
        foreach (var stateObj in stateBtnObjArray)
        {
            EventListener.Get(stateObj).onClick = OnClickFunction;
        }

        EventListener.Get(practiceBtnObj).onClick = OnClickFunction;
        EventListener.Get(infoBtnObj).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        messageText.text = Localization.GetString("028000003");
        maxPracticeLvText.text = Localization.GetString("028000007");
        practiceBtnText.text = Localization.GetString("028000008");
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        // State buttons are recognised by their parent being named "State", not by being in
        // stateBtnObjArray.
        if (clickedObj.transform.parent.name == "State")
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            SelectState(clickedObj);
        }
        else if (clickedObj == infoBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, "028000005");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
        }
        else if (clickedObj == practiceBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The handler is taken off until this click is resolved, so repeated taps cannot send
            // a second request; every branch below puts it back.
            EventListener.Get(practiceBtnObj).onClick = null;

            if (PracticeLvIsMax())
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("028000006"), 1f);                
                EventListener.Get(practiceBtnObj).onClick = OnClickFunction;                
            }
            else
            {
                string practiceTypeKey = targetStateObjSelected.name;
                var valueTypeData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().practice_data.GetData(targetCharId).value_type.GetData(practiceTypeKey);
                // Cost grows with the level being bought: at level 3 with a lingling_consumption
                // of 50, the next level costs (3 + 1) * 50 = 200.
                int cost = (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[targetCharId][practiceTypeKey] + 1) * valueTypeData.lingling_consumption;
                int ownSoulMine = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(SOUL_MINE_ITME_KEY);
                if (ownSoulMine < cost)
                {
                    // With too few items, the panel showing ways to get the item opens instead of
                    // a request.
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, SOUL_MINE_ITME_KEY, false);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                    EventListener.Get(practiceBtnObj).onClick = OnClickFunction;
                }
                else
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Practice_Lv_Up(Utility.LoadInt(targetCharId),
                                                                                    Utility.LoadInt(practiceTypeKey), (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        // On success the cached level and item count are changed here rather than
                        // reloaded, so the texts refreshed next show the new level and cost.
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[targetCharId][practiceTypeKey]++;
                        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(SOUL_MINE_ITME_KEY, cost);

                        //UI Refresh
                        RefreshAllValueText();
                    }
                    else
                    {
                        // A failed request shows the error code's localized text with the
                        // restart-game message type.
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                                                                        Localization.GetString(errorCode.ToString()),
                                                                        MessageType.RestartGame
                                                                        );
                    }

                    EventListener.Get(practiceBtnObj).onClick = OnClickFunction;
                }, true, null);
                }
                    
            }
        }
    }

    public override void In()
    {
        string charId = string.Empty;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("practice_bg", background_RawImage);

        maxPracticeLv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().game_settings_table_data.practice_level_max;
        // The loop takes the first non-zero entry of the active party; if every entry is zero,
        // charId stays an empty string.
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()].Length; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][i] != 0)
            {
                charId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][i].ToString();
                break;
            }
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            // The character is only set when none has been chosen yet, so a character given
            // earlier through SetInfo is kept.
            if (targetCharId == null)
            {
                targetCharId = charId;
                ChangeChar(charId);
            }

            base.In();
        }, true);
    }

    public override void SetInfo(params object[] _data)
    {
        // The first argument is read as the character id, with an empty string as the fallback.
        string charId = Utility.LoadString(_data[0], string.Empty);

        ChangeChar(charId);
    }

    private void ChangeChar(string charId)
    {
        if (charId != null)
        {
            targetCharId = charId;
            // The same key is used on the master data, so targetCharId must exist in both the
            // player practice data and the master practice data.
            playerUnitPracticeDataDic = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[targetCharId];
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(targetCharId, characterRawImage);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(targetCharId, characterNameRawImage, false, () =>
            {
                characterNameRawImage.SetNativeSize();
            });
            characterRawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
            MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, targetCharId, characterRawImage);
            characterFrameScript.SetInfo(targetCharId);
            // Each character change starts on the first state button.
            targetStateObjSelected = stateBtnObjArray[0];
            SetStateArray();
            SelectState(stateBtnObjArray[0]);
        }


    }

    private void SetStateArray()
    {
        int index = 0;

        // Each value-type key gets the next button in dictionary order, so stateBtnObjArray needs
        // at least as many entries as the character has keys.
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().practice_data.GetData(targetCharId).value_type.data_Dict.Keys)
        {
            // Renaming the button to its key is what lets SelectState and the practice button
            // later read the key from the button's name.
            stateBtnObjArray[index].name = key;
            Utility.GetComponent<Text>(stateBtnObjArray[index], "Title_Text").text = GetCharAttributeStr(key);
            // Icon names join the prefix and the key as an integer: key "3" gives
            // "member_icon_fightingValue_3".
            Utility.GetComponent<Image>(stateBtnObjArray[index], "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(FIGHTING_ICON_DEFAULT_NAME + Utility.LoadInt(key));

            //Refresh next-lv-plus attribute
            RefreshNextLvPlusAttributeText(stateBtnObjArray[index], key);

            index++;
        }

    }

 
    /// <summary>
    /// An empty argument means the key of the selected button.
    /// </summary>
    private void RefreshAllValueText(string _practiceTypeKey = "")
    {
        string practiceTypeKey = _practiceTypeKey == string.Empty ? targetStateObjSelected.name : _practiceTypeKey;        

        // At or above the cap the item count is hidden and the max-level label is shown instead.
        bool isMax = playerUnitPracticeDataDic[practiceTypeKey] >= maxPracticeLv;
        soulMineHaveText.transform.gameObject.SetActive(!isMax);
        maxPracticeLvText.transform.gameObject.SetActive(isMax);

        if (!isMax)
        {
            //Refresh cost text
            soulMineHaveText.text = " / " + MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(SOUL_MINE_ITME_KEY);
            soulMineCostText.text = ((playerUnitPracticeDataDic[practiceTypeKey] + 1) *
                                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().practice_data.GetData(targetCharId).value_type.GetData(practiceTypeKey).lingling_consumption).ToString();
        }

        stateTitleText.text = GetCharAttributeStr(practiceTypeKey);

        //Refresh next-lv-plus attribute
        RefreshNextLvPlusAttributeText(targetStateObjSelected, _practiceTypeKey);      

        // The level is put into the localized format as "current / max", e.g. "3 / 10".
        practiceLvText.text = string.Format(Localization.GetString("028000004"), playerUnitPracticeDataDic[practiceTypeKey] + " / " + maxPracticeLv);
        soulMineHaveText.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(SOUL_MINE_ITME_KEY).ToString();
        soulMineCostText.text = " / " + (playerUnitPracticeDataDic[practiceTypeKey] + 1) *
                                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().practice_data.GetData(targetCharId).value_type.GetData(practiceTypeKey).lingling_consumption;
    }

    /// <summary>
    /// Uses the same empty-argument rule as RefreshAllValueText.
    /// </summary>
    private bool PracticeLvIsMax(string _practiceTypeKey = "")
    {
        string practiceTypeKey = _practiceTypeKey == string.Empty ? targetStateObjSelected.name : _practiceTypeKey;

        bool isMax = playerUnitPracticeDataDic[practiceTypeKey] >= maxPracticeLv;
        return isMax;
    }

    private void RefreshNextLvPlusAttributeText(GameObject stateObj, string _practiceTypeKey = "")
    {
        string practiceTypeKey = _practiceTypeKey == string.Empty ? targetStateObjSelected.name : _practiceTypeKey;        
        APIClass.Master_Data.Practice_Data.Value_Type valueTypeData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().practice_data.GetData(targetCharId).value_type.GetData(practiceTypeKey);

        bool isMax = playerUnitPracticeDataDic[practiceTypeKey] >= maxPracticeLv;
        // The current bonus is level times lv_value_addition: level 3 with an addition of 20 shows
        // 60.
        string charHaveValue = (playerUnitPracticeDataDic[practiceTypeKey] * valueTypeData.lv_value_addition).ToString();
        // Below the cap, the per-level increment, formatted by DataManager for this attribute
        // type, is added in green after a "+".
        string charPracticeValue = isMax ? string.Empty : "<color=#91ff5d> +" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(Utility.LoadInt(practiceTypeKey), valueTypeData.lv_value_addition) + "</color>";

        practiceValueText.text = string.Format(Localization.GetString("028000009"), charHaveValue + charPracticeValue);
    }

    /// <summary>
    /// The key becomes a two-digit number after the fixed prefix: key "5" gives "0370000" + "05" =
    /// "037000005".
    /// </summary>
    private string GetCharAttributeStr(System.Object type)
    {
        string subStr = CHARACTER_ATTRIBUTES_HEAD_STR;
        string typeStr = Utility.LoadInt(type).ToString("00");

        return Localization.GetString(subStr + typeStr);
    }

    private void SelectState(GameObject stateObjselected)
    {
        string practiceTypeKey = stateObjselected.name;

        targetStateObjSelected = stateObjselected;
        // The highlight takes the button's local y, with x and z set to zero.
        selectEffectObj.transform.localPosition = new Vector3(0, stateObjselected.transform.localPosition.y, 0);
        
        //Refresh text
        RefreshAllValueText();      
    }
}
